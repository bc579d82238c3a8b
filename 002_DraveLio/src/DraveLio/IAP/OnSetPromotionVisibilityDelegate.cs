/*
 * Callback invoked with the IAPResult of setting promotion visibility.
 */
namespace DraveLio.IAP
{
	public delegate void OnSetPromotionVisibilityDelegate(IAPResult result);
}
