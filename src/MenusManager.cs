/*
 * Persistent menu switcher. It holds the Menu list, opens each entry whose type matches and closes
 * all the others, and records the previous type in lastMenu for menus that check where they came
 * from.
 */
using UnityEngine;

public class MenusManager : MonoBehaviour 
{
	private static MenusManager instance;

	/// <summary>
	/// COUNT means no menu is open, so the START menu opened in Start always passes the same-menu
	/// check.
	/// </summary>
	private MenuType curMenu = MenuType.COUNT;

	public Menu[] menus = new Menu[8];

    public static MenuType lastMenu = MenuType.COUNT;

    public GameObject menuLight;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		instance = this;
	}

	private void Start()
	{
		OpenMenu(MenuType.START);
		InviteManager.gameHasLoaded = true;

	}

	public static MenusManager Instance()
	{
		return instance;
	}

	public void OpenMenu(MenuType menuType)
	{
		// Asking for the menu that is already open is ignored and leaves lastMenu unchanged.
		if (menuType == curMenu)
			return;

        lastMenu = curMenu;

		curMenu = menuType;

		// Each entry must be non-null; a type with no matching Menu just closes all of them.
		foreach(var m in menus)
		{
			if (m.menuType == menuType)
			{
				m.OpenMenu();
			}
			else
			{
				m.CloseMenu();
			}
		}
        menuLight.SetActive(true);
    }

	public void CloseAllMenus()
	{
		foreach(var m in menus)
		{
			m.CloseMenu();
		}
        SoundManager.StopMenuMusic();
		// Resetting to COUNT lets a later OpenMenu of any type go through; lastMenu is left
		// untouched.
		curMenu = MenuType.COUNT;
        menuLight.SetActive(false);
    }

	public MenuType GetCurMenuType()
	{
		return curMenu;
	}
}
