/*
 * Keyed store holding at most one value per concrete type. Add builds a new T and keys it by its
 * runtime type, which for new T() is exactly typeof(T), so Get and Remove find it by typeof(T);
 * the store can also be enumerated or walked with a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ContainerList<VALUE> : IEnumerable<KeyValuePair<Type, VALUE>>
{
	public delegate void Callback(VALUE value);

	protected Dictionary<Type, VALUE> container = new Dictionary<Type, VALUE>();

	public int count
	{
		get { return this.container.Count; }
	}

	public bool Add<T>() where T : VALUE, new()
	{
		T value = new T();
		if (this.container.ContainsKey(value.GetType()))
		{
			return false;
		}

		this.container.Add(value.GetType(), value);
		return true;
	}

	public T Get<T>() where T : VALUE
	{
		VALUE value = default(VALUE);
		this.container.TryGetValue(typeof(T), out value);
		// On a miss value stays default(VALUE), so for reference types Get returns null rather
		// than throwing.
		return (T)value;
	}

	public bool Remove<T>() where T : VALUE
	{
		return this.container.Remove(typeof(T));
	}

	public void DoCallBack(Callback _delegate)
	{
		foreach (var iter in this.container)
		{
			_delegate(iter.Value);
		}
	}

	public void Clear()
	{
		this.container.Clear();
	}

	public IEnumerator<KeyValuePair<Type, VALUE>> GetEnumerator()
	{
		return this.container.GetEnumerator();
	}

	System.Collections.IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	} 
}
