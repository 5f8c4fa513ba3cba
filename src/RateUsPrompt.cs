using UnityEngine;

public class RateUsPrompt : MonoBehaviour {

	[SerializeField] string appStoreLinkAnd;
	[SerializeField] string appStoreLinkIos;
	[SerializeField] GameObject prompt;

	string link;
	int gameLaunches = 1;

	// Use this for initialization
	void Start () {
		// The stored count grows by one per launch: 1 on the first run, then 2, 3 and so on.
		if(PlayerPrefs.HasKey("gameLaunches"))
			gameLaunches += PlayerPrefs.GetInt("gameLaunches");
		PlayerPrefs.SetInt("gameLaunches", gameLaunches);
		link = appStoreLinkAnd;
#if UNITY_IOS
		link = appStoreLinkIos;
#endif
		// Shows on launches 3, 6, 9 and so on. Only PressedYes sets DidRateUs, so PressedNo lets
		// the prompt return.
		if(gameLaunches > 2 && gameLaunches % 3 == 0 && !PlayerPrefs.HasKey("DidRateUs"))
			prompt.SetActive(true); 
	}
	
	public void PressedYes() {
		prompt.SetActive(false);
		PlayerPrefs.SetInt("DidRateUs", 1);
		PlayerPrefs.Save();
		Application.OpenURL(link);
	}

	public void PressedNo() {
		prompt.SetActive(false);
	}
	
}
