using UnityEngine;

/// <summary>
/// Opening also shows the character preview.
/// </summary>
public class MenuCharacter : Menu {
	public GameObject menuChar;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void OpenMenu() {
		base.OpenMenu();
		menuChar.SetActive(true);
	}
	
	public override void CloseMenu() {
		base.CloseMenu();
		// The preview is hidden only while the menu manager reports a current menu other than
		// NONE.
		if (MenusManager.Instance().GetCurMenuType() != MenuType.NONE) {
			menuChar.SetActive(false);
		}
	}
	
}
