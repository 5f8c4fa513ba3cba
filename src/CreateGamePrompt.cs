/*
 * Runs the create-game prompt. It picks or filters a game name, tracks the public toggle and fills
 * the capacity dropdown from the selected level. Launch then asks the network manager to create
 * and join a server with the chosen capacity and kill target. OnEnable resets every field each
 * time the prompt opens.
 */
using UnityEngine;
using UnityEngine.UI;
using Crosstales.BadWord;

public class CreateGamePrompt : MonoBehaviour 
{
	[SerializeField]private Text promptText;
  [SerializeField] private Toggle publicPrivateToggle;
  [SerializeField] private GameObject privateGameMessage;

  [SerializeField] private Dropdown capacityDropDown;
  [SerializeField] private Dropdown killsDropDown;

  private string gameName;
  private bool isPublic;

  private int[] levelCapacities;

  /// <summary>
  /// Holds 32 characters; RandomName draws two groups of three from it with a dash between them,
  /// giving names shaped like XXX-XXX.
  /// </summary>
  private static char[] nameChars = new char[]{'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 
                                                'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 
                                                'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', 
                                                '8', '9'};

  public void SetGameName(string name)
  {
    // An empty entry falls back to a random name.
    if (name == string.Empty)
    {
      SetRandomName();
    }
    else
    {
      name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
      name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
      name = MultiManager.ReplaceAll(name, ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
      // Spaces become underscores, a number from 100 to 999 is appended and the result is
      // URL-escaped, so "my game" can become "my_game417".
      gameName = name.Replace(" ", "_") + (Random.Range(100, 1000).ToString());

      gameName = WWW.EscapeURL(gameName);
    }

    SetText();
  }

  public void SetPublicPrivate(bool isPublic)
  {
    this.isPublic = isPublic;
    privateGameMessage.SetActive(!isPublic);
  }

  void OnEnable()
  {
    SetRandomName();

    publicPrivateToggle.isOn = true;
    SetPublicPrivate(true);

    levelCapacities = LevelManager.GetCapacities(LevelButton.selectedLevel);
    capacityDropDown.options.Clear();
    foreach (int i in levelCapacities)
    {
      capacityDropDown.options.Add(new Dropdown.OptionData(i.ToString() + " Players"));
    }

    // With two or more capacities the second option is preselected; with only one, the dropdown
    // keeps its current value.
    if (levelCapacities.Length > 1)
    {
      capacityDropDown.value = 1;
    }

    killsDropDown.value = 0;
  }

  private void SetRandomName()
  {
    gameName = RandomName();
    SetText();
  }

  public static string RandomName()
  {
    string name = string.Empty;
    for (int i = 0; i < 3; i++)
    {
      name += nameChars[Random.Range(0, nameChars.Length)];
    }
    name += "-";
    for (int i = 0; i < 3; i++)
    {
      name += nameChars[Random.Range(0, nameChars.Length)];
    }

    return name;
  }

  private void SetText()
  {
    promptText.text = "Launch game \"<color=#35FAD8FF>" + gameName + "</color>\"?";
  }

  public void Launch()
  {
    if (!PhotonNetwork.connectedAndReady || !PhotonNetwork.insideLobby)
    {
      ConnectivityPrompt.Show();
    }
    else
    {
      ConnectingPrompt.Show();

      int killsToWin = 6;
      // Dropdown index 1 maps to 8 kills, index 2 to 10 kills, and anything else to 6.
      switch (killsDropDown.value)
      {
        case 1:
          killsToWin = 8;
          break;

        case 2:
          killsToWin = 10;
          break;

        default:
          killsToWin = 6;
          break;
      }

      // An index past the end of the capacity list sends a capacity of 0.
      NetworkManagerTorrinex.Instance().CreateAndJoinServer(gameName, isPublic, capacityDropDown.value < levelCapacities.Length ? 
        levelCapacities[capacityDropDown.value] : 0, killsToWin);
    }

    // The prompt closes whether or not the launch went ahead.
    gameObject.SetActive(false);
	}
}
