/*
 * Names three chat message filter values, numbered from zero.
 */
namespace ClanUI
{
	public enum ChatMessageFilter
	{
		Chat = 0,
		Battle = 1,
		Replay = 2,
	}
}
