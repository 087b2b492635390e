// Stand-in for the Photon server (the cloud the game used): a tiny relay on 127.0.0.1 that the first
// player program to connect starts as a process of its own (the same player program, run with
// --photon-relay PORT), so that it outlives any one player; every copy on this machine connects to it,
// and it stops by itself once players had connected and none is left.
// It keeps the lobby's rooms (name, size, open, visible, properties), their players and master client,
// and forwards RPCs between a room's players in the order they were sent.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;

public static class PhotonRelay
{
	sealed class Peer
	{
		public TcpClient Tcp;
		public NetworkStream Stream;
		public int Id;
		public string Version;
		public Room Room;
	}

	sealed class Room
	{
		public string Name, Version;
		public int MaxPlayers, MasterId;
		public bool Open, Visible;
		public Hashtable Properties;
		public string[] LobbyProperties;
		public readonly List<Peer> Players = new List<Peer>();
	}

	static readonly object gate = new object();
	static readonly List<Peer> peers = new List<Peer>();
	static readonly List<Room> rooms = new List<Room>();
	static TcpListener listener;
	static int lastId;

	static readonly ManualResetEvent empty = new ManualResetEvent(false);

	// Starts this program again as the relay, with standard streams of its own.
	internal static void Spawn(int port)
	{
		var start = new ProcessStartInfo(Environment.ProcessPath)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
		};
		if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet") start.ArgumentList.Add(Assembly.GetEntryAssembly().Location);
		start.ArgumentList.Add("--photon-relay");
		start.ArgumentList.Add(port.ToString());
		Process.Start(start).Dispose();
	}

	// The relay process: serves until players had connected and none is left. False when the port is
	// taken (another copy hosts the relay).
	public static bool Run(int port)
	{
		try
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
		}
		catch (SocketException)
		{
			return false;
		}
		Console.CancelKeyPress += (s, e) => e.Cancel = true; // Ctrl+C in the terminal is for the player that started it
		new Thread(Accept) { IsBackground = true, Name = "Photon relay" }.Start();
		empty.WaitOne();
		return true;
	}

	static void Accept()
	{
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			tcp.NoDelay = true;
			var peer = new Peer { Tcp = tcp, Stream = tcp.GetStream() };
			lock (gate)
			{
				peer.Id = ++lastId;
				peers.Add(peer);
			}
			new Thread(() => Serve(peer)) { IsBackground = true, Name = "Photon relay peer" }.Start();
		}
	}

	static void Serve(Peer peer)
	{
		try
		{
			byte[] frame;
			while ((frame = Protocol.ReadFrame(peer.Stream)) != null)
			{
				var m = (object[])Protocol.Decode(frame);
				lock (gate) Handle(peer, m);
			}
		}
		catch (Exception)
		{
		}
		lock (gate)
		{
			peers.Remove(peer);
			Leave(peer);
			if (peers.Count == 0) empty.Set();
		}
		peer.Tcp.Close();
	}

	static void Handle(Peer peer, object[] m)
	{
		switch ((string)m[0])
		{
			case "hello":
				peer.Version = (string)m[1];
				Send(peer, "welcome", peer.Id);
				Send(peer, "lobby", RoomList(peer.Version));
				break;
			case "join":
				Join(peer, (JoinType)(int)m[1], (string)m[2], (int)m[3], (bool)m[4], (bool)m[5], (Hashtable)m[6], (string[])m[7]);
				break;
			case "leave":
				Leave(peer);
				break;
			case "rpc":
				int to = (int)m[1];
				if (peer.Room == null) break;
				foreach (Peer other in peer.Room.Players)
					if (other != peer && (to == 0 || other.Id == to)) Send(other, "rpc", peer.Id, m[2]);
				break;
		}
	}

	static void Join(Peer peer, JoinType type, string name, int maxPlayers, bool open, bool visible, Hashtable properties, string[] lobbyProperties)
	{
		Leave(peer);
		Room room = rooms.Find(r => r.Name == name && r.Version == peer.Version);
		bool create = room == null && type != JoinType.JoinGame;
		if (create)
		{
			room = new Room
			{
				Name = name, Version = peer.Version, MaxPlayers = maxPlayers, MasterId = peer.Id, Open = open, Visible = visible,
				Properties = properties ?? new Hashtable(), LobbyProperties = lobbyProperties ?? new string[0]
			};
			rooms.Add(room);
		}
		else if (room == null)
		{
			Send(peer, "failed", (int)type, 32758, "Game does not exist");
			return;
		}
		else if (type == JoinType.CreateGame)
		{
			Send(peer, "failed", (int)type, 32766, "A game with the specified id already exist.");
			return;
		}
		else if (!room.Open || (room.MaxPlayers > 0 && room.Players.Count >= room.MaxPlayers))
		{
			Send(peer, "failed", (int)type, room.Open ? 32765 : 32764, room.Open ? "Game full" : "Game closed");
			return;
		}
		foreach (Peer other in room.Players) Send(other, "enter", peer.Id);
		room.Players.Add(peer);
		peer.Room = room;
		Send(peer, "joined", room.Name, create, room.MasterId, room.Players.ConvertAll(p => p.Id).ToArray());
		UpdateLobby(room.Version);
	}

	static void Leave(Peer peer)
	{
		Room room = peer.Room;
		if (room == null) return;
		peer.Room = null;
		room.Players.Remove(peer);
		if (room.Players.Count == 0)
		{
			rooms.Remove(room);
		}
		else
		{
			if (room.MasterId == peer.Id) room.MasterId = room.Players[0].Id;
			foreach (Peer other in room.Players) Send(other, "gone", peer.Id, room.MasterId);
		}
		UpdateLobby(room.Version);
	}

	// The room list goes to everyone of that version who is in the lobby (not in a room).
	static void UpdateLobby(string version)
	{
		object[] list = RoomList(version);
		foreach (Peer peer in peers)
			if (peer.Room == null && peer.Version == version) Send(peer, "lobby", list);
	}

	static object[] RoomList(string version)
	{
		var list = new List<object>();
		foreach (Room room in rooms)
		{
			if (!room.Visible || room.Version != version) continue;
			var shown = new Hashtable();
			foreach (string key in room.LobbyProperties)
				if (room.Properties.ContainsKey(key)) shown[key] = room.Properties[key];
			list.Add(new object[] { room.Name, room.Players.Count, room.MaxPlayers, shown });
		}
		return list.ToArray();
	}

	static void Send(Peer peer, params object[] message)
	{
		try
		{
			Protocol.WriteFrame(peer.Stream, Protocol.Encode(message));
		}
		catch (Exception)
		{
			// The peer is gone; its Serve thread cleans up.
		}
	}
}
