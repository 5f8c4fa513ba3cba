/// <summary>
/// Names five constants whose implicit int values run 0 to 4 in declaration order, so reordering
/// them changes their numbers.
/// </summary>
public enum AchievementType
{
	FIRSTKILL,
	FIRSTWIN,
	KILL50AI,
	WIN10TIMES,
	FASHION
}
