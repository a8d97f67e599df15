// Stand-in for Photon PUN classic and its cloud (a game's server is not rebuilt): one client in this process,
// and PhotonServer, the server's side that plays the other players for the host and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Imitates PUN classic in one process with no server: rooms sit in a static list, and replies
	/// such as OnJoinedRoom go to a frame-keyed queue that Dispatch drains on each Engine.onFrame
	/// once Reset hooks it up, so they arrive a frame or more after the call. Buffered RPCs and
	/// instantiations are kept per room as closures and replayed on Enter. PhotonServer plays the
	/// remote players, feeding joins, leaves, spawns, RPCs and stream values through the same
	/// queue.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key] { get { return TryGetValue(key, out object v) ? v : null; } set { base[key] = value; } }
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }
public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
public struct PhotonMessageInfo { }

public class RoomOptions
{
	public bool IsVisible = true, IsOpen = true;
	public byte MaxPlayers;
	public string[] CustomRoomPropertiesForLobby;
	public Hashtable CustomRoomProperties;
}

public class PhotonStream
{
	internal List<object> data = new List<object>();
	int next;
	public bool isWriting { get; internal set; }
	public void SendNext(object value) { data.Add(value); }
	public object ReceiveNext() { return data[next++]; }
}

public class PhotonPlayer
{
	public int ID;
	public string name;
	public bool isLocal;
	internal int lastView;
	public Hashtable customProperties = new Hashtable();
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
	public void SetCustomProperties(Hashtable changed)
	{
		foreach (KeyValuePair<object, object> p in changed)
			customProperties[p.Key] = p.Value;
		PhotonNetwork.Post(() => Engine.Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }));
	}
	public override string ToString() { return "#" + ID + " '" + name + "'"; }
}

public class Room
{
	public string name;
	public bool open = true, visible = true;
	public int maxPlayers;
	public Hashtable customProperties = new Hashtable();
	public List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal int lastActor;
	internal List<Buffered> buffer = new List<Buffered>();
	public void SetCustomProperties(Hashtable changed)
	{
		foreach (KeyValuePair<object, object> p in changed)
			customProperties[p.Key] = p.Value;
		PhotonNetwork.Post(() => Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed));
	}
}

class Buffered
{
	public PhotonPlayer sender;
	public int viewID;
	public Action act;
}

public class PhotonView : Photon.MonoBehaviour
{
	public int viewID;
	public int ownerId;
	internal bool instantiated;
	/// <summary>
	/// A view with ownerId 0 reports the master client as its owner here, while PUN gives null for
	/// such scene views.
	/// </summary>
	public PhotonPlayer owner { get { return ownerId == 0 ? PhotonNetwork.masterClient : PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId); } }
	public bool isMine { get { return owner != null && owner.isLocal; } }
	public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }
	public static PhotonView Find(int id) { return UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == id); }
}

public static class PhotonNetwork
{
	public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	public static ConnectionState connectionState;
	public static bool isMessageQueueRunning = true;
	public static PhotonPlayer player;
	public static Room room;
	internal static List<Room> rooms = new List<Room>();
	internal static Dictionary<int, object[]> streams = new Dictionary<int, object[]>();
	static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

	public static void Reset()
	{
		prefabs.Clear();
		rooms.Clear();
		queue.Clear();
		streams.Clear();
		room = null;
		player = new PhotonPlayer { isLocal = true, name = "" };
		connectionState = ConnectionState.Disconnected;
		isMessageQueueRunning = true;
		Engine.onFrame += Dispatch;
		Engine.onStarted += Serialize;
	}

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static PhotonPlayer masterClient { get { return room == null ? null : room.master; } }
	public static bool isMasterClient { get { return room != null && room.master == player; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
	public static int countOfRooms { get { return rooms.Count; } }
	public static int countOfPlayers { get { return rooms.Sum(r => r.players.Count(p => !p.isLocal)) + (connected ? 1 : 0); } }

	internal static void Post(Action act, int frames = 1) { queue.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, act)); }

	static void Dispatch()
	{
		while (isMessageQueueRunning && queue.Count > 0 && queue[0].Key <= Time.frameCount)
		{
			Action act = queue[0].Value;
			queue.RemoveAt(0);
			act();
		}
	}

