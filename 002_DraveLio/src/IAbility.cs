/// <summary>
/// Ability contract: a settable group id plus Run, Refresh, Kill and Release calls.
/// </summary>
public interface IAbility
{
    int GROUP_ID { get; set; }
    void Run();
    void Refresh();
    void Kill();
    void Release();
}
