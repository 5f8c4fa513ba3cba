/*
 * Pooled bullet visual whose hit is decided up front. Cast raycasts along the forward axis,
 * damages the nearest valid target at once and records the hit point as an end plane. Update then
 * slides the tracer forward until it crosses that plane or passes range. Init resets shooter,
 * range and lastingEffect, so it must run before the caller sets them. Several delayed
 * WaitThenDestroy jobs can be pending; the first to finish returns the object to the pool and
 * kills the rest.
 */
using UnityEngine;
using System.Collections;

public class BulletTracer : MonoBehaviour {
    [SerializeField] private LayerMask layerMask;
    [SerializeField] protected float speed = 1f;
    [SerializeField] protected float timeToLive = 3f;
    [SerializeField] protected GameObject destroyEffect;
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private GameObject[] objectsToHide;

    [SerializeField] public float damage = 0.1f;
    [SerializeField] protected GameSound hitSound = GameSound.Gameplay_Player_Hurt;

    [HideInInspector] public NetworkedPlayer shooter;
    [HideInInspector] public FireEffect.LastingEffectType lastingEffect;
    [HideInInspector] public float range;

    protected float adjustedSpeed;
    private bool inUse;
    private bool hitPlayer;
    private Vector3 explosionPoint = Vector3.zero;
    private Plane endPlane;

    protected float distanceTravelled;

    /// <summary>
    /// Slot 0 holds Init's three-second fallback, slot 1 the end-of-flight wait from Update, and
    /// slot 2 the no-hit wait from Cast.
    /// </summary>
    protected Job[] destroyJobs = new Job[3];

    #region MonoBehaviour

    protected virtual void Start() {
    }

    #endregion MonoBehaviour

    #region Bullet

    public virtual void Init() {
        distanceTravelled = 0;
        // With zero speed, Update leaves the tracer still until Cast sets adjustedSpeed to speed.
        adjustedSpeed = 0;
        hitPlayer = false;
        shooter = null;
        lastingEffect = FireEffect.LastingEffectType.NONE;
        range = float.PositiveInfinity;
        destroyJobs[0] = new Job(WaitThenDestroy(3f, false), true);

        inUse = true;

        if (trailRenderer != null) {
            trailRenderer.enabled = true;
        }

        ParticleSystem[] psList = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in psList) {
            p.Play();
        }
    }

    protected virtual void Update() {
        float distanceThisFrame = Time.deltaTime * adjustedSpeed;

        Vector3 translation = transform.forward * distanceThisFrame;

        distanceTravelled += distanceThisFrame;

        // Range is checked first: once past it, the tracer stops where it is and no destroy effect
        // spawns.
        if (adjustedSpeed != 0 && distanceTravelled > range) {
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive), true);
            adjustedSpeed = 0;
        } else if(adjustedSpeed != 0 && endPlane.GetSide(transform.position + translation)) {
            if (destroyEffect != null) {
                ObjectPoolManager.CreatePooled(destroyEffect, explosionPoint, transform.rotation);
            }
            transform.position = explosionPoint;
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive), true);
            adjustedSpeed = 0;

            if (hitPlayer) {
                SoundManager.PlaySoundAt(hitSound, explosionPoint, 0.5f);
            }
        } else {
            transform.position += translation;
        }
    }

    public virtual void Cast(bool doesHit) {
        adjustedSpeed = speed;

        // Starting half a unit behind catches colliders overlapping the muzzle; the ray length
        // covers the farthest the tracer could fly in timeToLive.
        RaycastHit[] hits = Physics.RaycastAll(transform.position - transform.forward * 0.5f, transform.forward, timeToLive * speed, layerMask);

        System.Collections.Generic.List<RaycastHit> orderedHits = new System.Collections.Generic.List<RaycastHit>();
        
        foreach(RaycastHit h in hits) {
            NetworkedPlayer hitPlayer = h.collider.gameObject.GetComponentInParent<NetworkedPlayer>();
            // Skips the shooter's own colliders and anything beyond range; && binds before ||, so
            // the range test applies to every hit.
            if(hitPlayer != null && hitPlayer == shooter || h.distance > range) {
                continue;
            }
            bool added = false;
            // Insertion sort by distance, because RaycastAll returns hits in no guaranteed order.
            for(int i = 0; i < orderedHits.Count; i++) {
                if(h.distance <= orderedHits[i].distance) {
                    orderedHits.Insert(i, h);
                    added = true;
                    break;
                }
            }
            if (!added) {
                orderedHits.Add(h);
            }
        }

        if (orderedHits.Count > 0) {
            RaycastHit hit = orderedHits[0];
            if (doesHit) {
                NetworkedPlayer victim = hit.collider.gameObject.GetComponentInParent<NetworkedPlayer>();
                if (victim != null && victim != shooter && victim.photonView != null) {
                    hitPlayer = true;

                    // Damage goes to the victim's owner as an RPC and is flushed at once; the hit
                    // sound waits until Update brings the tracer to the hit point.
                    if (hit.distance < range) {
                        victim.photonView.RPC("HitCheck", victim.photonView.owner, damage,
                            transform.position, shooter.photonView.viewID, 0d, PhotonNetwork.time, (int)lastingEffect);
                        PhotonNetwork.SendOutgoingCommands();
                    }
                } else {
                    HologramEnemy h = hit.collider.gameObject.GetComponentInParent<HologramEnemy>();
                    if (h != null && hit.distance < range) {
                        h.Hit();
                    }
                }
            }
            explosionPoint = hit.point;
            Vector3 normal = transform.forward;
            endPlane = new Plane(normal, hit.point);
        } else {
            // With nothing hit, the end plane sits 100 units ahead. The tracer is removed after
            // range / speed seconds when range is finite and speed positive (range 20 at speed 40
            // gives 0.5), otherwise after timeToLive.
            explosionPoint = transform.position + transform.forward * 100f;
            Vector3 normal = transform.forward;
            endPlane = new Plane(normal, explosionPoint);
            destroyJobs[2] = new Job(WaitThenDestroy(range > 0f && range < float.PositiveInfinity && speed > 0 ? range / speed : timeToLive, true), false);
        }
    }

    /// <summary>
    /// When stopParticles is set, child particles stop and objectsToHide are hidden before the
    /// wait. inUse lets only the first job to finish release the object to the pool; that job then
    /// kills and clears all three slots, its own included.
    /// </summary>
    protected IEnumerator WaitThenDestroy(float waitTime, bool stopParticles = true) {
        if (stopParticles) {
            ParticleSystem[] psList = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in psList) {
                p.Stop();
            }
            foreach(GameObject g in objectsToHide) {
                g.SetActive(false);
            }
        }

        yield return new WaitForSeconds(waitTime);

        if (inUse) {
            if (trailRenderer != null) {
                trailRenderer.enabled = false;
            }

            ObjectPoolManager.DestroyPooled(gameObject);
            inUse = false;
            for (int i = 0; i < destroyJobs.Length; i++) {
                if (destroyJobs[i] != null) {
                    destroyJobs[i].Kill();
                }
                destroyJobs[i] = null;
            }
        }
    }

    #endregion Bullet
}
