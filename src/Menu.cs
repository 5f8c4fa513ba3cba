/*
 * Base menu that survives scene loads and opens or closes by toggling its menu object.
 */
using UnityEngine;

public abstract class Menu : MonoBehaviour {
	public MenuType menuType;
	public GameObject menuObj;
	// Use this for initialization
	protected virtual void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	public virtual void OpenMenu() {
		menuObj.SetActive(true);
	}

	public virtual void CloseMenu() {
		menuObj.SetActive(false);
	}
}
