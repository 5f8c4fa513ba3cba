using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer parts of the level scenes: the invite screen that the only player of a private
/// game sees (gone offline), and the scoreboard's invite entry as an invite button.
/// </summary>
public static class MultiplayerParts
{
	public static void Invites(GameObject canvas, PlayerList list)
	{
		GameObject screen = new GameObject("InviteScreen", typeof(RectTransform));
		screen.transform.SetParent(canvas.transform, false);
		InviteScreen invite = screen.AddComponent<InviteScreen>();
		screen.AddComponent<DestroyInOfflineMode>();
		LevelScenes.Ui<Button>("InviteFriends", screen).onClick.AddPersistentListener(invite, "InviteClicked");
		LevelScenes.Ui<Button>("InviteClose", screen).onClick.AddPersistentListener(screen, "SetActive", false);
		GameObject entry = list.transform.Find("InviteEntry").gameObject;
		entry.AddComponent<Button>().onClick.AddPersistentListener(entry.AddComponent<InviteButton>(), "OnClick");
	}

}
