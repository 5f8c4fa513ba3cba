/*
 * Runs the title menu. On start it fetches a remote version number and shows an update message
 * only when that number is higher than NetworkManagerTorrinex's game version. Opening the menu
 * restores the sound setting from the "sound" PlayerPrefs key. The first open plays the menu's
 * Animation; later opens show the character and start the menu music directly. ToggleSound flips
 * the sound setting and saves it to the key OpenMenu reads.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class MenuStart : Menu 
{
    public GameObject menuChar;
    public GameObject soundOnButton;
    public GameObject soundOffButton;

    [SerializeField]
    private GameObject versionMessageObj;

    /// <summary>
    /// Mirrors the "sound" preference; ToggleSound checks it to decide which way to flip.
    /// </summary>
    private bool soundOn = true;

    /// <summary>
    /// True until the first OpenMenu, which plays the animation instead of enabling the character
    /// and the music.
    /// </summary>
    private bool firstTime = true;

    private void Start()
    {
        //Check game version
        string checkURL = "http://www.studio.example/bbhaw/version_and.txt";
        StartCoroutine(CheckVersion(checkURL));
    }

    System.Collections.IEnumerator CheckVersion(string checkURL)
    {
        WWW www = new WWW(checkURL);

        yield return www;
        if (www.error != string.Empty && www.error != string.Empty && www.error != null)
        {
            Debug.Log(www.error);
            // versionMessageObj is optional; each use checks it for null first.
            if (versionMessageObj != null)
                versionMessageObj.SetActive(false);
            yield break;
        }

        float myVersion = 0;
        float theirVersion = 0;
        bool didParse = float.TryParse(NetworkManagerTorrinex.Instance().GameVersion(), out myVersion);
        // The &= leaves didParse false if either parse fails, and the message then stays hidden.
        didParse &= float.TryParse(www.text, out theirVersion);
        // Example: local "0.1" and remote "0.2" parse to 0.1 < 0.2, so the message shows; an equal
        // or lower remote value hides it.
        if (didParse && myVersion < theirVersion)
        {
            if (versionMessageObj != null)
                versionMessageObj.SetActive(true);
        }
        else
        {
            if (versionMessageObj != null)
                versionMessageObj.SetActive(false);
        }
    }

    public override void OpenMenu()
	{
		base.OpenMenu();
        // A missing key counts as sound on; only a stored 0 mutes.
        if (PlayerPrefs.HasKey("sound") && PlayerPrefs.GetInt("sound") == 0)
        {
            soundOn = false;
            AudioListener.volume = 0;
            soundOffButton.SetActive(true);
            soundOnButton.SetActive(false);
        }
        else
        {
            soundOn = true;
            AudioListener.volume = 1;
            soundOffButton.SetActive(false);
            soundOnButton.SetActive(true);
        }
        if (firstTime)
        {
            firstTime = false;
            var anim = GetComponent<Animation>();
            anim.Play();
        }
        else
        {
            menuChar.SetActive(true);
            PlayMusic();
        }
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
        // MenusManager.OpenMenu sets its current menu before closing the others, so this check
        // sees the menu being opened and keeps the character visible for CHARACTER.
        if (MenusManager.Instance().GetCurMenuType() != MenuType.CHARACTER)
            menuChar.SetActive(false);
    }

    public void ToggleSound()
    {
        if (soundOn)
        {
            AudioListener.volume = 0;
            // Stored as 0 or 1, to match the check in OpenMenu.
            PlayerPrefs.SetInt("sound", 0);
            soundOffButton.SetActive(true);
            soundOnButton.SetActive(false);
            soundOn = false;
        }
        else
        {
            AudioListener.volume = 1;
            PlayerPrefs.SetInt("sound", 1);
            soundOffButton.SetActive(false);
            soundOnButton.SetActive(true);
            soundOn = true;
        }
    }

    public void ShowStartCharacter()
    {
        menuChar.SetActive(true);
    }

    public void PlayWhoosh()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Swish, 1f);
    }

    public void PlayChing()
    {
        SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
    }

    public void PlayMusic()
    {
        SoundManager.PlayMenuMusic();
    }
}                       
