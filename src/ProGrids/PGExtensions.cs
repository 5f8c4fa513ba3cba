using UnityEngine;

namespace ProGrids
{
	public static class PGExtensions
	{
		/// <summary>
		/// Linear scan with Unity's == comparison. An empty array returns false.
		/// </summary>
		public static bool Contains(this Transform[] t_arr, Transform t)
		{
			for(int i = 0; i < t_arr.Length; i++)
			{
				if(t_arr[i] == t)
					return true;
			}

			return false;
		}

		public static float Sum(this Vector3 v)
		{
			return v.x + v.y + v.z;
		}

		/// <summary>
		/// Viewport x and y run from 0 to 1 across the view, and z is the distance in front of the
		/// camera. Points past the far clip plane still pass.
		/// </summary>
		public static bool InFrustum(this Camera cam, Vector3 point)
		{
			Vector3 cp = cam.WorldToViewportPoint(point);
			return cp.x >= 0.0f && // Right of left edge of viewport.
				cp.x <= 1.0f && // Left of right edge of viewport.
				cp.y >= 0.0f && // Above bottom of the viewport.
				cp.y <= 1.0f && // Below top of the viewport.
				cp.z >= 0.0f;   // In front of the camera.
		}
	}
}
