/// <summary>
/// Keyed row; IPropertySubType builds on this key by adding a sub type.
/// </summary>
public interface IProperty<TKey>
{
    TKey GetKey();
}