	static void Serialize()
	{
		if (room == null || !isMessageQueueRunning)
			return;
		// Every view is written each frame, owned or not, while PUN writes only the views this
		// client controls, at its serialize rate.
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			PhotonStream stream = new PhotonStream { isWriting = true };
			Serialize(view, stream);
			if (!view.isMine && streams.TryGetValue(view.viewID, out object[] sent))
				Serialize(view, new PhotonStream { data = new List<object>(sent) });
			else if (!view.isMine && stream.data.Count > 0)
			{
				stream.isWriting = false;
				Serialize(view, stream);
			}
		}
	}

	static void Serialize(PhotonView view, PhotonStream stream)
	{
		foreach (Component c in view.gameObject.components.ToArray())
			if (c is UnityEngine.MonoBehaviour mb && !mb.destroyed)
			{
				MethodInfo m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null)
					Engine.Invoke(mb, m, new object[] { stream, new PhotonMessageInfo() });
			}
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected)
			return false;
		connectionState = ConnectionState.Connecting;
		Post(() =>
		{
			connectionState = ConnectionState.Connected;
			Engine.Broadcast("OnJoinedLobby", null);
		}, 3);
		return true;
	}

	public static void Disconnect()
	{
		connectionState = ConnectionState.Disconnected;
		Post(() =>
		{
			if (room != null)
			{
				Leave();
				Engine.Broadcast("OnLeftRoom", null);
			}
			Engine.Broadcast("OnDisconnectedFromPhoton", null);
		});
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		// Rooms that are not visible can still be matched here, and a null property table throws,
		// while PUN's random join skips hidden rooms and accepts null.
		Room found = rooms.FirstOrDefault(r => r.open && r.players.Count < r.maxPlayers && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
			&& expectedCustomRoomProperties.All(p => Equals(r.customProperties[p.Key], p.Value)));
		if (found == null)
			Post(() => Engine.Broadcast("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
		else
			Enter(found);
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		Room found = rooms.FirstOrDefault(r => r.name == roomName && r.open && r.players.Count < r.maxPlayers);
		if (found == null)
			Post(() => Engine.Broadcast("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }));
		else
			Enter(found);
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
	{
		if (rooms.Any(r => r.name == roomName))
		{
			Post(() => Engine.Broadcast("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }));
			return false;
		}
		// A MaxPlayers of 0 means no one else can join here, because joins need the player count
		// below maxPlayers, while in PUN 0 means no limit.
		Room created = new Room { name = roomName, open = options.IsOpen, visible = options.IsVisible, maxPlayers = options.MaxPlayers };
		foreach (KeyValuePair<object, object> p in options.CustomRoomProperties ?? new Hashtable())
			created.customProperties[p.Key] = p.Value;
		rooms.Add(created);
		Enter(created);
		return true;
	}

	static void Enter(Room target)
	{
		player.ID = ++target.lastActor;
		player.lastView = 0;
		target.players.Add(player);
		if (target.master == null)
			target.master = player;
		room = target;
		Post(() => Engine.Broadcast("OnJoinedRoom", null));
		foreach (Buffered b in target.buffer)
			Post(b.act);
	}

	public static bool LeaveRoom()
	{
		if (room == null)
			return false;
		Leave();
		Post(() => Engine.Broadcast("OnLeftRoom", null));
		Post(() => Engine.Broadcast("OnJoinedLobby", null), 3);
		return true;
	}

	internal static void Leave()
	{
		Remove(room, player);
		room = null;
		streams.Clear();
	}

	internal static void Remove(Room from, PhotonPlayer leaving)
	{
		from.players.Remove(leaving);
		from.buffer.RemoveAll(b => b.sender == leaving);
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
			if (view.instantiated && view.ownerId == leaving.ID)
				UnityEngine.Object.Destroy(view.gameObject);
		if (from.players.Count(p => !p.isLocal) == 0 && !from.players.Contains(player))
			rooms.Remove(from);
		else if (from.master == leaving)
			from.master = from.players.OrderBy(p => p.ID).First();
	}

	/// <summary>
	/// Prefabs come from the prefabs dictionary rather than a Resources folder, and group is
	/// ignored.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Spawn(player, prefabName, position, rotation);
	}

	internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, int[] replayedIDs = null)
	{
		GameObject go = (GameObject)Engine.Clone(prefabs[prefabName], position, rotation, false);
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		int[] ids = replayedIDs ?? views.Select(v => owner.ID * 1000 + ++owner.lastView).ToArray();
		for (int i = 0; i < views.Length; i++)
		{
			views[i].ownerId = owner.ID;
			views[i].instantiated = true;
			views[i].viewID = ids[i];
		}
		if (replayedIDs == null)
			room.buffer.Add(new Buffered { sender = owner, viewID = ids.FirstOrDefault(), act = () => Spawn(owner, prefabName, position, rotation, ids) });
		Engine.AwakeTree(go);
		return go;
	}

	public static void Destroy(GameObject go)
	{
		PhotonView view = go.GetComponent<PhotonView>();
		if (view != null && room != null)
			room.buffer.RemoveAll(b => b.viewID == view.viewID);
		UnityEngine.Object.Destroy(go);
	}

	/// <summary>
	/// The method receives the same argument objects, not the serialized copies that PUN delivers.
	/// </summary>
	internal static void RPC(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		int id = view.viewID;
		if ((target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered) && room != null)
			room.buffer.Add(new Buffered { sender = player, viewID = id, act = () => Execute(PhotonView.Find(id), id, method, args) });
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient && isMasterClient)
			Execute(view, id, method, args);
	}

	internal static void Execute(PhotonView view, int id, string method, object[] args)
	{
		if (view == null)
		{
			Debug.LogWarning("Received RPC \"" + method + "\" for viewID " + id + " but this PhotonView does not exist!");
			return;
		}
		bool found = false;
		foreach (Component c in view.gameObject.components.ToArray())
			if (c is UnityEngine.MonoBehaviour mb)
				foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == method && m.IsDefined(typeof(PunRPC)) && Fits(m.GetParameters(), args))
					{
						found = true;
						Engine.Invoke(mb, m, args);
					}
		if (!found)
			Debug.LogError("PhotonView with ID " + id + " has no method \"" + method + "\" that takes " + args.Length + " argument(s): " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
	}

	/// <summary>
	/// A trailing PhotonMessageInfo parameter, which PUN allows on an RPC method, makes the counts
	/// differ here, so that method does not match.
	/// </summary>
	internal static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length)
			return false;
		for (int i = 0; i < ps.Length; i++)
			if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
				return false;
		return true;
	}
}

public static class PhotonServer
{
	public static void OpenRoom(string playerName, string gameMode, string mapName, Hashtable properties)
	{
		Room open = new Room { name = playerName, maxPlayers = gameMode == "Arena" ? 2 : 8 };
		open.customProperties["GameMode"] = gameMode;
		open.customProperties["MapName"] = mapName;
		open.master = new PhotonPlayer { ID = ++open.lastActor, name = playerName, customProperties = properties };
		open.players.Add(open.master);
		PhotonNetwork.rooms.Add(open);
	}

	public static PhotonPlayer Player(string playerName)
	{
		return PhotonNetwork.room == null ? null : PhotonNetwork.room.players.FirstOrDefault(p => p.name == playerName && !p.isLocal);
	}

	public static void Join(string playerName, Hashtable properties)
	{
		Room target = PhotonNetwork.room;
		PhotonPlayer joining = new PhotonPlayer { ID = ++target.lastActor, name = playerName, customProperties = properties };
		PhotonNetwork.Post(() =>
		{
			if (!target.open || target.players.Count >= target.maxPlayers)
			{
				Debug.Log(playerName + " could not join the closed or full room " + target.name);
				return;
			}
			target.players.Add(joining);
			Engine.Broadcast("OnPhotonPlayerConnected", joining);
		});
	}

	public static void Leave(PhotonPlayer leaving)
	{
		PhotonNetwork.Post(() =>
		{
			Room from = PhotonNetwork.room;
			bool wasMaster = from.master == leaving;
			PhotonNetwork.Remove(from, leaving);
			Engine.Broadcast("OnPhotonPlayerDisconnected", leaving);
			if (wasMaster)
				Engine.Broadcast("OnMasterClientSwitched", from.master);
		});
	}

	public static void Spawn(PhotonPlayer owner, string prefabName, Vector3 position)
	{
		PhotonNetwork.Post(() => PhotonNetwork.Spawn(owner, prefabName, position, Quaternion.identity));
	}

	public static void Rpc(PhotonPlayer sender, PhotonView view, string method, object[] args)
	{
		int id = view.viewID;
		PhotonNetwork.Post(() => PhotonNetwork.Execute(PhotonView.Find(id), id, method, args));
	}

	public static void Send(PhotonPlayer sender, PhotonView view, object[] values)
	{
		int id = view.viewID;
		PhotonNetwork.Post(() => PhotonNetwork.streams[id] = values);
	}

	public static void Drop()
	{
		PhotonNetwork.Disconnect();
	}
}
