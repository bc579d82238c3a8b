/*
 * Callback receiving a result plus a list of IAPSkuCustom items.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
	public delegate void OnSkuCustomDelegate(IAPResult result, List<IAPSkuCustom> skuList);
}
