/*
 * Either loads the Tutorial scene or records in PlayerPrefs and in TutorialManager that the
 * tutorial was done.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutBut : MonoBehaviour
{
	public void OnPressed(bool doTutorial)
    {
        if (doTutorial)
        {
            Application.LoadLevel("Tutorial");
        }
        else
        {
            // Saved to PlayerPrefs so the choice is kept between sessions.
            PlayerPrefs.SetInt("hasDoneTutorial2", 1);
            TutorialManager.hasDoneTutorial = true;
        }
	}
}
