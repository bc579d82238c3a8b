/// <summary>
/// Listener with a single callback, OnIdleStart, that takes no arguments and returns nothing.
/// </summary>
public interface IOnIdleStartListener
{
    void OnIdleStart();
}
