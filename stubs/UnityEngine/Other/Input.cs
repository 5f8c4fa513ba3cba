// Stands in for the engine's input (UnityEngine.Input, KeyCode, Touch, TouchPhase): keys and touches are set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		A = 97, D = 100, S = 115, W = 119, X, Z = 122
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
		private static List<Touch> current = new List<Touch>();
		private static int touchFrame;

		/// <summary>
		/// Host: presses or releases a key before the next frame; GetKeyDown is true on that frame only.
		/// </summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (!down)
			{
				held.Remove(key);
			}
			else if (!held.ContainsKey(key))
			{
				held[key] = Time.frameCount;
			}
		}

		/// <summary>
		/// Host: the touches of the next frame. Later frames see Began/Moved touches as Stationary and lose Ended/Canceled ones.
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			current = new List<Touch>(touches);
			touchFrame = Time.frameCount;
		}

		public static void ResetInputAxes()
		{
			held.Clear();
			current.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return held.ContainsKey(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return held.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		public static Touch[] touches
		{
			get
			{
				if (touchFrame != Time.frameCount)
				{
					touchFrame = Time.frameCount;
					current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
					for (int i = 0; i < current.Count; i++)
					{
						Touch t = current[i];
						t.phase = TouchPhase.Stationary;
						current[i] = t;
					}
				}
				return current.ToArray();
			}
		}
	}
}
