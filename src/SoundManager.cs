/*
 * Plays game sounds and menu music from a single instance that persists across scene loads. Sounds
 * are looked up in the serialized entry list by GameSound value; PlaySoundAt plays one at a world
 * position and PlaySound2D plays it through the shared 2D source. StopMenuMusic sets a flag that
 * Update turns into a fade-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Stores GameSound enums which contain constants referring to the help SoundClip
    /// For instance GameSound.Gameplay_Heal would refer to the healing SoundClip
    /// </summary>
    [System.Serializable]
    public class GameSoundEntry
    {
        public GameSound gameSound;
        public AudioClip soundClip;
    }

    /// <summary>
    /// Searched in order and the first matching entry is used; a sound with no entry plays nothing.
    /// </summary>
    [SerializeField]private List<GameSoundEntry> soundDict;
    [SerializeField]private AudioSource audioSource2D;
	[SerializeField]private AudioSource menuMusic;

    /// <summary>
    /// The static methods reach the instance through this field, so they need Awake to have run
    /// first.
    /// </summary>
    private static SoundManager soundManager;

	private bool fading = false;
    void Awake()
    {
        // Keeps the manager and its audio sources alive when scenes change.
        DontDestroyOnLoad(gameObject);

        soundManager = this;
    }

    public static void PlaySoundAt(GameSound sound, Vector3 pos, float vol = 1f)
    {
        foreach (GameSoundEntry e in soundManager.soundDict)
        {
            if (e.gameSound == sound)
            {
                AudioSource.PlayClipAtPoint(e.soundClip, pos, vol);
                break;
            }
        }
    }

    public void PlayMenuSound(bool forward)
    {
        if (forward)
        {
            PlaySound2D(GameSound.Menu_Forward);
        }
        else
        {
            PlaySound2D(GameSound.Menu_Back);
        }
    }

    public static void PlaySound2D(GameSound sound, float vol = 1f)
    {
        foreach (GameSoundEntry e in soundManager.soundDict)
        {
            if (e.gameSound == sound)
            {
                soundManager.audioSource2D.PlayOneShot(e.soundClip, vol);
                break;
            }
        }
    }

	public static void StopMenuMusic()
	{
		soundManager.fading = true;
	}

	public static void PlayMenuMusic()
	{
		// Calling this while the music plays does not restart it.
		if (!soundManager.menuMusic.isPlaying)
		{
			soundManager.menuMusic.Play();
		}
	}

	void Update()
	{
		if (fading)
		{
			// Volume drops by 1 per second, so music at full volume fades out in about a second.
			menuMusic.volume -= Time.deltaTime;
			if (menuMusic.volume <= 0) 
			{
				menuMusic.Stop();
				// Volume goes back to 1 after stopping, so the next PlayMenuMusic starts at full
				// volume.
				menuMusic.volume = 1;
				fading = false;
			}
		}
	}
}
