using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays the engine's part: registers the scenes and prefabs, loads the first scene and runs frames
/// at real-time pace for the seconds given as the first argument (none: until stopped). The engine
/// writes its log to stdout.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
		Scenes.RegisterAll();
		Host.LoadScene(Scenes.First);
		Stopwatch clock = Stopwatch.StartNew();
		for (long frame = 1; frame * Host.DeltaTime <= seconds; frame++)
		{
			Host.Frame();
			if (frame == 2)
			{
				ShowLaunch();
			}
			int wait = (int)(frame * Host.DeltaTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}
	}

	/// <summary>
	/// What the launch left: the player settings it wrote and the menu it opened.
	/// </summary>
	private static void ShowLaunch()
	{
		UnityEngine.Debug.Log("Settings written: defaultBodyId=" + PlayerPrefs.GetString("defaultBodyId") + ", playerName=" + PlayerPrefs.GetString("playerName")
			+ ", NumCoins=" + PlayerPrefs.GetInt("NumCoins") + ", gameLaunches=" + PlayerPrefs.GetInt("gameLaunches"));
		UnityEngine.Debug.Log("Menu opened: " + MenusManager.Instance().GetCurMenuType());
	}
}
