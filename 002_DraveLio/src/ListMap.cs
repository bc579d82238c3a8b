/*
 * Pairs a dictionary with a key list in insertion order, giving both lookup by key and access by
 * index. Every add path writes both, Remove deletes from both, and Sort reorders only the key list
 * by comparing values. Reading the indexer with an unknown key inserts a default value, while Get
 * and GetAt return a default without inserting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListMap<K, V> : IListMap<K, V>
{
	private Dictionary<K, V> dict;

	private BetterList<K> keys;

	private BetterList<V> findList;

	/// <summary>
	/// The getter adds a missing key with default(V), so a read can raise Count.
	/// </summary>
	public V this[K key]
	{
		get
		{
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, default(V));
				keys.Add(key);
			}
			return dict[key];
		}
		set
		{
			if (dict.ContainsKey(key))
			{
				dict[key] = value;
			}
			else
			{
				dict.Add(key, value);
				keys.Add(key);
			}
		}
	}

	public int Count => dict.Count;

	public ListMap()
	{
		dict = new Dictionary<K, V>();
		keys = new BetterList<K>();
	}

	public ListMap(int capacity)
	{
		dict = new Dictionary<K, V>(capacity);
		keys = new BetterList<K>();
		keys.buffer = new K[capacity];
	}

	public V GetAt(int index)
	{
		if (dict.ContainsKey(keys[index]))
		{
			return dict[keys[index]];
		}
		return default(V);
	}

	public K GetKeyAt(int index)
	{
		if (index < 0 || index >= keys.size)
		{
			return default(K);
		}
		return keys[index];
	}

	public void Add(K key, V value)
	{
		dict.Add(key, value);
		keys.Add(key);
	}

	public void Clear()
	{
		dict.Clear();
		keys.Clear();
	}

	/// <summary>
	/// Reorders the index order by value; the indexer only sees existing keys here, so nothing is
	/// added.
	/// </summary>
	public void Sort(Func<V, V, int> comparer)
	{
		keys.Sort((K left, K right) => comparer(this[left], this[right]));
	}

	public bool ContainsKey(K key)
	{
		return dict.ContainsKey(key);
	}

	public bool ContainsValue(V value)
	{
		return dict.ContainsValue(value);
	}

	public bool Remove(K key)
	{
		bool result = dict.Remove(key);
		keys.Remove(key);
		return result;
	}

	/// <summary>
	/// The index follows the current key order, which Sort may have changed.
	/// </summary>
	public bool RemoveAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			return false;
		}
		K key = keys[index];
		return Remove(key);
	}

	public V Get(K key)
	{
		if (dict.ContainsKey(key))
		{
			return dict[key];
		}
		return default(V);
	}

	public bool TryGetValue(K key, out V value)
	{
		return dict.TryGetValue(key, out value);
	}

	/// <summary>
	/// Enumerates in dictionary order, not the key list's order.
	/// </summary>
	public Dictionary<K, V>.KeyCollection.Enumerator GetKeyEnumerator()
	{
		return dict.Keys.GetEnumerator();
	}

	public Dictionary<K, V>.ValueCollection.Enumerator GetValueEnumerator()
	{
		return dict.Values.GetEnumerator();
	}

	/// <summary>
	/// Returns one shared list that the next Find call clears and refills.
	/// </summary>
	public BetterList<V> Find(Func<V, bool> _func)
	{
		Dictionary<K, V>.ValueCollection.Enumerator enumerator = dict.Values.GetEnumerator();
		if (findList == null)
		{
			findList = new BetterList<V>();
		}
		findList.Clear();
		while (enumerator.MoveNext())
		{
			V current = enumerator.Current;
			if (_func(current))
			{
				findList.Add(current);
			}
		}
		return findList;
	}
}
