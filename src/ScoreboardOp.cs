/// <summary>
/// Two scoreboard operations: UpdateScores (0) and Remove (1).
/// </summary>
public enum ScoreboardOp
{
	UpdateScores,
	Remove
}
