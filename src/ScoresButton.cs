using UnityEngine;

/// <summary>
/// Toggles the scores list and plays a forward or back sound. The input manager is always set to
/// the opposite state, so input is off while the list is open.
/// </summary>
public class ScoresButton : MonoBehaviour 
{
	[SerializeField] private GameObject scoresList;
	[SerializeField] private GameObject inputManager;

	public void OnPressed()
	{
		scoresList.SetActive(!scoresList.activeSelf);
		inputManager.SetActive(!scoresList.activeSelf);

		if (scoresList.activeSelf)
		{
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1);
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Back, 1);
		}
	}
}
