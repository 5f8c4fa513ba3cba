/*
 * Plays the chosen clip at this object's position each time it is enabled.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour 
{
	[SerializeField] private AudioClip sound;

	void OnEnable()
	{
		if (sound != null)
			AudioSource.PlayClipAtPoint(sound, transform.position);
	}
}
