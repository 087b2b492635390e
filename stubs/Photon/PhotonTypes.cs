// Stand-in for Photon PUN's small types (PhotonPlayer, RoomInfo, RoomOptions, TypedLobby, PhotonTargets,
// PhotonMessageInfo, DisconnectCause, PunRPC, PhotonStream): the members the game uses.
using System;
using ExitGames.Client.Photon;

// Marks a method that PhotonView.RPC may call by name.
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	DisconnectByServer
}

public class PhotonPlayer
{
	public readonly int ID;

	// Nobody sets a player name here, so it stays empty as in PUN.
	public string name = string.Empty;

	public PhotonPlayer(int id)
	{
		ID = id;
	}
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender)
	{
		this.sender = sender;
	}
}

// A room as the lobby lists it.
public class RoomInfo
{
	public string name { get; private set; }

	public int playerCount { get; private set; }

	public int maxPlayers { get; private set; }

	// Only the properties the room lists for the lobby (RoomOptions.customRoomPropertiesForLobby).
	public Hashtable customProperties { get; private set; }

	internal RoomInfo(string name, int playerCount, int maxPlayers, Hashtable customProperties)
	{
		this.name = name;
		this.playerCount = playerCount;
		this.maxPlayers = maxPlayers;
		this.customProperties = customProperties ?? new Hashtable();
	}
}

public class RoomOptions
{
	public bool isVisible = true;

	public bool isOpen = true;

	// 0: no limit.
	public int maxPlayers;

	public Hashtable customRoomProperties;

	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

// Only named by IPunObservable.OnPhotonSerializeView.
public class PhotonStream
{
}
