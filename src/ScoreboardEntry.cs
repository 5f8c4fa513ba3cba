/// <summary>
/// A struct, so entries taken from the scoreboard list are copies and must be written back.
/// </summary>
public struct ScoreboardEntry
{
	public PhotonPlayer player;
	public int playerKills;
	public int aiKills;
	public int deaths;
	public int ping;
}
