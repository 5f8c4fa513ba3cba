using UnityEngine;

/// <summary>
/// The registry of everything the engine would load: scene builders by name and prefabs by
/// resource path. Builders live in their own files (MenuScene.cs, LevelScenes.cs, ...).
/// </summary>
public static class Scenes
{
	public const string First = "Menu";

	public static void RegisterAll()
	{
		Host.RegisterScene(First, MenuScene.Build);
		Host.RegisterScene("Empty", () => { });
		LevelScenes.Register();
		TutorialScene.Register();
		HeroPrefabs.Register();
	}
}
