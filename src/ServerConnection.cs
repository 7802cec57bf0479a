/// <summary>
/// Which Photon server the client is talking to.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
