/*
 * Shared sentinels: -1 marks a distance or an ID as invalid.
 */
using UnityEngine;

public static class Const
{
	public static float InvalidDist = -1.0f;
	public static int InvalidID = -1;
}
