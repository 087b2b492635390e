/// <summary>Describes the type of a lobby.</summary>
public enum LobbyType : byte
{
    /// <summary>The default lobby is an unfiltered lobby onto which rooms are listed by default.</summary>
    Default = 0,

    /// <summary>Runs a filtered lobby for players to match, but uses an SQL like syntax when filtering rooms.</summary>
    SqlLobby = 2,

    /// <summary>
    /// Value 1 is unused; members are explicit so the byte values stay fixed.
    /// </summary>
    AsyncRandomLobby = 3
}
