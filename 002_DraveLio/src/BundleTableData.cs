/*
 * Holds a versioned table of bundle entries, kept both in a serialized list and in a private
 * dictionary keyed by name for lookup. Add fills both and stores names in lower case, while Get,
 * HasKey and Contains look up the key exactly as given. ToJson writes only the public fields, so
 * FromJson rebuilds the dictionary from the list after parsing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 번들 테이블 데이터
/// </summary>
[System.Serializable]
public class BundleTableData
{
    public int version;
    public string hash;
    public List<BundleData> list;
    /// <summary>
    /// JsonUtility does not write this field, since it is private and not marked SerializeField;
    /// FromJson refills it from list.
    /// </summary>
    private Dictionary<string, BundleData> table;

    private BundleTableData()
    {
        version = 0;
        list = new List<BundleData>();
        table = new Dictionary<string, BundleData>();
    }

    public BundleTableData(int _version) : this()
    {
        version = _version;
    }

    public bool HasKey(string path)
    {
        return table.ContainsKey(path);
    }

    /// <summary>
    /// If the lower-cased name is already present, the dictionary Add throws ArgumentException. crc
    /// and len start at zero.
    /// </summary>
    public void Add(string _name, bool _isOnDemand, bool _isCompressed = false, List<string> compressedList = null)
    {
        _name = _name.ToLower();

        BundleData data = new BundleData();
        data.name = _name;
        data.crc = 0u;
        data.len = 0L;
        data.isOnDemand = _isOnDemand;
        data.isCompressed = _isCompressed;
        data.zipList = compressedList;

        list.Add(data);
        table.Add(data.name, data);
    }

    public void SetCompressed(string _name)
    {
        // Get returns null for an unknown name, so this throws NullReferenceException for a name
        // that was never added.
        Get(_name).isCompressed = true;
    }

    public int GetVersion()
    {
        return version;
    }

    public BundleData Get(string _name)
    {
        BundleData data;
        table.TryGetValue(_name, out data);
        return data;
    }

    public BundleData GetAt(int _index)
    {
        return list[_index];
    }

    public bool Contains(string _name)
    {
        return table.ContainsKey(_name);
    }

    public int GetCount()
    {
        return list.Count;
    }

    /// <summary>
    /// zip 목록이 많은 순서로 정렬합니다.
    /// </summary>
    public void SortByZipList()
    {
        list.Sort((BundleData _l, BundleData _r) =>
        {
            // Sorts by zipList count, largest first, with a null list counted as 0; counts 3,
            // null, 5 end as 5, 3, null.
            return (_r.zipList != null ? _r.zipList.Count : 0) - (_l.zipList != null ? _l.zipList.Count : 0);
        });
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    public static BundleTableData FromJson(string _json)
    {
        if (_json == null)
            return null;

        // Any exception while parsing or indexing, such as a repeated name in the list, makes the
        // whole call return null.
        try
        {
            BundleTableData tableData = JsonUtility.FromJson<BundleTableData>(_json);

            for (int i = 0; i < tableData.list.Count; i++)
            {
                BundleData data = tableData.list[i];
                tableData.table.Add(data.name, data);
            }

            return tableData;
        }
        catch
        {
            return null;
        }
    }
}
