/// <summary>
/// Each entry of IEventItem.events is handed to IActor.CreateEventTable; it exposes an id.
/// </summary>
public interface IEventData
{
    string id { get; }
}
