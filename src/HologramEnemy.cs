using UnityEngine;

public class HologramEnemy : MonoBehaviour
{
	[SerializeField]
	private GameObject spawnEffect;

	[SerializeField]
	private GameObject dieEffect;

	[SerializeField]
	private AudioClip spawnSound;

	[SerializeField]
	private AudioClip dieSound;

	//On spawn create a particle effect and play a sound
	void Start()
	{
		Instantiate (spawnEffect, transform.position, transform.rotation);
		AudioSource.PlayClipAtPoint (spawnSound, transform.position);
	}

	//When the Hologram has been aimed at and fired upon, this is called 
	//to create a particle effect and play a sound, then the object is disabled
	public void Hit()
	{
		// The effect and sound are spawned free of this object, so they still play after it is
		// disabled.
		Instantiate (dieEffect, transform.position, transform.rotation);
		AudioSource.PlayClipAtPoint (dieSound, transform.position);

		gameObject.SetActive (false);
	}
}
