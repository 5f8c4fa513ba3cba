/*
 * Marks a place where a player can appear. Its renderers are hidden on Awake; Reserve claims the
 * point once and tints it green, and DoSpawn releases the claim, resets the tint to white and
 * plays the spawn particles.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	[SerializeField]private bool randomRotation;
	[SerializeField]private ParticleSystem[] spawnParticles;
	private bool reserved;

	void Awake()
	{
		reserved = false;

		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = false;
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public Quaternion Rotation()
	{
		if (randomRotation)
		{
			// The int overload gives a whole-degree yaw from 0 to 359.
			return Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0));
		}
		return transform.rotation;
	}

	public bool Reserve()
	{
		// A second Reserve before DoSpawn fails, so two spawns cannot claim the same point.
		if (reserved)
		{
			return false;
		}
		reserved = true;

		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.material.color = Color.green;
		}

		return true;
	}

	public void DoSpawn()
	{
		reserved = false;

		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.material.color = Color.white;
		}

		foreach (ParticleSystem ps in spawnParticles)
		{
			ps.Play();
		}
	}
}
