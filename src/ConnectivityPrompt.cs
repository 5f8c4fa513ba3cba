using UnityEngine;

public class ConnectivityPrompt : MonoBehaviour
{
	private static ConnectivityPrompt cp;

	void Awake()
	{
		// Hides itself on wake, so it must start active in the scene for Awake to register it.
		cp = this;
		gameObject.SetActive(false);
	}

	public static void Show()
	{
		if (cp == null) { cp = FindObjectOfType<ConnectivityPrompt>(); }
		if (cp != null) { cp.gameObject.SetActive(true); }
		ConnectingPrompt.Hide();
	}
}
