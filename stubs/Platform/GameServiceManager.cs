// Stands in for the game's game-services manager (sign-in, leaderboards, achievements): never connected.
// The win, kill and AI-kill totals are kept in PlayerPrefs; achievements are only logged.
using UnityEngine;

public class GameServiceManager
{
	public static GameServiceManager Instance { get; } = new GameServiceManager();

	public bool IsConnected()
	{
		return false;
	}

	public void ShowLeaderboards()
	{
		Debug.Log("Game services: not connected, no leaderboards");
	}

	public void UnlockAchievement(AchievementType achievement)
	{
		Debug.Log("Game services: achievement " + achievement + " reached (not connected, not reported)");
	}

	public int Wins()
	{
		return PlayerPrefs.GetInt("GameServiceWins");
	}

	public int Kills()
	{
		return PlayerPrefs.GetInt("GameServiceKills");
	}

	public void IncrWins()
	{
		Add("GameServiceWins", 1);
	}

	public void IncrKills(int kills)
	{
		Add("GameServiceKills", kills);
	}

	public void IncrAIKills(int kills)
	{
		Add("GameServiceAIKills", kills);
	}

	private static void Add(string key, int amount)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + amount);
	}
}
