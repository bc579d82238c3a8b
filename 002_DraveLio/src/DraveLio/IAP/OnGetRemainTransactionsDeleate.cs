/*
 * Callback receiving a result plus the purchases still pending as Purchase objects.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
	public delegate void OnGetRemainTransactionsDeleate(IAPResult result, List<Purchase> purchases);
}
