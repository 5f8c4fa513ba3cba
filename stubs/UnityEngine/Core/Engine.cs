// Stand-in for the engine's runtime: object registry, lifecycle messages, cloning, coroutines, frames and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, GameObject>> prefabs = new List<KeyValuePair<string, GameObject>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static bool building, inFrame;
		internal static int frame;
		internal static double now;
		internal static string scene = "", pendingScene;
		internal static GameObject holder;

		internal static GameObject[] Live() { return objects.ToArray(); }

		// Finds a message method by name on the component's class chain, at any access level.
		static MethodInfo Method(Type type, string name, object arg, bool hasArg)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(All))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
							list.Add(m);
				methods[(type, name)] = found = list.ToArray();
			}
			foreach (MethodInfo m in found)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					return m;
			}
			return Array.Find(found, m => m.GetParameters().Length == 0);
		}

		internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = Method(c.GetType(), name, arg, hasArg);
			if (m == null)
				return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
				if (r is IEnumerator routine && c is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c.On && !c.live && !c.destroyed && c.go.activeInHierarchy)
				SetLive(c, true);
		}

		internal static void SetLive(Component c, bool on)
		{
			c.live = on;
			Call(c, on ? "OnEnable" : "OnDisable");
		}

		internal static void Changed(GameObject go, bool was)
		{
			if (!building && was != go.activeInHierarchy)
				Propagate(go, !was);
		}

		// Runs Awake/OnEnable or OnDisable (stopping coroutines) down a hierarchy whose active state changed.
		internal static void Propagate(GameObject go, bool on)
		{
			foreach (Component c in go.comps.ToArray())
			{
				if (go.activeInHierarchy != on)
					return;
				if (c.destroyed)
					continue;
				if (on)
					Wake(c);
				else
				{
					if (c.live)
						SetLive(c, false);
					if (c is MonoBehaviour mb)
						mb.StopAllCoroutines();
				}
			}
			foreach (Transform t in t_(go))
				if (t.gameObject.self)
					Propagate(t.gameObject, on);
		}

		static Transform[] t_(GameObject go) { return go.transform.children.ToArray(); }

		internal static Object Clone(Object orig, Transform parent, Vector3? pos, Quaternion rot)
		{
			if (!orig)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject og = orig as GameObject ?? (orig as Component)?.gameObject;
			if (og == null)
			{
				Object copy = (Object)New(orig.GetType());
				CopyFields(orig, copy, map, 0);
				copy.name = orig.name + "(Clone)";
				return copy;
			}
			bool was = building;
			building = true;
			GameObject root = Copy(og, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map, 0);
			root.name = og.name + "(Clone)";
			Transform t = root.transform;
			t.localPosition = og.transform.position;
			t.localRotation = og.transform.rotation;
			if (parent != null)
				t.SetParent(parent, false);
			if (pos.HasValue)
			{
				t.position = pos.Value;
				t.rotation = rot;
			}
			building = was;
			if (!building)
				Propagate(root, true);
			return (Object)map[orig];
		}

		static GameObject Copy(GameObject o, Dictionary<object, object> map)
		{
			GameObject g = o.transform is RectTransform ? new GameObject(o.name, typeof(RectTransform)) : new GameObject(o.name);
			g.self = o.self;
			g.layer = o.layer;
			g.tag = o.tag;
			map[o] = g;
			map[o.transform] = g.transform;
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localRotation = o.transform.localRotation;
			g.transform.localScale = o.transform.localScale;
			foreach (Component c in o.comps)
			{
				if (c is Transform)
					continue;
				Component k = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(k);
				map[c] = k;
				if (c is Behaviour b)
					((Behaviour)k).on = b.on;
			}
			foreach (Transform child in o.transform.children)
				Copy(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
		}

		// Copies the fields the engine would serialize: engine classes all their fields, others public or [SerializeField] ones.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
			{
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
						f.SetValue(dst, Dup(f.GetValue(src), map, depth));
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			// Nested collections pass this check (an int[][] or List<int[]> field is copied into
			// the clone), while Unity does not serialize them, so in Unity the clone keeps that
			// field's initial value.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Dup(object v, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the clone here, whereas Unity's serializer gives a null
			// field of a serializable class, array or list type a new empty instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(Dup(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IList list)
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in list)
					r.Add(Dup(e, map, depth));
				return r;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return v;
			if (depth > 10)
				return null;
			object copy = New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj)
				doomed.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		internal static void DestroyNow(Object obj)
		{
			// A Transform is skipped without a message here, whereas Unity logs an error that
			// destroying a Transform is not allowed.
			if (!obj || obj is Transform)
				return;
			if (obj is Component c)
			{
				Kill(c);
				c.go.comps.Remove(c);
				return;
			}
			if (!(obj is GameObject go))
			{
				obj.destroyed = true;
				return;
			}
			foreach (Transform child in t_(go))
				DestroyNow(child.gameObject);
			foreach (Component k in go.comps.ToArray())
				Kill(k);
			Transform p = go.transform.parent;
			if (p != null)
				p.children.Remove(go.transform);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Kill(Component c)
		{
			if (c.live)
				SetLive(c, false);
			if (c is MonoBehaviour mb)
				mb.StopAllCoroutines();
			if (c.awoken)
				Call(c, "OnDestroy");
			c.destroyed = true;
		}

		// Runs a coroutine until its next yield; nested routines run inside it.
		internal static void Step(Coroutine co)
		{
			co.frame = inFrame ? frame : frame - 1;
			while (!co.done)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				co.wait = e.Current;
				if (co.wait is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (co.wait is WaitForSeconds w)
					co.until = now + w.seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				// Any other yielded value, such as WaitForFixedUpdate, resumes here as yield null
				// does, in the next frame right after Update; Unity resumes WaitForFixedUpdate
				// after its physics step.
				if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame || (!endOfFrame && co.frame == frame)
					|| (co.wait is WaitForSeconds && now < co.until - 1e-9) || (co.wait is Coroutine inner && !inner.done))
					continue;
				Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		static List<Component> Ticked()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.comps)
						if (!(c is Transform))
							list.Add(c);
			return list;
		}

		static void Tick(string message)
		{
			foreach (Component c in Ticked())
				if (c.live && c.started && !c.destroyed && c.go.activeInHierarchy)
					Call(c, message);
		}

		internal static void Frame()
		{
			inFrame = true;
			try
			{
				Run();
			}
			finally
			{
				now += Host.DeltaTime;
				frame++;
				inFrame = false;
			}
		}

		static void Run()
		{
			Host.FrameStart();
			for (int pass = 0; pass < 10; pass++)
			{
				List<Component> fresh = Ticked().FindAll(c => c.live && !c.started);
				if (fresh.Count == 0)
					break;
				foreach (Component c in fresh)
				{
					if (!c.live || c.started || c.destroyed || !c.go.activeInHierarchy)
						continue;
					c.started = true;
					Call(c, "Start");
				}
			}
			Tick("Update");
			RunCoroutines(false);
			// Physics steps once per frame here, after Update and the yield-null coroutines; Unity
			// steps physics with FixedUpdate at a fixed timestep before Update, zero or more times
			// per frame.
			Physics.Step();
			Tick("LateUpdate");
			RunCoroutines(true);
			for (List<KeyValuePair<Object, double>> due; (due = doomed.FindAll(d => d.Value <= now + 1e-9)).Count > 0;)
			{
				doomed.RemoveAll(d => d.Value <= now + 1e-9);
				due.ForEach(d => DestroyNow(d.Key));
			}
			if (pendingScene != null)
				Load(pendingScene);
		}

		internal static void Load(string name)
		{
			pendingScene = null;
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject go in Live())
				if (go.transform.parent == null && !go.keep)
					DestroyNow(go);
			scene = name;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in Live())
				if (go.transform.parent == null)
					Propagate(go, true);
		}

		internal static void Send(string message, object arg)
		{
			foreach (Component c in Ticked())
				if (!c.destroyed && c.go.activeInHierarchy)
					Call(c, message, arg, true);
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.comps.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			coroutines.Clear();
			doomed.Clear();
			scenes.Clear();
			prefabs.Clear();
			holder = null;
			scene = "";
			pendingScene = null;
			now = 0;
			frame = 0;
		}
	}
}
