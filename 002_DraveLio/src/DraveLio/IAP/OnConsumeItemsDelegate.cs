/*
 * Callback invoked with the IAPResult of consuming purchased items.
 */
namespace DraveLio.IAP
{
	public delegate void OnConsumeItemsDelegate(IAPResult result);
}
