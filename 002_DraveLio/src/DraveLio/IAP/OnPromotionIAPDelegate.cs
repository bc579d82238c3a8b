/*
 * Callback receiving the string item id of a promotion purchase.
 */
namespace DraveLio.IAP
{
	public delegate void OnPromotionIAPDelegate(string itemId);
}
