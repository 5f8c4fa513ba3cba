/*
 * Bobs the object up and down on a sine wave, keeping local x and z.
 */
using UnityEngine;

public class HealEffect : MonoBehaviour
{
	[SerializeField]
	private float speed;

	void Update()
	{
		transform.localPosition = new Vector3 (transform.localPosition.x, (Mathf.Sin (Time.time * speed) / 2f), transform.localPosition.z);
	}
}
