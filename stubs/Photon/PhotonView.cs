// Stands in for the PUN client's PhotonView, Photon.MonoBehaviour, Photon.PunBehaviour, PhotonStream
// and PhotonMessageInfo. RPCs run on the local client only: remote players are simulated by PhotonServer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	// Scene views get their id from the host (below 1000); instantiated ones from PhotonNetwork.
	[SerializeField] internal int viewIdField;
	// 0: a scene view, controlled by the master client.
	[SerializeField] internal int ownerId;

	private static readonly Dictionary<string, MethodInfo[]> rpcMethods = new Dictionary<string, MethodInfo[]>();

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			Unregister();
			viewIdField = value;
			Register();
		}
	}

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.room == null ? null : PhotonNetwork.room.Find(ownerId); }
	}

	public bool isMine
	{
		get { return (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (owner == null && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		return PhotonNetwork.views.TryGetValue(viewID, out view) && view != null ? view : null;
	}

	void Awake()
	{
		Register();
	}

	void OnDestroy()
	{
		Unregister();
	}

	private void Register()
	{
		if (viewIdField != 0)
			PhotonNetwork.views[viewIdField] = this;
	}

	internal void Unregister()
	{
		PhotonView view;
		if (PhotonNetwork.views.TryGetValue(viewIdField, out view) && (object)view == this)
			PhotonNetwork.views.Remove(viewIdField);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// The call never leaves this client here: Others runs nowhere, MasterClient runs locally
		// only when this client is master, and every other target runs locally at once, while
		// PUN's RPC also sends the call to the other players in the room.
		bool local = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient : target != PhotonTargets.Others;
		Execute(methodName, local, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		Execute(methodName, targetPlayer == PhotonNetwork.player, parameters);
	}

	internal void Execute(string methodName, bool local, object[] args)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		if (!local)
			return;
		args = args ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
			{
				object[] call = Arguments(m.GetParameters(), args);
				if (call == null)
					continue;
				found = true;
				PhotonNetwork.Invoke(mb, m, call);
				break;
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewIdField + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s).");
	}

	/// <summary>The arguments for this method (optional ones filled), or null when they don't fit.</summary>
	private static object[] Arguments(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length < args.Length)
			return null;
		object[] call = new object[ps.Length];
		Array.Copy(args, call, args.Length);
		for (int i = args.Length; i < ps.Length; i++)
		{
			if (!ps[i].HasDefaultValue)
				return null;
			call[i] = ps[i].DefaultValue;
		}
		return PhotonNetwork.Fits(ps, call, ps.Length) ? call : null;
	}

	/// <summary>The [PunRPC] methods of that name, most derived first, exact argument counts before optional ones.</summary>
	private static MethodInfo[] RpcMethods(Type type, string name)
	{
		string key = type.FullName + "." + name;
		MethodInfo[] methods;
		if (rpcMethods.TryGetValue(key, out methods))
			return methods;
		List<MethodInfo> list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
					list.Add(m);
		list.Sort((a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
		methods = list.ToArray();
		rpcMethods[key] = methods;
		return methods;
	}
}

public class PhotonStream
{
	private readonly List<object> data = new List<object>();
	private int read;

	public PhotonStream(bool write)
	{
		isWriting = write;
	}

	public bool isWriting { get; private set; }

	public void SendNext(object obj)
	{
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		return data[read++];
	}
}

/// <summary>
/// Empty in this stub, unlike PUN's PhotonMessageInfo, which carries the sender and a timestamp;
/// none is appended to the call either, so a [PunRPC] method ending in a PhotonMessageInfo
/// parameter only matches here when that parameter has a default value.
/// </summary>
public class PhotonMessageInfo
{
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}

	/// <summary>The callbacks the client sends, as overridable methods.</summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
	}
}
