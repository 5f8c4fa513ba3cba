/*
 * Scrolls the main texture of every child renderer at the set speeds.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour
{
	[SerializeField]private float verticalSpeed;
	[SerializeField]private float horizontalSpeed = 1f;

	// Update is called once per frame
	void Update () {
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			// Offsets build up each frame, so a speed of 1 moves one full texture width per
			// second.
			r.material.mainTextureOffset += new Vector2(horizontalSpeed * Time.deltaTime, verticalSpeed * Time.deltaTime);
		}
	}
}
