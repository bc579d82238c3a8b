/*
 * Callback receiving a result plus a list of IAPSku items.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
	public delegate void OnSkuDelegate(IAPResult result, List<IAPSku> skuList);
}
