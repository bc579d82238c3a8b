/*
 * Internal contract for an in-app purchase backend. The setters configure zone, log use, log URL
 * and item alerts, and createIAP binds a store type string, a debug flag and a game code. Every
 * request method then reports through an OnCallback listener, which receives a CallbackType and a
 * string response rather than a typed result.
 */
using System.Collections.Generic;

namespace DraveLio.IAP
{
	internal interface IIAP
	{
		void setZone(string zone);

		void setUseNmsLog(bool isUsed);

		void setUseSkuAlert(bool isUsed);

		void setNmsLogUrl(string url);

		void createIAP(string storeType, bool debuggable, string gameCode, OnCallback listener);

		void getRemainTransactions(OnCallback listener);

		void consumeItems(ConsumeData consumeData, OnCallback listener);

		void purchase(PurchaseData purchaseData, OnCallback listener);

		void skuList(SkuData skuData, OnCallback listener);

		void antiFraud(TransactionData transactionData, OnCallback listener);

		void replaceSubscription(string oldSubsItem, string newSubsItem, OnCallback listener);

		void skuListCustom(SkuData skuData, OnCallback listener);

		void registerGooglePromoListener(OnIabBroadcastDelegate iabBroadcastDelegate, OnCallback listener);

		/// <summary>
		/// Takes no listener, so no response comes back through OnCallback for this call.
		/// </summary>
		void unregisterGooglePromoListener();

		void setIapObserver(OnCallback listener);

		void getPromotionOrder(OnCallback listener);

		void setPromotionOrder(List<string> productIdList, OnCallback listener);

		void getPromotionVisibility(string productId, OnCallback listener);

		void setPromotionVisibility(string productId, PromoVisibility visibility, OnCallback listener);
	}
}
