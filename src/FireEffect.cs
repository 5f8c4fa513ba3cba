/*
 * Plays a hero's attacks. While StartEffect is active, Update fires the standard or special
 * descriptor once per period, picking between them by isSpecial. CastProjectiles spawns pooled
 * BulletTracers from an attack origin in a random or evenly spaced spread and casts them with the
 * authority flag. DoAreaEffect handles area specials: the authority finds nearby players and sends
 * each one's owner a HitCheck RPC, some after a delay through WaitThenHitCheck. The descriptors
 * come from SetStandardAttack and SetSpecialAttack, and a missing one only logs a warning.
 */
using UnityEngine;
using System.Collections;

public class FireEffect : MonoBehaviour 
{
  [SerializeField]private NetworkedPlayer shooter;
  [HideInInspector]private Transform standardAttackOrigin = null;
  [HideInInspector]private Transform specialAttackOrigin = null;

  public enum SpecialType
  {
    STANDARD,
    AREA_PROJECTILES,
    AREA_WAVE,
    SHIELD_CAPTAIN,
    SHIELD_LIMELIGHT,
    DRAIN_FABFEM, //a standard attack that applies the fabfem debuff
  }

  public enum LastingEffectType
  {
    NONE,
    BEEMAN,
    PHOENIX,
    ICECUBE,
    CANDYMAN,
    HEFT,
    CLOUDBURST,
    FABFEM,
    BUNNY,
  }

  [System.Serializable]
  public class StandardAttackDescriptor
  {
    public BulletTracer[] tracers;
    /// <summary>
    /// Seconds between shots; Update schedules the next shot this far ahead.
    /// </summary>
    public float period;
    public float stagger;//the delay between firing tracers in a multi tracer attack like beeman's combustible cobwebs
    public float spreadAngle;//the maximum angle the tracers will spread
    /// <summary>
    /// Below 2, one tracer fires with a random spread; 2 or more fire an evenly spaced fan.
    /// </summary>
    public int numProjectiles;
    public AudioClip sound;//audio clip to play when the attack is made
    /// <summary>
    /// Copied onto each tracer; for AREA_WAVE specials it is also the radius of the overlap sphere.
    /// </summary>
    public float range = Mathf.Infinity;
  }

  [System.Serializable]
  public class SpecialAttackDescriptor : StandardAttackDescriptor
  {
    public SpecialType specialType;
    public LastingEffectType lastingEffectType;
    public GameObject extraEffect;
    //whether or not the extra effect gets parented to the player
    public bool extraEffectFollowsPlayer = false;
    public float damage;
    public float duration;
    public float cooldown;
  }

  /// <summary>
  /// Passed to each tracer's Cast, and gates the overlap test and HitCheck RPCs in DoAreaEffect.
  /// </summary>
  public bool isAuthority;

  private bool isPlaying = false;
  private bool isSpecial = false;

  private StandardAttackDescriptor standardAttackDescriptor = null;
  private SpecialAttackDescriptor specialAttackDescriptor = null;

  //used for pacing the tracer shooting
  private float nextTracer = 0.0f;
  //which tracer to play next from the set in the attack descriptor. changes things like which hand beeman shoots from
  private int tracerInd = 0;

  public void SetAttackOrigins(Transform standard, Transform special)
  {
    standardAttackOrigin = standard;
    specialAttackOrigin = special;
  }

  public void StartSpecial()
  {
    isSpecial = true;
  }

  public void StopSpecial()
  {
    isSpecial = false;
  }


  public bool IsPlaying()
  {
    return isPlaying;
  }

  public void StartEffect()
  {
    isPlaying = true;
  }

  public void StopEffect()
  {
    isPlaying = false;
    // Resetting the timer to now lets a later StartEffect fire as soon as Time.time passes it,
    // instead of waiting out the old period.
    nextTracer = Time.time;
  }

