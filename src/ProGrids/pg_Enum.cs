using UnityEngine;
using ProGrids;

namespace ProGrids
{
	/**
	 * Things that are handy when dealing with Enums.
	 */
	public static class pg_Enum
	{
	/**
	 * Return a given Vector3 with the component along the given Axis (x, xneg, y, yneg, z, zneg) set to zero.
	 */
		public static Vector3 InverseAxisMask(Vector3 v, ProGrids.Axis axis)
		{
			// Negative axes are masked the same as positive ones, and any unlisted axis returns v
			// unchanged.
			switch(axis)
			{
				default:
					return v;

				case Axis.X:
				case Axis.NegX:
					return Vector3.Scale(v, new Vector3(0,1,1));

				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(1,0,1));

				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(1,1,0));
			}
		}
		
		/// <summary>
		/// Keeps only the component along the axis, so (2,3,4) with Axis.Y gives (0,3,0). Unlisted
		/// axes return v unchanged.
		/// </summary>
		public static Vector3 AxisMask(Vector3 v, ProGrids.Axis axis)
		{
			switch(axis)
			{
				default:
					return v;

				case Axis.X:
				case Axis.NegX:
					return Vector3.Scale(v, new Vector3(1,0,0));

				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(0,1,0));

				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(0,0,1));
			}
		}

		/**
		* Returns the value for a SnapUnit as a float.
		*/
		public static float SnapUnitValue(SnapUnit su)
		{
			// Values are in meters, so Inch is a twelfth of a foot: (1/12)*0.3048 ≈ 0.0254.
			// Unknown units fall back to 1.
			switch(su)
			{
				case SnapUnit.Meter:
					return 1f;

				case SnapUnit.Centimeter:
					return .01f;

				case SnapUnit.Millimeter:
					return .001f;

				case SnapUnit.Inch:
					return (1f/12)*.3048f;

				case SnapUnit.Foot:
					return .3048f;

				case SnapUnit.Yard:
					return .9144f;

				case SnapUnit.Parsec:
					return 5f;

				default:
					return 1f;
			}
		}
}
}
