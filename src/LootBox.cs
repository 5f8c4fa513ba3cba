using UnityEngine;

public class LootBox : MonoBehaviour
{
	private const int price = 500;

	[SerializeField] private Transform displayPoint;

	private BodyPart shown;

	/// <summary>
	/// Takes the prize button's 500 coins and unlocks a random locked hero, shown at the display
	/// point. Nothing happens when the coins are short or every hero is unlocked.
	/// </summary>
	public void StartLootBox()
	{
		if (PlayerPrefs.GetInt("NumCoins") < price)
			return;
		BodyPart part = BodyPart.CreateUniqueRandom();
		if (part == null)
			return;

		PlayerPrefs.SetInt("NumCoins", PlayerPrefs.GetInt("NumCoins") - price);
		part.Unlock();

		if (shown != null)
			Destroy(shown.gameObject);
		shown = part;
		Transform at = displayPoint != null ? displayPoint : transform;
		part.transform.position = at.position;
		part.transform.rotation = at.rotation;
		part.transform.parent = at;

		SoundManager.PlaySound2D(GameSound.Menu_CrateOpen, 1f);
		SoundManager.PlaySound2D(GameSound.Menu_Tada, 1f);
	}
}
