/// <summary>
/// Byte values select how the server picks a room for random joins.
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Fills up rooms (oldest first) to get players together as fast as possible. Default.
    /// </summary>
    /// <remarks>
    /// Makes most sense with MaxPlayers > 0. Without a maximum, all rooms will be considered full.
    /// </remarks>
    FillRoom = 0,

    /// <summary>
    /// Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.
    /// </summary>
    SerialMatching = 1,

    /// <summary>
    /// Joins a (fully) random room. Expected MaxPlayers and filter-subsets should match multiple available rooms for this to work well.
    /// </summary>
    RandomMatching = 2
}
