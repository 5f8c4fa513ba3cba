using UnityEngine;

/// <summary>
/// Scatters coloured body pieces and then removes the container object. SetColors gives the top,
/// middle and bottom pieces their colours, and Start sends every rigidbody piece flying.
/// </summary>
public class PlayerGibs : MonoBehaviour 
{
	[SerializeField] private GameObject[] topGibs;
	[SerializeField] private GameObject[] middleGibs;
	[SerializeField] private GameObject[] bottomGibs;

	[SerializeField] private float seconds = 3.0f;

	public void SetColors(Color top, Color middle, Color bottom)
	{
		foreach (GameObject g in topGibs)
		{
			foreach (Renderer r in g.GetComponentsInChildren<Renderer>())
			{
				// Reading material gives each renderer its own material instance, so tinting one
				// piece does not change the shared asset.
				r.material.color = top;
			}
		}
		
		foreach (GameObject g in middleGibs)
		{
			foreach (Renderer r in g.GetComponentsInChildren<Renderer>())
			{
				r.material.color = middle;
			}
		}
		
		foreach (GameObject g in bottomGibs)
		{
			foreach (Renderer r in g.GetComponentsInChildren<Renderer>())
			{
				r.material.color = bottom;
			}
		}
	}

	void Start()
	{
		Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();

		foreach (Rigidbody rb in rbs)
		{
			rb.AddExplosionForce(250f, transform.position, 2f);
			rb.AddTorque(Random.rotation * Vector3.up * 150f);

			// Unparenting keeps each piece alive when the container is destroyed below.
			rb.transform.parent = null;
			
			// With seconds at 3, each piece lasts between 0.3 and 3.3 seconds, so they vanish at
			// different times.
			Destroy(rb.gameObject, seconds * Random.Range(0.1f, 1.1f));
		}

		Destroy(gameObject);
	}
}
