/*
 * Records replays exactly as ReplayDataRecorder_V1 does; nothing is overridden here.
 */
using Nettention.Proud;

public class ReplayDataRecorder_V3 : ReplayDataRecorder_V2
{
}