  void Update()
  {
    if (isPlaying && Time.time > nextTracer)
    {
      // A missing descriptor warns once a second rather than every frame, since nextTracer is
      // pushed one second ahead.
      if ((standardAttackDescriptor == null && !isSpecial) || (specialAttackDescriptor == null && isSpecial))
      {
        nextTracer = Time.time + 1.0f;
        Debug.LogWarning("WARNING: FireEffect is missing a descriptor for the " + (isSpecial ? "special" : "standard") + " attack! Fix the relevant hero prefab.");
        return;
        
      }
      float period = isSpecial ? specialAttackDescriptor.period : standardAttackDescriptor.period;
      AudioClip sound = isSpecial ? specialAttackDescriptor.sound : standardAttackDescriptor.sound;
      GameObject extraEffect = isSpecial ? specialAttackDescriptor.extraEffect : null;

      // Only standard attacks and specials of type STANDARD or DRAIN_FABFEM shoot tracers here;
      // any other special fires nothing in this loop but still resets the timer and plays the
      // sound.
      if (isSpecial && ((specialAttackDescriptor.specialType == SpecialType.STANDARD) || 
          (specialAttackDescriptor.specialType == SpecialType.DRAIN_FABFEM) 
          ) || !isSpecial)
      {
        StandardAttackDescriptor attackDesc;
        if (isSpecial)
        {
          attackDesc = specialAttackDescriptor;
        }
        else
        {
          attackDesc = standardAttackDescriptor;
        }
        // CastProjectiles picks tracers with a modulo by the array length, so an empty array must
        // not reach it.
        if (attackDesc.tracers.Length > 0)
        {
          StartCoroutine(CastProjectiles(attackDesc, 
            isSpecial ? specialAttackDescriptor.lastingEffectType : LastingEffectType.NONE));

          // extraEffect is non-null only for specials, so specialAttackDescriptor is set whenever
          // the check below runs.
          if (extraEffect != null)
          {
            GameObject ee = ObjectPoolManager.CreatePooled(extraEffect, shooter.transform.position, shooter.transform.rotation);
            if (specialAttackDescriptor.extraEffectFollowsPlayer)
            {
              ee.transform.SetParent(transform);
            }
          }
        }

      }
      nextTracer = Time.time + period;

      if (sound != null)
      {
        AudioSource.PlayClipAtPoint(sound, transform.position);
      }
    }
  }

