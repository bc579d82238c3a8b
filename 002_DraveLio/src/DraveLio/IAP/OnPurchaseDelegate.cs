/*
 * Callback receiving a purchase result and the resulting Purchase object.
 */
namespace DraveLio.IAP
{
	public delegate void OnPurchaseDelegate(IAPResult result, Purchase purchase);
}
