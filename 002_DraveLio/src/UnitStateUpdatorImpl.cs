
/// <summary>
/// Abstract base for applying one entity's state update from a byte buffer.
/// </summary>
public abstract class UnitStateUpdatorImpl
{
    public const int VERSION_CURRENT = 23;

    public abstract void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer);
}
