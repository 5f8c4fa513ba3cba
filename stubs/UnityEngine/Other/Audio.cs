// Stands in for the engine's audio and animation records (AudioClip, AudioSource, AudioListener, Animation, Animator).
// No sound is made and no pose computed; play state, volumes and parameters are kept, and clips send their events.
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

	public enum WrapMode { Once = 1, Loop = 2 }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	// A clip has no curves here, only its length, wrap mode and the events it sends to its object while playing.
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Once;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}

	// Plays one clip at a time on an object: each frame sends the events whose time the clip passed.
	internal class ClipPlayer
	{
		private AnimationClip clip;
		private float time;

		internal bool Start(AnimationClip c)
		{
			clip = c;
			time = 0f;
			return c != null;
		}

		internal void Tick(GameObject go)
		{
			if (clip == null)
				return;
			float to = time + Time.deltaTime;
			while (true)
			{
				foreach (AnimationEvent e in clip.events.ToArray())
					if (e.time >= time && e.time < to)
						go.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				if (clip == null || to < clip.length)
					break;
				if (clip.wrapMode != WrapMode.Loop || clip.length <= 0f)
				{
					clip = null;
					return;
				}
				to -= clip.length;
				time = 0f;
			}
			time = to;
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		private readonly ClipPlayer player = new ClipPlayer();

		public bool Play()
		{
			return player.Start(clip);
		}

		public bool Play(string animation)
		{
			return player.Start(clip != null && clip.name == animation ? clip : null);
		}

		void Update()
		{
			player.Tick(gameObject);
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		// The states: a trigger plays the clip of its name.
		public AnimationClip[] clips = new AnimationClip[0];
		private readonly ClipPlayer player = new ClipPlayer();

		public void SetTrigger(string name)
		{
			parameters[name] = true;
			foreach (AnimationClip c in clips)
				if (c.name == name)
					player.Start(c);
		}

		void Update()
		{
			player.Tick(gameObject);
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
