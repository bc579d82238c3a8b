/*
 * Reads replays exactly as ReplayDataParser_V1 does, with no overrides.
 */
using UnityEngine;

public class ReplayDataParser_V2 : ReplayDataParser_V1
{
}
