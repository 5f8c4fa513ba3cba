using UnityEngine;

public class Pickup : Photon.MonoBehaviour
{
	public string prefabPath;

	[SerializeField] private PickupType pickupType;
	[SerializeField] private GameObject spawnEffect;

	private bool used = false;

	void OnTriggerEnter(Collider c)
	{
		NetworkedPlayer np = c.gameObject.GetComponent<NetworkedPlayer>();
		
		// Only the client that owns the touching player sends the request.
		if (np != null && np.photonView.isMine)
		{
			// Ask master, who can decide whether or not the pickup should be destroyed
			photonView.RPC("RequestUse", PhotonTargets.MasterClient, np.photonView.viewID);
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	void Start()
	{
		SoundManager.PlaySoundAt(GameSound.Gameplay_Pickup_Spawn, transform.position, 1.0f);
		
		if (spawnEffect != null)
		{
			Instantiate(spawnEffect, transform.position, transform.rotation);
		};
	}

	void Update()
	{
		transform.Rotate(Vector3.up, 90f * Time.deltaTime);
	}

	[PunRPC]
	private void Destroy()
	{
		// The owner removes the networked object, and other clients destroy their local copy.
		if (photonView.isMine)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	[PunRPC]
	private void RequestUse(int playerId)
	{
		// Picked up by more than one player at the same instant
		if (used) return;
		
		// So only the master client will run from here
		if (!PhotonNetwork.isMasterClient) return;
		
		// The master client will determine who gets what
		PhotonView view = PhotonView.Find(playerId);

		if (view != null)
		{
			view.RPC("ApplyPickup", PhotonTargets.All, (int)pickupType);
			// The RPC is buffered so that players who join later also remove this pickup.
			photonView.RPC("Destroy", PhotonTargets.AllBuffered);
			
			// This is set only on the master. It makes a second request for the same pickup return
			// early.
			used = true;
			
			Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);
			
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	public static void KillAllPickups()
	{
		Pickup[] pickups = GameObject.FindObjectsOfType<Pickup>();
		
		foreach (Pickup p in pickups)
		{
			// Only the owner sends Destroy, so each pickup gets one RPC.
			if (p.photonView.isMine)
			{
				p.photonView.RPC("Destroy", PhotonTargets.All);
			}
		}
	}
}