  IEnumerator CastProjectiles(StandardAttackDescriptor descriptor, LastingEffectType lastingEffectType = LastingEffectType.NONE)
  {
    // Direction always comes from this object's rotation; only the spawn position switches to an
    // attack origin.
    Transform origin = transform;
    Quaternion startRotation = transform.rotation;

    // For a full circle the heading is reversed, so the fan from -180 to +180 degrees is centred
    // behind the shooter and its ends face forward.
    if (descriptor.spreadAngle >= 360.0f)
    {
      startRotation = Quaternion.AngleAxis(180.0f, Vector3.up) * startRotation;
    }

    // A SpecialAttackDescriptor is also a StandardAttackDescriptor, so the type test picks the
    // origin, and this transform is used when that origin is unset.
    if (descriptor is SpecialAttackDescriptor && specialAttackOrigin != null)
    {
      origin = specialAttackOrigin;
    }
    else if (!(descriptor is SpecialAttackDescriptor) && standardAttackOrigin != null)
    {
      origin = standardAttackOrigin;
    }

    if (descriptor.numProjectiles < 2)
    {
      // tracerInd carries over between calls, so two tracers alternate 0, 1, 0, 1; the yaw is
      // random within half the spread either way, ±10 degrees for a 20-degree spread.
      BulletTracer tracer = descriptor.tracers[tracerInd%descriptor.tracers.Length];
      tracerInd = (tracerInd + 1)%descriptor.tracers.Length;
      GameObject newTracer = ObjectPoolManager.CreatePooled(tracer.gameObject, origin.position, startRotation 
        * Quaternion.Euler(0.0f, Random.Range(-1.0f, 1.0f)*descriptor.spreadAngle/2.0f, 0.0f));
      BulletTracer bt = newTracer.GetComponent<BulletTracer>();
      if (bt != null)
      {
        // Init runs first, then the shooter, effect and range are set, and Cast comes last.
        bt.Init();
        bt.shooter = shooter;
        bt.lastingEffect = lastingEffectType;
        bt.range = descriptor.range;
        bt.Cast(isAuthority);
      }
    }
    else
    {

      for (int i = 0; i < descriptor.numProjectiles; i++)
      {

        BulletTracer tracer = descriptor.tracers[i%descriptor.tracers.Length];

        // Evenly spaced yaw: with 3 projectiles and a 30-degree spread, i = 0, 1, 2 give (0 -
        // 0.5)·30 = -15, then 0 and +15 degrees. numProjectiles is at least 2 here, so the divisor
        // is never zero.
        GameObject newTracer = ObjectPoolManager.CreatePooled(tracer.gameObject, origin.position, startRotation 
          * Quaternion.Euler(0.0f, ((float)i/(float)(descriptor.numProjectiles - 1) - 0.5f)*descriptor.spreadAngle, 0.0f));
        BulletTracer bt = newTracer.GetComponent<BulletTracer>();
        if (bt != null)
        {
          bt.Init();
          bt.shooter = shooter;
          bt.lastingEffect = lastingEffectType;
          bt.range = descriptor.range;
          bt.Cast(isAuthority);
        }
        // With a stagger the coroutine waits after each tracer, the last one included; with none,
        // the whole fan spawns in one frame.
        if (descriptor.stagger > 0.0f)
        {
          yield return new WaitForSeconds(descriptor.stagger);
        }
      }
    }
  }

