/// <summary>
/// Three surface kinds, Grass, Snow and Sand, numbered 0 to 2.
/// </summary>
public enum SurfaceType
{
	Grass,
	Snow,
	Sand
}
