/// <summary>
/// Three server connection targets and three log verbosity levels.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
