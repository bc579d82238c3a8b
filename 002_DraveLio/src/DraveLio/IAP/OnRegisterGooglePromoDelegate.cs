/*
 * Callback invoked with the IAPResult of registering the Google promo listener.
 */
namespace DraveLio.IAP
{
	public delegate void OnRegisterGooglePromoDelegate(IAPResult result);
}
