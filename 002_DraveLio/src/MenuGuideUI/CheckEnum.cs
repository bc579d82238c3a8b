/*
 * Menu guide checkpoints, numbered implicitly from SAVEPOINT at 0.
 */
namespace MenuGuideUI
{
	public enum CheckEnum
	{
		SAVEPOINT,
		TRAINING_WIN,
		CHARACTER_SELECT
	}
}
