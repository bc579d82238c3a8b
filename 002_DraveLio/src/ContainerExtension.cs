/*
 * Extension helpers for lists and arrays: an in-place random shuffle using Unity's random
 * generator, and index bounds checks where Valid is the negation of Invalid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ContainerExtension
{
	// list shuffle
	public static void Shuffle<T>(this IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;
			// The int overload of Range excludes its maximum, so k is 0..n inclusive and an
			// element may stay where it is.
			int k = UnityEngine.Random.Range(0, n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	public static bool Invalid<T>(this IList<T> list, int i)
	{
		return list.Count <= i || i < 0;
	}

	public static bool Invalid<T>(this T[] arr, int i)
	{
		return arr.Length <= i || i < 0;
	}

	public static bool Valid<T>(this IList<T> list, int i)
	{
		return !list.Invalid(i);
	}

	public static bool Valid<T>(this T[] arr, int i)
	{
		return !arr.Invalid(i);
	}
}
