/*
 * Slides a settings panel between its starting spot and a spot 200 units to the right. Toggle and
 * Dismiss only flip isHidden, show or hide the background and play a menu sound, while Update
 * moves the panel toward whichever target isHidden selects.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
	[SerializeField]private GameObject settingsBG;
	[SerializeField]private GameObject signOutButton;
	private Vector3 hiddenPos, shownPos;
	private bool isHidden;
	[SerializeField]private float moveSpeed = 150f;

	void Start()
	{
		hiddenPos = transform.localPosition;
		// The hidden position is wherever the panel starts, so it must begin in its closed place.
		shownPos = hiddenPos + Vector3.right * 200;
		isHidden = true;
	}

	public void Toggle()
	{
		isHidden = !isHidden;
		settingsBG.SetActive(!isHidden);

		if (isHidden)
		{
			SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);

			// The sign-out button is shown only while the game service reports a connection.
			signOutButton.SetActive(false);
			if (GameServiceManager.Instance.IsConnected())
			{
				signOutButton.SetActive(true);
			}
		}
	}

	public void Dismiss()
	{
		isHidden = true;
		settingsBG.SetActive(false);

		SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
	}

	void Update()
	{
		if (isHidden && transform.position != hiddenPos)
		{
			// Moves at moveSpeed units per second; at the default 150, the 200-unit slide takes
			// about 1.3 seconds.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, hiddenPos, Time.deltaTime * moveSpeed);
		}
		else if (!isHidden && transform.position != shownPos)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, shownPos, Time.deltaTime * moveSpeed);
		}
	}
}
