// Stands in for the engine's physics (UnityEngine.Physics, colliders, Rigidbody, LayerMask): sphere and axis-aligned
// box shapes on enabled colliders of active objects; queries, contact enter messages and velocity moves per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Players" };
		private static readonly string[] table = Fill();

		public int value;

		private static string[] Fill()
		{
			string[] t = new string[32];
			for (int i = 0; i < 32; i++)
			{
				t[i] = i < names.Length ? names[i] : "";
			}
			return t;
		}

		/// <summary>
		/// Host: names a layer (the engine's layer table).
		/// </summary>
		public static void SetLayerName(int layer, string name)
		{
			table[layer] = name;
		}

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(table, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? table[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0)
				{
					mask |= 1 << l;
				}
			}
			return mask;
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			LayerMask m;
			m.value = value;
			return m;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public Bounds bounds
		{
			get { return new Bounds(WorldCenter(), Extents() * 2f); }
		}

		public abstract Vector3 ClosestPoint(Vector3 position);

		internal abstract Vector3 WorldCenter();

		internal abstract Vector3 Extents();

		// Entry distance t >= 0 of a sphere of the given radius (0: a ray) moving from o along unit d; a start inside misses.
		internal abstract bool Sweep(Vector3 o, Vector3 d, float radius, out float t, out Vector3 point, out Vector3 normal);

		internal bool Overlaps(Vector3 position, float radius)
		{
			return (ClosestPoint(position) - position).sqrMagnitude <= radius * radius;
		}

		internal bool Touches(Collider other)
		{
			SphereCollider s = other as SphereCollider;
			if (s != null || (s = this as SphereCollider) != null)
			{
				return (s == other ? this : other).Overlaps(s.WorldCenter(), s.WorldRadius());
			}
			Vector3 d = WorldCenter() - other.WorldCenter(), e = Extents() + other.Extents();
			return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		internal float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		internal override Vector3 Extents()
		{
			float r = WorldRadius();
			return new Vector3(r, r, r);
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 c = WorldCenter(), d = position - c;
			float r = WorldRadius();
			return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
		}

		internal override bool Sweep(Vector3 o, Vector3 d, float radius, out float t, out Vector3 point, out Vector3 normal)
		{
			Vector3 c = WorldCenter(), oc = o - c;
			float r = WorldRadius(), rr = r + radius;
			float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - rr * rr, disc = b * b - cc;
			t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
			normal = (o + d * t - c) / rr;
			point = c + normal * r;
			return cc > 0f && disc >= 0f && t >= 0f;
		}
	}

	/// <summary>
	/// Kept axis-aligned: a rotated box takes the world box around it.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		internal override Vector3 Extents()
		{
			Vector3 s = transform.lossyScale * 0.5f;
			Vector3 x = transform.right * (size.x * s.x), y = transform.up * (size.y * s.y), z = transform.forward * (size.z * s.z);
			return new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
				Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 c = WorldCenter(), e = Extents();
			return new Vector3(Mathf.Clamp(position.x, c.x - e.x, c.x + e.x), Mathf.Clamp(position.y, c.y - e.y, c.y + e.y),
				Mathf.Clamp(position.z, c.z - e.z, c.z + e.z));
		}

		internal override bool Sweep(Vector3 o, Vector3 d, float radius, out float t, out Vector3 point, out Vector3 normal)
		{
			Vector3 c = WorldCenter(), e = Extents() + new Vector3(radius, radius, radius);
			float[] oa = { o.x - c.x, o.y - c.y, o.z - c.z }, da = { d.x, d.y, d.z }, ea = { e.x, e.y, e.z };
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			t = 0f;
			point = normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(da[i]) < 1e-8f)
				{
					if (Mathf.Abs(oa[i]) > ea[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-ea[i] - oa[i]) / da[i], t2 = (ea[i] - oa[i]) / da[i];
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > enter)
				{
					enter = t1;
					axis = i;
				}
				exit = Mathf.Min(exit, t2);
			}
			if (axis < 0 || enter > exit || enter < 0f)
			{
				return false;
			}
			t = enter;
			float[] n = new float[3];
			n[axis] = da[axis] > 0f ? -1f : 1f;
			normal = new Vector3(n[0], n[1], n[2]);
			point = ClosestPoint(o + d * t);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;

		public void AddForce(Vector3 force)
		{
			velocity += force * (Time.fixedDeltaTime / mass);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 d = transform.position - explosionPosition;
			if (d.magnitude <= explosionRadius)
			{
				AddForce(d.normalized * explosionForce * (1f - d.magnitude / explosionRadius));
			}
		}

		public void AddTorque(Vector3 torque)
		{
			angularVelocity += torque * (Time.fixedDeltaTime / mass);
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		private static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		private static (Collider, Collider) Pair(Collider a, Collider b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		private static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (T c in (T[])Object.FindObjectsOfType(typeof(T)))
			{
				Collider col = c as Collider;
				if (c != null && c.gameObject.activeInHierarchy && (col == null || col.enabled))
				{
					list.Add(c);
				}
			}
			return list;
		}

		private static List<Collider> Query(int layerMask)
		{
			return Live<Collider>().FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
			{
				ignored.Add(Pair(collider1, collider2));
			}
			else
			{
				ignored.Remove(Pair(collider1, collider2));
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, maxDistance, layerMask);
		}

		/// <summary>
		/// Colliders the sphere overlaps at the start are hit at distance 0, point zero, normal against the sweep.
		/// </summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, radius, direction, maxDistance, layerMask);
		}

		private static RaycastHit[] SphereCast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in Query(layerMask))
			{
				RaycastHit h = new RaycastHit();
				h.collider = c;
				if (radius > 0f && c.Overlaps(origin, radius))
				{
					h.normal = -d;
					hits.Add(h);
				}
				else if (d != Vector3.zero && c.Sweep(origin, d, radius, out h.distance, out h.point, out h.normal) && h.distance <= maxDistance)
				{
					hits.Add(h);
				}
			}
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Query(layerMask).FindAll(c => c.Overlaps(position, radius)).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Query(layerMask).Exists(c => c.Overlaps(position, radius));
		}

		/// <summary>
		/// Called by the engine once per frame: moves rigidbodies and navmesh agents, then sends trigger and collision
		/// enter messages for pairs newly touching (one side needs a Rigidbody, as in the engine).
		/// </summary>
		public static void Step()
		{
			float dt = Time.deltaTime;
			foreach (Rigidbody rb in Live<Rigidbody>())
			{
				rb.transform.position += rb.velocity * dt;
				if (rb.angularVelocity != Vector3.zero)
				{
					rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
				}
			}
			foreach (NavMeshAgent agent in Live<NavMeshAgent>())
			{
				agent.Tick(dt);
			}
			ignored.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
			List<Collider> all = Live<Collider>();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					(Collider, Collider) p = Pair(a, b);
					if ((a.attachedRigidbody == null && b.attachedRigidbody == null) || ignored.Contains(p) || !a.Touches(b))
					{
						continue;
					}
					now.Add(p);
					if (!touching.Contains(p))
					{
						entered.Add(p);
					}
				}
			}
			touching = now;
			foreach ((Collider a, Collider b) in entered)
			{
				Contact(a, b);
				Contact(b, a);
			}
		}

		private static void Contact(Collider self, Collider other)
		{
			if (self == null || other == null)
			{
				return;
			}
			bool trigger = self.isTrigger || other.isTrigger;
			object arg = other;
			if (!trigger)
			{
				Collision c = new Collision();
				c.collider = other;
				c.rigidbody = other.attachedRigidbody;
				Rigidbody mine = self.attachedRigidbody;
				c.relativeVelocity = (c.rigidbody != null ? c.rigidbody.velocity : Vector3.zero) - (mine != null ? mine.velocity : Vector3.zero);
				arg = c;
			}
			string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject)
			{
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
