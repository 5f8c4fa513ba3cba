/*
 * Axis lists three axes and their negatives; SnapUnit lists seven length units.
 */
namespace ProGrids
{
	public enum Axis
	{
		X,
		Y,
		Z,
		NegX,
		NegY,
		NegZ
	}

	public enum SnapUnit
	{
		Meter,
		Centimeter,
		Millimeter,
		Inch,
		Foot,
		Yard,
		Parsec
	}
}
