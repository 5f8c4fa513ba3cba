/// <summary>
/// Values 0 to 2 are AI kills; 3 to 5 are player kills, sent by number.
/// </summary>
public enum KillType
{
	AI_PROJECTILE,
	AI_DASH,
	AI_MELEE
}
