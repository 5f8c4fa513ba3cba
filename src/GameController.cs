/*
 * Sets up saved player data when the game launches and keeps this object alive across scene loads.
 * Awake runs first and caps the frame rate. It then picks or restores a default body id, which it
 * keeps in the shared static field, and fills in a random player name and the tutorial flag. Start
 * then sets the coin balance. RandomName joins one entry from each word list, and other code can
 * also call it.
 */
using UnityEngine;

public class GameController : MonoBehaviour 
{  
	public static string defaultBodyId;

	private static string[] firstNames = new string[] 
	{
		"Armored",
		"The Amazing",
		"Patriot",
		"Captain",
		"Wonder",
		"Super",
		"Superb",
		"Galactic",
		"Professor",
		"Strong",

		"Bat",
		"Spider",
		"The Green",
		"The Red",
		"The Blue",
		"The Fabulous",
		"Ultra",
		"The Golden",
		"Night",
		"The Caped",

		"The Talented",
		"Mr.",
		"Mrs.",
		"Ms.",
		"Sir",
		"American",
		"Manly",
		"Womanly",
		"Boy",
		"Dark",

		"Doctor",
		"Uncanny",
		"Unbreakable",
		"Dynamic",
		"Impenetrable",
		"Courageous",
		"Curious",
		"Daring",
		"Incredible",
		"Indestructible",

		"Fantastic",
		"Marvelous",
		"Fearless",
		"Unbelievable",
		"Magnificent",
		"Extraordinary",
		"Majestic",
		"Savage",
		"Astonishing",
		"Invincible",

		"Everlasting",
		"Mysterious",
		"Invisible",
		"The Human",
		"Aqua",
		"Metal",
		"Time",
		"King",
		"Queen",
		"Giant",

		"Masked",
		"Scarlet",
		"Helpful",
		"Good",
		"Evil",
		"The Bearded",
		"The Electric",
		"The Magnetic",
		"Canadian",
		"Wizardly",

		"The World's Fastest",
		"Moonlit",
		"The Winged"
	};

	private static string[] lastNames = new string[] 
	{
		"Man",
		"Woman",
		"American",
		"Duck",
		"Bat",
		"Spider",
		"Woman",
		"Wolf",
		"Eagle",
		"Wombat",

		"Crusader",
		"Hero",
		"Helper",
		"Stretch",
		"Guy",
		"Gal",
		"Protector",
		"Wonderful",
		"Wonder",
		"Rocket",

		"Agent",
		"Star",
		"Lion",
		"Centipede",
		"King",
		"Queen",
		"Arrow",
		"Skull",
		"Heart",
		"Hawk",

		"Witch",
		"Hammer",
		"Fist",
		"Cat",
		"Titan",
		"Knight",
		"Warrior",
		"Fist",
		"Good",
		"Evil",

		"Puncher",
		"Smasher",
		"Calamity",
		"Canadian",
		"Wizard",
		"Wolverine"
	};

	// Use this for initialization
	void Awake() 
	{
		Application.targetFrameRate = 60;
		DontDestroyOnLoad (this.gameObject);

		if (!PlayerPrefs.HasKey ("defaultBodyId")) 
		{
			string[] defaults = new string[]
			{
				"americaneagle",
				"hoopla",
				"superdad",
				"limelight",
				"icecube"
			};
			// The integer overload excludes the upper bound, so the index is 0 to 4, one for each
			// of the five ids.
			int index = Random.Range (0, 5);

			defaultBodyId = defaults [index];

			PlayerPrefs.SetString ("defaultBodyId", defaultBodyId);
		} else 
		{
			defaultBodyId = PlayerPrefs.GetString ("defaultBodyId");
		}

		// This runs on every launch, so the body id used as a key is set to 1 whether it was just
		// picked or read back.
		PlayerPrefs.SetInt(defaultBodyId, 1);


		if (!PlayerPrefs.HasKey ("playerName")) 
		{
			PlayerPrefs.SetString ("playerName", RandomName());
		}

		// This key is only ever deleted here; the tutorial state is read from the second key
		// below.
		if (PlayerPrefs.HasKey ("hasDoneTutorial")) 
		{
			PlayerPrefs.DeleteKey ("hasDoneTutorial");
		}

		if (PlayerPrefs.HasKey ("hasDoneTutorial2")) 
		{
			// A stored 1 gives true and any other value gives false. If the key is absent, the
			// static keeps the value it already had.
			TutorialManager.hasDoneTutorial = PlayerPrefs.GetInt ("hasDoneTutorial2") == 1;
		}

	}

	void Start()
	{
		// With no saved balance the player starts with 490 coins. A negative balance is reset to
		// 1000, while zero and positive balances are left as they are.
		if(!PlayerPrefs.HasKey( "NumCoins" ) )
		{
			PlayerPrefs.SetInt("NumCoins", 490);
		}
		else if(PlayerPrefs.GetInt("NumCoins") < 0)
			PlayerPrefs.SetInt("NumCoins", 1000);

		Body.PrintDPS ();
	}

	// Update is called once per frame
	void Update() 
	{
	
	}
		
	public static string RandomName()
	{
		// Both bounds are exclusive, so any entry can be picked. For example, indices 3 and 0 give
		// "Captain Man".
		return firstNames [Random.Range (0, firstNames.Length)] + " " + lastNames [Random.Range (0, lastNames.Length)];
	}

}
