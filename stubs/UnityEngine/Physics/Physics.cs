// Stands in for the engine's physics (UnityEngine.Physics, colliders, Rigidbody, LayerMask): sphere and axis-aligned
// box shapes on enabled colliders of active objects; queries, contact enter messages and velocity moves per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers; the host names the game's own.
		private static readonly string[] table = Fill("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI");

		public int value;

		private static string[] Fill(params string[] names)
		{
			string[] t = new string[32];
			names.CopyTo(t, 0);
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
	}

	/// <summary>
	/// Holds only the other collider here, while Unity's Collision also gives contact points,
	/// relative velocity and impulse.
	/// </summary>
	public class Collision
	{
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		internal abstract Shape Shape();
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape Shape()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Shape(this, transform.TransformPoint(center), new Vector3(r, r, r), r);
		}
	}

	/// <summary>
	/// Kept axis-aligned: a rotated box takes the world box around it.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Shape Shape()
		{
			Quaternion q = transform.rotation;
			Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			h = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z));
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z, xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z, wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			Vector3 e = new Vector3(Mathf.Abs(1 - 2 * (yy + zz)) * h.x + Mathf.Abs(2 * (xy - wz)) * h.y + Mathf.Abs(2 * (xz + wy)) * h.z,
				Mathf.Abs(2 * (xy + wz)) * h.x + Mathf.Abs(1 - 2 * (xx + zz)) * h.y + Mathf.Abs(2 * (yz - wx)) * h.z,
				Mathf.Abs(2 * (xz - wy)) * h.x + Mathf.Abs(2 * (yz + wx)) * h.y + Mathf.Abs(1 - 2 * (xx + yy)) * h.z);
			return new Shape(this, transform.position, e, -1f);
		}
	}

	// A collider's world placement: a sphere (radius >= 0) or an axis-aligned box (radius < 0) of the given half extents.
	internal struct Shape
	{
		public Collider collider;
		public bool body;
		public Vector3 center;
		public Vector3 extents;
		public float radius;

		public Shape(Collider collider, Vector3 center, Vector3 extents, float radius)
		{
			this.collider = collider;
			this.center = center;
			this.extents = extents;
			this.radius = radius;
			body = false;
		}

		public Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - center;
			if (radius >= 0f)
			{
				return d.sqrMagnitude <= radius * radius ? p : center + d.normalized * radius;
			}
			return center + new Vector3(Mathf.Clamp(d.x, -extents.x, extents.x), Mathf.Clamp(d.y, -extents.y, extents.y), Mathf.Clamp(d.z, -extents.z, extents.z));
		}

		public bool Overlaps(Vector3 p, float r)
		{
			return (Closest(p) - p).sqrMagnitude <= r * r;
		}

		public bool Touches(Shape o)
		{
			Vector3 d = center - o.center;
			if (Mathf.Abs(d.x) > extents.x + o.extents.x || Mathf.Abs(d.y) > extents.y + o.extents.y || Mathf.Abs(d.z) > extents.z + o.extents.z)
			{
				return false;
			}
			return radius >= 0f ? o.Overlaps(center, radius) : o.radius < 0f || Overlaps(o.center, o.radius);
		}

		// Entry distance t >= 0 of a sphere of radius r (0: a ray) moving from o along unit d; a start inside misses.
		public bool Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 point, out Vector3 normal)
		{
			if (radius >= 0f)
			{
				Vector3 oc = o - center;
				float rr = radius + r, b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - rr * rr, disc = b * b - cc;
				t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
				normal = (o + d * t - center) / rr;
				point = center + normal * radius;
				return cc > 0f && disc >= 0f && t >= 0f;
			}
			float[] oa = { o.x - center.x, o.y - center.y, o.z - center.z }, da = { d.x, d.y, d.z }, ea = { extents.x + r, extents.y + r, extents.z + r };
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
			point = Closest(o + d * t);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForce(Vector3 force)
		{
			// Adds force times fixedDeltaTime as if the mass were 1, while Unity's default force
			// mode divides by the body's mass.
			velocity += force * Time.fixedDeltaTime;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 d = transform.position - explosionPosition;
			if (d.magnitude <= explosionRadius)
			{
				// Only a body within the radius is pushed, so a radius of 0 pushes next to nothing
				// here, while Unity applies the full force at any distance when the radius is 0.
				AddForce(d.normalized * explosionForce * (1f - d.magnitude / explosionRadius));
			}
		}

		public void AddTorque(Vector3 torque)
		{
			// Adds torque times fixedDeltaTime straight to angularVelocity, while Unity scales it
			// by the body's inertia tensor.
			angularVelocity += torque * Time.fixedDeltaTime;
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

		private static List<Shape> Query(int layerMask)
		{
			return Live<Collider>().FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0).ConvertAll(c => c.Shape());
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
			foreach (Shape c in Query(layerMask))
			{
				RaycastHit h = new RaycastHit();
				h.collider = c.collider;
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
			return Query(layerMask).FindAll(c => c.Overlaps(position, radius)).ConvertAll(c => c.collider).ToArray();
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
			// Steps on the frame's deltaTime with no gravity, drag or contact response, so bodies
			// pass through each other, while Unity steps physics on fixedDeltaTime, pulls bodies
			// down by gravity and pushes touching colliders apart.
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
			List<Shape> all = Query(AllLayers);
			for (int i = 0; i < all.Count; i++)
			{
				Shape s = all[i];
				s.body = s.collider.attachedRigidbody != null;
				all[i] = s;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					if ((!all[i].body && !all[j].body) || !all[i].Touches(all[j]))
					{
						continue;
					}
					(Collider, Collider) p = Pair(all[i].collider, all[j].collider);
					if (ignored.Contains(p))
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
			// Only enter messages come from this touching set, while Unity also sends
			// OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit.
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
			object arg = trigger ? other : (object)new Collision { collider = other };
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
