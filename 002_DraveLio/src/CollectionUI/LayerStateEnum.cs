/*
 * Layer states numbered implicitly: PROGRESS 0, COMPLETE 1, FINISH 2.
 */
namespace CollectionUI
{
	public enum LayerStateEnum
	{
		PROGRESS,
		COMPLETE,
		FINISH
	}
}
