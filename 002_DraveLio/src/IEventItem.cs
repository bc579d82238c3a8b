/// <summary>
/// An event asset: its signals by index, and the event data its actor builds tables from.
/// </summary>
public interface IEventItem
{
    ISignalData this[int index] { get; }
    int signalCount { get; }
    IEventData[] events { get; }
}
