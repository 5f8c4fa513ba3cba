// Stands in for the PUN client's player and room types (PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby)
// and ExitGames.Client.Photon.Hashtable.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		// A missing key reads as null, as in the real client.
		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}
	}
}

public class PhotonPlayer
{
	public int ID;
	public string name = string.Empty;

	public PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name ?? string.Empty;
	}

	public override string ToString()
	{
		return name != string.Empty ? "'" + name + "'" : "#" + ID.ToString("00");
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public ExitGames.Client.Photon.Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

/// <summary>A room as listed in the lobby: only the properties listed for the lobby.</summary>
public class RoomInfo
{
	public string name { get; protected set; }
	public int maxPlayers { get; set; }
	public bool open { get; set; }
	public bool visible { get; set; }
	public ExitGames.Client.Photon.Hashtable customProperties { get; protected set; }
	protected int count;
	public virtual int playerCount { get { return count; } }

	protected RoomInfo()
	{
	}

	internal RoomInfo(Room room)
	{
		name = room.name;
		maxPlayers = room.maxPlayers;
		open = room.open;
		visible = room.visible;
		count = room.playerCount;
		customProperties = new ExitGames.Client.Photon.Hashtable();
		foreach (string key in room.lobbyProperties)
			if (room.customProperties.ContainsKey(key))
				customProperties[key] = room.customProperties[key];
	}
}

/// <summary>The room the client is in (also the server's record of every room).</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly string[] lobbyProperties;
	internal int masterId;
	private int lastActorId;

	internal Room(string name, RoomOptions options)
	{
		options = options ?? new RoomOptions();
		this.name = name;
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		customProperties = new ExitGames.Client.Photon.Hashtable();
		if (options.customRoomProperties != null)
			foreach (KeyValuePair<object, object> pair in options.customRoomProperties)
				customProperties[pair.Key] = pair.Value;
		lobbyProperties = options.customRoomPropertiesForLobby ?? new string[0];
	}

	public override int playerCount { get { return players.Count; } }

	internal bool IsFull()
	{
		return maxPlayers > 0 && players.Count >= maxPlayers;
	}

	internal void Add(PhotonPlayer player)
	{
		player.ID = ++lastActorId;
		players.Add(player);
		if (players.Count == 1)
			masterId = player.ID;
	}

	/// <summary>Removes the player; returns the new master when the master left and others stay.</summary>
	internal PhotonPlayer Remove(PhotonPlayer player)
	{
		players.Remove(player);
		if (player.ID != masterId || players.Count == 0)
			return null;
		PhotonPlayer next = players[0];
		foreach (PhotonPlayer p in players)
			if (p.ID < next.ID)
				next = p;
		masterId = next.ID;
		return next;
	}

	internal PhotonPlayer Find(int id)
	{
		return players.Find(p => p.ID == id);
	}
}
