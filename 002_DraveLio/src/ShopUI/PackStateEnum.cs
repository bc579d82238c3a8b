/*
 * States of a pack slot; PackItem.Open sets Opened once the server reports success.
 */
namespace ShopUI
{
	public enum PackStateEnum
	{
		Locked = 0,
		Opening = 1,
		Opened = 2,
	}
}
