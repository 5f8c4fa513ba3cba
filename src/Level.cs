/// <summary>
/// Names three levels, numbered 0 to 2 in declaration order.
/// </summary>
public enum Level
{
	Level1,
	Level2,
	Level3
}
