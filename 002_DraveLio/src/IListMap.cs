/// <summary>
/// Collection readable both by position through GetAt and by key through Get.
/// </summary>
public interface IListMap<K, V>
{
    int Count { get; }
    V GetAt(int index);
    V Get(K key);
}
