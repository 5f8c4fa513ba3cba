// Stands in for the game's ad controller over the mobile ads SDK: there are no ads, so no rewarded video is ever available.
using UnityEngine;

public class AdController
{
	public static bool inAd;
	public static bool inInterstitialAd;

	private static readonly AdController instance = new AdController();

	public static AdController Instance()
	{
		return instance;
	}

	public bool IsRewardedVideoAvailable()
	{
		return false;
	}

	public void ShowInterstitialAd()
	{
		Debug.Log("Ads: no interstitial ad to show");
	}
}
