// Stand-in for the engine's host side and static services (Host API, Time, Application, Resources, PlayerPrefs, Debug, Screen).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>The host's handle on the engine stand-in: scenes, prefabs, frames and the log.</summary>
	public static class Host
	{
		public static readonly List<string> Log = new List<string>();
		public static float DeltaTime { get; set; } = 1f / 60;
		public static event Action OnFrameStart;

		internal static void FrameStart() { OnFrameStart?.Invoke(); }

		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

		public static void RegisterPrefab(string resourcePath, GameObject prefab)
		{
			Engine.prefabs.RemoveAll(p => p.Key == resourcePath);
			Engine.prefabs.Add(new KeyValuePair<string, GameObject>(resourcePath, prefab));
		}

		// A template lives under an inactive holder outside every scene: its components do not wake until cloned.
		// Parent new child objects to it before adding their components.
		public static GameObject CreatePrefabTemplate(string name)
		{
			if (!Engine.holder)
			{
				Engine.holder = new GameObject("PrefabTemplates");
				Engine.holder.self = false;
				Engine.holder.keep = true;
			}
			GameObject go = new GameObject(name);
			go.transform.SetParent(Engine.holder.transform, false);
			return go;
		}

		public static void LoadScene(string name) { Engine.Load(name); }
		public static void Frame() { Engine.Frame(); }

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.Frame();
		}

		public static void RunSeconds(float s) { Frames(Mathf.Max(1, (int)Math.Ceiling(s / DeltaTime - 1e-4))); }

		// Sends a message with its argument (OnApplicationPause, true) to every component of the active objects.
		public static void Send(string message, object arg) { Engine.Send(message, arg); }

		private static GameObject pressed;

		// A finger goes down on a UI object: OnPointerDown to each of its pointer-down handlers.
		public static void PointerDown(GameObject go)
		{
			pressed = go;
			foreach (EventSystems.IPointerDownHandler handler in go.GetComponents<EventSystems.IPointerDownHandler>())
				handler.OnPointerDown(new EventSystems.PointerEventData());
		}

		// The finger is lifted: OnPointerUp to each pointer-up handler, then a click of its button when it is the pressed object.
		public static void PointerUp(GameObject go)
		{
			foreach (EventSystems.IPointerUpHandler handler in go.GetComponents<EventSystems.IPointerUpHandler>())
				handler.OnPointerUp(new EventSystems.PointerEventData());
			UI.Button button = go.GetComponent<UI.Button>();
			if (go == pressed && button != null && button.IsInteractable())
				button.onClick.Invoke();
			pressed = null;
		}

		public static void Reset()
		{
			Engine.Reset();
			Log.Clear();
			OnFrameStart = null;
			DeltaTime = 1f / 60;
			PlayerPrefs.values = null;
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.now; } }
		public static float deltaTime { get { return Host.DeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return Engine.frame; } }
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get { return Engine.scene; } }

		// Takes effect at the end of the current (or next) frame.
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load<Object>(path); }

		public static T Load<T>(string path) where T : Object
		{
			Object[] found = Find(path, typeof(T), false);
			return found.Length > 0 ? (T)found[0] : null;
		}

		public static Object[] LoadAll(string path, Type type) { return Find(path, type, true); }
		public static void UnloadUnusedAssets() { }

		static Object[] Find(string path, Type type, bool folder)
		{
			List<Object> found = new List<Object>();
			foreach (KeyValuePair<string, GameObject> p in Engine.prefabs)
			{
				if (!(folder ? path == "" || p.Key.StartsWith(path.TrimEnd('/') + "/") : p.Key == path) || !p.Value)
					continue;
				Object o = type.IsInstanceOfType(p.Value) ? p.Value : p.Value.GetComponent(type);
				if (o)
					found.Add(o);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	/// <summary>Kept in a file: the path in UNITY_PLAYERPREFS, else playerprefs.txt in the temp folder.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values;

		static string FilePath { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Path.GetTempPath(), "playerprefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] f = line.Split('\t');
						if (f.Length == 3)
							values[Uri.UnescapeDataString(f[0])] = f[1] == "i" ? int.Parse(f[2]) : (object)Uri.UnescapeDataString(f[2]);
					}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Values)
				lines.Add(Uri.EscapeDataString(p.Key) + "\t" + (p.Value is int ? "i\t" + p.Value : "s\t" + Uri.EscapeDataString((string)p.Value)));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Debug
	{
		static void Write(string line)
		{
			Host.Log.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
	}
}
