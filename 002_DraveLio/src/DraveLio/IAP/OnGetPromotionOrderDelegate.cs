/*
 * Callback receiving a result plus the promotion product id list in order.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
	public delegate void OnGetPromotionOrderDelegate(IAPResult result, List<string> productIdList);
}
