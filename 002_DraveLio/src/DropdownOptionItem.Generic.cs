/*
 * Dropdown option that also carries a typed Value, supplied by each concrete subclass.
 */
using UnityEngine;

public abstract class DropdownOptionItem<T> : DropdownOptionItem
{
	public abstract T Value { get; }
}
