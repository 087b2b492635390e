/// <summary>
/// Connection lifecycle states, with InitializingApplication as a further state declared last, at
/// 4.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication,
}
