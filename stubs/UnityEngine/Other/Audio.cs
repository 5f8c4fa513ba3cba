// Stands in for the engine's audio and animation records (AudioClip, AudioSource, AudioListener, Animation, Animator).
// No sound is made and no pose computed; play state, volumes and parameters are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		private int samples;
		private int frequency;

		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[System.NonSerialized] private float started = -1f;

		/// <summary>
		/// From Play until Stop or the clip's end (a looping clip never ends).
		/// </summary>
		public bool isPlaying
		{
			get { return started >= 0f && clip != null && (loop || Time.time < started + clip.length); }
		}

		public void Play()
		{
			started = Time.time;
		}

		public void Stop()
		{
			started = -1f;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}

		/// <summary>
		/// Plays the clip from a new object at the position, destroyed when the clip ends.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			if (clip == null)
			{
				return;
			}
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip.length);
		}
	}

	public class Animation : Behaviour
	{
		public bool Play()
		{
			return true;
		}

		public bool Play(string animation)
		{
			return Play();
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetTrigger(string name)
		{
			parameters[name] = true;
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			object v;
			return parameters.TryGetValue(name, out v) && v is bool && (bool)v;
		}

		public void SetInteger(string name, int value)
		{
			parameters[name] = value;
		}
	}
}
