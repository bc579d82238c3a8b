/*
 * Callback receiving a result and the Purchase produced by a subscription replacement.
 */
namespace DraveLio.IAP
{
	public delegate void OnReplaceSubscriptionDelegate(IAPResult result, Purchase purchase);
}
