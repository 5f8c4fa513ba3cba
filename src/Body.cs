/*
 * Hero body prefabs from Resources/Prefabs/Heroes. Static helpers create one by id or at random,
 * fill the selection carousel, read back the chosen id from PlayerPrefs and log rough
 * damage-per-second figures. An instance hands out its attack descriptors and fades every child
 * mesh between white and cyan, one fade coroutine at a time. It also plays alternating footstep
 * sounds for the surface under its legs pivot.
 */
using UnityEngine;
using System.Collections;

public class Body : BodyPart {
    [SerializeField] private FireEffect.StandardAttackDescriptor standardAttack;
    [SerializeField] private FireEffect.SpecialAttackDescriptor specialAttack;
    [SerializeField] public Transform standardAttackTransform;
    [SerializeField] public Transform specialAttackTransform;
    /// <summary>
    /// Create writes this to the Animator's "character" integer; the inspector limits it to 0
    /// through 7.
    /// </summary>
    [SerializeField, Range(0, 7)] private int animationCharacterType;
    [SerializeField] public Color topGibsColor;
    [SerializeField] public Color middleGibsColor;
    [SerializeField] public Color bottomGibsColor;

    public Transform headPivot;
    public Transform bodyPivot;
    public Transform legsPivot;

    /// <summary>
    /// Set by Blueify and cleared by UnBlueify, so each of them starts a fade only when the colour
    /// state actually changes.
    /// </summary>
    private bool isBlue;

    /// <summary>
    /// Flipped after every footstep and passed to the sound lookup, so consecutive steps alternate
    /// between its two cases.
    /// </summary>
    private bool stepTick = false;

    #region Body

    /// <summary>
    /// Logs two tables, one row per hero prefab, with the id cut to six characters. Standard DPS is
    /// shots per second times projectiles times the first tracer's damage: period 0.5, 3
    /// projectiles and damage 0.1 give 2 × 3 × 0.1 = 0.6.
    /// </summary>
    public static void PrintDPS() {
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(Body));
        Debug.Log("Standard DPS values:");
        foreach (Body b in objs) {
            float val = (1f / b.standardAttack.period) * b.standardAttack.numProjectiles * b.standardAttack.tracers[0].damage;
            Debug.Log("\t" + (b.id.Length < 6 ? b.id : b.id.Substring(0, 6)) + "...\t\t\t|||\t" + val);
        }

