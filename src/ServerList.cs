/*
 * Shows the rooms in the Photon lobby as a filtered, scrollable list of ServerListing copies and
 * offers a quick-match shortcut. RefreshListings copies the room list from Photon into
 * allRoomInfos, then Filter destroys the current rows and clones the prototype once for each room
 * that passes the level, visibility, capacity, privacy and name checks. SetNameFilterAndFilter and
 * SetLevelFilter change the criteria, and RemoveListing drops a room from both the UI and the
 * cache. Listings found with GetComponentsInChildren serve as the live list of rows, so QuickMatch
 * and RemoveListing see whatever Filter last built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public class ServerList : Photon.PunBehaviour
{
	[SerializeField]private ServerListing prototypeListing;
	[SerializeField]private ScrollRect scrollRect;
	[SerializeField]private Level levelFilter;
	/// <summary>
	/// Cached copy of the lobby's rooms; Filter rebuilds rows from this list rather than querying
	/// Photon each time.
	/// </summary>
	private List<RoomInfo> allRoomInfos;
	/// <summary>
	/// Static handle set in Awake and returned by Instance; it is null until this object has
	/// awoken.
	/// </summary>
	private static ServerList serverList;
	private bool initialized;
	[SerializeField]private GameObject filterIcon;
	[SerializeField]private GameObject cancelNameFilter;
	[SerializeField]private InputField filterField;
	private string nameFilter = string.Empty;

	void Awake()
	{
		allRoomInfos = new List<RoomInfo>();
		serverList = this;
	}
	public static ServerList Instance()
	{
		return serverList;
	}

	void OnEnable()
	{
        // Clearing the flag on each enable makes the next InitListings call refresh again.
        initialized = false;
	}

	/// <summary>
	/// Refreshes at most once per enable, so repeated calls while the menu stays open are cheap.
	/// </summary>
	public void InitListings()
	{
		if (!initialized)
		{
			RefreshListings();
			initialized = true;
		}
	}

	public override void OnJoinedLobby()
	{
		RefreshListings();
	}

	public void RefreshListings()
	{
		// GetRoomList is only read while inside the lobby; otherwise the cached rooms and rows
		// stay as they are.
		if (!PhotonNetwork.insideLobby)
		{
			return;
		}

		allRoomInfos = new List<RoomInfo>(PhotonNetwork.GetRoomList());
		Filter();
	}

	public void SetNameFilterAndFilter(string name)
	{
		nameFilter = name;

		if (nameFilter != string.Empty && nameFilter != string.Empty)
		{
			cancelNameFilter.SetActive(true);
			filterIcon.SetActive(false);
		}
		else
		{
			cancelNameFilter.SetActive(false);
			filterIcon.SetActive(true);
		}

		Filter();
	}

	public void QuickMatch()
	{
		if (!PhotonNetwork.connectedAndReady || !PhotonNetwork.insideLobby)
		{
			ConnectivityPrompt.Show();
			return;
		}

		RefreshListings();

		// After the refresh, only the freshly built rows are active, so this finds exactly the
		// rooms that passed the filter.
		ServerListing[] listings = GetComponentsInChildren<ServerListing>();
		if (listings.Length == 0)
		{
			string randomName = CreateGamePrompt.RandomName();
			// When no room passes the filter, a new server is created and joined under a random
			// name for the selected level.
			NetworkManagerTorrinex.Instance().CreateAndJoinServer(randomName, LevelButton.selectedLevel, true, 0, 6);
		}
		else
		{
			// The int overload of Random.Range excludes its maximum, so any index from 0 to Length
			// - 1 can be picked.
			listings[Random.Range(0, listings.Length)].OnClick();
		}
	}

	public void SetLevelFilter(Level level)
	{
		levelFilter = level;
	}

	public void Filter()
	{
		ServerListing[] serverListings = GetComponentsInChildren<ServerListing>();
		for (int j = 0; j < serverListings.Length; j++)
		{		
			// Destroy is deferred to the end of the frame, so deactivating first hides the row now
			// and keeps it out of later active-only searches in the same frame.
			serverListings[j].gameObject.SetActive(false);
			Destroy(serverListings[j].gameObject);
		}

		if (allRoomInfos != null)
		{
			//collect extra games, if any
			if (allRoomInfos.Count == 0)
			{
				// An empty cache is read again from Photon before giving up, so a missed refresh
				// can still show rooms.
				allRoomInfos = new List<RoomInfo>(PhotonNetwork.GetRoomList());
			}

			foreach (RoomInfo room in allRoomInfos)
			{
				bool priv = false;
				if (room.customProperties["private"] != null)
				{
					priv = (bool)room.customProperties["private"];
				}

				int kills = 0;
				if (room.customProperties["kills"] != null)
				{
					kills = (int)room.customProperties["kills"];
				}

				// A room is listed only if its level property matches the filter, it is visible
				// and it has at least one free slot.
				if ((int)room.customProperties["level"] == (int)levelFilter && room.visible && room.playerCount < room.maxPlayers)
				{
					// With no name filter only public rooms are shown; with one, the room name
					// must contain it case-insensitively, and private rooms appear only once the
					// filter has three or more characters.
					if ((nameFilter == string.Empty || nameFilter == string.Empty) && !priv 
							|| (nameFilter != string.Empty && nameFilter != string.Empty) && (!priv || nameFilter.Length >= 3) && room.name.ToUpper().Contains(nameFilter.ToUpper()))
					{
						prototypeListing.MakeCopy(room.name,
						                          room.playerCount.ToString() + "/" + room.maxPlayers.ToString(),
						                          levelFilter,
						                          kills);
					}
				}
			}
		}
		// A vertical normalized position of 1 scrolls the list back to the top.
		scrollRect.verticalNormalizedPosition = 1;
	}

	public void RemoveNameFilter()
	{
		filterField.text = string.Empty;
	}

	public void RemoveListing(string gameId)
	{
		// Passing true includes inactive rows, so rows already hidden by Filter but not yet
		// destroyed are matched too.
		ServerListing[] serverListings = GetComponentsInChildren<ServerListing>(true);
		for (int j = 0; j < serverListings.Length; j++)
		{		
			if (serverListings[j].ServerName() == gameId)
			{
				Destroy(serverListings[j].gameObject);
			}
		}
		// Only the first cached room with this name is removed, so a later Filter without a
		// refresh will not bring it back.
		RoomInfo room = null;
		foreach (RoomInfo r in allRoomInfos)
		{
			if (r.name == gameId)
			{
				room = r;
				break;
			}
		}
		if (room != null)
		{
			allRoomInfos.Remove(room);
		}
	}

}
