/*
 * Drives one networked arena player under Photon. The owning client reads keyboard and controller
 * input and runs movement, collision, damage, lasting effects and health regeneration, then
 * broadcasts the results as RPCs. Every other client replays the owner's position and rotation
 * from two timelines and mirrors the effects. Spawning is a handshake: the owner asks the master
 * client's Arena for a spawn, the SetSpawn RPC carries a point back, and Spawn telefrags
 * overlapping players and announces SpawnRPC, with GuaranteeSpawn as a two-second fallback. Hits
 * arrive through HitCheck on the owner, which calls Die for all clients, while health and shield
 * reach others through OnPhotonSerializeView.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using MatchState = MatchManager.MatchState;

/// <summary>
/// Several members are virtual, and several branches change behaviour when this instance is an
/// AIPlayer.
/// </summary>
public class NetworkedPlayer : Photon.PunBehaviour
{
    /// <summary>
    /// Shield is divided by this to scale shield-hit particles and volume, so shield 0.5 gives 100
    /// particles at half volume.
    /// </summary>
    public const float maxShield = 1.0f;
    /// <summary>
    /// Health added per regen step; InputMovement also uses this same value as the gap in seconds
    /// between aim ticks that set nextFire.
    /// </summary>
    private const float healthRegenIncrement = 0.15f;
    /// <summary>
    /// Units per second that the aim indicator's localScale moves toward its full scale.
    /// </summary>
    private const float aimIndicatorScaleSpeed = 10.0f;
    /// <summary>
    /// PhotonNetwork.Instantiate loads this prefab by path from a Resources folder, so the asset
    /// has to stay at this path.
    /// </summary>
    private const string prefabPath = "Prefabs/NetworkedPlayer";

    /// <summary>
    /// The owner schedules each new position and rotation sample this many seconds ahead on the
    /// timelines, and also reads its own timeline at this offset when planning the next move.
    /// </summary>
    protected const double inputDelay = 0.2;
    /// <summary>
    /// Minimum seconds between the owner's movement broadcasts in InputMovement, and between
    /// animation triggers in AnimTransition.
    /// </summary>
    protected const double tickRate = 0.1;
    /// <summary>
    /// For this long after the last aim tick, the rotation blend in InputMovement weights the aim
    /// direction at 0.9.
    /// </summary>
    protected const float aimSmoothTime = 0.5f;

    /// <summary>
    /// Recursion cap for ResolveCollision; after four rejected slide positions it returns the start
    /// position and false.
    /// </summary>
    private const int maxAttempts = 4;

    /// <summary>
    /// Written by the owner and mirrored to other clients by OnPhotonSerializeView; while it is
    /// above zero, HitCheck takes damage from it instead of health.
    /// </summary>
    public float shield = 0.0f;
    /// <summary>
    /// RegenHealth caps this at 1, and HitCheck and DoLastingEffects set it to 0 on death.
    /// </summary>
    public float health = 1.0f;

    public WeaponType weaponType = WeaponType.NORMAL;

    /// <summary>
    /// Each value maps to one Animator trigger in AnimTransition; WALK_FORWARD_SHOOT and
    /// WALK_BACKWARD_SHOOT share the same walk trigger.
    /// </summary>
    protected enum AnimationState { IDLE, IDLE_SHOOT, WALK_LEFT_SHOOT, WALK_RIGHT_SHOOT, WALK_FORWARD_SHOOT, WALK_BACKWARD_SHOOT, RUN }

    /// <summary>
    /// Seconds after the last hit before the first regen step may happen.
    /// </summary>
    private float initialRegenWait = 4.0f;
    /// <summary>
    /// Base spacing between later regen steps; each step already taken shortens the next gap by 20%
    /// of this base (see RegenHealth).
    /// </summary>
    private float regenWait = 2.5f;
    /// <summary>
    /// Time.time of the last health hit or lasting-effect damage tick; all regen timing is measured
    /// from it.
    /// </summary>
    private float lastHitTime = 0.0f;
    /// <summary>
    /// Regen steps taken since the last hit; a hit resets it, and so does health reaching the cap.
    /// </summary>
    private int regenCount = 0;

    [SerializeField]
    private GameObject spawnEffect;

    [SerializeField]
    private ParticleSystem shieldParticles;

    [SerializeField]
    private ParticleSystem healthParticles;

    [SerializeField]
    private GameObject gibsObject;

    [SerializeField]
    private GameObject aimIndicator;

    [SerializeField]
    private AudioClip startSound;

    [SerializeField]
    private AudioClip stopSound;

    [SerializeField]
    private Animation anim;

    [SerializeField]
    protected SphereCollider sphereCollider;

    [SerializeField]
    protected FireEffect fireEffect;

    [SerializeField]
    private HealthBar healthBar;

    [SerializeField]
    protected float walkSpeed = 1.5f;
    [SerializeField]
    protected float runSpeed = 3.0f;

    [SerializeField]
    private GameObject beeEffect;
    [SerializeField]
    private GameObject phoenixEffect;
    [SerializeField]
    private GameObject iceCubeEffect;

    [SerializeField]
    private GameObject candyManEffect;
    [SerializeField]
    private GameObject heftEffect;
    [SerializeField]
    private GameObject cloudBurstEffect;

    [SerializeField]
    private GameObject limelightEffect;
    [SerializeField]
    private GameObject captainEffect;

    [SerializeField]
    private GameObject fabFemmeEffect_main;
    [SerializeField]
    private GameObject fabFemmeEffect_drain;

    [SerializeField]
    private BunnyEffect bunnyEffect;

    /// <summary>
    /// Full scale is cached in Create, and the hidden scale keeps its x and y but has zero depth,
    /// so the indicator grows outward when aiming.
    /// </summary>
    private Vector3 aimIndicatorFullScale;
    private Vector3 aimIndicatorHiddenScale;

    [SerializeField]
    private string attackAnim = string.Empty;

    [SerializeField]
    private string drawAnim = string.Empty;

    [SerializeField]
    private string walkAnim = string.Empty;

    /// <summary>
    /// Create clears this only on the instance it spawned; copies that other clients receive keep
    /// it true.
    /// </summary>
    protected bool isNew = true;
    /// <summary>
    /// Gates Update, specials and damage. Spawn sets it on the owner, SpawnRPC sets it on other
    /// clients, and Die clears it everywhere.
    /// </summary>
    public bool isAlive = false;

    /// <summary>
    /// Smoothed horizontal movement per frame, eased toward the raw frame delta in PosePlayer and
    /// used to pick the leg direction.
    /// </summary>
    protected Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// Position samples keyed by time relative to now. The owner writes samples ahead in time, and
    /// every client reads time 0 to place the player.
    /// </summary>
    protected Timeline<Vector3> positionTimeline;
    /// <summary>
    /// Body-pivot rotation samples, written and read the same way as positionTimeline.
    /// </summary>
    protected Timeline<Quaternion> rotationTimeline;

    protected Body body;
    protected Head head;

    /// <summary>
    /// The player this client created through Create; tutorial damage rules and regen exemptions
    /// compare against it.
    /// </summary>
    public static NetworkedPlayer myPlayer;

    /// <summary>
    /// WaitThenResetWeapon compares this with the id it was started with, so an expiry only resets
    /// the weapon when no later pickup has replaced it.
    /// </summary>
    private int applyPickupId;
    /// <summary>
    /// True from TrySpecial until ClearSpecialCooldown finishes; Die and Spawn also clear it.
    /// </summary>
    private bool specialCoolingDown;

    /// <summary>
    /// Last state sent to the Animator, so AnimTransition can skip repeated triggers.
    /// </summary>
    private AnimationState animationState;

    /// <summary>
    /// Position at the end of the previous PosePlayer, which gives the per-frame movement delta.
    /// </summary>
    protected Vector3 lastPos;
    /// <summary>
    /// Direction the legs pivot turns toward each frame.
    /// </summary>
    protected Vector3 targetLegDirection;

    /// <summary>
    /// Time.time of the last animation trigger; further triggers are throttled by tickRate.
    /// </summary>
    private float lastStateChange;

    /// <summary>
    /// Earliest Time.time at which the next aim tick may restart lastAim.
    /// </summary>
    protected float nextFire;
    /// <summary>
    /// Time.time of the last movement broadcast in InputMovement.
    /// </summary>
    protected float lastUpdate;
    /// <summary>
    /// Start of the aimSmoothTime window used by the rotation blend.
    /// </summary>
    protected float lastAim;

    /// <summary>
    /// One damage-over-time or slow applied by one shooter. Entries are unique per effect type and
    /// shooter id, and timeRemaining is counted down by DoLastingEffects on the owner.
    /// </summary>
    public class LastingEffect
    {
        public FireEffect.LastingEffectType effectType;
        public int shooterId;
        public float timeRemaining;
    };

    /// <summary>
    /// Every client keeps this list in step through the ApplyLastingEffect, RemoveLastingEffect and
    /// ClearLastingEffects RPCs, but only the owner ticks it down and deals damage from it.
    /// </summary>
    private List<LastingEffect> activeLastingEffects = new List<LastingEffect>();

    /// <summary>
    /// Static and shared by all players: seconds each bee, phoenix or ice-cube entry lasts after
    /// its most recent refresh.
    /// </summary>
    public static float lastingDuration_beeman = 6.0f;
    public static float lastingDuration_phoenix = 3.0f;
    public static float lastingDuration_icecube = 6.0f;

    /// <summary>
    /// Health lost per second for each active entry, so bees from two different shooters drain 0.1
    /// per second together; a full six-second bee entry removes 0.3 health.
    /// </summary>
    public static float dps_beeman = 0.05f;
    public static float dps_phoenix = 0.13f;

    /// <summary>
    /// Multiplied into speedMultiplier once per live ice-cube entry, so one entry halves speed and
    /// two quarter it.
    /// </summary>
    public static float speedmul_icecube = 0.5f;

    /// <summary>
    /// Spawn point index delivered by SetSpawn, where -1 means none is pending. Spawn consumes it,
    /// and GuaranteeSpawn reads -1 after its wait as no answer.
    /// </summary>
    private int nextSpawnIndex = -1;
    /// <summary>
    /// Last chosen spawn position with y forced to 0; OnPhotonPlayerConnected also resends it to
    /// players who join later.
    /// </summary>
    private Vector3 nextSpawnPosition = Vector3.zero;
    private Quaternion nextSpawnRotation = Quaternion.identity;

    /// <summary>
    /// Owner-side record of the running special shield. HitCheck reads it to ignore hits and
    /// GiveHealth reads it to allow drain healing; on other clients it stays STANDARD.
    /// </summary>
    private FireEffect.SpecialType activeShieldEffect = FireEffect.SpecialType.STANDARD;

    /// <summary>
    /// Pending audio fade jobs, one list per effect. They are killed before the effect replays so
    /// an old fade cannot silence the new sound, and a new fade is queued only while the list is
    /// empty.
    /// </summary>
    private List<Job> beeAudioJobs = new List<Job>();
    private List<Job> phoenixAudioJobs = new List<Job>();
    private List<Job> iceCubeAudioJobs = new List<Job>();
    private List<Job> fabFemmeAudioJobs = new List<Job>();
    private List<Job> limeLightAudioJobs = new List<Job>();
    private List<Job> captainAudioJobs = new List<Job>();

    /// <summary>
    /// Reset to 1 every frame by DoLastingEffects and applied to the owner's move distance.
    /// </summary>
    protected float speedMultiplier = 1.0f;

    private Vector3 delayedFire = Vector3.zero;

    /// <summary>
    /// Latest move and aim directions from InputMovement, blended by CameraOffset; moveOffset can
    /// be longer than 1 when keys and stick push together.
    /// </summary>
    private Vector3 moveOffset = Vector3.zero;
    private Vector3 attackOffset = Vector3.zero;

    /// <summary>
    /// World distance that the camera offset reaches for a unit aim direction.
    /// </summary>
    [SerializeField]
    private float maxCameraOffset = 5.0f;

    /// <summary>
    /// Meant to run on the client that will own the player. It instantiates over the network at y
    /// -100 and marks the fire effect as the authority. As owner it asks the master client for a
    /// spawn and claims myPlayer. It then sends SetUpPlayer buffered, so clients that join later
    /// also build the selected body.
    /// </summary>
    public static NetworkedPlayer Create()
    {
        GameObject player = PhotonNetwork.Instantiate(prefabPath, new Vector3(0.0f, -100.0f, 0.0f), Quaternion.identity, 0);
        NetworkedPlayer playerComponent = player.GetComponent<NetworkedPlayer>();
        playerComponent.isNew = false;
        playerComponent.isAlive = false;
        playerComponent.fireEffect.isAuthority = true;
        playerComponent.aimIndicatorFullScale = playerComponent.aimIndicator.transform.localScale;
        playerComponent.aimIndicatorHiddenScale = new Vector3(playerComponent.aimIndicatorFullScale.x, playerComponent.aimIndicatorFullScale.y, 0.0f);

        if (playerComponent.photonView.isMine)
        {
            Arena.Current().photonView.RPC("RequestSpawn", PhotonTargets.MasterClient, playerComponent.photonView.viewID);
            myPlayer = playerComponent;
        }

        playerComponent.photonView.RPC("SetUpPlayer", PhotonTargets.AllBuffered, Body.SelectedBodyId());
        // Flushes the queued RPCs now rather than waiting for the next send cycle.
        PhotonNetwork.SendOutgoingCommands();

        return playerComponent;
    }

    /// <summary>
    /// Keeps the player across scene loads and seeds both timelines with identical samples at -1
    /// and 0 holding the current transform. On the owning client it also points the camera follow
    /// target at this player.
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        positionTimeline = new Timeline<Vector3>();
        positionTimeline.Set(-1.0, transform.position);
        positionTimeline.Set(0.0, transform.position);

        rotationTimeline = new Timeline<Quaternion>();
        rotationTimeline.Set(-1.0, transform.rotation);
        rotationTimeline.Set(0.0, transform.rotation);

        if(photonView.isMine)
        {
            GameObject.Find("MainCameraTarget").GetComponent<FollowPlayer>().SetPlayer(this);
        }
    }

    /// <summary>
    /// Every copy of the player, owned or not, starts the owner-presence poll.
    /// </summary>
    void Start()
    {
        StartCoroutine(OrphanCheck());
    }

    /// <summary>
    /// Every three seconds, checks that this view's owner is still in PhotonNetwork.playerList.
    /// Once the view, its owner or the owner's entry is gone, the loop ends and the player is
    /// hidden rather than destroyed.
    /// </summary>
    System.Collections.IEnumerator OrphanCheck()
    {
        while (true)
        {
            if (photonView == null || photonView.owner == null)
            {
                break;
            }

            bool playerExists = false;
            foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList)
            {
                if (photonPlayer == photonView.owner)
                {
                    playerExists = true;
                    break;
                }
            }

            if (!playerExists)
            {
                break;
            }

            yield return new WaitForSeconds(3.0f);
        }

        Hide();
    }

    /// <summary>
    /// Buffered RPC, so it runs on every client, including ones that join later. It builds the body
    /// for the given id under this transform and reparents the fire effect under the body pivot,
    /// loading its standard and special attack descriptors. It hides a player that has not spawned
    /// yet and refreshes the scoreboard when a UIManager exists.
    /// </summary>
    [PunRPC]
    protected void SetUpPlayer( string bodyId )
    {
        body = Body.Create(bodyId);
        body.transform.position = transform.position;
        body.transform.parent = transform;

        fireEffect.transform.parent = body.bodyPivot;
        fireEffect.SetStandardAttack(body.StandardAttack());
        fireEffect.SetSpecialAttack(body.SpecialAttack());

        if (isAlive == false)
        {
            Hide();
        }

        if(UIManager.Instance() != null)
        {
            UIManager.Instance().RefreshPlayerList(MatchManager.Instance().ScoresList());
        }

        if(body != null)
        {
            fireEffect.SetAttackOrigins( body.standardAttackTransform, body.specialAttackTransform );
        }
    }

    public Body GetBody()
    {
        return body;
    }

    /// <summary>
    /// Runs on every copy of this player on every client. An alive player sends its spawn pose and
    /// weapon type straight to the newcomer, because SpawnRPC and SetWeaponType are sent without
    /// buffering.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if(isAlive == true)
        {
            photonView.RPC("SpawnRPC", newPlayer, nextSpawnPosition, nextSpawnRotation);
            photonView.RPC("SetWeaponType", newPlayer, (int)weaponType);

            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// Resets every locally owned NetworkedPlayer in the scene, not just myPlayer: full health, no
    /// shield, no special cooldown, the normal weapon for all clients, and no pickup icons on the
    /// health bar.
    /// </summary>
    public static void ResetMyPlayers()
    {
        NetworkedPlayer[] playerComponents = FindObjectsOfType<NetworkedPlayer>();
        foreach(NetworkedPlayer npComponent in playerComponents)
        {
            if(npComponent.photonView.isMine)
            {
                npComponent.health = 1.0f;
                npComponent.shield = 0.0f;

                npComponent.specialCoolingDown = false;

                npComponent.photonView.RPC("SetWeaponType", PhotonTargets.All, (int)WeaponType.NORMAL);
                npComponent.healthBar.HideAllPickups();

                PhotonNetwork.SendOutgoingCommands();
            }
        }
    }

    /// <summary>
    /// Only coins are handled; any other type only logs a warning. The owner's client adds one to
    /// NumCoins in PlayerPrefs, starting it at 1 when the key is absent, and refreshes the coin UI.
    /// The coin sound plays on every receiving client.
    /// </summary>
    [PunRPC]
    protected void ApplyPickup( int pickupType )
    {
        PickupType type = (PickupType)pickupType;
        if(type != PickupType.COIN)
        {
            Debug.LogWarning("SHOULDN'T HAVE ANY PICKUPS THAT AREN'T OF TYPE COIN!!!");
        }
        else
        {
            if (photonView.isMine)
            {
                if(PlayerPrefs.HasKey("NumCoins") == true)
                {
                    PlayerPrefs.SetInt("NumCoins", PlayerPrefs.GetInt("NumCoins") + 1);
                }
                else
                {
                    PlayerPrefs.SetInt("NumCoins", 1);
                }

                if(UIManager.Instance() != null)
                {
                    UIManager.Instance().UpdateCoinCount();
                }
            }
        }

        SoundManager.PlaySoundAt(GameSound.Menu_Coin_Ching, transform.position, 1.0f);
    }

    /// <summary>
    /// Returns -1 when the special is cooling down, the body or its special descriptor is missing,
    /// or the player is dead. Otherwise it broadcasts DoSpecial, starts the cooldown and returns
    /// its length in seconds.
    /// </summary>
    public float TrySpecial()
    {
        if(specialCoolingDown == true || body == null || body.SpecialAttack() == null || isAlive == false)
        {
            return -1.0f;
        }

        photonView.RPC("DoSpecial", PhotonTargets.All);
        specialCoolingDown = true;
        StartCoroutine(ClearSpecialCooldown(body.SpecialAttack().cooldown));

        return body.SpecialAttack().cooldown;
    }

    /// <summary>
    /// Polls every frame instead of waiting once, so death ends the cooldown early; the flag is
    /// cleared in both cases.
    /// </summary>
    System.Collections.IEnumerator ClearSpecialCooldown( float waitTime )
    {
        float endTime = Time.time + waitTime;
        while(isAlive == true && Time.time < endTime)
        {
            yield return new WaitForEndOfFrame();
        }

        specialCoolingDown = false;
    }

    /// <summary>
    /// Runs on every client. For STANDARD specials, the owner turns the special on for everyone for
    /// at least one second. Shield and drain specials also fire specialTrigger, and the owner
    /// broadcasts the shield effect with a timed reset. A drain special also starts the fire-effect
    /// special, without the specialActive animation.
    /// </summary>
    [PunRPC]
    protected void DoSpecial()
    {
        if(body == null || body.SpecialAttack() == null)
        {
            Debug.LogWarning("NetworkedPlayer " + this.ToString() + " is missing its body or special attack descriptor. SOMETHING NEEDS FIXING!");
            return;
        }

        FireEffect.SpecialAttackDescriptor desc = body.SpecialAttack();
        Animator anim = body.GetComponent<Animator>();
        switch(desc.specialType)
        {
            case FireEffect.SpecialType.STANDARD:
            {
                healthBar.ShowSpecial( desc.duration );

                if(photonView.isMine)
                {
                    photonView.RPC("SetSpecial", PhotonTargets.All, true);
                    StartCoroutine(WaitThenResetSpecial(Mathf.Max(1.0f, desc.duration)));
                }

                break;
            }

            case FireEffect.SpecialType.SHIELD_CAPTAIN:
            case FireEffect.SpecialType.SHIELD_LIMELIGHT:
            case FireEffect.SpecialType.DRAIN_FABFEM:
            {
                if(anim != null)
                {
                    anim.SetTrigger("specialTrigger");
                }

                healthBar.ShowSpecial( desc.duration );

                if(photonView.isMine)
                {
                    photonView.RPC("SetShieldEffect", PhotonTargets.All, (int)desc.specialType);
                    StartCoroutine(WaitThenResetShieldEffects(Mathf.Max(1.0f, desc.duration)));

                    if(desc.specialType == FireEffect.SpecialType.DRAIN_FABFEM)
                    {
                        photonView.RPC("SetSpecial", PhotonTargets.All, true, false);
                        StartCoroutine(WaitThenResetSpecial(Mathf.Max(1.0f, desc.duration)));
                    }
                }

                break;
            }

            // Any other special type fires an area effect; the body with id superdad also spins
            // through its spread angle over the whole volley.
            default:
            {
                if(anim != null)
                {
                    anim.SetTrigger("specialTrigger");
                }

                fireEffect.DoAreaEffect();
                if(body.Id() == "superdad")
                {
                    StartCoroutine(SpinAround(body.SpecialAttack().spreadAngle, body.SpecialAttack().numProjectiles * body.SpecialAttack().stagger));
                }
                break;
            }
        }
    }

    /// <summary>
    /// Turns at angle/time degrees per second until the accumulated angle reaches angle, then snaps
    /// back to the start rotation. Example: a 360 spread with 12 projectiles staggered 0.05 apart
    /// gives time 0.6 and 600 degrees per second; the last frame may overshoot before the snap.
    /// </summary>
    System.Collections.IEnumerator SpinAround( float angle, float time )
    {
        Quaternion startRotation = transform.rotation;
        float speed = angle / time;
        float totalAngle = 0.0f;
        while(totalAngle < angle)
        {
            totalAngle += speed * Time.deltaTime;
            transform.Rotate(Vector3.up * speed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        transform.rotation = startRotation;
    }

    /// <summary>
    /// Runs on every client. A shield or drain type kills that effect's pending fades, then plays
    /// its particles and audio at volume 1, or 0.6 for limelight. Any other value, such as the
    /// STANDARD sent by WaitThenResetShieldEffects, stops all three effects and queues fades only
    /// where none are queued yet.
    /// </summary>
    [PunRPC]
    protected void SetShieldEffect( int value )
    {
        FireEffect.SpecialType type = (FireEffect.SpecialType)value;
        switch(type)
        {
            case FireEffect.SpecialType.SHIELD_CAPTAIN:
            {
                foreach (Job job in captainAudioJobs)
                {
                    job.Kill();
                }

                captainAudioJobs.Clear();

                if(captainEffect != null)
                {
                    foreach(ParticleSystem p in captainEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach(AudioSource a in captainEffect.GetComponentsInChildren<AudioSource>())
                    {
                        a.volume = 1.0f;
                        a.Play();
                    }
                }

                break;
            }

            case FireEffect.SpecialType.SHIELD_LIMELIGHT:
            {
                foreach (Job job in limeLightAudioJobs)
                {
                    job.Kill();
                }

                limeLightAudioJobs.Clear();

                if(limelightEffect != null)
                {
                    foreach(ParticleSystem p in limelightEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach(AudioSource a in limelightEffect.GetComponentsInChildren<AudioSource>())
                    {
                        a.volume = 0.6f;
                        a.Play();
                    }
                }

                break;
            }

            case FireEffect.SpecialType.DRAIN_FABFEM:
            {
                foreach (Job job in fabFemmeAudioJobs)
                {
                    job.Kill();
                }

                fabFemmeAudioJobs.Clear();

                if(fabFemmeEffect_main != null)
                {
                    foreach(ParticleSystem p in fabFemmeEffect_main.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach(AudioSource a in fabFemmeEffect_main.GetComponentsInChildren<AudioSource>())
                    {
                        a.volume = 1.0f;
                        a.Play();
                    }
                }

                break;
            }

            default:
            {
                if(captainEffect != null)
                {
                    foreach(ParticleSystem p in captainEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        StartCoroutine(StopParticleSystem(p, false));
                    }

                    if (captainAudioJobs.Count == 0)
                    {
                        foreach (AudioSource a in captainEffect.GetComponentsInChildren<AudioSource>())
                        {
                            captainAudioJobs.Add(new Job(StopAudioSource(a), true));
                        }
                    }
                }

                if(limelightEffect != null)
                {
                    foreach(ParticleSystem p in limelightEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        StartCoroutine(StopParticleSystem(p, false));
                    }

                    if (limeLightAudioJobs.Count == 0)
                    {
                        foreach (AudioSource a in limelightEffect.GetComponentsInChildren<AudioSource>())
                        {
                            limeLightAudioJobs.Add(new Job(StopAudioSource(a), true));
                        }
                    }
                }

                if(fabFemmeEffect_main != null)
                {
                    foreach(ParticleSystem p in fabFemmeEffect_main.GetComponentsInChildren<ParticleSystem>())
                    {
                        StartCoroutine(StopParticleSystem(p, false));
                    }

                    if (fabFemmeAudioJobs.Count == 0)
                    {
                        foreach (AudioSource a in fabFemmeEffect_main.GetComponentsInChildren<AudioSource>())
                        {
                            fabFemmeAudioJobs.Add(new Job(StopAudioSource(a), true));
                        }
                    }
                }

                break;
            }
        }

        // Only the owner records the type, because only the owner's HitCheck and GiveHealth read
        // it.
        if (photonView.isMine)
        {
            activeShieldEffect = type;
        }
    }

    /// <summary>
    /// Fades the volume at one unit per second, so a source at 0.6 stops after about 0.6 seconds.
    /// Silent or missing sources are skipped, and every step rechecks for null in case the source
    /// is destroyed mid-fade.
    /// </summary>
    System.Collections.IEnumerator StopAudioSource(AudioSource a)
    {
        if(a == null || a.isPlaying == false)
        {
            yield break;
        }

        while(a != null && a.volume > 0.0f)
        {
            a.volume = Mathf.MoveTowards(a.volume, 0.0f, 1.0f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        if(a != null)
        {
            a.Stop();
        }
    }

    /// <summary>
    /// Sends the reset to STANDARD after the wait even when the player has died in the meantime.
    /// </summary>
    System.Collections.IEnumerator WaitThenResetShieldEffects(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        photonView.RPC("SetShieldEffect", PhotonTargets.All, (int)FireEffect.SpecialType.STANDARD);
    }

    /// <summary>
    /// Ends early if the player dies; either way, the special is switched off on all clients.
    /// </summary>
    System.Collections.IEnumerator WaitThenResetSpecial(float waitTime)
    {
        float startTime = Time.time;
        while((Time.time - startTime) < waitTime)
        {
            yield return new WaitForEndOfFrame();

            if(isAlive == false)
            {
                break;
            }
        }

        photonView.RPC("SetSpecial", PhotonTargets.All, false);
    }

    /// <summary>
    /// One-argument RPC overload; it always plays the special animation.
    /// </summary>
    [PunRPC]
    protected void SetSpecial(bool value)
    {
        SetSpecial(value, true);
    }

    /// <summary>
    /// Switching on sets the Animator's specialActive only when doAnimation is true, while
    /// switching off always clears it. The Animator is optional because the body may be missing,
    /// but fireEffect is always used.
    /// </summary>
    [PunRPC]
    protected void SetSpecial(bool value, bool doAnimation)
    {
        Animator anim = null;
        if(body != null)
        {
            anim = body.GetComponent<Animator>();
        }

        if(value == true)
        {
            if(doAnimation == true && anim != null)
            {
                anim.SetBool("specialActive", true);
            }

            fireEffect.StartSpecial();
        }
        else
        {
            if(anim != null)
            {
                anim.SetBool("specialActive", false);
            }

            fireEffect.StopSpecial();
        }
    }

    /// <summary>
    /// Waits, then returns to the normal weapon only if both the weapon type and the pickup id
    /// still match those captured at the start. The expiry sound plays only for a living player.
    /// </summary>
    System.Collections.IEnumerator WaitThenResetWeapon(float waitTime, WeaponType fromType, int apID)
    {
        yield return new WaitForSeconds(waitTime);

        if(weaponType == fromType && applyPickupId == apID)
        {
            photonView.RPC("SetWeaponType", PhotonTargets.All, (int)WeaponType.NORMAL);
            if(isAlive == true)
            {
                SoundManager.PlaySoundAt(GameSound.Gameplay_Pickup_Expire, transform.position, 1.0f);
            }
        }
    }

    /// <summary>
    /// Only the owner acts. The delay t is corrected by the timeline's RelativeTime of the sender's
    /// timestamp, the same correction SetTimelines uses, and the spawn point is flattened to y 0. A
    /// corrected delay of zero or less spawns at once; otherwise the spawn waits out the remainder.
    /// </summary>
    [PunRPC]
    protected void SetSpawn( int spawnIndex, Vector3 position, Quaternion rotation, double t, double timeStamp )
    {
        if(photonView.isMine == false)
        {
            return;
        }

        t = t + positionTimeline.RelativeTime(timeStamp);

        nextSpawnIndex = spawnIndex;
        nextSpawnPosition = new Vector3(position.x, 0.0f, position.z);
        nextSpawnRotation = rotation;

        if (t <= 0)
        {
            Spawn();
        }
        else
        {
            StartCoroutine(WaitAndSpawn((float)t));
        }
    }

    /// <summary>
    /// Owner-side spawn. The pending index is taken and cleared before the guards, so a later
    /// GuaranteeSpawn sees -1 and its own Spawn call stops at the isAlive check. Nothing happens
    /// outside the Play state when a MatchManager exists, or when the player is already alive.
    /// </summary>
    protected virtual void Spawn()
    {
        int indexUsed = nextSpawnIndex;
        nextSpawnIndex = -1;
        if(MatchManager.Instance() != null && MatchManager.Instance().matchState != MatchState.Play)
        {
            return;
        }

        if(isAlive == true)
        {
            //already alive
            return;
        }

        // Each other player whose collider overlaps the spawn sphere gets one TelefragCheck on its
        // owner's client, with fragTime 0 and the current network time. The list stops a player
        // with several colliders from being asked twice, and hidden players have no enabled
        // colliders to be found.
        List<NetworkedPlayer> telefraggedPlayers = new List<NetworkedPlayer>();

        Collider[] hitColliders = Physics.OverlapSphere(nextSpawnPosition, sphereCollider.radius);
        foreach (Collider hitCollider in hitColliders)
        {
            NetworkedPlayer np = hitCollider.gameObject.GetComponent<NetworkedPlayer>();
            if(np == null)
            {
                continue;
            }
            else if (np == this)
            {
                continue;
            }
            else if(telefraggedPlayers.Contains(np) == true)
            {
                continue;
            }

            np.photonView.RPC("TelefragCheck", np.photonView.owner, nextSpawnPosition, photonView.viewID, 0.0, PhotonNetwork.time);
            telefraggedPlayers.Add(np);
        }

        // Only master-chosen spawns carry an index; the GuaranteeSpawn fallback leaves it at -1
        // and claims no spawn point.
        if(indexUsed != -1)
        {
            Arena.Current().photonView.RPC("UseSpawn", PhotonTargets.All, indexUsed);
        }

        transform.position = nextSpawnPosition;
        // Head, body and legs all take the spawn rotation, with the body pivot set as a local
        // rotation.
        body.headPivot.rotation = body.bodyPivot.localRotation = body.legsPivot.rotation = body.legsPivot.rotation = nextSpawnRotation;
        targetLegDirection = body.legsPivot.forward;

        // Other clients receive the pose through SpawnRPC, since the owner has already applied it
        // above.
        photonView.RPC("SpawnRPC", PhotonTargets.Others, nextSpawnPosition, nextSpawnRotation);
        photonView.RPC("SetWeaponType", PhotonTargets.All, (int)WeaponType.NORMAL);
        photonView.RPC("ClearLastingEffects", PhotonTargets.All );
        PhotonNetwork.SendOutgoingCommands();

        isAlive = true;

        // Old timeline samples are dropped and both timelines are reseeded at -1 and 0 with the
        // spawn pose, so movement restarts from the spawn point.
        PhotonNetwork.FetchServerTimestamp();
        positionTimeline.Clear();
        positionTimeline.Set(-1.0, transform.position);
        positionTimeline.Set(0.0, transform.position);
        rotationTimeline.Clear();
        rotationTimeline.Set(-1.0, body.legsPivot.rotation);
        rotationTimeline.Set(0.0, body.legsPivot.rotation);

        health = 1.0f;
        shield = 0.0f;

        moveOffset = attackOffset = Vector3.zero;

        moveDirection = Vector3.zero;
        lastPos = transform.position;

        if(UIManager.Instance() != null)
        {
            UIManager.Instance().HideSpawnMessage();
        }

        Show();
        SoundManager.PlaySoundAt(GameSound.Gameplay_Player_Spawn, transform.position, 1.0f);
        if(spawnEffect != null)
        {
            GameObject g = Instantiate(spawnEffect, transform.position, transform.rotation) as GameObject;
            g.transform.parent = this.transform;
        }

        // Non-AI players get a kill-cam capture one second after spawning.
        if(!(this is AIPlayer))
        {
            StartCoroutine(WaitThenCapture(1.0f));
        }

        photonView.RPC("ClearLastingEffects", PhotonTargets.All);
        PhotonNetwork.SendOutgoingCommands();

        specialCoolingDown = false;
    }

    /// <summary>
    /// Places the capture camera 2.5 units along the body's facing, turned by a random -10 to 10
    /// degrees and raised 2 units, looking back at a point 0.4 above the player's feet.
    /// </summary>
    System.Collections.IEnumerator WaitThenCapture(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        KillCaptureCamera.Capture(
            transform.position
                + Quaternion.Euler(0.0f, UnityEngine.Random.Range(-10.0f, 10.0f), 0.0f) * body.bodyPivot.forward * 2.5f
                + Vector3.up * 2.0f,
            transform.position + 0.4f * Vector3.up,
            false
        );
    }

    [PunRPC]
    protected void SetWeaponType( int wt )
    {
    }

    /// <summary>
    /// On every non-owning receiver, applies the owner's spawn pose, resets timelines and movement,
    /// marks the copy alive and plays the spawn sound and effect. Show runs on every receiver.
    /// </summary>
    [PunRPC]
    protected void SpawnRPC( Vector3 position, Quaternion rotation )
    {
        if (photonView.isMine == false)
        {
            transform.position = position;
            body.headPivot.rotation = body.bodyPivot.localRotation = body.legsPivot.rotation = body.legsPivot.rotation = rotation;
            targetLegDirection = body.legsPivot.forward;

            isAlive = true;

            positionTimeline.Clear();
            positionTimeline.Set(-1.0, transform.position);
            positionTimeline.Set(0.0, transform.position);
            rotationTimeline.Clear();
            rotationTimeline.Set(-1.0, body.legsPivot.rotation);
            rotationTimeline.Set(0.0, body.legsPivot.rotation);

            moveDirection = Vector3.zero;
            lastPos = transform.position;

            SoundManager.PlaySoundAt(GameSound.Gameplay_Player_Spawn, transform.position, 1.0f);
            if(spawnEffect != null)
            {
                GameObject g = Instantiate(spawnEffect, transform.position, transform.rotation) as GameObject;
                g.transform.parent = this.transform;
            }
        }

        Show();
    }

    /// <summary>
    /// RPC run on every client. Death sound, gibs and DieStuff play only while the copy is still
    /// alive, so a repeated Die stays quiet. With respawn set, RequestSpawn acts only on the owner.
    /// Every client then stops fire and specials, drops lasting effects with their particles
    /// cleared at once, and hides the player.
    /// </summary>
    [PunRPC]
    public void Die(bool respawn)
    {
        if(isAlive)
        {
            SoundManager.PlaySoundAt(GameSound.Gameplay_Player_Die, transform.position, 1.0f);
            DropGibs();
            DieStuff();
        }
        isAlive = false;
        if (respawn)
        {
            RequestSpawn();
        }
        fireEffect.StopEffect();
        fireEffect.StopSpecial();

        activeLastingEffects.Clear();
        UpdateLastingEffects( true );
        photonView.RPC("SetSpecial", PhotonTargets.All, false);

        specialCoolingDown = false;

        Hide();
    }

    /// <summary>
    /// Subclass hook for death behaviour; the base resets the animation to idle.
    /// </summary>
    virtual protected void DieStuff()
    {
        AnimTransition(AnimationState.IDLE);
    }

    /// <summary>
    /// Owner only: asks the master client's Arena for a spawn and starts the two-second fallback.
    /// </summary>
    public void RequestSpawn()
    {
        if(photonView.isMine)
        {
            Arena.Current().photonView.RPC("RequestSpawn", PhotonTargets.MasterClient, photonView.viewID);
            PhotonNetwork.SendOutgoingCommands();

            StartCoroutine(GuaranteeSpawn());
        }
    }

    /// <summary>
    /// If no spawn point has arrived two seconds after the request, this client makes itself master
    /// client, picks a random spawn point and spawns. When the arena returns no point, the previous
    /// nextSpawnPosition is reused.
    /// </summary>
    IEnumerator GuaranteeSpawn()
    {
        yield return new WaitForSeconds(2.0f);
        if(nextSpawnIndex == -1)
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.player);

            SpawnPoint ranSpawns = Arena.Current().RandomSpawnPoint();
            if(ranSpawns != null)
            {
                nextSpawnPosition = new Vector3(ranSpawns.transform.position.x, 0.0f, ranSpawns.transform.position.z);
                nextSpawnRotation = ranSpawns.Rotation();
            }

            Spawn();
        }
    }

    /// <summary>
    /// Runs on every client. Bee, phoenix and ice-cube effects are stored per shooter: a repeat
    /// from the same shooter resets its duration, while a new shooter adds an entry whose damage or
    /// slow stacks. The other types play one-shot visuals, and bunny starts its effect with the
    /// shooter found by view id. Unknown types return before the visuals are refreshed.
    /// </summary>
    [PunRPC]
    protected void ApplyLastingEffect( int lastingEffect, int shooterId )
    {
        FireEffect.LastingEffectType type = (FireEffect.LastingEffectType)lastingEffect;
        switch(type)
        {
            case FireEffect.LastingEffectType.BEEMAN:
            case FireEffect.LastingEffectType.PHOENIX:
            case FireEffect.LastingEffectType.ICECUBE:
            {
                foreach(LastingEffect le in activeLastingEffects)
                {
                    if(le.effectType == type && le.shooterId == shooterId)
                    {
                        if(type == FireEffect.LastingEffectType.BEEMAN)
                        {
                            le.timeRemaining = lastingDuration_beeman;
                        }
                        else if(type == FireEffect.LastingEffectType.PHOENIX)
                        {
                            le.timeRemaining = lastingDuration_phoenix;
                        }
                        else
                        {
                            le.timeRemaining = lastingDuration_icecube;
                        }
                        return;
                    }
                }

                LastingEffect newLE = new LastingEffect();
                newLE.effectType = type;
                if(type == FireEffect.LastingEffectType.BEEMAN)
                {
                    newLE.timeRemaining = lastingDuration_beeman;
                }
                else if(type == FireEffect.LastingEffectType.PHOENIX)
                {
                    newLE.timeRemaining = lastingDuration_phoenix;
                }
                else
                {
                    newLE.timeRemaining = lastingDuration_icecube;
                }
                newLE.shooterId = shooterId;

                activeLastingEffects.Add( newLE );

                break;
            }

            case FireEffect.LastingEffectType.CANDYMAN:
            {
                if(candyManEffect != null)
                {
                    foreach(ParticleSystem p in candyManEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach(AudioSource a in candyManEffect.GetComponentsInChildren<AudioSource>())
                    {
                        a.Play();
                    }
                }

                break;
            }

            case FireEffect.LastingEffectType.HEFT:
            {
                if(heftEffect != null)
                {
                    foreach(ParticleSystem p in heftEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach(AudioSource a in heftEffect.GetComponentsInChildren<AudioSource>())
                    {
                        a.Play();
                    }
                }

                break;
            }

            case FireEffect.LastingEffectType.CLOUDBURST:
            {
                if(cloudBurstEffect != null)
                {
                    cloudBurstEffect.SetActive(true);
                }

                break;
            }

            case FireEffect.LastingEffectType.BUNNY:
            {
                if(bunnyEffect != null)
                {
                    PhotonView pv = PhotonView.Find(shooterId);
                    if(pv != null)
                    {
                        NetworkedPlayer np = pv.gameObject.GetComponent<NetworkedPlayer>();
                        if(np != null)
                        {
                            bunnyEffect.DoEffect( this, np );
                        }
                    }
                }

                break;
            }

            default:
            {
                return;
            }
        }

        UpdateLastingEffects();
    }

    /// <summary>
    /// Removes the entry matching type and shooter, if one exists; types that never have entries
    /// return without refreshing the visuals.
    /// </summary>
    [PunRPC]
    protected void RemoveLastingEffect( int lastingEffect, int shooterId )
    {
        FireEffect.LastingEffectType type = (FireEffect.LastingEffectType)lastingEffect;
        switch(type)
        {
            case FireEffect.LastingEffectType.BEEMAN:
            case FireEffect.LastingEffectType.PHOENIX:
            case FireEffect.LastingEffectType.ICECUBE:
            {
                LastingEffect effect = null;
                foreach(LastingEffect le in activeLastingEffects)
                {
                    if(le.effectType == type && le.shooterId == shooterId)
                    {
                        effect = le;
                        break;
                    }
                }

                if(effect != null)
                {
                    activeLastingEffects.Remove( effect );
                }

                break;
            }

            default:
            {
                return;
            }
        }

        UpdateLastingEffects();
    }

    /// <summary>
    /// Rebuilds the bee, phoenix and ice-cube visuals from the list. A type with any entry cancels
    /// its pending fades and plays at full volume. A type with none stops its particles, clearing
    /// them at once when clearParticles is true, and queues audio fades unless some are already
    /// queued. Ice-cube also tints the body blue and back.
    /// </summary>
    void UpdateLastingEffects( bool clearParticles = false )
    {
        bool isBeeMan = false;
        bool isPhoenix = false;
        bool isIceCube = false;

        foreach(LastingEffect le in activeLastingEffects)
        {
            switch(le.effectType)
            {
                case FireEffect.LastingEffectType.BEEMAN:
                {
                    isBeeMan = true;
                    break;
                }

                case FireEffect.LastingEffectType.PHOENIX:
                {
                    isPhoenix = true;
                    break;
                }

                case FireEffect.LastingEffectType.ICECUBE:
                {
                    isIceCube = true;
                    break;
                }
            }
        }

        if(beeEffect != null)
        {
            if(isBeeMan == true)
            {
                foreach (Job job in beeAudioJobs)
                {
                    job.Kill();
                }

                beeAudioJobs.Clear();

                foreach(ParticleSystem p in beeEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach(AudioSource a in beeEffect.GetComponentsInChildren<AudioSource>())
                {
                    a.volume = 1.0f;
                    a.Play();
                }
            }
            else
            {
                foreach(ParticleSystem p in beeEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    StartCoroutine(StopParticleSystem(p, clearParticles));
                }

                if (beeAudioJobs.Count == 0)
                {
                    foreach (AudioSource a in beeEffect.GetComponentsInChildren<AudioSource>())
                    {
                        beeAudioJobs.Add(new Job(StopAudioSource(a), true));
                    }
                }
            }
        }

        if(phoenixEffect != null)
        {
            if(isPhoenix == true)
            {
                foreach (Job job in phoenixAudioJobs)
                {
                    job.Kill();
                }

                phoenixAudioJobs.Clear();

                foreach(ParticleSystem p in phoenixEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach(AudioSource a in phoenixEffect.GetComponentsInChildren<AudioSource>())
                {
                    a.volume = 1.0f;
                    a.Play();
                }
            }
            else
            {
                foreach(ParticleSystem p in phoenixEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    StartCoroutine(StopParticleSystem(p, clearParticles));
                }

                if (phoenixAudioJobs.Count == 0)
                {
                    foreach (AudioSource a in phoenixEffect.GetComponentsInChildren<AudioSource>())
                    {
                        phoenixAudioJobs.Add(new Job(StopAudioSource(a), true));
                    }
                }
            }
        }

        if(iceCubeEffect != null)
        {
            if(isIceCube == true)
            {
                foreach (Job job in iceCubeAudioJobs)
                {
                    job.Kill();
                }

                iceCubeAudioJobs.Clear();

                foreach(ParticleSystem p in iceCubeEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach(AudioSource a in iceCubeEffect.GetComponentsInChildren<AudioSource>())
                {
                    a.volume = 1.0f;
                    a.Play();
                }

                if(body != null)
                {
                    body.Blueify(1.0f);
                }
            }
            else
            {
                foreach(ParticleSystem p in iceCubeEffect.GetComponentsInChildren<ParticleSystem>())
                {
                    StartCoroutine(StopParticleSystem(p, clearParticles));
                }

                if (iceCubeAudioJobs.Count == 0)
                {
                    foreach (AudioSource a in iceCubeEffect.GetComponentsInChildren<AudioSource>())
                    {
                        iceCubeAudioJobs.Add(new Job(StopAudioSource(a), true));
                    }
                }

                if(body != null)
                {
                    body.UnBlueify(1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Stops the system at once, then keeps stopping it each frame for as long as it still reports
    /// playing.
    /// </summary>
    System.Collections.IEnumerator StopParticleSystem( ParticleSystem p, bool clearParticles )
    {
        p.Stop();
        if(clearParticles == true)
        {
            p.Clear();
        }

        while(p.isPlaying == true)
        {
            p.Stop();
            if(clearParticles == true)
            {
                p.Clear();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Owner only, and only while the drain special is active and the player is alive. Using health
    /// as the lower clamp bound lets positive amounts only raise health, up to 1: health 0.7 plus
    /// 0.5 gives 1.0.
    /// </summary>
    [PunRPC]
    protected void GiveHealth( float amount )
    {
        if (!photonView.isMine)
        {
            return;
        }

        if(activeShieldEffect == FireEffect.SpecialType.DRAIN_FABFEM && isAlive == true && amount > 0)
        {
            health = Mathf.Clamp(health + amount, health, 1.0f);

            if(fabFemmeEffect_drain != null)
            {
                foreach(ParticleSystem p in fabFemmeEffect_drain.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach(AudioSource a in fabFemmeEffect_drain.GetComponentsInChildren<AudioSource>())
                {
                    a.Play();
                }
            }
        }
    }

    /// <summary>
    /// Only the alive owner applies a hit. An active captain or limelight shield ignores the hit
    /// entirely, including its lasting effect. Any positive shield absorbs the whole hit, however
    /// large, and leaves health untouched; otherwise health drops and the regen schedule restarts.
    /// </summary>
    [PunRPC]
    virtual protected void HitCheck( float damage, Vector3 hitPosition, int shooterId, double hitTime, double timeStamp, int lastingEffect = -1 )
    {
        if (!photonView.isMine || !isAlive)
        {
            return;
        }

        if(activeShieldEffect == FireEffect.SpecialType.SHIELD_CAPTAIN || activeShieldEffect == FireEffect.SpecialType.SHIELD_LIMELIGHT)
        {
            return;
        }

        if(lastingEffect != -1)
        {
            photonView.RPC("ApplyLastingEffect", PhotonTargets.All, lastingEffect, shooterId);
        }

        if (shield > 0.0f)
        {
            shield -= damage;
            photonView.RPC("DoShieldHit", PhotonTargets.All, hitPosition);
            PhotonNetwork.SendOutgoingCommands();
        }
        else
        {
            // In the tutorial, the local player takes a tenth of the damage and is refilled to
            // full health instead of dying.
            if (this == myPlayer && TutorialManager.inTutorial)
            {
                damage *= 0.1f;
            }
            health -= damage;
            lastHitTime = Time.time;
            regenCount = 0;

            if (health <= 0.0f && this == myPlayer && TutorialManager.inTutorial)
            {
                DoHealthRegen(this.transform.position); // little fanfare
                health = 1.0f;
                // no damage for player while in tutorial
            }
            else if (health <= 0.0f)
            {
                // Die carries respawn only when a MatchManager is in Play and no tutorial is
                // running. A human shooter's owner is credited with the kill. A kill by an
                // AIPlayer is reported with a null killer, and only in offline mode. The last
                // argument is 0 for an AIPlayer victim and 3 otherwise.
                health = 0;
                photonView.RPC("Die", PhotonTargets.All, MatchManager.Instance() != null && MatchManager.Instance().matchState == MatchState.Play && !TutorialManager.inTutorial);
                PhotonView pv = PhotonView.Find(shooterId);
                if (pv != null && MatchManager.Instance() != null)
                {
                    AIPlayer aiShooter = pv.gameObject.GetComponent<AIPlayer>();
                    if (aiShooter == null)
                    {
                        MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, pv.owner, photonView.owner, (this is AIPlayer) ? 0 : 3);
                    }
                    else
                    {
                        if (NetworkManagerTorrinex.IsInOfflineMode())
                        {
                            MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, null, photonView.owner, (this is AIPlayer) ? 0 : 3);
                        }
                    }
                }
            }

            // A bunny hit asks the shooter's owner to heal by twice the damage, after any tutorial
            // scaling; GiveHealth applies it only while that shooter's drain special is active.
            if (lastingEffect == (int)FireEffect.LastingEffectType.BUNNY)
            {
                PhotonView pv = PhotonView.Find(shooterId);
                if (pv != null)
                {
                    pv.RPC("GiveHealth", pv.owner, damage * 2.0f);
                }
            }

            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// Uses this client's copy of shield, which the owner has already reduced and which reaches
    /// other clients through OnPhotonSerializeView.
    /// </summary>
    [PunRPC]
    protected void DoShieldHit( Vector3 position )
    {
        if(shieldParticles != null)
        {
            shieldParticles.Emit( (int)(shield / NetworkedPlayer.maxShield * 200.0f) );
        }
        SoundManager.PlaySoundAt(GameSound.Gameplay_ShieldHit, position, shield / NetworkedPlayer.maxShield);
    }

    [PunRPC]
    protected void DoHealthRegen( Vector3 position )
    {
        if(healthParticles != null)
        {
            healthParticles.Play();
        }
        SoundManager.PlaySoundAt(GameSound.Gameplay_HealthRegen, position, 1.0f);
    }

    /// <summary>
    /// Runs on the owner of the player being checked. It reads its own position timeline at the
    /// spawn moment, corrected by RelativeTime of the sender's timestamp. If that position is
    /// within its collider radius of the spawn point, it dies with respawn. An unknown spawner view
    /// is ignored.
    /// </summary>
    [PunRPC]
    protected void TelefragCheck( Vector3 fragPosition, int fraggerId, double fragTime, double timeStamp )
    {
        if(!photonView.isMine || !isAlive)
        {
            return;
        }

        PhotonView pv = PhotonView.Find(fraggerId);
        if(pv == null)
        {
            return;
        }

        positionTimeline.LockTime();
        fragTime = fragTime + positionTimeline.RelativeTime(timeStamp);

        if ((fragPosition - positionTimeline.Get(fragTime)).magnitude <= sphereCollider.radius)
        {
            photonView.RPC("Die", PhotonTargets.All, true);
        }

        positionTimeline.UnlockTime();
    }

    [PunRPC]
    protected void StartFireEffect()
    {
        fireEffect.StartEffect();
    }

    [PunRPC]
    protected void StopFireEffect()
    {
        fireEffect.StopEffect();
    }

    /// <summary>
    /// Delay used by SetSpawn when the spawn time is still in the future.
    /// </summary>
    IEnumerator WaitAndSpawn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Spawn();
    }

    /// <summary>
    /// Gibs take the body's three colours, so body must exist whenever gibsObject is set.
    /// </summary>
    virtual protected void DropGibs()
    {
        if(gibsObject != null)
        {
            GameObject g = Instantiate(gibsObject, transform.position, transform.rotation) as GameObject;
            PlayerGibs pg = g.GetComponent<PlayerGibs>();
            pg.SetColors(body.topGibsColor, body.middleGibsColor, body.bottomGibsColor);
        }
    }

    /// <summary>
    /// The owner writes health and then shield, and readers have to take them in that same order.
    /// </summary>
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(health);
            stream.SendNext(shield);
        }
        else
        {
            health = (float)stream.ReceiveNext();
            shield = (float)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// The owner stores both samples at the times it sent. Other clients shift each time by
    /// RelativeTime of the sender's timestamp before storing, with both timelines locked around the
    /// update and unlocked in reverse order.
    /// </summary>
    [PunRPC]
    protected void SetTimelines( double pt, Vector3 pos, double rt, Quaternion rot, double timestamp )
    {
        if(photonView.isMine)
        {
            positionTimeline.Set(pt, pos);
            rotationTimeline.Set(rt, rot);
        }
        else
        {
            positionTimeline.LockTime();
            rotationTimeline.LockTime();

            pt = pt + positionTimeline.RelativeTime(timestamp);
            rt = rt + rotationTimeline.RelativeTime(timestamp);

            positionTimeline.Set(pt, pos);
            rotationTimeline.Set(rt, rot);

            rotationTimeline.UnlockTime();
            positionTimeline.UnlockTime();
        }
    }

    /// <summary>
    /// Position-only form of SetTimelines, with the same owner and remote handling.
    /// </summary>
    [PunRPC]
    protected void SetPositionTimeline( double t, Vector3 pos, double timestamp )
    {
        if(photonView.isMine)
        {
            positionTimeline.Set(t, pos);
        }
        else
        {
            positionTimeline.LockTime();

            t = t + positionTimeline.RelativeTime(timestamp);

            positionTimeline.Set(t, pos);

            positionTimeline.UnlockTime();
        }
    }

    /// <summary>
    /// Rotation-only form of SetTimelines; InputMovement sends it only to others because the owner
    /// has already written the aim rotation.
    /// </summary>
    [PunRPC]
    protected void SetRotationTimeline( double t, Quaternion rot, double timestamp )
    {
        if(photonView.isMine)
        {
            rotationTimeline.Set(t, rot);
        }
        else
        {
            rotationTimeline.LockTime();

            t = t + rotationTimeline.RelativeTime(timestamp);

            rotationTimeline.Set(t, rot);

            rotationTimeline.UnlockTime();
        }
    }

    /// <summary>
    /// Owner-only tick. Each bee or phoenix entry drains its dps times deltaTime and blocks regen
    /// by refreshing lastHitTime, and each live ice-cube entry halves speedMultiplier. Expired
    /// entries are collected and removed by RPC after the loop, so the list is not changed while it
    /// is being iterated.
    /// </summary>
    protected void DoLastingEffects()
    {
        speedMultiplier = 1.0f;

        List<LastingEffect> toRemove = new List<LastingEffect>();
        foreach (LastingEffect effect in activeLastingEffects)
        {
            bool killedBy = false;
            switch (effect.effectType)
            {
                case FireEffect.LastingEffectType.BEEMAN:
                {
                    effect.timeRemaining -= Time.deltaTime;
                    if (effect.timeRemaining <= 0.0f)
                    {
                        toRemove.Add( effect );
                    }
                    else
                    {
                        lastHitTime = Time.time; // don't allow regen while receiving lasting effect damage
                        health -= dps_beeman * Time.deltaTime;
                        if (health <= 0.0f)
                        {
                            killedBy = true;
                        }
                    }

                    break;
                }

                case FireEffect.LastingEffectType.PHOENIX:
                {
                    effect.timeRemaining -= Time.deltaTime;
                    if (effect.timeRemaining <= 0.0f)
                    {
                        toRemove.Add( effect );
                    }
                    else
                    {
                        lastHitTime = Time.time; // don't allow regen while receiving lasting effect damage
                        health -= dps_phoenix * Time.deltaTime;
                        if (health <= 0.0f)
                        {
                            killedBy = true;
                        }
                    }

                    break;
                }

                case FireEffect.LastingEffectType.ICECUBE:
                {
                    effect.timeRemaining -= Time.deltaTime;
                    if (effect.timeRemaining <= 0.0f)
                    {
                        toRemove.Add( effect );
                    }
                    else
                    {
                        speedMultiplier *= NetworkedPlayer.speedmul_icecube;
                    }

                    break;
                }

                default:
                {
                    break;
                }
            }

            // When an entry takes health to zero, the kill is reported as in HitCheck. All lasting
            // effects are then cleared on every client, and the method returns without sending
            // separate removals.
            if (killedBy)
            {
                health = 0.0f;
                photonView.RPC("Die", PhotonTargets.All, MatchManager.Instance() != null && MatchManager.Instance().matchState == MatchState.Play && !TutorialManager.inTutorial);
                PhotonView pv = PhotonView.Find(effect.shooterId);
                if (pv != null && MatchManager.Instance() != null)
                {
                    AIPlayer aiShooter = pv.gameObject.GetComponent<AIPlayer>();
                    if (aiShooter == null)
                    {
                        MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, pv.owner, photonView.owner, (this is AIPlayer) ? 0 : 3);
                    }
                    else
                    {
                        if (NetworkManagerTorrinex.IsInOfflineMode())
                        {
                            MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, null, photonView.owner, (this is AIPlayer) ? 0 : 3);
                        }
                    }
                }

                photonView.RPC("ClearLastingEffects", PhotonTargets.All);
                PhotonNetwork.SendOutgoingCommands();

                return;
            }
        }

        foreach (LastingEffect effect in toRemove)
        {
            photonView.RPC("RemoveLastingEffect", PhotonTargets.All, (int)effect.effectType, effect.shooterId);
        }
        PhotonNetwork.SendOutgoingCommands();
    }

    /// <summary>
    /// Empties the list and refreshes the visuals, which fade rather than clear their particles.
    /// </summary>
    [PunRPC]
    protected void ClearLastingEffects()
    {
        activeLastingEffects.Clear();
        UpdateLastingEffects();
    }

    /// <summary>
    /// Dead players skip everything. The owner ticks lasting effects, then rechecks isAlive because
    /// a lasting effect may have sent Die, before running regen and input. Other clients place the
    /// player from the position timeline, and every client then poses the body.
    /// </summary>
    virtual protected void Update()
    {
        if(!isAlive)
        {
            return;
        }

        if (photonView.isMine)
        {
            DoLastingEffects();
            if (isAlive)
            {
                RegenHealth();
                InputMovement();
            }
        }
        else
        {
            SyncedMovement();
        }

        PosePlayer();
    }

    /// <summary>
    /// Disabling every child collider also keeps a dead player out of spawn overlap tests and
    /// movement sweeps.
    /// </summary>
    protected void Hide()
    {
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        foreach(Collider c in GetComponentsInChildren<Collider>())
        {
            c.enabled = false;
        }
    }

    /// <summary>
    /// Re-enables every child renderer and collider and clears the health bar's pickup icons.
    /// </summary>
    protected void Show()
    {
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }
        foreach(Collider c in GetComponentsInChildren<Collider>())
        {
            c.enabled = true;
        }

        healthBar.HideAllPickups();
    }

    /// <summary>
    /// Example: after a hit at Time.time 10, the first 0.15 step comes after 14. The next steps
    /// wait a further 2.5, 2.0 and 1.5 seconds, landing after 16.5, 18.5 and 20. In the tutorial,
    /// only myPlayer regenerates.
    /// </summary>
    protected void RegenHealth()
    {
        if(this != myPlayer && TutorialManager.inTutorial)
        {
            //no health regen while in dummies mode for obvious reasons
            return;
        }

        if(Time.time > (lastHitTime + initialRegenWait) && health < 1.0f)
        {
            float waitTime = lastHitTime + initialRegenWait;
            for(int i = 0;i < regenCount;++i)
            {
                waitTime += regenWait * (1.0f - 0.2f * i);
            }

            if(Time.time > waitTime)
            {
                health = health + healthRegenIncrement;
                ++regenCount;

                photonView.RPC("DoHealthRegen", PhotonTargets.All, transform.position);
                PhotonNetwork.SendOutgoingCommands();
            }
        }

        // Reaching the cap also resets regenCount, so the next damage starts the schedule from its
        // first step.
        if(health > 1.0f)
        {
            health = 1.0f;
            regenCount = 0;
        }
    }

    /// <summary>
    /// Runs on every client. Moving at least 0.01 units since the last frame counts as moving, and
    /// moveDirection eases 20% toward that delta each frame. The body pivot always takes the
    /// rotation timeline's current value. Standing players point their legs along the body and play
    /// idle or idle-shoot, and the legs turn toward their target at 40 units of vector change per
    /// second.
    /// </summary>
    virtual protected void PosePlayer()
    {
        Vector3 faceDirection = transform.position - lastPos;
        faceDirection.y = 0f;
        if (faceDirection.magnitude < 0.01f)
        {
            faceDirection = Vector3.zero;
        }

        moveDirection = Vector3.Lerp(moveDirection, faceDirection, 0.2f);

        body.bodyPivot.localRotation = (rotationTimeline.Get(0.0));
        body.headPivot.localRotation = Quaternion.identity;

        if (faceDirection != Vector3.zero)
        {
            targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
        }
        else
        {            
            if(fireEffect.IsPlaying() == true)
            {
                AnimTransition(AnimationState.IDLE_SHOOT);
            }
            else
            {
                AnimTransition(AnimationState.IDLE);
            }
            targetLegDirection = body.bodyPivot.forward;
        }

        body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40.0f * Time.deltaTime);
        lastPos = transform.position;
    }

    /// <summary>
    /// Signs the angle between movement and aim using right = up × aim, so with aim +z, moving +x
    /// gives +90. Within ±45 degrees the legs follow the movement. When shooting, a strafe right at
    /// +90 rotates the legs -90 back to face the aim, and backward movement reverses them. Without
    /// shooting, every other angle runs with legs along the movement.
    /// </summary>
    protected Vector3 ComputeLegDirection( Vector3 moveVec, Vector3 aimVec )
    {
        Vector3 fwd = aimVec;
        Vector3 right = Vector3.Cross(Vector3.up, fwd);
        Vector3 move = moveVec;
        float innerAngle = Vector3.Angle(move, fwd);
        float signDot = Mathf.Sign(Vector3.Dot(move, right));
        float angle = signDot * innerAngle;

        if(angle >= -45.0f && angle < 45.0f)
        {
            if(fireEffect.IsPlaying() == true)
            {
                AnimTransition(AnimationState.WALK_FORWARD_SHOOT);
            }
            else
            {
                AnimTransition(AnimationState.RUN);
            }
            return moveVec;
        }
        else if(fireEffect.IsPlaying() == true)
        {
            if(angle >= 45.0f && angle <= 135.0f)
            {
                AnimTransition(AnimationState.WALK_RIGHT_SHOOT);
                return Quaternion.Euler(new Vector3 (0.0f, -90.0f, 0.0f)) * moveVec;
            }
            else if(angle > 135.0f || angle < -135.0f)
            {
                AnimTransition(AnimationState.WALK_BACKWARD_SHOOT);
                return -moveVec;
            }
            else if(angle < -45.0f && angle >= -135.0f)
            {
                AnimTransition(AnimationState.WALK_LEFT_SHOOT);
                return Quaternion.Euler(new Vector3 (0.0f, 90.0f, 0.0f)) * moveVec;
            }
        }

        AnimTransition(AnimationState.RUN);
        return moveVec;
    }

    /// <summary>
    /// Forces the current state's trigger again, bypassing both the same-state check and the
    /// tickRate throttle.
    /// </summary>
    public void ResumeAnimations()
    {
        AnimTransition(animationState, true);
    }

    /// <summary>
    /// Skips a repeat of the current state and any change within 0.1 seconds of the last one unless
    /// forced; a skipped state is not queued. The body must have an Animator.
    /// </summary>
    protected void AnimTransition( AnimationState state, bool force = false )
    {
        if(animationState == state && force == false)
        {
            return;
        }

        if(Time.time - lastStateChange < tickRate && force == false)
        {
            return;
        }

        Animator anim = body.GetComponent<Animator>();
        switch(state)
        {
            case AnimationState.IDLE:
            {
                anim.SetTrigger("idle");
                break;
            }

            case AnimationState.IDLE_SHOOT:
            {
                anim.SetTrigger("idleShoot");
                break;
            }

            case AnimationState.WALK_FORWARD_SHOOT:
            {
                anim.SetTrigger("walk");
                break;
            }

            case AnimationState.WALK_BACKWARD_SHOOT:
            {
                anim.SetTrigger("walk");
                break;
            }

            case AnimationState.WALK_LEFT_SHOOT:
            {
                anim.SetTrigger("walkLeft");
                break;
            }

            case AnimationState.WALK_RIGHT_SHOOT:
            {
                anim.SetTrigger("walkRight");
                break;
            }

            case AnimationState.RUN:
            {
                anim.SetTrigger("run");
                break;
            }
        }

        animationState = state;
        lastStateChange = Time.time;
    }

    /// <summary>
    /// Remote copies snap to the position timeline's current sample every frame.
    /// </summary>
    protected void SyncedMovement()
    {
        if(positionTimeline != null)
        {
            transform.position = positionTimeline.Get(0.0);
        }
    }

    /// <summary>
    /// Owner-only per-frame input: special and report keys, aim, movement, collision against walls,
    /// timeline broadcasts every tickRate, and the off-NavMesh check.
    /// </summary>
    private void InputMovement()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
            TrySpecial();
            return;
        }

        // Z sends ReportKill to the master client with this owner as killer, no victim and 3, then
        // skips the rest of the frame.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            MatchManager.Instance().photonView.RPC("ReportKill", PhotonTargets.MasterClient, photonView.owner, null, 3);
            PhotonNetwork.SendOutgoingCommands();
            return;
        }

        // Both timelines are locked here and unlocked at the end, bracketing every read and write
        // this frame.
        positionTimeline.LockTime();
        rotationTimeline.LockTime();

        Vector2 attackDir = InputManager.AttackInput();

        // Aim input starts the fire effect for everyone once. It also drops future rotation
        // samples and writes the aim at time 0, so the owner turns immediately. Aim ticks restart
        // lastAim at most every 0.15 seconds.
        if (attackDir != Vector2.zero)
        {
            if(fireEffect.IsPlaying() == false)
            {
                photonView.RPC("StartFireEffect", PhotonTargets.All);
            }

            rotationTimeline.ClearFutures();
            rotationTimeline.Set(0.0, Quaternion.LookRotation(new Vector3(attackDir.x, 0.0f, attackDir.y), Vector3.up));

            if (Time.time > nextFire)
            {
                nextFire = Time.time + healthRegenIncrement;
                delayedFire = Vector3.zero;

                lastAim = Time.time;
            }

            attackOffset = new Vector3(attackDir.x, 0.0f, attackDir.y).normalized;
        }
        else if (fireEffect.IsPlaying() == true)
        {
            photonView.RPC("StopFireEffect", PhotonTargets.All);
            attackOffset = Vector3.zero;
        }

        // WASD is normalized first and the stick is added separately after its own normalization,
        // so pushing both can give a length of up to 2.
        Vector3 moveDir = Vector3.zero;
        if (Input.GetKey(KeyCode.W))
        {
            moveDir = moveDir + Vector3.forward;
        }
        if (Input.GetKey(KeyCode.S))
        {
            moveDir = moveDir + Vector3.back;
        }
        if (Input.GetKey(KeyCode.D))
        {
            moveDir = moveDir + Vector3.right;
        }
        if (Input.GetKey(KeyCode.A))
        {
            moveDir = moveDir + Vector3.left;
        }

        moveDir.Normalize();

        Quaternion newAimDir = Quaternion.identity;
        bool needUpdate = false;
        if(InputManager.MoveInput() != Vector2.zero)
        {
            Vector3 inputMoveDir = new Vector3(InputManager.MoveInput().x, 0.0f, InputManager.MoveInput().y);
            inputMoveDir.Normalize();

            moveDir = moveDir + inputMoveDir;
        }

        if (moveDir != Vector3.zero)
        {
            moveOffset = moveDir;
        }
        else
        {
            moveOffset = Vector3.zero;
        }

        // The indicator is hidden and flattened to its zero-depth scale unless aim is held and
        // Time.time is past nextFire.
        if (attackDir == Vector2.zero || Time.time <= nextFire)
        {
            aimIndicator.SetActive(false);
            aimIndicator.transform.localScale = aimIndicatorHiddenScale;
        }
        else
        {
            if(aimIndicator.activeSelf == false)
            {
                anim.Play(drawAnim);
            }
            newAimDir = Quaternion.LookRotation(new Vector3(attackDir.x, 0.0f, attackDir.y), Vector3.up);
            needUpdate = true;

            rotationTimeline.ClearFutures();
            rotationTimeline.Set(0.0, newAimDir);

            aimIndicator.SetActive(true);
            aimIndicator.transform.localScale = Vector3.MoveTowards(aimIndicator.transform.localScale, aimIndicatorFullScale, aimIndicatorScaleSpeed * Time.deltaTime);
        }

        // Example at runSpeed 3 and multiplier 1: the prediction lands 3 × 0.1 × 2 = 0.6 units
        // ahead, and adjustedPos is the midpoint between that and the sample already scheduled at
        // inputDelay. Shooting uses walkSpeed instead.
        if (Time.time >= lastUpdate + tickRate)
        {
            float moveSpeed = (fireEffect.IsPlaying() == true) ? walkSpeed : runSpeed;

            lastUpdate = Time.time;

            Vector3 pos = positionTimeline.Get(inputDelay);
            Vector3 currentPos = transform.position;

            Vector3 newPos = currentPos + moveDir * moveSpeed * speedMultiplier * (float)tickRate * 2.0f;
            Vector3 adjustedPos = (pos + newPos) * 0.5f;
            Vector3 moveVec = adjustedPos - currentPos;
            Quaternion newRotDir = rotationTimeline.Get(inputDelay);
            // Blend weight toward the scheduled aim rotation: 0.9 within aimSmoothTime of the last
            // aim tick, 0.7 when standing, 0.3 when moving. The other end is the current body
            // rotation when standing, or the move direction otherwise.
            Quaternion newRot = Quaternion.Lerp(moveDir == Vector3.zero ? body.bodyPivot.localRotation : Quaternion.LookRotation(moveVec.normalized, Vector3.up), newRotDir, Time.time < (lastAim + aimSmoothTime) ? 0.90f : moveDir == Vector3.zero ? 0.70f : 0.30f);

            bool movementCollision = false;
            // A sphere of the player's collider radius is swept along the planned move. Hits on
            // layers 10 and 16 send the move through ResolveCollision, and if that fails the
            // current position is sent instead.
            RaycastHit[] hits = Physics.SphereCastAll(currentPos, sphereCollider.radius, moveVec.normalized, moveVec.magnitude);
            List<RaycastHit> wallHits = new List<RaycastHit>();
            foreach(RaycastHit hit in hits)
            {
                if(hit.collider.gameObject.layer == 10
                    || hit.collider.gameObject.layer == 16)
                {
                    wallHits.Add(hit);
                }
            }

            if(wallHits.Count > 0)
            {
                movementCollision = true;

                Vector3 collidePosition;
                bool collide = ResolveCollision(currentPos, adjustedPos, new int[]{10, 16}, 0, out collidePosition);

                // Without needUpdate, one combined sample goes to everyone. With it, position goes
                // to all clients and the aim rotation only to others, since the owner has already
                // written it.
                if(needUpdate == false)
                {
                    photonView.RPC("SetTimelines", PhotonTargets.All, inputDelay, (collide == true) ? collidePosition : currentPos, inputDelay, newRot, PhotonNetwork.time);
                }
                else
                {
                    photonView.RPC("SetPositionTimeline", PhotonTargets.All, inputDelay, (collide == true) ? collidePosition : currentPos, PhotonNetwork.time);
                    photonView.RPC("SetRotationTimeline", PhotonTargets.Others, inputDelay, newAimDir, PhotonNetwork.time);
                }
            }

            if(movementCollision == false)
            {
                if(needUpdate == false)
                {
                    photonView.RPC("SetTimelines", PhotonTargets.All, inputDelay, adjustedPos, inputDelay, newRot, PhotonNetwork.time);
                }
                else
                {
                    photonView.RPC("SetPositionTimeline", PhotonTargets.All, inputDelay, adjustedPos, PhotonNetwork.time);
                    photonView.RPC("SetRotationTimeline", PhotonTargets.Others, inputDelay, newAimDir, PhotonNetwork.time);
                }
            }

            PhotonNetwork.SendOutgoingCommands();
        }

        // The transform chases the timeline's current position at up to runSpeed per second, so
        // the owner also moves on the delayed schedule it broadcasts.
        transform.position = Vector3.MoveTowards(transform.position, positionTimeline.Get(0.0), Time.deltaTime * runSpeed);

        NavMeshHit navHit;
        // A player with no NavMesh point within 3 units of its position dies and respawns.
        if (NavMesh.SamplePosition(transform.position, out navHit, 3.0f, -1) == false)
        {
            photonView.RPC("Die", PhotonTargets.All, true);
        }

        rotationTimeline.UnlockTime();
        positionTimeline.UnlockTime();
    }

    /// <summary>
    /// Slides a blocked move along a wall. It picks a random wall hit, stands off 1.25 radii along
    /// the flattened normal, and spends the remaining distance along the wall tangent scaled by the
    /// move's alignment with it. Example: hitting a wall with normal -x while moving at 45 degrees
    /// slides about 0.71 of the remainder along +z, while a head-on move does not slide at all.
    /// </summary>
    protected bool ResolveCollision( Vector3 fromPos, Vector3 toPos, int[] layerMask, int attempt, out Vector3 newPos )
    {
        if(attempt >= maxAttempts)
        {
            newPos = fromPos;
            return false;
        }

        Vector3 direction = toPos - fromPos;
        RaycastHit[] hits = Physics.SphereCastAll(fromPos, sphereCollider.radius, direction.normalized, direction.magnitude);
        List<RaycastHit> wallHits = new List<RaycastHit>();
        foreach(RaycastHit hit in hits)
        {
            foreach(int lm in layerMask)
            {
                if(hit.collider.gameObject.layer == lm)
                {
                    wallHits.Add(hit);
                    break;
                }
            }
        }

        RaycastHit chosenHit = wallHits[UnityEngine.Random.Range(0, wallHits.Count)];
        Vector3 point = new Vector3(chosenHit.point.x, transform.position.y, chosenHit.point.z);
        Vector3 wallDir = new Vector3(chosenHit.normal.x, 0.0f, chosenHit.normal.z).normalized;
        Vector3 wallTangent = new Vector3( -wallDir.z, 0.0f, wallDir.x );

        float angleDot = Vector3.Dot(direction.normalized, wallTangent);

        wallTangent = wallTangent * angleDot;

        float remainingDistance = Mathf.Max(0, direction.magnitude - ((point + wallDir * 1.25f * sphereCollider.radius) - fromPos).magnitude);

        bool worked = true;
        newPos = ((point + wallDir * 1.25f * sphereCollider.radius) + wallTangent * remainingDistance);
        // The candidate is rejected when any collider on the given layers overlaps a sphere of the
        // player's radius placed there.
        foreach(Collider c in Physics.OverlapSphere(((point + wallDir * 1.25f * sphereCollider.radius) + wallTangent * remainingDistance), sphereCollider.radius))
        {
            foreach(int lm in layerMask)
            {
                if(c.gameObject.layer == lm)
                {
                    worked = false;
                    break;
                }
            }
        }

        if(worked == true)
        {
            return true;
        }

        // The retry sweeps from the original start toward the rejected candidate with the attempt
        // count raised.
        return ResolveCollision(fromPos, newPos, layerMask, ++attempt, out newPos);
    }

    /// <summary>
    /// Example with maxCameraOffset 5: moving only gives moveOffset × 2.5, aiming only gives
    /// attackOffset × 5, and doing both gives 0.375 × moveOffset plus 4.25 × attackOffset.
    /// </summary>
    public Vector3 CameraOffset()
    {
        if(moveOffset == Vector3.zero)
        {
            return attackOffset * maxCameraOffset;
        }
        else if(attackOffset == Vector3.zero)
        {
            return (moveOffset * maxCameraOffset) * 0.5f;
        }

        return Vector3.Lerp((moveOffset * maxCameraOffset) * 0.5f, attackOffset * maxCameraOffset, 0.85f);
    }

    /// <summary>
    /// Unit aim direction on the XZ plane; it is reset to zero when the fire effect stops.
    /// </summary>
    public Vector3 AttackOffset()
    {
        return attackOffset;
    }

    /// <summary>
    /// Kills every pending audio fade job in all six lists when the player object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(beeAudioJobs != null)
        {
            foreach(Job audioJob in beeAudioJobs)
            {
                audioJob.Kill();
            }
        }

        if(captainAudioJobs != null)
        {
            foreach(Job audioJob in captainAudioJobs)
            {
                audioJob.Kill();
            }
        }

        if(fabFemmeAudioJobs != null)
        {
            foreach(Job audioJob in fabFemmeAudioJobs)
            {
                audioJob.Kill();
            }
        }

        if(iceCubeAudioJobs != null)
        {
            foreach(Job audioJob in iceCubeAudioJobs)
            {
                audioJob.Kill();
            }
        }

        if(limeLightAudioJobs != null)
        {
            foreach(Job audioJob in limeLightAudioJobs)
            {
                audioJob.Kill();
            }
        }

        if(phoenixAudioJobs != null)
        {
            foreach(Job audioJob in phoenixAudioJobs)
            {
                audioJob.Kill();
            }
        }
    }
}
