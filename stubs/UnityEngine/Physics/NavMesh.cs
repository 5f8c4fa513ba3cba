// Stands in for the engine's navigation (UnityEngine.NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit): one flat
// walkable ground at y = 0 with nothing blocking on it.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public static class NavMesh
	{
		internal static Vector3 OnGround(Vector3 p)
		{
			return new Vector3(p.x, 0f, p.z);
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if (Mathf.Abs(sourcePosition.y) > maxDistance)
			{
				hit.position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
				return false;
			}
			hit.position = OnGround(sourcePosition);
			return true;
		}

		/// <summary>
		/// Nothing blocks on the flat ground: false, with the hit at the target.
		/// </summary>
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = OnGround(targetPosition);
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { OnGround(sourcePosition), OnGround(targetPosition) };
			return true;
		}
	}

	/// <summary>
	/// Moved by Physics.Step each frame while enabled: nextPosition goes straight toward destination at speed.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public bool updatePosition = true;
		public bool updateRotation = true;

		[System.NonSerialized] private bool placed;
		[System.NonSerialized] private Vector3 next;
		[System.NonSerialized] private Vector3 target;

		private void Place()
		{
			if (!placed)
			{
				placed = true;
				next = target = NavMesh.OnGround(transform.position);
			}
		}

		public Vector3 nextPosition
		{
			get { Place(); return next; }
			set { Place(); next = NavMesh.OnGround(value); }
		}

		public Vector3 destination
		{
			get { Place(); return target; }
			set { Place(); target = NavMesh.OnGround(value); }
		}

		public Vector3 desiredVelocity
		{
			get { return destination == next ? Vector3.zero : (target - next).normalized * speed; }
		}

		internal void Tick(float dt)
		{
			if (!enabled)
			{
				return;
			}
			Vector3 v = desiredVelocity;
			next = Vector3.MoveTowards(next, target, speed * dt);
			if (updatePosition)
			{
				transform.position = next;
			}
			if (updateRotation && v != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(v);
			}
		}
	}
}
