/// <summary>
/// How a client enters a room: create, join, random join or either.
/// </summary>
enum JoinType
{
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand
}