        Debug.Log("Special DPS values:");
        foreach (Body b in objs) {
            float totalDamage = 0f;
            float totalTime = 0f;
            float val = 0f;
            float effectiveProjectiles = 0f;
            float lastingDuration = 0f;
            float dps = 0f;

            switch (b.specialAttack.lastingEffectType) {
                case FireEffect.LastingEffectType.BEEMAN:
                    dps = NetworkedPlayer.dps_beeman;
                    lastingDuration = NetworkedPlayer.lastingDuration_beeman;
                    break;
                case FireEffect.LastingEffectType.PHOENIX:
                    dps = NetworkedPlayer.dps_phoenix;
                    lastingDuration = NetworkedPlayer.lastingDuration_phoenix;
                    break;
                default: break;
            }

            // Each special case simulates one hour. A full cycle is added per cooldown while the
            // running time is below 3600, so ceil(3600 / cooldown) cycles count (cooldown 7 gives
            // 515), and the total is divided by 3600. The lasting-effect damage chosen above is
            // added per cycle only in the two area cases.
            switch (b.specialAttack.specialType) {
                case FireEffect.SpecialType.STANDARD:
                    // Scales projectiles to how many fall inside a 30 degree cone, treating a zero
                    // spread as 30: 10 projectiles over 60 degrees count as 5. Each cycle then
                    // fires duration / period volleys.
                    effectiveProjectiles = ((b.specialAttack.numProjectiles / (b.specialAttack.spreadAngle != 0f ? b.specialAttack.spreadAngle : 30f)) * 30f);
                    while (totalTime < 3600f) {
                        totalDamage += ((b.specialAttack.duration / b.specialAttack.period) * effectiveProjectiles * b.specialAttack.tracers[0].damage);
                        totalTime += b.specialAttack.cooldown;
                    }
                    val = totalDamage / 3600f;
                    Debug.Log("\t" + (b.id.Length < 6 ? b.id : b.id.Substring(0, 6)) + "...\t\t\t|||\t" + val);
                    break;
                case FireEffect.SpecialType.AREA_PROJECTILES:
                    effectiveProjectiles = ((b.specialAttack.numProjectiles / b.specialAttack.spreadAngle) * 30f);
                    while (totalTime < 3600f) {
                        totalDamage += (effectiveProjectiles * b.specialAttack.tracers[0].damage);
                        totalDamage += (dps * lastingDuration);
                        totalTime += b.specialAttack.cooldown;
                    }
                    val = totalDamage / 3600f;
                    Debug.Log("\t" + (b.id.Length < 6 ? b.id : b.id.Substring(0, 6)) + "...\t\t\t|||\t" + val);
                    break;
                case FireEffect.SpecialType.AREA_WAVE:
                    while (totalTime < 3600f) {
                        totalDamage += b.specialAttack.damage;
                        totalDamage += (dps * lastingDuration);
                        totalTime += b.specialAttack.cooldown;
                    }
                    val = totalDamage / 3600f;
                    Debug.Log("\t" + (b.id.Length < 6 ? b.id : b.id.Substring(0, 6)) + "...\t\t\t|||\t" + val);
                    break;
                default:
                    Debug.Log("\t" + (b.id.Length < 6 ? b.id : b.id.Substring(0, 6)) + "...\t\t\t|||\tN/A");
                    break;
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Refuses locked parts; otherwise stores the id under "selectedBody", which SelectedBodyId
    /// reads back.
    /// </summary>
    public override bool Select() {
        if (!unlocked) {
            return false;
        }
        PlayerPrefs.SetString("selectedBody", id);
        return true;
    }

    /// <summary>
    /// StopAllCoroutines cancels any fade still running on this component, so an unfinished
    /// UnBlueify fade cannot keep writing white over the new cyan fade.
    /// </summary>
    public void Blueify(float overTime) {
        if(!isBlue) {
            StopAllCoroutines();
            StartCoroutine(BlueifyOverTime(overTime));
            isBlue = true;
        }
    }
    /// <summary>
    /// A non-positive time recolours at once. Otherwise t rises by deltaTime / time each frame, so
    /// time 0.5 reaches 1 after about half a second. The loop's last lerp used a t below 1, so the
    /// final pass sets exact cyan. Null checks skip renderers destroyed mid-fade.
    /// </summary>
    private IEnumerator BlueifyOverTime(float time) {
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

        if (time <= 0f) {
            foreach (MeshRenderer r in meshRenderers) {
                r.material.color = Color.cyan;
            }
            yield break;
        }

        float t = 0f;
        float delta = 1f / time;
        while(t < 1f) {
            foreach (MeshRenderer r in meshRenderers) {
                if (r != null) {
                    r.material.color = Color.Lerp(Color.white, Color.cyan, t);
                }
            }

            t += Time.deltaTime * delta;
            yield return new WaitForEndOfFrame();
        }
        foreach (MeshRenderer r in meshRenderers) {
            if (r != null) {
                r.material.color = Color.cyan;
            }
        }
    }

    public void ResumeAnimations() {
        NetworkedPlayer player = GetComponentInParent<NetworkedPlayer>();
        if (player != null) {
            player.ResumeAnimations();
        }
    }

    /// <summary>
    /// Mirror of Blueify: acts only while blue, and cancels a running cyan fade first.
    /// </summary>
    public void UnBlueify(float overTime) {
        if(isBlue) {
            StopAllCoroutines();
            StartCoroutine(UnBlueifyOverTime(overTime));
            isBlue = false;
        }
    }
    private IEnumerator UnBlueifyOverTime(float time) {
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

        if (time <= 0f) {
            foreach (MeshRenderer r in meshRenderers) {
                r.material.color = Color.white;
            }
            yield break;
        }

        float t = 0f;
        float delta = 1f / time;
        while(t < 1f) {
            foreach (MeshRenderer r in meshRenderers) {
                if (r != null) {
                    r.material.color = Color.Lerp(Color.cyan, Color.white, t);
                }
            }

            t += Time.deltaTime * delta;
            yield return new WaitForEndOfFrame();
        }
        foreach (MeshRenderer r in meshRenderers) {
            if (r != null) {
                r.material.color = Color.white;
            }
        }
    }

    public static string SelectedBodyId() {
        if (PlayerPrefs.HasKey("selectedBody")) {
            return PlayerPrefs.GetString("selectedBody");
        }
        return GameController.defaultBodyId;
    }

    /// <summary>
    /// A null or empty id clones a random prefab chosen from every loaded Body, unlisted ones
    /// included. Otherwise the first prefab whose id matches is cloned, so a non-empty id is
    /// expected to match one. The clone is renamed "Body", and its Animator, if it has one, gets
    /// animationCharacterType.
    /// </summary>
    public static Body Create(string id) {
        Body p = null;
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(Body));
        if (string.IsNullOrEmpty(id)) {
            p = Instantiate(objs[Random.Range(0, objs.Length)]) as Body;
        } else {
            foreach (Body b in objs) {
                if (b.id == id) {
                    p = Instantiate(b);
                    break;
                }
            }
        }
        Resources.UnloadUnusedAssets();
        p.name = "Body";

        Animator anim = p.GetComponent<Animator>();
        if (anim != null) {
            anim.SetInteger("character", p.animationCharacterType);
        }

        return p;
    }
    /// <summary>
    /// Clones each prefab not marked unlisted and hands the clone to the carousel, which dims it
    /// when it is locked.
    /// </summary>
    public static void PopulateScrollView(Carousel c) {
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(Body));
        foreach (Body b in objs) {
            if (!b.unlisted) {
                Body bb = Instantiate(b);
                c.AddEntry(bb);
            }
        }
    }

    /// <summary>
    /// Tests a sphere of radius 0.1 at the legs pivot against physics layer 15 only (bitmask 1
    /// &lt;&lt; 15). The first overlapping collider's FootstepZone sets the surface; with no
    /// overlap or no zone, the default surface stays.
    /// </summary>
    public void PlayFootStep() {
        SurfaceType type = FootstepZone.defaultSurface;
        Collider[] surfaces = Physics.OverlapSphere(legsPivot.transform.position, 0.1f, 1 << 15);
        if (surfaces.Length > 0) {
            FootstepZone f = surfaces[0].gameObject.GetComponent<FootstepZone>();
            if (f != null) {
                type = f.surfaceType;
            }
        }

        SoundManager.PlaySoundAt(FootstepZone.SurfaceToGameSound(type, stepTick), transform.position, 0.4f);
        stepTick = !stepTick;
    }

    public FireEffect.StandardAttackDescriptor StandardAttack() {
        return standardAttack;
    }

    public FireEffect.SpecialAttackDescriptor SpecialAttack() {
        return specialAttack;
    }

    #endregion Body
}
