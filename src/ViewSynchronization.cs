/// <summary>
/// How a view's state is sent: off, reliable delta-compressed, unreliable, or unreliable only when
/// changed.
/// </summary>
public enum ViewSynchronization
{
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    UnreliableOnChange = 3
}
