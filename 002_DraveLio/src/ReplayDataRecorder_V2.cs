/*
 * Records replays exactly as ReplayDataRecorder_V1 does, with no overrides.
 */
using Nettention.Proud;

public class ReplayDataRecorder_V2 : ReplayDataRecorder_V1
{
}
