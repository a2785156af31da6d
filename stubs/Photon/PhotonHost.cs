// Host side of the Photon stand-in: a plain in-process room. The host joins, adds and removes remote players,
// delivers what they send (RPCs, serialize streams, their instantiated objects) and reads what this client sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SentRpc
{
	public int ViewId;
	public string Method;
	public PhotonTargets? Target;	// null when sent to one player
	public int TargetPlayer;		// 0 when a PhotonTargets was used
	public object[] Args;

	internal SentRpc(int viewId, string method, PhotonTargets? target, int targetPlayer, object[] args)
	{
		ViewId = viewId;
		Method = method;
		Target = target;
		TargetPlayer = targetPlayer;
		Args = args ?? new object[0];
	}
}

public static class PhotonHost
{
	public static int Ping = 50;
	public static readonly List<SentRpc> Sent = new List<SentRpc>();
	public static int RoomsLeft;	// how often the room was left (PhotonNetwork.LeaveRoom or LeaveRoom here)

	internal static PhotonPlayer local;
	internal static readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer>();
	internal static int masterId;
	internal static bool inRoom, connected;
	internal static Room room;
	static readonly Dictionary<int, int> lastViewNumber = new Dictionary<int, int>();

	static PhotonHost() { Reset(); }

	// Not connected; the local player has id -1 until a room is joined.
	public static void Reset()
	{
		Ping = 50;
		Sent.Clear();
		RoomsLeft = 0;
		players.Clear();
		local = new PhotonPlayer(-1, "", true);
		masterId = 0;
		inRoom = connected = false;
		room = null;
		lastViewNumber.Clear();
	}

	// masterId -1: the local player is Photon's master; any other id is master once added with AddPlayer.
	// Players added while not in a room are already in the room joined; joining again starts a new room.
	public static PhotonPlayer JoinRoom(int localId = 1, string name = "Player", int masterId = -1)
	{
		if (inRoom) players.Clear();
		else players.Remove(local.ID);
		if (players.ContainsKey(localId)) throw new InvalidOperationException("PhotonHost.JoinRoom(" + localId + "): id taken");
		local = new PhotonPlayer(localId, name, true);
		players[localId] = local;
		PhotonHost.masterId = masterId == -1 ? localId : masterId;
		inRoom = connected = true;
		room = new Room("Room");
		return local;
	}

	public static void LeaveRoom()
	{
		players.Clear();
		masterId = 0;
		inRoom = connected = false;
		room = null;
		RoomsLeft++;
	}

	// In a room: a player joins (OnPhotonPlayerConnected). Before JoinRoom: a player already in the room joined next.
	public static PhotonPlayer AddPlayer(int id, string name)
	{
		if (players.ContainsKey(id)) throw new InvalidOperationException("PhotonHost.AddPlayer(" + id + "): id taken");
		PhotonPlayer player = new PhotonPlayer(id, name, false);
		players[id] = player;
		if (inRoom) Host.Broadcast("OnPhotonPlayerConnected", player);
		return player;
	}

	public static void RemovePlayer(int id)
	{
		PhotonPlayer player = PhotonPlayer.Find(id);
		if (player == null || player.isLocal) throw new InvalidOperationException("PhotonHost.RemovePlayer(" + id + "): no such remote player");
		players.Remove(id);
		Host.Broadcast("OnPhotonPlayerDisconnected", player);
		if (id == masterId)
		{
			masterId = players.Keys.First();
			Host.Broadcast("OnMasterClientSwitched", PhotonPlayer.Find(masterId));
		}
	}

	// An RPC from player senderId arriving for view viewId.
	public static void Deliver(int senderId, int viewId, string method, params object[] args)
	{
		if (View(viewId).Execute(method, args, PhotonPlayer.Find(senderId)) == 0)
			throw new InvalidOperationException("PhotonHost.Deliver: view " + viewId + " has no [RPC] " + method + " for these arguments");
	}

	// A remote player's PhotonNetwork.Instantiate arriving here: the copy's views are owned by ownerId.
	public static GameObject Spawn(string prefab, int ownerId, Vector3 position, Quaternion rotation)
	{
		GameObject copy = Create(prefab, ownerId, position, rotation);
		if (copy == null) throw new InvalidOperationException("PhotonHost.Spawn: no prefab " + prefab + " in Resources");
		return copy;
	}

	// Delivers values to OnPhotonSerializeView of the view's GameObject, reading.
	public static void Stream(int viewId, params object[] values)
	{
		View(viewId).Serialize(new PhotonStream(false, values));
	}

	// Asks OnPhotonSerializeView of the view's GameObject to write; returns what it sent.
	public static object[] Write(int viewId)
	{
		PhotonStream stream = new PhotonStream(true, null);
		View(viewId).Serialize(stream);
		return stream.ToArray();
	}

	static PhotonView View(int viewId)
	{
		PhotonView view = PhotonView.Find(viewId);
		if (view == null) throw new InvalidOperationException("PhotonHost: no live PhotonView " + viewId);
		return view;
	}

	// Resources prefab cloned with its PhotonViews given fresh ids (owner * 1000 + n) and the owner while
	// cloning, so the copies' Awake sees them; the prefab keeps its own values.
	internal static GameObject Create(string prefabName, int ownerId, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.Log("Photon: no prefab " + prefabName + " in Resources");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		int[] ids = views.Select(v => v.viewID).ToArray(), owners = views.Select(v => v.ownerId).ToArray();
		try
		{
			foreach (PhotonView view in views)
			{
				view.viewID = NewViewId(ownerId);
				view.ownerId = ownerId;
			}
			return UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			for (int i = 0; i < views.Length; i++)
			{
				views[i].viewID = ids[i];
				views[i].ownerId = owners[i];
			}
		}
	}

	static int NewViewId(int ownerId)
	{
		int n, id;
		lastViewNumber.TryGetValue(ownerId, out n);
		do id = ownerId * 1000 + ++n; while (PhotonView.Find(id) != null);
		lastViewNumber[ownerId] = n;
		return id;
	}
}
