/*
 * Internal read contract for a purchase record; market ids, amounts, signature, receipt and device
 * fields are strings, the transaction id alone is settable, and toJSONString serializes the
 * record.
 */
namespace DraveLio.IAP
{
	internal interface IPurchase
	{
		long getTransactionId();

		void setTransactionId(long transactionId);

		string getProductId();

		string getTransactionIdOnMarket();

		string getCurrencyCodeOnMarket();

		string getAmountMicrosOnMarket();

		string getIpaddr();

		string getPurchaseData();

		string getSignature();

		string getReceipt();

		string getPromoFlag();

		string getAdid();

		string getSdkVersion();

		string getPlatformId();

		string getNMDeviceKey();

		string toJSONString();
	}
}
