// Stands in for the PUN network client (PhotonNetwork): talks to the in-process PhotonServer.
// Operations are answered on the next frame: their state change and callbacks come together, and
// callbacks reach every active MonoBehaviour that has a method of that name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

/// <summary>
/// Only us here; PUN has one code for each cloud region.
/// </summary>
public enum CloudRegionCode { us }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public static class PhotonNetwork
{
	public static float BackgroundTimeout;
	public static readonly PhotonPlayer player = new PhotonPlayer(-1, string.Empty);

	private static bool offline;
	private static bool connecting;
	internal static bool connected;
	internal static bool inLobby;
	internal static Room onlineRoom;
	private static Room offlineRoom;
	private static RoomInfo[] roomList = new RoomInfo[0];
	private static List<Action> queue = new List<Action>();
	internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	private static readonly List<GameObject> instantiated = new List<GameObject>();
	private static int lastViewId = 999;

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline)
				return;
			if (value && (connected || connecting))
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			offline = value;
			offlineRoom = null;
			player.ID = -1;
		}
	}

	public static Room room { get { return offline ? offlineRoom : onlineRoom; } }
	public static bool inRoom { get { return room != null; } }
	public static bool insideLobby { get { return !offline && inLobby; } }
	public static bool connectedAndReady { get { return offline || connected; } }
	public static bool isMasterClient { get { return offline || (onlineRoom != null && onlineRoom.masterId == player.ID); } }
	/// <summary>
	/// Local Time.time in this stub; in PUN this is the server's clock, shared by every client in
	/// the room, so times sent between clients agree.
	/// </summary>
	public static double time { get { return Time.time; } }

	public static PhotonPlayer[] playerList
	{
		get { return room != null ? room.players.ToArray() : new PhotonPlayer[] { player }; }
	}

	public static int countOfPlayersInRooms
	{
		get { return offline || !connected ? 0 : PhotonServer.PlayersInRooms(); }
	}

	public static int countOfPlayers
	{
		get { return offline || !connected ? 0 : PhotonServer.PlayersInRooms() + (onlineRoom == null ? 1 : 0); }
	}

	public static int GetPing()
	{
		return offline || !connected ? 0 : PhotonServer.Ping;
	}

	/// <summary>
	/// Does nothing here, since operations wait in the frame queue; in PUN it sends waiting
	/// operations and RPCs to the server at once.
	/// </summary>
	public static void SendOutgoingCommands()
	{
	}

	/// <summary>
	/// Empty here; in PUN it asks the server for its time to resync PhotonNetwork.time.
	/// </summary>
	public static void FetchServerTimestamp()
	{
	}

	public static RoomInfo[] GetRoomList()
	{
		return offline ? new RoomInfo[0] : (RoomInfo[])roomList.Clone();
	}

	/// <summary>
	/// The region and gameVersion are ignored here; PUN connects to that region's servers and only
	/// puts clients of the same game version together.
	/// </summary>
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (connected || connecting)
		{
			Debug.LogWarning("ConnectToRegion() failed: already connected.");
			return false;
		}
		offlineMode = false;
		connecting = true;
		Enqueue(() =>
		{
			if (!connecting)
				return;
			connecting = false;
			if (!PhotonServer.Reachable)
			{
				Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				Send("OnDisconnectedFromPhoton");
				return;
			}
			connected = true;
			Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (offline)
		{
			offlineMode = false;
			return;
		}
		if (connected || connecting)
			Drop(null);
	}

	/// <summary>Ends the connection at once; the room is left and the callbacks follow on the next frame.</summary>
	internal static void Drop(object cause)
	{
		bool wasInRoom = onlineRoom != null;
		if (wasInRoom)
			PhotonServer.Leave(onlineRoom, player);
		connected = connecting = inLobby = false;
		roomList = new RoomInfo[0];
		Enqueue(() =>
		{
			if (cause != null)
				Send("OnConnectionFail", cause);
			if (wasInRoom)
				LeftRoomCleanup();
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby()
	{
		if (offline || !connected || onlineRoom != null)
		{
			Debug.LogWarning("JoinLobby() failed: not on the master server.");
			return false;
		}
		Enqueue(() =>
		{
			if (!connected || onlineRoom != null)
				return;
			inLobby = true;
			Send("OnJoinedLobby");
			UpdateRoomList();
		});
		return true;
	}

	/// <summary>Refreshes the lobby's room list and tells of it (only while in the lobby).</summary>
	internal static void UpdateRoomList()
	{
		if (!insideLobby)
			return;
		roomList = PhotonServer.ListRooms();
		Send("OnReceivedRoomListUpdate");
	}

	/// <summary>
	/// typedLobby is ignored here; in PUN it picks the lobby whose room list shows the new room.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return EnterRoom(roomName, roomOptions, true);
	}

	public static bool JoinRoom(string roomName)
	{
		return EnterRoom(roomName, null, false);
	}

	private static bool EnterRoom(string roomName, RoomOptions options, bool create)
	{
		if (offline)
		{
			Enqueue(() =>
			{
				if (offlineRoom != null)
				{
					Debug.LogError("Already in an offline room.");
					return;
				}
				offlineRoom = new Room(roomName ?? "offline room", options);
				offlineRoom.Add(player);
				if (create)
					Send("OnCreatedRoom");
				Send("OnJoinedRoom");
			});
			return true;
		}
		if (!connected || onlineRoom != null)
		{
			Debug.LogError((create ? "CreateRoom" : "JoinRoom") + " failed: the client is not on the master server or not ready.");
			return false;
		}
		Enqueue(() =>
		{
			if (!connected || onlineRoom != null)
				return;
			object[] error = create ? PhotonServer.Create(ref roomName, options) : PhotonServer.CanJoin(roomName);
			if (error != null)
			{
				Send(create ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed", new object[] { error });
				return;
			}
			onlineRoom = PhotonServer.Join(roomName, player);
			inLobby = false;
			if (create)
				Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (room == null)
		{
			Debug.LogWarning("LeaveRoom() failed: not in a room.");
			return false;
		}
		Enqueue(() =>
		{
			if (offline)
			{
				if (offlineRoom == null)
					return;
				offlineRoom = null;
				Send("OnLeftRoom");
				return;
			}
			if (onlineRoom == null)
				return;
			PhotonServer.Leave(onlineRoom, player);
			LeftRoomCleanup();
			Send("OnConnectedToMaster");
		});
		return true;
	}

	private static void LeftRoomCleanup()
	{
		onlineRoom = null;
		player.ID = -1;
		foreach (GameObject go in instantiated)
			if (go != null)
				UnityEngine.Object.Destroy(go);
		instantiated.Clear();
		Send("OnLeftRoom");
	}

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (offline || onlineRoom == null || masterClientPlayer == null || !onlineRoom.players.Contains(masterClientPlayer))
			return false;
		PhotonServer.SwitchMaster(onlineRoom, masterClientPlayer);
		return true;
	}

	/// <summary>
	/// The group is ignored and the object is made only on this client; PUN creates it on every
	/// client in the room and gives its views that interest group.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (room == null || prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + (prefab == null ? " (not found)" : " (not in a room)"));
			return null;
		}
		// The template's views carry the new ids and owner while it is cloned, so they are set before
		// the clone's Awake runs.
		PhotonView[] templateViews = prefab.GetComponentsInChildren<PhotonView>(true);
		int[] ids = new int[templateViews.Length];
		for (int i = 0; i < templateViews.Length; i++)
		{
			ids[i] = templateViews[i].viewIdField;
			templateViews[i].viewIdField = ++lastViewId;
			templateViews[i].ownerId = player.ID;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < templateViews.Length; i++)
		{
			templateViews[i].viewIdField = ids[i];
			templateViews[i].ownerId = 0;
		}
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
			views[view.viewID] = view;
		instantiated.Add(go);
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
			return;
		PhotonView view = targetGo.GetComponent<PhotonView>();
		if (view != null && !view.isMine)
		{
			Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: view " + view.viewID);
			return;
		}
		foreach (PhotonView v in targetGo.GetComponentsInChildren<PhotonView>(true))
			v.Unregister();
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	internal static void Enqueue(Action action)
	{
		// Always exactly one subscription, even after the host's reset cleared its hooks.
		Host.OnFrameStart -= Dispatch;
		Host.OnFrameStart += Dispatch;
		queue.Add(action);
	}

	private static void Dispatch()
	{
		List<Action> now = queue;
		queue = new List<Action>();
		foreach (Action action in now)
			action();
	}

	/// <summary>Calls the method of that name on every active MonoBehaviour: each that takes these
	/// arguments or none (the most derived of each signature).</summary>
	internal static void Send(string method, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			List<MethodInfo> found = new List<MethodInfo>();
			for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != method || (ps.Length != 0 && !Fits(ps, args, args.Length)) || found.Exists(f => SameParameters(f, ps)))
						continue;
					found.Add(m);
				}
			foreach (MethodInfo m in found)
				if (mb != null)
					Invoke(mb, m, m.GetParameters().Length == 0 ? null : args);
		}
	}

	internal static bool Fits(ParameterInfo[] ps, object[] args, int count)
	{
		if (ps.Length != count)
			return false;
		for (int i = 0; i < count; i++)
		{
			Type type = ps[i].ParameterType;
			if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
				return false;
		}
		return true;
	}

	private static bool SameParameters(MethodInfo m, ParameterInfo[] ps)
	{
		ParameterInfo[] other = m.GetParameters();
		if (other.Length != ps.Length)
			return false;
		for (int i = 0; i < ps.Length; i++)
			if (other[i].ParameterType != ps[i].ParameterType)
				return false;
		return true;
	}

	internal static void Invoke(object target, MethodInfo m, object[] args)
	{
		try
		{
			m.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogError(e.InnerException.ToString());
		}
	}

	internal static void Reset()
	{
		offline = connecting = connected = inLobby = false;
		onlineRoom = offlineRoom = null;
		roomList = new RoomInfo[0];
		queue.Clear();
		views.Clear();
		instantiated.Clear();
		lastViewId = 999;
		player.ID = -1;
		player.name = string.Empty;
	}
}
