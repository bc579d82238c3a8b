/// <summary>
/// A table row that GameBridge files under its sub type, then under its key.
/// </summary>
public interface IPropertySubType<TSubType, TKey> : IProperty<TKey>
{
    TSubType GetSubType();
}
