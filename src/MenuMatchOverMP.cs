/*
 * Runs the multiplayer match-over screen. Populate finds the local player's scoreboard entry,
 * works out the coin award and finishing place, fills the text fields, and picks either the
 * coin-claim panel or the continue panel. OpenMenu refreshes the coin balance and, unless the
 * previous menu was LOOT, shows the claim panel again. If OpenMenu runs after Populate, it
 * therefore undoes Populate's hiding of that panel for a zero award. AcceptCoins adds the award,
 * doubled or not, to the "NumCoins" PlayerPrefs total. coinsEarned carries the award from Populate
 * to AcceptCoins.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuMatchOverMP : Menu 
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
    [SerializeField]
    private Text placeText;
    [SerializeField]
    private GameObject[] rankImages;

    /// <summary>
    /// Award worked out by Populate and paid out by AcceptCoins; it stays 0 if Populate finds no
    /// entry for the local player.
    /// </summary>
    private int coinsEarned = 0;

    /// <summary>
    /// Set by the most recent Awake; Instance returns null until some instance has woken.
    /// </summary>
    private static MenuMatchOverMP menu;

    private int numOpens = 0;

    protected override void Awake()
    {
        base.Awake();
        menu = this;
    }

    public static MenuMatchOverMP Instance()
    {
        return menu;
    }

    public void Populate(List<ScoreboardEntry> scores, bool allowPlayAgain = true, bool fullMatch = true)
    {
        // 1-based position of each entry in the order the list gives them, so the local player's
        // place is their index in scores plus one.
        int place = 1;
        foreach (var o in rankImages)
            o.SetActive(false);
        
        // These defaults stay if the local player has no entry; coinsEarned then stays 0, and the
        // claim panel is hidden further down.
        statsText.text = "Kills:\t0\nDeaths:\t0\nAI:\t0";
        coinsText.text = "0\n0\n0";
        coinsEarned = 0;
        totalCoinsText.text = coinsEarned.ToString();
        foreach (var entry in scores)
        {
            if (entry.player == PhotonNetwork.player)
            {
                statsText.text = "Kills:\t" + entry.playerKills.ToString() + "\nDeaths:\t" + entry.deaths.ToString() +
                    "\nAI:\t" + entry.aiKills.ToString() + (fullMatch ? "\nMatch Bonus" : string.Empty);

                var killCoins = entry.playerKills * 3;
                var survivalCoins = fullMatch ? (10 - entry.deaths) : 0;
				// Survival coins are floored at zero: with 12 deaths, 10 - 12 = -2 becomes 0.
				if (survivalCoins < 0)
					survivalCoins = 0;
                var aiCoins = entry.aiKills * 1;
                coinsText.text = killCoins.ToString() + "\n" + survivalCoins.ToString() + "\n" + aiCoins.ToString() + (fullMatch ? "\n10" : string.Empty);
                // Example for a full match with 2 kills, 3 deaths and 4 AI kills: 6 + 7 + 4 + 10
                // bonus = 27 coins.
                coinsEarned = killCoins + survivalCoins + aiCoins + (fullMatch ? 10 : 0);
                totalCoinsText.text = coinsEarned.ToString();

                // Places 4 and beyond share the fourth rank image and a plain "th" suffix, so
                // place 5 shows "5th".
                switch (place)
                {
                    case 1:
                        rankImages[0].SetActive(true);
                        placeText.text = "1st";
                        break;
                    case 2:
                        rankImages[1].SetActive(true);
                        placeText.text = "2nd";
                        break;
                    case 3:
                        rankImages[2].SetActive(true);
                        placeText.text = "3rd";
                        break;
                    default:
                        rankImages[3].SetActive(true);
                        placeText.text = place.ToString() + "th";
                        break;
                }
            }
            ++place;
		}

        playerList.Populate(scores);

        playAgainButton.SetActive(allowPlayAgain);

		if (AdController.Instance().IsRewardedVideoAvailable())
		{
            rewardVidObj.SetActive(true);
            // Shows in advance the amount AcceptCoins(true) would pay.
            doubleCoinsText.text = "" + (coinsEarned * 2);
            Debug.Log("\nWIZZZ: Rewarded vid available\n");
		}
		else
        {
            rewardVidObj.SetActive(false);
            Debug.Log("\nWIZZZ: Rewarded vid NOT available\n");
        }

        // There is nothing to claim, so the screen goes straight to the continue panel.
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

		// This only hides the prize button; AcceptCoins is what shows it.
		if (PlayerPrefs.GetInt("NumCoins") < 500 || BodyPart.AreAllUnlocked())
		{
			prizeButton.SetActive(false);

		}

		playerCoinsText.text = "" + PlayerPrefs.GetInt("NumCoins");

        //Hide coins UI if re-opening from store
        if (MenusManager.lastMenu == MenuType.LOOT)
            return;

        // Entering fresh, as opposed to returning from LOOT, starts on the claim panel.
        CoinRewardObj.SetActive(true);
        ContinueObj.SetActive(false);
    }

	public void AcceptCoins(bool doubled)
	{
		if (doubled)
		{
			// The doubling changes coinsEarned itself, so the shown total and the stored amount
			// match; for example, 27 becomes 54.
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
			// Shown only at 500 coins or more while some body part is still locked; the button
			// must carry an Animation component, or anim is null when Play is called.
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

            // Does nothing when no MatchManager exists; otherwise it sends the match back to its
            // WARMUP state, passed as an int.
            curMatch.ChangeMatchState((int)MatchManager.MatchState.WARMUP);
        }
    }
}
