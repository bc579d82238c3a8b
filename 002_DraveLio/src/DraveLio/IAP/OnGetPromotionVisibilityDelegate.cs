/*
 * Callback receiving a result plus one product's PromoVisibility value.
 */
namespace DraveLio.IAP
{
	public delegate void OnGetPromotionVisibilityDelegate(IAPResult result, PromoVisibility visibility);
}
