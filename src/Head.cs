using UnityEngine;

public class Head : BodyPart
{
	private const string defaultHeadId = "mchead"; 

	//NOTE: If this head should override the body's skin color
	[SerializeField]
	private bool skinOverride = false;

	public override bool Select()
	{
		// Locked heads cannot be chosen; the stored selection is left as it was.
		if (!unlocked) {
			return false;
		}

		PlayerPrefs.SetString ("selectedHead", id);

		return true;
	}

	// Returns true if head overrides the skin color of the body
	public bool DoesOverrideSkin ()
	{
		return skinOverride;
	}

	//Gets the id of the currently selected head
	public static string SelectedHeadId()
	{
		if (PlayerPrefs.HasKey ("selectedHead")) {
			return PlayerPrefs.GetString ("selectedHead");
		} else {
			return defaultHeadId;
		}
	}

	//Gets the color swatch id of the currently selected head
	public static int SelectedHeadSwatchId()
	{
		if (PlayerPrefs.HasKey ("headSwatch")) {
			return PlayerPrefs.GetInt ("headSwatch");
		} else {
			return 0;
		}
	}

	//Creates an instance of the head prefab with the given id
	public static Head Create(string id)
	{
		Head createdHead = null;
		// Loads every head prefab on each call; the loop scans them linearly by id.
		Object[] headPrefabs = Resources.LoadAll ("Prefabs/BodyParts/Heads", typeof (Head));

		foreach (Head head in headPrefabs) {
			if (head.id == id) {
				createdHead = GameObject.Instantiate (head);
				break;
			}
		}

		// Frees the prefabs loaded above that are no longer referenced; the instantiated copy is
		// kept.
		Resources.UnloadUnusedAssets ();

		// Null when no prefab has this id.
		return createdHead;
	}

	//Sets the customized colors of the currently selected head
	public static void SetSelectedHeadSwatch(int i)
	{
		PlayerPrefs.SetInt ("headSwatch", i);
	}

	//Populates the carousel with available heads
	public static void PopulateScrollView(Carousel c)
	{
		Object[] headPrefabs = Resources.LoadAll ("Prefabs/BodyParts/Heads", typeof (Head));

		foreach (Head head in headPrefabs) {
			// Unlisted heads are left out of the carousel; they can still be created by id.
			if (!head.unlisted) {
				Head h = GameObject.Instantiate (head);
				c.AddEntry (h);
			}
		}
	}
}
