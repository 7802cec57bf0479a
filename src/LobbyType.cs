/// <summary>
/// Byte values identify the lobby kind to the server.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>(1) This lobby is the "default" lobby, a hashtable used on server and client to store lobby information</summary>
    Default = 1,

    /// <summary>(2) A SQL-based lobby, which can hold more rooms and sql-filters, the room list will be sent as string array</summary>
    SqlLobby = 2,
}
