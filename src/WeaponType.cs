/// <summary>
/// A single weapon kind, NORMAL, which is also the default 0.
/// </summary>
public enum WeaponType
{
	NORMAL
}
