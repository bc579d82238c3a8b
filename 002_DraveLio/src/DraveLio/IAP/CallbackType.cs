/*
 * Internal tags, one per IAP request kind, that OnCallback.onResponse receives alongside the raw
 * response string.
 */
namespace DraveLio.IAP
{
	internal enum CallbackType
	{
		CREATE,
		INITIALIZE,
		GETREMAIN,
		CONSUME,
		PURCHASE,
		SKULIST,
		ANTIFRAUD,
		REPLACESUBS,
		SKULISTCUSTOM,
		STARTPURCHASE,
		REGISTERDELEGATE,
		GETPROMOORDER,
		SETPROMOORDER,
		GETPROMOVISIBILITY,
		SETPROMOVISIBILITY,
		STARTPROMOPURCHASE
	}
}
