// Stand-in for Photon PUN (PhotonNetwork, PhotonHandler): the client side of a loopback "cloud". It
// connects to 127.0.0.1 on port PHOTON_PORT (default 5055); when nothing listens there, this program
// starts the relay (PhotonRelay) as a process of its own and connects to it once it listens. What arrives
// from the relay is queued by a background thread and handled on the engine's main thread, each frame, by
// a PhotonHandler object.
// Callbacks go to every active MonoBehaviour as Unity messages, by the names of IPunCallbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	static readonly ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
	static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	static ConnectionState state = ConnectionState.Disconnected;
	static Link link;
	static PhotonHandler handler;
	static RoomInfo[] rooms = new RoomInfo[0];
	static bool inLobby;
	static string roomName;
	static int localId;
	static int masterId;

	static int Port
	{
		get
		{
			int port;
			return int.TryParse(Environment.GetEnvironmentVariable("PHOTON_PORT"), out port) ? port : 5055;
		}
	}

	public static bool connected
	{
		get { return state == ConnectionState.Connected; }
	}

	public static bool isMasterClient
	{
		get { return roomName != null && masterId == localId; }
	}

	public static int countOfRooms
	{
		// Counts only the rooms listed to this client (visible, same game version), unlike PUN,
		// whose count comes from the server's app statistics and covers all rooms.
		get { return rooms.Length; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return players.ToArray(); }
	}

	internal static PhotonPlayer LocalPlayer
	{
		get { return Player(localId); }
	}

	public static RoomInfo[] GetRoomList()
	{
		return (RoomInfo[])rooms.Clone();
	}

	// Players of the same gameVersion see each other's rooms.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ConnectionState.Disconnected)
		{
			Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already connected.");
			return false;
		}
		if (handler == null)
		{
			var go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
		TcpClient tcp = Dial();
		if (tcp == null) PhotonRelay.Spawn(Port);
		// Blocks the calling thread, for up to about ten seconds of retries after starting the
		// relay, unlike PUN, whose ConnectUsingSettings returns at once and connects in the
		// background.
		for (int i = 0; tcp == null && i < 100; i++)
		{
			Thread.Sleep(100);
			tcp = Dial();
		}
		if (tcp == null)
		{
			Post(nameof(IPunCallbacks.OnFailedToConnectToPhoton), DisconnectCause.ExceptionOnConnect);
			return false;
		}
		state = ConnectionState.Connected;
		Post(nameof(IPunCallbacks.OnConnectedToPhoton), null);
		link = new Link(tcp);
		link.Send("hello", gameVersion ?? string.Empty);
		return true;
	}

	public static void Disconnect()
	{
		if (state == ConnectionState.Disconnected) return;
		if (link != null) link.Close();
		link = null;
		ResetSession();
		Post(nameof(IPunCallbacks.OnDisconnectedFromPhoton), null);
	}

	public static bool LeaveRoom()
	{
		if (roomName == null)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom: not in a room.");
			return false;
		}
		roomName = null;
		players.Clear();
		if (link != null) link.Send("leave");
		Post(nameof(IPunCallbacks.OnLeftRoom), null);
		return true;
	}

	/// <summary>
	/// Here and in JoinOrCreateRoom the TypedLobby argument is ignored, and every room of one game
	/// version shares one lobby, unlike PUN, which lists a room only in the lobby it was created
	/// in.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return Join(JoinType.CreateGame, roomName ?? Guid.NewGuid().ToString(), roomOptions);
	}

	public static bool JoinRoom(string roomName)
	{
		return Join(JoinType.JoinGame, roomName, null);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return Join(JoinType.JoinOrCreateOnDemand, roomName, roomOptions);
	}

	static bool Join(JoinType type, string name, RoomOptions options)
	{
		if (link == null || PhotonNetwork.roomName != null)
		{
			Debug.LogError("PhotonNetwork: can't " + type + " now: not connected, or already in a room.");
			return false;
		}
		RoomOptions o = options ?? new RoomOptions();
		link.Send("join", (int)type, name, o.maxPlayers, o.isOpen, o.isVisible, o.customRoomProperties, o.customRoomPropertiesForLobby);
		return true;
	}

	// actorId 0: every other player in the room.
	internal static void SendRpc(int viewId, string method, int actorId, object[] args)
	{
		if (roomName == null)
		{
			Debug.LogWarning("PhotonView.RPC \"" + method + "\": RPCs can only be sent in rooms.");
			return;
		}
		byte[] call = Protocol.Encode(new object[] { viewId, method, args });
		if (link != null) link.Send("rpc", actorId, call);
	}

	// Calls every [PunRPC] method of that name on the view's object whose parameters fit, with a
	// PhotonMessageInfo as last argument where the method asks for one.
	internal static void ExecuteRpc(PhotonPlayer sender, int viewId, string method, object[] args)
	{
		PhotonView view = PhotonView.Find(viewId);
		if (view == null)
		{
			Debug.LogError("PhotonNetwork: RPC \"" + method + "\" for a PhotonView " + viewId + " that doesn't exist here.");
			return;
		}
		bool called = false;
		foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
		{
			for (Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != method || !m.IsDefined(typeof(PunRPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] call = args;
					if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
					{
						call = new object[args.Length + 1];
						args.CopyTo(call, 0);
						call[args.Length] = new PhotonMessageInfo(sender);
					}
					else if (ps.Length != args.Length)
					{
						continue;
					}
					called = true;
					try
					{
						m.Invoke(behaviour, call);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}
		}
		if (!called) Debug.LogError("PhotonView " + viewId + " has no [PunRPC] method \"" + method + "\" taking " + args.Length + " argument(s).");
	}

	// Called by PhotonHandler.Update on the main thread.
	internal static void Dispatch()
	{
		Action action;
		while (incoming.TryDequeue(out action)) action();
	}

	// The handler goes when the scene is torn down (EngineHost.Reset): drop the connection silently.
	internal static void HandlerDestroyed(PhotonHandler destroyed)
	{
		if (handler != destroyed) return;
		handler = null;
		if (link != null) link.Close();
		link = null;
		ResetSession();
		Action ignored;
		while (incoming.TryDequeue(out ignored)) { }
	}

	static TcpClient Dial()
	{
		var tcp = new TcpClient();
		try
		{
			tcp.Connect(IPAddress.Loopback, Port);
			tcp.NoDelay = true;
			return tcp;
		}
		catch (SocketException)
		{
			tcp.Close();
			return null;
		}
	}

	static void ResetSession()
	{
		state = ConnectionState.Disconnected;
		rooms = new RoomInfo[0];
		inLobby = false;
		roomName = null;
		players.Clear();
		localId = 0;
		masterId = 0;
	}

	static PhotonPlayer Player(int id)
	{
		return players.Find(p => p.ID == id) ?? new PhotonPlayer(id);
	}

	static void Post(string message, object argument)
	{
		incoming.Enqueue(() => Broadcast(message, argument));
	}

	// As PUN does: a Unity message to every active object in the scene.
	static void Broadcast(string message, object argument)
	{
		foreach (GameObject root in EngineHost.RootObjects)
			if (root != null) root.BroadcastMessage(message, argument, SendMessageOptions.DontRequireReceiver);
	}

	static void Handle(Link from, byte[] frame)
	{
		if (from != link) return;
		var m = (object[])Protocol.Decode(frame);
		switch ((string)m[0])
		{
			case "welcome":
				localId = (int)m[1];
				break;
			case "lobby":
				var list = (object[])m[1];
				rooms = new RoomInfo[list.Length];
				for (int i = 0; i < list.Length; i++)
				{
					var r = (object[])list[i];
					rooms[i] = new RoomInfo((string)r[0], (int)r[1], (int)r[2], (Hashtable)r[3]);
				}
				if (!inLobby)
				{
					inLobby = true;
					Broadcast(nameof(IPunCallbacks.OnJoinedLobby), null);
				}
				Broadcast(nameof(IPunCallbacks.OnReceivedRoomListUpdate), null);
				break;
			case "joined":
				inLobby = false;
				roomName = (string)m[1];
				masterId = (int)m[3];
				players.Clear();
				foreach (int id in (int[])m[4]) players.Add(new PhotonPlayer(id));
				if ((bool)m[2]) Broadcast(nameof(IPunCallbacks.OnCreatedRoom), null);
				Broadcast(nameof(IPunCallbacks.OnJoinedRoom), null);
				break;
			case "failed":
				Broadcast((int)m[1] == (int)JoinType.CreateGame ? nameof(IPunCallbacks.OnPhotonCreateRoomFailed) : nameof(IPunCallbacks.OnPhotonJoinRoomFailed),
						new object[] { m[2], m[3] });
				break;
			case "enter":
				var player = new PhotonPlayer((int)m[1]);
				players.Add(player);
				Broadcast(nameof(IPunCallbacks.OnPhotonPlayerConnected), player);
				break;
			case "gone":
				PlayerGone((int)m[1], (int)m[2]);
				break;
			case "rpc":
				var call = (object[])Protocol.Decode((byte[])m[2]);
				ExecuteRpc(Player((int)m[1]), (int)call[0], (string)call[1], (object[])call[2]);
				break;
		}
	}

	static void PlayerGone(int id, int newMasterId)
	{
		PhotonPlayer player = players.Find(p => p.ID == id);
		if (player == null) return;
		players.Remove(player);
		bool switched = masterId != newMasterId;
		masterId = newMasterId;
		Broadcast(nameof(IPunCallbacks.OnPhotonPlayerDisconnected), player);
		if (switched) Broadcast(nameof(IPunCallbacks.OnMasterClientSwitched), Player(newMasterId));
	}

	// The relay went away: the connection is lost.
	static void Lost(Link from)
	{
		if (from != link) return;
		link = null;
		ResetSession();
		Broadcast(nameof(IPunCallbacks.OnConnectionFail), DisconnectCause.DisconnectByServer);
		Broadcast(nameof(IPunCallbacks.OnDisconnectedFromPhoton), null);
	}

	sealed class Link
	{
		readonly TcpClient tcp;
		readonly NetworkStream stream;
		volatile bool closed;

		public Link(TcpClient tcp)
		{
			this.tcp = tcp;
			stream = tcp.GetStream();
			new Thread(Receive) { IsBackground = true, Name = "Photon receive" }.Start();
		}

		void Receive()
		{
			try
			{
				byte[] frame;
				while ((frame = Protocol.ReadFrame(stream)) != null)
				{
					byte[] f = frame;
					incoming.Enqueue(() => Handle(this, f));
				}
			}
			catch (Exception)
			{
			}
			if (!closed) incoming.Enqueue(() => Lost(this));
		}

		public void Send(params object[] message)
		{
			try
			{
				Protocol.WriteFrame(stream, Protocol.Encode(message));
			}
			catch (Exception e)
			{
				if (!(e is System.IO.IOException || e is ObjectDisposedException)) throw;
			}
		}

		public void Close()
		{
			closed = true;
			tcp.Close();
		}
	}
}

// Stand-in for PUN's PhotonHandler: the object whose Update hands the queued network events to the game.
internal class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Dispatch();
	}

	void OnDestroy()
	{
		PhotonNetwork.HandlerDestroyed(this);
	}
}