  public void DoAreaEffect()
  {
    if (specialAttackDescriptor == null)
    {
      return;
    }
    switch (specialAttackDescriptor.specialType)
    {
      //bunch of projectiles going off in random directions, POW POW POW
    case SpecialType.AREA_PROJECTILES:
      if (specialAttackDescriptor.tracers.Length > 0)
      {
        StartCoroutine(CastProjectiles(specialAttackDescriptor, specialAttackDescriptor.lastingEffectType));
      }
      if (specialAttackDescriptor.extraEffect != null)
      {
        GameObject ee = ObjectPoolManager.CreatePooled(specialAttackDescriptor.extraEffect, shooter.transform.position, shooter.transform.rotation);
        if (specialAttackDescriptor.extraEffectFollowsPlayer)
        {
          ee.transform.SetParent(transform);
        }
      }
      break;
      //standard shockwave effect, hurt things within range with an effect if we are the authority
    case SpecialType.AREA_WAVE:
      // A bunny wave skips the effect here; it is spawned further down only when the authority
      // hits nobody.
      if (specialAttackDescriptor.extraEffect != null && specialAttackDescriptor.lastingEffectType != LastingEffectType.BUNNY)
      {
        GameObject ee = ObjectPoolManager.CreatePooled(specialAttackDescriptor.extraEffect, shooter.transform.position, shooter.transform.rotation);
        if (specialAttackDescriptor.extraEffectFollowsPlayer)
        {
          ee.transform.SetParent(transform);
        }
      }

      if (isAuthority)
      {
        // A player can own several colliders, so hitPlayers keeps one hit per player, and the
        // shooter is skipped.
        Collider[] cols = Physics.OverlapSphere(shooter.transform.position, specialAttackDescriptor.range, 1 << LayerMask.NameToLayer("Players"));

        //a list of all the players we've hit. may include shield members if this is a shield
        System.Collections.Generic.List<NetworkedPlayer> hitPlayers = 
          new System.Collections.Generic.List<NetworkedPlayer>();

        foreach (Collider c in cols)
        {
          NetworkedPlayer p = c.gameObject.GetComponentInParent<NetworkedPlayer>();
          if (p == null || p == shooter || hitPlayers.Contains(p))
          {
            continue;
          }

          // Bunny sends a zero-damage HitCheck carrying the bunny effect at once, then the
          // descriptor's damage with no effect one second later.
          if (specialAttackDescriptor.lastingEffectType == LastingEffectType.BUNNY)
          {
            p.photonView.RPC("HitCheck", p.photonView.owner, 0.0f, 
                             p.transform.position, shooter.photonView.viewID, (double)0.0f, PhotonNetwork.time, (int)LastingEffectType.BUNNY);

            StartCoroutine(WaitThenHitCheck(p, specialAttackDescriptor.damage, LastingEffectType.NONE, 1.0f));
          }
          else if (specialAttackDescriptor.lastingEffectType == LastingEffectType.CANDYMAN)
          {
            // Candyman and heft deal their damage with their effect after 0.5 s and 0.25 s; any
            // other type hits at once.
            StartCoroutine(WaitThenHitCheck(p, specialAttackDescriptor.damage, LastingEffectType.CANDYMAN, 0.5f));
          }
          else if (specialAttackDescriptor.lastingEffectType == LastingEffectType.HEFT)
          {
            StartCoroutine(WaitThenHitCheck(p, specialAttackDescriptor.damage, LastingEffectType.HEFT, 0.25f));
          }
          else
          {
            // The RPC goes only to the owner of the hit player's view, with the damage, that
            // player's position, the shooter's view ID, 0.0, the current network time and the
            // effect as an int.
            p.photonView.RPC("HitCheck", p.photonView.owner, specialAttackDescriptor.damage, 
                             p.transform.position, shooter.photonView.viewID, (double)0.0f, PhotonNetwork.time, 
                             (int)specialAttackDescriptor.lastingEffectType);
          }


          hitPlayers.Add(p);
        }

        if (hitPlayers.Count == 0 && specialAttackDescriptor.lastingEffectType == LastingEffectType.BUNNY && specialAttackDescriptor.extraEffect != null)
        {
          //we didnt hit anything, so play the extra effect on its own

          GameObject ee = ObjectPoolManager.CreatePooled(specialAttackDescriptor.extraEffect, shooter.transform.position, shooter.transform.rotation);
          if (specialAttackDescriptor.extraEffectFollowsPlayer)
          {
            ee.transform.SetParent(transform);
          }
        }

        hitPlayers.Clear();
        // Flushes the queued RPCs now instead of at the next regular send.
        PhotonNetwork.SendOutgoingCommands();
      }
      break;
    default:
      break;
    }
    // The sound plays for every special type, including those the switch passes over.
    if (specialAttackDescriptor.sound != null)
    {
      AudioSource.PlayClipAtPoint(specialAttackDescriptor.sound, transform.position);
    }
  }

  IEnumerator WaitThenHitCheck(NetworkedPlayer p, float damage, LastingEffectType lastingEffectType, float waitTime)
  {
    yield return new WaitForSeconds(waitTime);
    // Unity's null check also catches a player destroyed during the wait, and the flush runs
    // either way.
    if (p != null)
    {
      p.photonView.RPC("HitCheck", p.photonView.owner, damage, 
                       p.transform.position, shooter.photonView.viewID, (double)0.0f, PhotonNetwork.time, (int)lastingEffectType);
    }
    PhotonNetwork.SendOutgoingCommands();
  }

  /// <summary>
  /// Update fires nothing until this is set; SetSpecialAttack plays the same role for specials and
  /// for DoAreaEffect.
  /// </summary>
  public void SetStandardAttack(StandardAttackDescriptor descriptor)
  {
    standardAttackDescriptor = descriptor;
  }

  public void SetSpecialAttack(SpecialAttackDescriptor descriptor)
  {
    specialAttackDescriptor = descriptor;
  }
}
