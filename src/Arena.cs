using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the level's spawn points and pickup spawns. The master client hands out spawn points,
/// spawns pickups and moves the match to Play.
/// </summary>
public class Arena : Photon.PunBehaviour
{
	private static Arena current;

	public int maxConcurrentPickups = 3;

	[SerializeField] private SpawnPoint[] spawnPoints = new SpawnPoint[0];
	[SerializeField] private PickupSpawn[] pickupSpawns = new PickupSpawn[0];
	/// <summary>
	/// Seconds between a granted spawn request and the spawn: longer than the 2 s after which a player
	/// still without a granted spawn takes the master role and spawns itself (NetworkedPlayer.GuaranteeSpawn).
	/// </summary>
	[SerializeField] private float spawnDelay = 2.5f;

	/// <summary>
	/// Master only: the spawn point index each player view holds until it spawns there.
	/// </summary>
	private Dictionary<int, int> reservations = new Dictionary<int, int>();
	private bool playerJoined;

	public static Arena Current()
	{
		return current;
	}

	void Awake()
	{
		current = this;
	}

	void Update()
	{
		// Nothing else enters Play. A newcomer is sent AwaitPlayers by the MatchManager on joining,
		// so it is moved on once the master is playing.
		MatchManager match = MatchManager.Instance();
		if (match != null && PhotonNetwork.isMasterClient)
		{
			MatchManager.MatchState state = match.matchState;
			if (state == MatchManager.MatchState.AwaitPlayers || state == MatchManager.MatchState.WARMUP || (playerJoined && state == MatchManager.MatchState.Play))
			{
				match.photonView.RPC("ChangeMatchState", PhotonTargets.All, (int)MatchManager.MatchState.Play);
				PhotonNetwork.SendOutgoingCommands();
			}
		}
		playerJoined = false;
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		playerJoined = true;
	}

	/// <summary>
	/// Creates the local player and, on the master, the first pickup.
	/// </summary>
	public void Initialize()
	{
		NetworkedPlayer.Create();
		SpawnNewPickup();
	}

	public SpawnPoint RandomSpawnPoint()
	{
		if (spawnPoints.Length == 0)
			return null;
		return spawnPoints[Random.Range(0, spawnPoints.Length)];
	}

	[PunRPC]
	void RequestSpawn(int viewID)
	{
		if (!PhotonNetwork.isMasterClient || spawnPoints.Length == 0)
			return;
		PhotonView view = PhotonView.Find(viewID);
		if (view == null)
			return;

		int index;
		if (!reservations.TryGetValue(viewID, out index))
		{
			// The first free point from a random start; when all are reserved the random one is shared.
			index = Random.Range(0, spawnPoints.Length);
			for (int i = 0; i < spawnPoints.Length; i++)
			{
				int j = (index + i) % spawnPoints.Length;
				if (spawnPoints[j].Reserve())
				{
					index = j;
					reservations[viewID] = j;
					break;
				}
			}
		}

		SpawnPoint sp = spawnPoints[index];
		view.RPC("SetSpawn", view.owner, index, sp.transform.position, sp.Rotation(), (double)spawnDelay, PhotonNetwork.time);
		PhotonNetwork.SendOutgoingCommands();
	}

	[PunRPC]
	void UseSpawn(int index)
	{
		if (index < 0 || index >= spawnPoints.Length)
			return;
		spawnPoints[index].DoSpawn();
		foreach (int viewID in new List<int>(reservations.Keys))
		{
			if (reservations[viewID] == index)
				reservations.Remove(viewID);
		}
	}

	[PunRPC]
	void SpawnNewPickup()
	{
		if (PhotonNetwork.isMasterClient && pickupSpawns.Length > 0)
			StartCoroutine(SpawnPickupNextFrame());
	}

	IEnumerator SpawnPickupNextFrame()
	{
		// A pickup just used is destroyed at the end of this frame and would still count.
		yield return null;
		pickupSpawns[Random.Range(0, pickupSpawns.Length)].SpawnPickup();
	}
}
