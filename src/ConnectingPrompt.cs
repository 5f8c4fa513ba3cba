using UnityEngine;

public class ConnectingPrompt : MonoBehaviour
{
	private static ConnectingPrompt cp;

	void Awake()
	{
		// Hides itself on wake, so it must start active in the scene for Awake to register it.
		cp = this;
		gameObject.SetActive(false);
	}

	public static void Show()
	{
		if (cp == null) { cp = FindObjectOfType<ConnectingPrompt>(); }
		if (cp != null) { cp.gameObject.SetActive(true); }
	}

	public static void Hide()
	{
		if (cp != null) { cp.gameObject.SetActive(false); }
	}
}
