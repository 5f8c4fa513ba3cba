// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, attributes)
// and the empty UnityEngine.SceneManagement namespace.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
				go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Live())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.comps)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, keep;
		Transform tr;

		public int layer;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			Attach(tr);
			Engine.objects.Add(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t))
					AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
		}

		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		// Active as a query sees it: a prefab template counts as active under its holder.
		internal bool Shown { get { return self && !destroyed && (tr.parent == null || tr.parent.gameObject == Engine.holder || tr.parent.gameObject.Shown); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool GetActive() { return activeInHierarchy; }

		public void SetActive(bool value)
		{
			if (self == value)
				return;
			bool was = activeInHierarchy;
			self = value;
			Engine.Changed(this, was);
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (Transform c in new List<Transform>(tr.children))
				c.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(tr is RectTransform))
					tr = tr.BecomeRect();
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy && !Engine.building)
				Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return comps.Find(c => type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !Shown)
				return;
			foreach (Component c in comps)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in tr.children)
				child.gameObject.Collect(found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.Shown)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
				return;
			bool got = false;
			foreach (Component c in comps.ToArray())
				got |= Engine.Call(c, methodName, value, true);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			// Only an exact match on the object's own name is found here, unlike Unity, where a
			// name containing '/' is treated as a path through the hierarchy.
			foreach (GameObject go in Engine.Live())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that isn't defined gives null in this stub, unlike Unity, which throws for an
			// undefined tag.
			foreach (GameObject go in Engine.Live())
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, live, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		internal virtual bool On { get { return true; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		internal override bool On { get { return on; } }
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				if (awoken && go.activeInHierarchy)
					Engine.SetLive(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = this };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines)
				if (ReferenceEquals(co.owner, this))
					co.done = true;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal bool done;
		internal int frame = -1;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are thrown away here, unlike Unity, whose RangeAttribute keeps them in its
		/// min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}

namespace UnityEngine.SceneManagement
{
}
