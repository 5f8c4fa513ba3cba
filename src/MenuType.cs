/// <summary>
/// One value per Menu subclass. COUNT marks no menu open.
/// </summary>
public enum MenuType
{
	START,
	CHARACTER,
	SP_LEVEL_SELECT,
	MP_LEVEL_SELECT,
	MP_JOIN,
	SP_MATCH_OVER,
	MP_MATCH_OVER,
	LOOT,
	NONE,
	COUNT
}
