using UnityEngine;
using Crosstales.BadWord;
using UnityEngine.UI;

/// <summary>
/// Loads the saved player name into the input field and stores each entered name after passing it
/// through a bad-word filter.
/// </summary>
public class PlayerNameSetter : MonoBehaviour 
{
	[SerializeField] private InputField inputField;

	void OnEnable()
	{
		inputField.text = PlayerPrefs.GetString("playerName");
	}
	
	public void OnValueEntered(string name)
	{
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[3]{"english", "_global", "iana"});
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[3]{"english", "_global", "iana"});
		name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[3]{"english", "_global", "iana"});

		// A name made only of spaces becomes a random name, so an empty name is never saved.
		if (name.Replace(" ", string.Empty) == string.Empty)
			name = GameController.RandomName();
		
		PlayerPrefs.SetString("playerName", name);
		inputField.text = name;
	}
}
