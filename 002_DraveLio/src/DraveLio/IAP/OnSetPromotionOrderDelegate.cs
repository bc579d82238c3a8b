/*
 * Callback invoked with the IAPResult of setting the promotion order.
 */
namespace DraveLio.IAP
{
	public delegate void OnSetPromotionOrderDelegate(IAPResult result);
}
