/*
 * Action contract exposing an int card code through GetCardCode.
 */
namespace HutongGames.PlayMaker.Actions
{
	public interface ISpawnAction
	{
		int GetCardCode();
	}
}
