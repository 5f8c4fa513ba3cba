using UnityEngine;

public class SpawnEffect : MonoBehaviour
{
	[SerializeField]private float ttl;
	[SerializeField]private Vector3 velocity;

	void Start()
	{
		// Destroys itself ttl seconds after it starts, and moves at a constant world velocity
		// until then.
		Destroy(gameObject, ttl);
	}

	// Update is called once per frame
	void Update ()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
