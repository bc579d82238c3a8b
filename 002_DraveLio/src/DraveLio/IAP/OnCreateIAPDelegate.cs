/*
 * Callback invoked with the IAPResult of creating the IAP instance.
 */
namespace DraveLio.IAP
{
	public delegate void OnCreateIAPDelegate(IAPResult result);
}
