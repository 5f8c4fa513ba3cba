/*
 * Homing projectile. Every 0.1 seconds it picks the nearest living player, other than the shooter,
 * who lies inside a horizontal cone ahead with no layer-10 collider in between. It then turns
 * toward that player at up to 360 degrees per second while flying forward. Cast starts the motion
 * and decides whether contact deals damage. The first collision with layer 10 or with another
 * player plays an effect and sound, stops the needle and schedules its removal; after that, didHit
 * blocks further collisions and Update.
 */
using UnityEngine;

public class NeedleTracer : BulletTracer
{
    /// <summary>
    /// Seconds between target searches.
    /// </summary>
    private const float targetAcquirePeriod = 0.1f;

    private bool didHit;
    private bool doesHit;
    private NetworkedPlayer target;
    private float nextHitTargetAcquire;
    /// <summary>
    /// Keeps the search cone at 85 degrees until a target has been chosen once; after that, the
    /// cone is 60 degrees.
    /// </summary>
    private bool firstTarget = true;
    private Vector3 lastPos = Vector3.zero;

    protected override void Start()
    {
        base.Start();
        didHit = false;
        // Reset in Start with the other fields, so each launch begins unhit and with the wide
        // cone.
        firstTarget = true;
        lastPos = Vector3.zero;
        nextHitTargetAcquire = 0f;
    }

    private void OnCollisionEnter(Collision c)
    {
        if (didHit)
            return;

        if (c.collider.gameObject.layer == 10)
        {
            ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);
            adjustedSpeed = 0f;
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);
            didHit = true;
            SoundManager.PlaySoundAt(hitSound, transform.position, 0.5f);
        }
        else
        {
            var player = c.collider.gameObject.GetComponent<NetworkedPlayer>();
            if (player != null && player != shooter)
            {
                if (doesHit)
                {
                    // Sends the damage check to the owner of the hit player's view, carrying
                    // damage, impact position, shooter view id and the current network time;
                    // SendOutgoingCommands sends it right away instead of at the next send cycle.
                    player.photonView.RPC("HitCheck", player.photonView.owner, new object[] { damage, transform.position, shooter.photonView.viewID, 0.0, PhotonNetwork.time });
                    PhotonNetwork.SendOutgoingCommands();
                }
                ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);
                adjustedSpeed = 0f;
                destroyJobs[2] = new Job(WaitThenDestroy(timeToLive, true), true);
                didHit = true;
                SoundManager.PlaySoundAt(hitSound, transform.position, 0.5f);
            }
        }
    }

    protected override void Update()
    {
        if (didHit)
            return;

        if (Time.time >= nextHitTargetAcquire)
        {
            target = null;
            foreach (var player in FindObjectsOfType<NetworkedPlayer>())
            {
                if (!player.isAlive || player == shooter)
                    continue;

                // The aim point is half a unit above the player's position; the cone test drops
                // the height, so only the horizontal heading matters.
                Vector3 toPlayer = player.transform.position + Vector3.up * 0.5f - transform.position;
                float angle = Vector3.Angle(new Vector3(transform.forward.x, 0f, transform.forward.z), new Vector3(toPlayer.x, 0f, toPlayer.z));
                // Example: a player 70 degrees off the nose passes on the first search but fails
                // once any target has been chosen.
                if (angle <= (firstTarget ? 85 : 60) && !Physics.Raycast(transform.position, toPlayer.normalized, toPlayer.magnitude, 1 << 10))
                {
                    // Among players that pass, the smallest squared distance wins, which avoids
                    // square roots.
                    if (target == null || toPlayer.sqrMagnitude < (target.transform.position + Vector3.up * 0.5f - transform.position).sqrMagnitude)
                    {
                        target = player;
                        firstTarget = false;
                    }
                }
            }
            nextHitTargetAcquire = Time.time + targetAcquirePeriod;
        }

        // A target that dies is dropped at once, and the needle flies straight until the next
        // search.
        if (target != null && !target.isAlive)
            target = null;

        if (target != null)
        {
            Vector3 toTarget = target.transform.position + Vector3.up * 0.5f - transform.position;
            // LookRotation needs a non-zero direction.
            if (toTarget != Vector3.zero)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget, Vector3.up), Time.deltaTime * 360f);
        }

        // Cast sets adjustedSpeed to speed and a hit sets it to 0, which stops this movement.
        transform.position += transform.forward * Time.deltaTime * adjustedSpeed;
    }

    public override void Cast(bool doesHit)
    {
        this.doesHit = doesHit;
        adjustedSpeed = speed;
        // Stops the needle from colliding with its own shooter; shooter must be set before Cast.
        Physics.IgnoreCollision(GetComponent<Collider>(), shooter.GetComponent<Collider>());
    }
}
