/*
 * Static SetDirty hook taking an Fsm; calls have no effect.
 */
namespace HutongGames.PlayMaker
{
	public class UpdateHelper
	{
		public static void SetDirty(Fsm fsm)
		{
		}
	}
}
