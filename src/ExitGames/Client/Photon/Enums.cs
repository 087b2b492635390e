/*
 * Byte-sized enumerations for matchmaking, receiver groups, property flags and join modes.
 */
using System;
namespace ExitGames.Client.Photon
{
	public enum MatchmakingMode : byte
	{
		FillRoom,
		SerialMatching,
		RandomMatching
	}

	public enum ReceiverGroup : byte
	{
		Others,
		All,
		MasterClient
	}

	[Flags]
	public enum PropertyTypeFlag : byte
	{
		None = 0,
		Game = 1,
		Actor = 2,
		/// <summary>
		/// Equals Game | Actor, that is 1 | 2 = 3.
		/// </summary>
		GameAndActor = 3
	}

	public enum JoinMode : byte
	{
		Default,
		CreateIfNotExists,
		JoinOrRejoin,
		RejoinOnly
	}
}
