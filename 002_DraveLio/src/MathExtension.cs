/*
 * Float tolerance comparison plus Min and Max helpers for long and ulong, which have no Mathf
 * overloads.
 */
using UnityEngine;

public static class MathExtension
{
	public const float Epsilon = 0.000001f;

	public static bool Approximately(this float a, float b)
	{
		return Mathf.Abs(a-b) < Epsilon;
	}

	public static long Min(long a, long b){if(a<b) return a; return b;}
	public static long Max(long a, long b){if(a>b) return a; return b;}
	public static ulong Min(ulong a, ulong b){if(a<b) return a; return b;}
	public static ulong Max(ulong a, ulong b){if(a>b) return a; return b;}
}
