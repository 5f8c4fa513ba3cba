/// <summary>
/// A single pickup kind, COIN, which is also the default 0.
/// </summary>
public enum PickupType
{
	COIN
}
