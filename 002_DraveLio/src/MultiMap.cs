/*
 * Groups several values under each key, keeping one BetterList per key inside a ListMap so that
 * keys and lists can also be reached by position. The indexers and GetValueAt return default or
 * null for a missing key or an out-of-range index. TryGetValue and RemoveValueAt turn any
 * exception into false.
 */
using System;
using UnityEngine;

public class MultiMap<K, V>
{
	private readonly ListMap<K, BetterList<V>> values;

	public int Count
	{
		get
		{
			return values.Count;
		}
	}

	public V this[K key, int index]
	{
		get
		{
			return (values.ContainsKey(key) && index >= 0 && index < values[key].size) ? values[key][index] : default(V);
		}
		set
		{
			if (values.ContainsKey(key))
			{
				if (index >= 0 && index < values[key].size)
				{
					values[key][index] = value;
				}
				else
				{
					Debug.LogWarning("invalid index");
				}
			}
			else
			{
				Debug.LogWarning("invalid key");
			}
		}
	}

	public BetterList<V> this[K key]
	{
		get
		{
			return (!values.ContainsKey(key)) ? null : values[key];
		}
	}

	public MultiMap()
	{
		values = new ListMap<K, BetterList<V>>();
	}

	public MultiMap(int capacity)
	{
		values = new ListMap<K, BetterList<V>>(capacity);
	}

	/// <summary>
	/// A key's list is created on its first Add, and duplicate values are kept.
	/// </summary>
	public void Add(K key, V value)
	{
		if (!values.ContainsKey(key))
		{
			values.Add(key, new BetterList<V>());
		}
		values[key].Add(value);
	}

	/// <summary>
	/// Reads the key's list directly, with no ContainsKey check first.
	/// </summary>
	public int GetValueCount(K key)
	{
		return values[key].size;
	}

	public BetterList<V> GetListAt(int index)
	{
		return values.GetAt(index);
	}

	public V GetValueAt(int listIndex, int valueIndex)
	{
		BetterList<V> betterList = values.GetAt(listIndex);
		return (betterList != null && valueIndex >= 0 && valueIndex < betterList.size) ? betterList[valueIndex] : default(V);
	}

	public bool TryGetValue(K key, int index, out V value)
	{
		try
		{
			value = values[key][index];
			return true;
		}
		catch (Exception)
		{
			value = default(V);
			return false;
		}
	}

	public void Clear()
	{
		values.Clear();
	}

	public bool ContainsKey(K key)
	{
		return values.ContainsKey(key);
	}

	/// <summary>
	/// Scans every key's list in turn and stops at the first one that holds the value.
	/// </summary>
	public bool ContainsValues(V value)
	{
		for (int i = 0; i < values.Count; i++)
		{
			if (values.GetAt(i).Contains(value))
			{
				return true;
			}
		}
		return false;
	}

	public bool Remove(K key)
	{
		return values.Remove(key);
	}

	public bool RemoveValueAt(K key, int index)
	{
		try
		{
			values[key].RemoveAt(index);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public bool RemoveValue(K key, V value)
	{
		if (!values.ContainsKey(key))
		{
			return false;
		}
		return values[key].Remove(value);
	}

	public K GetKeyAt(int index)
	{
		return values.GetKeyAt(index);
	}
}
