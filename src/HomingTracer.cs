/*
 * Moves a bullet by hand along its forward direction and steers it toward the nearest living
 * player other than the shooter. Cast starts the motion and turns off collisions with the shooter.
 * Update scans for a target every 0.1 seconds, turns toward it and stops the bullet once it has
 * travelled past its range. The first collision with ground or another player stops the bullet,
 * spawns an effect and schedules its removal. Init puts every field back to its starting value.
 */
using UnityEngine;

public class HomingTracer : BulletTracer
{
	private const float targetAcquirePeriod = 0.1f;

	/// <summary>
	/// Set on the first ground or player collision, so any later contacts are ignored.
	/// </summary>
	private bool didHit = false;
	private bool doesHit = false;
	/// <summary>
	/// The first scan allows an 85 degree cone. Once a target is chosen, later scans use 60
	/// degrees.
	/// </summary>
	private bool firstTarget = true;
	private NetworkedPlayer target = null;
	private float nextHitTargetAcquire = 0f;
	private Vector3 lastPos = Vector3.zero;
	public override void Init()
	{
		base.Init ();

		didHit = false;
		doesHit = false;
		firstTarget = true;
		target = null;
		lastPos = Vector3.zero;
		nextHitTargetAcquire = 0f;

		// Movement is done through the transform, so any leftover physics motion is cleared.
		GetComponent<Rigidbody> ().velocity = Vector3.zero;
		GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
	}

	//Any collision should destroy the object (if we haven't already done so)
	private void OnCollisionEnter( Collision c )
	{
		//We've already destroyed this object
		if( didHit )
		{
			return;
		}

		if( c.collider.gameObject.layer == 10 ) //Ground
		{
			if( destroyEffect != null )
			{
				ObjectPoolManager.CreatePooled (destroyEffect, transform.position, transform.rotation);
			}
			adjustedSpeed = 0f;
			destroyJobs[1] = new Job( WaitThenDestroy(timeToLive, true), true );
			didHit = true;
			SoundManager.PlaySoundAt (hitSound, transform.position, 0.5f);
		}
		else
		{
			NetworkedPlayer np = c.collider.gameObject.GetComponent<NetworkedPlayer>();
			if( np != null && np != shooter )
			{
				// doesHit comes from Cast. When it is false the bullet still stops, but no hit
				// message is sent.
				if( doesHit )
				{
					np.photonView.RPC ("HitCheck", np.photonView.owner, damage, transform.position, shooter.photonView.viewID, 0d, PhotonNetwork.time, (int)lastingEffect ); //Send a message to the player hit to confirm the hit
					// The hit message is sent straight away instead of waiting for the next send
					// cycle.
					PhotonNetwork.SendOutgoingCommands(); //Send our message right away
				}
					if( destroyEffect != null )
				{
				ObjectPoolManager.CreatePooled (destroyEffect, transform.position, transform.rotation);
				}
				adjustedSpeed = 0f;
				destroyJobs[2] = new Job( WaitThenDestroy(timeToLive, true), true );
				didHit = true;
				SoundManager.PlaySoundAt (hitSound, transform.position, 0.5f);
			}

		}

	}

	protected override void Update()
	{
		// Until Cast sets a positive speed, or after the bullet has stopped, nothing moves.
		if (didHit || adjustedSpeed <= 0f) {
			return;
		}

		//Destroy on distance travelled
		if (adjustedSpeed != 0 && (distanceTravelled > range)) 
		{
			destroyJobs[1] = new Job (WaitThenDestroy (timeToLive, true), true);
			adjustedSpeed = 0f;
			return;
		}

		//If we haven't calculated a target in the alotted time...
		if (Time.time >= nextHitTargetAcquire) 
		{
			target = null;
			foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
				//NOTE: Dead players or a players ourself are to be ignored!
				if (!np.isAlive || np == shooter) {
					continue;
				}

				// The aim point is half a unit above the player's position.
				Vector3 diff = np.transform.position + Vector3.up * 0.5f - transform.position;
				// The angle is measured on the horizontal plane only, so height differences do not
				// widen it.
				float ang = Vector3.Angle (new Vector3 (transform.forward.x, 0, transform.forward.z), new Vector3 (diff.x, 0, diff.z));
				// A target counts only if no collider on layer 10 blocks the straight line to its
				// aim point.
				if (ang <= ((firstTarget)?85:60) 
					&& !Physics.Raycast(transform.position, (np.transform.position + Vector3.up * 0.5f - transform.position).normalized, (np.transform.position + Vector3.up * 0.5f - transform.position).magnitude, 1 << 10))
				{
					// Among valid candidates, the closest by squared distance wins.
					if (target == null || diff.sqrMagnitude < (target.transform.position + Vector3.up * 0.5f - transform.position).sqrMagnitude) 
					{
						target = np;
						firstTarget = false;
					}
				}
			}

			nextHitTargetAcquire = Time.time + targetAcquirePeriod;
		}

		// A target that dies between scans is dropped at once.
		if (target != null && !target.isAlive) {
			target = null;
		}

		if (target != null) {
			Vector3 targetVector = target.transform.position + Vector3.up * 0.5f - transform.position;
			if (targetVector != Vector3.zero) {
				// The bullet turns at most 360 degrees per second, which is 6 degrees per frame at
				// 60 fps.
				transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (targetVector, Vector3.up), Time.deltaTime * 360);
			}
		}

		// For example, at a speed of 20 and a 0.05 second frame, the bullet moves 1 unit and adds
		// it to the distance travelled.
		float curStep = Time.deltaTime * adjustedSpeed;
		distanceTravelled += curStep;
		transform.position += transform.forward * curStep;

	}

	public override void Cast( bool doesHit )
	{
		adjustedSpeed = speed;

		// Ignoring every collider on the shooter stops the bullet from hitting the shooter as it
		// leaves.
		foreach( Collider c in shooter.GetComponentsInChildren<Collider>() )
		{
			Physics.IgnoreCollision (GetComponent<Collider> (), c);
		}

		this.doesHit = doesHit;
	}
}
