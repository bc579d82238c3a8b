/*
 * View outcomes numbered implicitly, with OPENED at 0 and REWARDED at 3.
 */
namespace DraveLio
{
	public enum UIViewState
	{
		OPENED,
		CLOSED,
		FAILED,
		REWARDED
	}
}
