/*
 * Runs a bot player that lives on the Photon network and is steered by a NavMeshAgent. Create
 * places it, asks the master client for a spawn and broadcasts a buffered setup RPC. Each frame on
 * the owning client, Update calls AIMovement_NavAgentOnly, which runs Behave to pick a target,
 * cover and agent destination, then moves the transform and turns bodyRotation; remote copies call
 * SyncedMovement instead. Behave, HitCheck and the HesitateLoop coroutine all write aiState, so
 * their changes interleave. PosePlayer then applies bodyRotation and leg direction on every
 * client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random=UnityEngine.Random;

public class AIPlayer : NetworkedPlayer {

	new const string prefabPath = "Prefabs/AIPlayer";

	[SerializeField] float fireDelay = 2f;
	[SerializeField] float maxAimOffset = 30f;
	[SerializeField] float aimOffsetChangeSpeed = 1f;
	[SerializeField] float behaviour = 0.5f;
	[SerializeField] LineRenderer destLR;
	/// <summary>
	/// -1 means no pending intent to fire; otherwise it holds the time the target first became
	/// shootable, and firing starts fireDelay seconds later.
	/// </summary>
	float fireIntentStart = -1f;
	[SerializeField] private float thinkPeriod = 1f;

	UnityEngine.NavMeshAgent navAgent;

	float nextMoveTime;
	bool isStopped;
	/// <summary>
	/// Rotation that the movement code turns toward a capped number of degrees per frame;
	/// PosePlayer copies it onto the body pivot.
	/// </summary>
	Quaternion bodyRotation = Quaternion.identity;

	/// <summary>
	/// Last destination chosen by roaming, compared with navAgent.destination to notice when
	/// chasing or fleeing has replaced it.
	/// </summary>
	Vector3 roamTarget;

	enum AIState
	{
		Aggressive,
		Timid,
		Hesitant
	}

	AIState aiState;
	float nextThink;

	NetworkedPlayer target;
	Collider nearestCover;

	/// <summary>
	/// After a hit, Behave keeps a Timid bot Timid until this time, then makes it Aggressive.
	/// </summary>
	float timidEndTime;
	float lastTargetSwitchTime;
	float nextSpecialTime;

	public static new NetworkedPlayer Create()
	{
		Vector3 pos = Vector3.zero;

		UnityEngine.NavMeshHit hit;
		// Snaps the origin to the nearest navmesh point, searching any distance on all areas (~0),
		// so the agent starts on the mesh; with no mesh it stays at the origin.
		if (UnityEngine.NavMesh.SamplePosition(pos, out hit, Mathf.Infinity, ~0))
		{
			pos = hit.position;
		}

		GameObject newPlayerGO = PhotonNetwork.Instantiate(prefabPath, pos, Quaternion.identity, 0);
		AIPlayer newAI = newPlayerGO.GetComponent<AIPlayer>();
		// The bot starts dead and hidden; Spawn, triggered through RequestSpawn, brings it to
		// life.
		newAI.isNew = false;
		newAI.isAlive = false;
		newAI.fireEffect.isAuthority = true;

		newAI.navAgent = newPlayerGO.GetComponent<UnityEngine.NavMeshAgent>();
		// The agent only plans paths; this script moves the transform itself from
		// navAgent.nextPosition and turns the body through bodyRotation.
		newAI.navAgent.updatePosition = newAI.navAgent.updateRotation = false;

		NetworkedPlayer newPlayer = newPlayerGO.GetComponent<NetworkedPlayer>();

		// Only the owner asks the master for a spawn, while SetUpPlayer is buffered so clients
		// joining later also run it.
		if (newPlayer.photonView.isMine)
		{
			Arena.Current().photonView.RPC("RequestSpawn", PhotonTargets.MasterClient, newPlayer.photonView.viewID);
		}
		newPlayer.photonView.RPC("SetUpPlayer", PhotonTargets.AllBuffered, "");

		PhotonNetwork.SendOutgoingCommands();
		return newPlayer;
	}

	public void WaitThenDestroy(float waitTime)
	{
		StartCoroutine(WaitThenDestroyCR(waitTime));
	}

	private System.Collections.IEnumerator WaitThenDestroyCR(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		PhotonNetwork.Destroy(gameObject);
	}

	[PunRPC]
	protected override void HitCheck(float damage, Vector3 hitPosition, int shooterId, double hitTime, double timeStamp, int lastingEffect = -1)
	{
		// Note: This logic only runs on the client that owns the player being hit (because only that client can destroy it).

		if(!photonView.isMine || !isAlive)
			return;

		// Validate that the player existed at the time in the shooter client's past that the body was fired and that the shot isn't being lag compensated by more
		// than the rewind threshold.
		base.HitCheck(damage, hitPosition, shooterId, hitTime, timeStamp, lastingEffect);

		// Being hit makes the bot Timid for 4 seconds and retargets it on the shooter, sharing
		// Behave's one-second switch cooldown.
		aiState = AIState.Timid;
		timidEndTime = Time.time + 4f;
		PhotonView shooter = PhotonView.Find(shooterId);

		if(shooter != null && Time.time > lastTargetSwitchTime + 1f)
		{
			target = shooter.gameObject.GetComponent<NetworkedPlayer>();
			lastTargetSwitchTime = Time.time;
		}
	}



	protected override void Awake()
	{
		DontDestroyOnLoad(gameObject);

		positionTimeline = new Timeline<Vector3>();		
		rotationTimeline = new Timeline<Quaternion>();

		Hide();

		StartCoroutine(HesitateLoop());
	}

	void Start()
	{
		// Starting in the dead state keeps the agent disabled until Spawn; the first special
		// attempt comes 10 to 30 seconds later.
		DieStuff();
		nextSpecialTime = Time.time + Random.Range(10f, 30f);
	}

	/// <summary>
	/// Every 1 to 5 seconds the bot freezes as Hesitant for 0.5 to 1.5 seconds, then returns to
	/// Timid, which Behave promotes to Aggressive once timidEndTime has passed.
	/// </summary>
	System.Collections.IEnumerator HesitateLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(1f, 5f));
			aiState = AIState.Hesitant;
			yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
			aiState = AIState.Timid;
		}
	}

	protected override void Update()
	{

		if(!isAlive)
			return;

		if(photonView.isMine)
		{
			DoLastingEffects();
			// Checked again because DoLastingEffects can kill the bot.
			if (isAlive)
			{ //skip if player killed by effects
				RegenHealth();
				AIMovement_NavAgentOnly();
			}
		}
		else
		{
			SyncedMovement();
		}

		PosePlayer();
	}

	protected override void Spawn()
	{
		base.Spawn();

		// Warps the agent's internal position to the spawn point and clears its old path by aiming
		// it at its own position.
		navAgent.enabled = true;
		navAgent.nextPosition = transform.position;
		navAgent.destination = transform.position;
	}

	protected override void DieStuff()
	{
		base.DieStuff();

		// navAgent is assigned only in Create, so instances not made there have none.
		if (navAgent != null)
			navAgent.enabled = false;
	}

	void Behave()
	{
		bool hadTarget = target != null;

		if (target != null && !target.isAlive)
			target = null;

		List<NetworkedPlayer> nearbyPlayers = new List<NetworkedPlayer>();
		if(Time.time > nextSpecialTime) {
			TrySpecial();
			nextSpecialTime = Time.time + Random.Range(10f, 30f);
		}

		// The player and cover scans run once per thinkPeriod, not every frame.
		if (Time.time > nextThink)
		{
			foreach (NetworkedPlayer player in FindObjectsOfType(typeof(NetworkedPlayer)) as NetworkedPlayer[])
			{
				if (player != null && player != this && player.isAlive)
				{
					if((player.transform.position - transform.position).magnitude < 15f)
						nearbyPlayers.Add(player);
				}
			}
			
			if (nearbyPlayers.Count != 0)
			{
				NetworkedPlayer closest = nearbyPlayers[0];
				float dist = (transform.position - closest.transform.position).magnitude;
				for (int i = 1; i < nearbyPlayers.Count; i++)
				{
					float dist2 = (transform.position - nearbyPlayers[i].transform.position).magnitude;
					if (dist2 < dist)
					{
						closest = nearbyPlayers[i];
						dist = dist2;
					}
				}

				// Switches only when there is no target or the current one is over twice as far as
				// the closest. Example: closest at 4, current at 9 switches (9 > 8); current at 7
				// stays.
				if (target == null || (transform.position - target.transform.position).magnitude > 2f * dist)
				{
					if (Time.time > lastTargetSwitchTime + 1f)
					{
						target = closest;
						lastTargetSwitchTime = Time.time;
					}
				}
			}

			// Mathf.Pow(2, 10) is 1024, the mask bit for layer 10. nearestCover is replaced only
			// by closer cover and is cleared only in DropGibs.
			Collider[] cArr = Physics.OverlapSphere(transform.position, 10f, (int)Mathf.Pow(2, 10)); //Only check for colliders in the cover layer
			foreach (Collider c in cArr) {
				if (c.tag == "Cover") {
					if (nearestCover == null || (transform.position - c.transform.position).sqrMagnitude < (transform.position - nearestCover.transform.position).sqrMagnitude)
						nearestCover = c;
				}
			}
			nextThink = Time.time + thinkPeriod;
		}
		
		// Hesitant is left alone so the pause from HesitateLoop is not cut short.
		if (aiState != AIState.Hesitant && aiState != AIState.Aggressive && Time.time > timidEndTime)
		{ 
			aiState = AIState.Aggressive;
		}

		// Low health overrides any state set above, every call.
		if (health < 0.3f)
		{ //if almost dead and not attacking while being low health, get scared
			aiState = AIState.Timid;
		}
		
		switch (aiState)
		{
			case AIState.Timid:
				if (target != null && nearestCover != null) //Need to compare positions
				{
					// Flees when nothing on layer 10 blocks the line to the target, or when health
					// is low, to a point 3 units behind the cover away from the target. Example:
					// cover (0,0,0), target (5,0,0) gives (-3,0,0).
					if (!Physics.Raycast(transform.position, (target.transform.position - transform.position).normalized, (transform.position - target.transform.position).magnitude, (int)Mathf.Pow(2, 10)) || health < 0.3f) //if there's no wall between: run away!
					{
						navAgent.destination = nearestCover.transform.position + (nearestCover.transform.position - target.transform.position).normalized * 3f;
						return;
					}
				}
				// Timid with a blocked line or no cover falls through to roaming, which acts only
				// when there is no target.
				break;
			case AIState.Aggressive:
				if (target != null) { 
					navAgent.destination = target.transform.position;
					return;
				}
				break;
			case AIState.Hesitant:
				// Standing still is done by making its own position the destination.
				navAgent.destination = transform.position;
				return;
		}
		if(target == null)
		{
			// Picks a new roam point when another state changed the destination or when the
			// agent's next position equals the current one, that is, it has stopped moving.
			if(roamTarget != navAgent.destination || transform.position == navAgent.nextPosition) //Either you've reached your target or this is your first time setting a target.
			{
				// FindObjectOfType returns some pickup, not the nearest; the bot keeps its own
				// height.
				Pickup pickup = FindObjectOfType<Pickup>();
				if(pickup != null)
				{
					navAgent.destination = new Vector3(pickup.transform.position.x, transform.position.y, pickup.transform.position.z);
					roamTarget = navAgent.destination;
				}
				else
				{
					// The int overload of Random.Range excludes the maximum, so each offset is a
					// whole number from -5 to 4.
					Vector3 randRoamTarget = transform.position + new Vector3(Random.Range(-5, 5), 0, Random.Range(-5, 5));
					UnityEngine.NavMeshHit hit;
					if (UnityEngine.NavMesh.SamplePosition(randRoamTarget, out hit, Mathf.Infinity, ~0))
					{
						navAgent.destination = new Vector3(hit.position.x, randRoamTarget.y, hit.position.z); //Keep randRoamTarget's height so that the Y value is at least on the ground instead of being 0.
						roamTarget = navAgent.destination;
					}
				}
			}
		}
	}

	/// <summary>
	/// Timeline-based movement: runs Behave, then at tickRate blends the delayed timeline position
	/// with a new step, clamps it to the navmesh and broadcasts position and rotation by RPC.
	/// </summary>
	void AIMovement()
	{
		// Bots stay idle until the tutorial is done or running.
		if (!TutorialManager.hasDoneTutorial && !TutorialManager.inTutorial)
			return;

		// Perlin noise of about 0 to 1 maps to about -1 to 1, so with maxAimOffset 30 the aim
		// drifts smoothly within roughly ±30 degrees.
		float aimOffset = ((Mathf.PerlinNoise(0, Time.time * aimOffsetChangeSpeed) * 2) - 1) * maxAimOffset;
		navAgent.nextPosition = transform.position;
		Behave();

		positionTimeline.LockTime();
		rotationTimeline.LockTime();

		Vector3 vel = navAgent.desiredVelocity.normalized;
		float distFactor = (navAgent.destination - transform.position).sqrMagnitude;
		float factorThreshold = 3;
		if (aiState == AIState.Aggressive)
			factorThreshold = 8;
		// Slows near the destination. Example: threshold 3, squared distance 1.5 gives half speed.
		if (distFactor < factorThreshold)
		{
			distFactor /= factorThreshold;
			vel = vel * distFactor;
		}
		Vector3 newPlayerMovement = new Vector3(vel.x, 0, vel.z);

		Quaternion idealRotation = Quaternion.identity;
		bool hasIdealRotation = false;
		Vector2 shootControl = Vector2.zero;
		if (target != null)
		{
			Vector3 aim = target.transform.position - transform.position;
			float dist = aim.magnitude;
			aim.y = 0;

			// Shoots only with a clear layer-10 line and within 10 units.
			if (!Physics.Raycast(transform.position, aim.normalized, dist, (int)Mathf.Pow(2, 10)) && dist < 10)
			{
				aim = Quaternion.Euler(0, aimOffset, 0) * aim;
				shootControl = new Vector2(aim.x, aim.z).normalized;
			}

			idealRotation = Quaternion.LookRotation(aim == Vector3.zero ? Vector3.forward : aim.normalized, Vector3.up);
			hasIdealRotation = true;
		}

		if (shootControl != Vector2.zero)
		{ //if we need to shoot
			if (fireIntentStart == -1)
				fireIntentStart = Time.time;

			if (Time.time > fireIntentStart + fireDelay && !fireEffect.IsPlaying())
				photonView.RPC("StartFireEffect", PhotonTargets.All);
			lastAim = Time.time;
		}
		else if (fireEffect.IsPlaying())
		{
			fireIntentStart = -1f;
			photonView.RPC("StopFireEffect", PhotonTargets.All);
		}
		else if (fireIntentStart != -1f)
		{
			fireIntentStart = -1f;
		}

		if (Time.time >= lastUpdate + tickRate)
		{ //do movement updates @ tickRate

			// Walks while firing or while waiting out fireDelay.
			float actualRunSpeed = fireEffect.IsPlaying() || fireIntentStart != -1f ? walkSpeed : runSpeed;

			lastUpdate = Time.time;
			Vector3 oldP = positionTimeline.Get(inputDelay);

			Vector3 currentP = transform.position;

			Vector3 newP = currentP + newPlayerMovement * actualRunSpeed * speedMultiplier * 0.2f;

			// Averaging the delayed and new positions smooths each step.
			Vector3 nPFinal = (oldP + newP) / 2;
			Vector3 nPV = nPFinal - currentP;

			Quaternion oldR = rotationTimeline.Get(inputDelay);
			Quaternion newR = Quaternion.Lerp(newPlayerMovement == Vector3.zero ? body.bodyPivot.rotation : Quaternion.LookRotation(nPV.normalized, Vector3.up), oldR, Time.time < lastAim + 0.5f ? 0.9f : (newPlayerMovement == Vector3.zero ? 0.7f : 0.3f));

			bool applyCollision = false;
			bool done = false;
			//cast from oldP to nPFinal			
			UnityEngine.NavMeshHit hit;

			// A hit means the step leaves the navmesh, so it is clamped to the hit point, keeping
			// its height.
			if (UnityEngine.NavMesh.Raycast(oldP, nPFinal, out hit, ~0))
			{
				nPFinal = new Vector3(hit.position.x, nPFinal.y, hit.position.z);
			}

			if (!done)
			{
				if (!hasIdealRotation)
				{
					photonView.RPC("SetTimelines", PhotonTargets.All, inputDelay, nPFinal, inputDelay, newR, PhotonNetwork.time);
				}
				else
				{
					photonView.RPC("SetPositionTimeline", PhotonTargets.All, inputDelay, nPFinal, PhotonNetwork.time);
					photonView.RPC("SetRotationTimeline", PhotonTargets.All, inputDelay, idealRotation, PhotonNetwork.time);
				}
			}

			PhotonNetwork.SendOutgoingCommands();
		}

		transform.position = positionTimeline.Get(0);
		rotationTimeline.UnlockTime();
		positionTimeline.UnlockTime();
	}

	void AIMovement_NavAgentOnly()
	{
		if (!TutorialManager.hasDoneTutorial && !TutorialManager.inTutorial)
			return;

		float aimOffset = ((Mathf.PerlinNoise(0, Time.time * aimOffsetChangeSpeed) * 2) - 1) * maxAimOffset;
		Behave();

		// The agent's planned step for this frame, used as the facing direction while moving.
		Vector3 moveDir = navAgent.nextPosition - transform.position;
		float angleSpeed = 240;
		
		Quaternion idealRotation = moveDir == Vector3.zero ? bodyRotation : Quaternion.LookRotation(moveDir.normalized, Vector3.up);
		bool hasIdealRotation = false;
		// Chasing uses runSpeed times speedMultiplier; roaming is capped at the walk and run
		// average (walk 2, run 6 gives 4); shooting drops to walkSpeed.
		navAgent.speed = speedMultiplier * runSpeed;
		if (target == null)
			navAgent.speed = Mathf.Min((walkSpeed + runSpeed) / 2, navAgent.speed);
		Vector2 shootControl = Vector2.zero;
		if (target != null)
		{
			Vector3 aim = target.transform.position - transform.position;
			float dist = aim.magnitude;
			aim.y = 0;

			// Aiming turns at 180 degrees per second, firing at 90, and otherwise 240.
			if (!Physics.Raycast(transform.position, aim.normalized, dist, (int)Mathf.Pow(2, 10)) && dist < 10)
			{
				aim = Quaternion.Euler(0, aimOffset, 0) * aim;
				shootControl = new Vector2(aim.x, aim.z).normalized;

				navAgent.speed = walkSpeed;
				idealRotation = aim == Vector3.zero ? bodyRotation : Quaternion.LookRotation(aim.normalized, Vector3.up);
				angleSpeed = 180;
			}
			else  if (moveDir == Vector3.zero)
			{ //face the target only while standing still
				if (aim != Vector3.zero)
				{
					idealRotation = Quaternion.LookRotation(aim.normalized, Vector3.up);
				}
			}

			hasIdealRotation = true;
		}

		if (shootControl != Vector2.zero)
		{ //if we need to shoot
			if (fireIntentStart == -1)
				fireIntentStart = Time.time;

			if (Time.time > fireIntentStart + fireDelay && !fireEffect.IsPlaying())
			{
				photonView.RPC("StartFireEffect", PhotonTargets.All);
			}
			lastAim = Time.time;
		}
		else if (fireEffect.IsPlaying())
		{
			fireIntentStart = -1f;
			photonView.RPC("StopFireEffect", PhotonTargets.All);
		}
		else if (fireIntentStart != -1f)
		{
			fireIntentStart = -1f;
		}

		if (fireEffect.IsPlaying())
		{
			angleSpeed = 90; //turn slower while shooting
		}

		// Since updatePosition is off, the transform follows the agent's simulated position here.
		transform.position = navAgent.nextPosition;
		// RotateTowards caps the turn per frame: 240 degrees per second at 60 frames per second is
		// 4 degrees.
		bodyRotation = Quaternion.RotateTowards(bodyRotation, idealRotation, Time.deltaTime * angleSpeed);

	}

	protected override void PosePlayer()
	{
		// Horizontal movement since the last frame; under 0.01 counts as standing still, which
		// selects the idle animations.
		Vector3 newPlayerMovement = transform.position - lastPos;
		newPlayerMovement.y = 0;

		if ((newPlayerMovement).magnitude < 0.01f)
			newPlayerMovement = Vector3.zero;


		// Eases the smoothed direction 20% toward this frame's movement each frame.
		moveDirection = Vector3.Lerp(moveDirection, newPlayerMovement, 0.2f);
		body.bodyPivot.rotation = bodyRotation;
		body.headPivot.localRotation = Quaternion.identity;

		if (newPlayerMovement != Vector3.zero)
		{
			targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
		}
		else
		{
			if (fireEffect.IsPlaying())
				AnimTransition(AnimationState.IDLE_SHOOT, false);
			else
				AnimTransition(AnimationState.IDLE, false);

			targetLegDirection = body.bodyPivot.forward;
		}

		// The leg forward vector moves at most 40 * deltaTime per frame toward its target.
		body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40 * Time.deltaTime);

		lastPos = transform.position;
	}

	protected override void DropGibs()
	{
		base.DropGibs();
		// Cover colours are reset to white, and the target and cover are cleared so the next life
		// scans again.
		if (nearestCover != null)
		{
			foreach (Renderer r in nearestCover.gameObject.GetComponentsInChildren<Renderer>())
			{
				r.material.color = Color.white;
			}
		}
		nearestCover = null;
		target = null;
	}
}
