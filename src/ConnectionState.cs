/// <summary>
/// Connection lifecycle states, starting at Disconnected.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication,
}
