/// <summary>
/// A scene that NetworkLatencyMonitor reports to while it is current.
/// </summary>
public interface INetworkLatencySceneImpl
{
    void UpdateLatencyUI(int alarm, int low);
    void LostConnection();
}
