// Stands in for the Photon cloud server: an in-process record of rooms and players, plus the calls
// the host (example, tests) uses to play the other players and the network.
using System;
using System.Collections.Generic;

public static class PhotonServer
{
	/// <summary>False: connecting fails (OnFailedToConnectToPhoton, then OnDisconnectedFromPhoton).</summary>
	public static bool Reachable = true;
	/// <summary>The round trip time in ms that the client measures while online.</summary>
	public static int Ping;

	private static readonly List<Room> rooms = new List<Room>();

	/// <summary>Adds a room made by another player, with that many (simulated) players in it.</summary>
	public static Room AddRoom(string name, RoomOptions options, int players = 1)
	{
		if (GetRoom(name) != null)
			throw new ArgumentException("A room named " + name + " exists already");
		Room room = new Room(name, options);
		for (int i = 0; i < players; i++)
			room.Add(new PhotonPlayer(0, string.Empty));
		rooms.Add(room);
		PhotonNetwork.Enqueue(PhotonNetwork.UpdateRoomList);
		return room;
	}

	public static Room GetRoom(string name)
	{
		return rooms.Find(r => r.name == name);
	}

	/// <summary>Another player joins the local player's online room; null when not possible.</summary>
	public static PhotonPlayer AddPlayer(string name)
	{
		Room room = PhotonNetwork.onlineRoom;
		if (room == null || !room.open || room.IsFull())
			return null;
		PhotonPlayer player = new PhotonPlayer(0, name);
		room.Add(player);
		PhotonNetwork.Enqueue(() => PhotonNetwork.Send("OnPhotonPlayerConnected", player));
		return player;
	}

	/// <summary>Another player leaves the local player's online room; the master passes on if it was theirs.</summary>
	public static void RemovePlayer(PhotonPlayer player)
	{
		Room room = PhotonNetwork.onlineRoom;
		if (room == null || player == PhotonNetwork.player || !room.players.Contains(player))
			return;
		PhotonPlayer master = room.Remove(player);
		PhotonNetwork.Enqueue(() =>
		{
			if (master != null)
				PhotonNetwork.Send("OnMasterClientSwitched", master);
			PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
		});
	}

	/// <summary>Everyone leaves another player's room: it is gone from the server and the lobby's list.</summary>
	public static void RemoveRoom(string name)
	{
		if (rooms.RemoveAll(r => r.name == name && r != PhotonNetwork.onlineRoom) > 0)
			PhotonNetwork.Enqueue(PhotonNetwork.UpdateRoomList);
	}

	/// <summary>Another player's RPC to everyone in the room reaches this client's view of that id (next frame).</summary>
	public static void ReceiveRPC(int viewID, string methodName, params object[] args)
	{
		PhotonNetwork.Enqueue(() =>
		{
			PhotonView view = PhotonView.Find(viewID);
			if (view != null)
				view.Execute(methodName, true, args);
		});
	}

	/// <summary>The live connection drops: OnConnectionFail, OnLeftRoom when in a room, OnDisconnectedFromPhoton.</summary>
	public static void FailConnection()
	{
		if (PhotonNetwork.connected)
			PhotonNetwork.Drop(DisconnectCause.DisconnectByServerTimeout);
	}

	/// <summary>No rooms, no connection, defaults back (tests call it with the engine's reset).</summary>
	public static void Reset()
	{
		Reachable = true;
		Ping = 0;
		rooms.Clear();
		PhotonNetwork.Reset();
	}

	internal static int PlayersInRooms()
	{
		int count = 0;
		foreach (Room room in rooms)
			count += room.playerCount;
		return count;
	}

	internal static RoomInfo[] ListRooms()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		foreach (Room room in rooms)
			if (room.visible)
				list.Add(new RoomInfo(room));
		return list.ToArray();
	}

	/// <summary>Makes the room (a null name gets a unique one); code and message when the name is taken.</summary>
	internal static object[] Create(ref string name, RoomOptions options)
	{
		if (name == null)
			name = Guid.NewGuid().ToString();
		if (GetRoom(name) != null)
			return new object[] { (short)32766, "A game with the specified id already exist." };
		rooms.Add(new Room(name, options));
		return null;
	}

	internal static object[] CanJoin(string name)
	{
		Room room = GetRoom(name);
		if (room == null)
			return new object[] { (short)32758, "Game does not exist" };
		if (!room.open)
			return new object[] { (short)32764, "Game closed" };
		if (room.IsFull())
			return new object[] { (short)32765, "Game full" };
		return null;
	}

	internal static Room Join(string name, PhotonPlayer player)
	{
		Room room = GetRoom(name);
		room.Add(player);
		return room;
	}

	internal static void Leave(Room room, PhotonPlayer player)
	{
		room.Remove(player);
		if (room.playerCount == 0)
			rooms.Remove(room);
	}

	internal static void SwitchMaster(Room room, PhotonPlayer player)
	{
		room.masterId = player.ID;
		PhotonNetwork.Enqueue(() => PhotonNetwork.Send("OnMasterClientSwitched", player));
	}
}
