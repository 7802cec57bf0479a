/// <summary>
/// Photon cloud regions; the int values follow declaration order.
/// </summary>
public enum CloudServerRegion: int
{
    EU,
    US,
    Asia,
    Japan,
}
