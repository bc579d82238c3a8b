/*
 * Callback receiving PurchaseStartData when a purchase starts, with no IAPResult.
 */
namespace DraveLio.IAP
{
	public delegate void OnStartPurchaseDelegate(PurchaseStartData purchaseStartData);
}
