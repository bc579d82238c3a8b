/*
 * Callback invoked with the IAPResult of an anti-fraud check.
 */
namespace DraveLio.IAP
{
	public delegate void OnFraudDelegate(IAPResult result);
}
