/*
 * Spawns a networked projectile and launches it on every client at a shared moment, giving each
 * its own copy of the motion. Fire sends the launch position, rotation, a delay and the sender's
 * clock to all clients; FireRPC either waits out the remaining delay or, if the moment has passed,
 * places the projectile further along its path. Only the owner's copy has its collider enabled, so
 * only the owner reports hits.
 */
using UnityEngine;
using System.Collections;

public class NetworkedProjectile : Photon.MonoBehaviour
{
	public SphereCollider sphereCollider;

	private Rigidbody rb;
	private Timeline<Vector3> timeline;

	[SerializeField] private float speed = 3f;

	public static NetworkedProjectile Create()
	{
		// The prefab is loaded by path from Resources and spawned below the origin until Fire
		// places it.
		GameObject go = PhotonNetwork.Instantiate("Prefabs/NetworkedProjectile", new Vector3(0, -2, 0), Quaternion.identity, 0);
		NetworkedProjectile np = go.GetComponent<NetworkedProjectile>();
		return np;
	}

	public void Fire(Vector3 position, Quaternion rotation, double fireTime)
	{
		photonView.RPC("FireRPC", PhotonTargets.All, position, rotation, fireTime, PhotonNetwork.time);
		// Flushes the RPC now instead of waiting for the next network send, which keeps remote
		// launch delay low.
		PhotonNetwork.SendOutgoingCommands();
	}

	[PunRPC]
	private void FireRPC(Vector3 position, Quaternion rotation, double fireTime, double timeStamp)
	{
		if (!photonView.isMine)
			fireTime += timeline.RelativeTime(timeStamp);
		
		if (fireTime >= 0.0)
		{
			StartCoroutine(WaitThenFire(position, rotation, (float)fireTime));
		}
		else
		{
			transform.position = position;
			transform.rotation = rotation;
			
			// A launch that is already late moves ahead by the distance it would have flown: at
			// -0.2 s and speed 3 it starts 0.6 units forward.
			transform.position += transform.forward * speed * (float)(-fireTime);
			rb.velocity = transform.forward * speed;
		}
	}

	IEnumerator WaitThenFire(Vector3 position, Quaternion rotation, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		transform.position = position;
		transform.rotation = rotation;
		
		rb.velocity = transform.forward * speed;
	}
	
	[PunRPC]
	private void Explode()
	{
		Destroy(gameObject);
	}
	
	void Awake()
	{
		timeline = new Timeline<Vector3>();
		
		rb = GetComponent<Rigidbody>();
		
		if (photonView.isMine)
		{
			Collider collider = GetComponent<Collider>();
			
			if (collider != null)
				collider.enabled = true;
		}
		
		// Every copy removes itself after 3 seconds, whether or not it hit anything.
		Destroy(gameObject, 3f);
	}

	void OnTriggerEnter(Collider c)
	{
		if (!photonView.isMine) return;
		
		NetworkedPlayer player = c.gameObject.GetComponent<NetworkedPlayer>();

		if (player != null && !player.photonView.isMine)
		{
			// A remote player is told about the hit on its owner's client, and this collider then
			// ignores that player so the projectile passes through instead of hitting again;
			// anything else makes it explode on all clients.
			player.photonView.RPC("HitCheck", player.photonView.owner, transform.position, photonView.viewID, 0.0, PhotonNetwork.time);
			Physics.IgnoreCollision(sphereCollider, c);
		}
		else
		{
			photonView.RPC("Explode", PhotonTargets.All);
		}
		
		PhotonNetwork.SendOutgoingCommands();
	}
}
