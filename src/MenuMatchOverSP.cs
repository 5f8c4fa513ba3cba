/*
 * Single-player version of the match-over screen. Populate reads only AI kills from the local
 * player's entry, works out the award and picks the claim or continue panel. OpenMenu, AcceptCoins
 * and the 500-coin prize rule then work on coinsEarned and the "NumCoins" PlayerPrefs total, as in
 * the multiplayer screen. No finishing place is shown, and Rematch also resets the heart indicator
 * before restarting warmup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuMatchOverSP : Menu 
{
    [SerializeField]
    private Text statsText;
    [SerializeField]
    private Text coinsText;
    [SerializeField]
    private Text totalCoinsText;
	[SerializeField]
	private Text doubleCoinsText;
	[SerializeField]
	private Text playerCoinsText;

	[SerializeField]
	private Animation coinAnim;

	[SerializeField]
	private GameObject rewardVidObj;

	public GameObject CoinRewardObj;
	public GameObject ContinueObj;

	[SerializeField]
	private GameObject prizeButton;

    [SerializeField]
    private PlayerList playerList;
    [SerializeField]
    private GameObject playAgainButton;

    /// <summary>
    /// Set by Populate and paid by AcceptCoins; it stays 0 when the local player has no entry.
    /// </summary>
    private int coinsEarned = 0;

    /// <summary>
    /// The most recent Awake wins; Instance returns null until then.
    /// </summary>
    private static MenuMatchOverSP menu;

    private int numOpens = 0;

	protected override void Awake()
	{
		base.Awake();
		menu = this;
	}

	public static MenuMatchOverSP Instance()
	{
		return menu;
	}

    public void Populate(List<ScoreboardEntry> scores, bool allowPlayAgain = true, bool fullMatch = true)
    {
        statsText.text = "Kills:\t0";
        coinsText.text = "0";
        coinsEarned = 0;
        totalCoinsText.text = coinsEarned.ToString();
        foreach (var entry in scores)
        {
            if (entry.player == PhotonNetwork.player)
            {
                // Here "Kills" reports aiKills, because only AI kills count in this mode.
                statsText.text = "Kills:\t" + entry.aiKills.ToString() +
                    (fullMatch ? "\nMatch Bonus" : string.Empty);

                var aiCoins = entry.aiKills * 1;
				coinsText.text = aiCoins.ToString() + (fullMatch ? "\n10" : string.Empty);
                // Example: 7 AI kills in a full match give 7 + 10 = 17 coins; a partial match
                // gives 7.
                coinsEarned = aiCoins + (fullMatch ? 10 : 0);
                totalCoinsText.text = coinsEarned.ToString();
            }
        }

        playerList.Populate(scores);

        playAgainButton.SetActive(allowPlayAgain);

		if (AdController.Instance().IsRewardedVideoAvailable())
		{
            rewardVidObj.SetActive(true);
            // Shows in advance what AcceptCoins(true) will pay.
            doubleCoinsText.text = "" + (coinsEarned * 2);
		}
		else
			rewardVidObj.SetActive(false);


        // With a zero award there is no claim panel, only the continue panel.
        if (coinsEarned < 1)
        {
            CoinRewardObj.SetActive(false);
            ContinueObj.SetActive(true);
        }

        ++numOpens;
        if ((numOpens % 1) == 0)
            AdController.Instance().ShowInterstitialAd();
    }
		
	public override void OpenMenu()
	{
        base.OpenMenu();

		if (PlayerPrefs.GetInt("NumCoins") < 500 || BodyPart.AreAllUnlocked())
		{
			prizeButton.SetActive(false);
		}

		playerCoinsText.text = "" + PlayerPrefs.GetInt("NumCoins");

        //Hide coins UI if re-opening from store
        if (MenusManager.lastMenu == MenuType.LOOT)
            return;
		
		// Not reached when returning from LOOT, so the panels keep the state they had before the
		// store.
		CoinRewardObj.SetActive(true);
		ContinueObj.SetActive(false);
    }

	public void AcceptCoins(bool doubled)
	{
		if (doubled)
		{
			// For example, 17 becomes 34, and that value is both shown and stored.
			coinsEarned *= 2;
			totalCoinsText.text = "" + coinsEarned;
		}

		//Transfer Coins
		PlayerPrefs.SetInt("NumCoins", PlayerPrefs.GetInt("NumCoins") + coinsEarned);
        coinAnim.Play();
        CoinRewardObj.SetActive(false);
		//Enable character button if appropriate
		if (PlayerPrefs.GetInt("NumCoins") >= 500 && !BodyPart.AreAllUnlocked())
		{
			// Appears only at 500 coins or more with a body part still locked, and plays the
			// Animation component the button must carry.
			prizeButton.SetActive(true);
			var anim = prizeButton.GetComponent<Animation>();
			anim.Play();
		}
		else
		{
			prizeButton.SetActive(false);
		}
		ContinueObj.SetActive(true);
    }

	public void UpdateCoinUI()
	{
		playerCoinsText.text = "" + PlayerPrefs.GetInt("NumCoins");
	}

    public void Rematch()
    {
        MatchManager curMatch = MatchManager.Instance();
        if (curMatch != null)
        {
            // The heart indicator is reset only when a match exists, before its state goes back to
            // WARMUP.
            UIManager.Instance().ResetHeartIndicator();
            curMatch.ChangeMatchState((int)MatchManager.MatchState.WARMUP);
        }
    }
}
