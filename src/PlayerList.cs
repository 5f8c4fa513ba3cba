using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one UI row per scoreboard player, copied from a prototype row, plus an invite row when the
/// room has space. Populate matches rows to entries by player, removing stale rows, updating and
/// reordering existing ones, and creating missing ones.
/// </summary>
public class PlayerList : MonoBehaviour
{
	[SerializeField] private MatchInfoEntry entryProto;
	[SerializeField] private GameObject inviteEntry;

	[SerializeField] private bool populateOnEnable;

	void OnEnable()
	{
		if (populateOnEnable)
		{
			List<ScoreboardEntry> list = MatchManager.Instance().ScoresList();
		
			if (list != null)
				Populate(list);
		}
	}
	
	public void Purge()
	{
		// The true argument includes inactive rows; the prototype is kept so new rows can still be
		// copied from it.
		foreach (MatchInfoEntry mie in GetComponentsInChildren<MatchInfoEntry>(true))
		{
			if (mie != entryProto)
			{
				Destroy(mie.gameObject);
			}
		}
	}
	
	public void Populate(List<ScoreboardEntry> scoreboardEntries)
	{
		if (inviteEntry != null) inviteEntry.SetActive(false);

		MatchInfoEntry[] entries = GetComponentsInChildren<MatchInfoEntry>();
		
		// Destroy entries of players who are no longer here
		foreach (MatchInfoEntry entry in entries)
		{
			bool shouldPurge = true;

			foreach (ScoreboardEntry e in scoreboardEntries)
			{
				if (e.player == entry.player)
				{
					shouldPurge = false;
					break;
				}
			}

			if (shouldPurge)
			{
				// Deactivating before Destroy matters because Destroy takes effect later. Inactive
				// rows are left out of the count further down, so a removed player frees an invite
				// slot right away.
				entry.gameObject.SetActive(false);
				Destroy(entry.gameObject);
			}
		}

		foreach (ScoreboardEntry e in scoreboardEntries)
		{
			bool pplexist = false;

			foreach (MatchInfoEntry entry in entries)
			{
				if (e.player == entry.player)
				{
					entry.SetStats(e.playerKills, e.deaths, e.aiKills, e.ping);
					// Moving each updated row to the end puts the rows in the same order as the
					// scoreboard list.
					entry.rectTransform().SetAsLastSibling();
					pplexist = true;
					break;
				}
			}
			
			if (!pplexist)
			{
				entryProto.MakeCopy(e);
			}
		}

		// The invite row appears, placed last, only while there are fewer rows than the room's
		// player limit.
		if (PhotonNetwork.room != null && GetComponentsInChildren<MatchInfoEntry>().Length < PhotonNetwork.room.maxPlayers && inviteEntry != null)
		{
			inviteEntry.SetActive(true);
			inviteEntry.GetComponent<RectTransform>().SetAsLastSibling();
		}
	}

	public void Refresh (ScoreboardEntry e)
	{
		foreach (MatchInfoEntry entry in GetComponentsInChildren<MatchInfoEntry>())
		{
			if (entry.player == e.player)
			{
				entry.RefreshVisuals();
				entry.SetStats(e.playerKills, e.deaths, e.aiKills, e.ping);
			}
		}
	}
}
