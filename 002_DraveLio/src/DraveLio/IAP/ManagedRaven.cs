/*
 * Implements IIAP without any store, answering each request that takes a listener with a fixed
 * JSON result. A single instance is created lazily and exposed through Instance. Each such request
 * passes its listener, its callback type and a payload to Answer: the success payload for
 * createIAP, and the store-unavailable payload for the rest. Answer hands the listener call to
 * ManagedSdk.Later rather than calling it directly. Configuration setters and methods without a
 * listener do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DraveLio.Internal;

namespace DraveLio.IAP
{
    sealed class ManagedRaven : IIAP
    {
        private static ManagedRaven instance;
        /// <summary>
        /// Code 0 payload, sent only in reply to createIAP.
        /// </summary>
        private const string Ok = "{\"code\":0,\"msg\":\"OK\"}";
        /// <summary>
        /// Code 3 payload, sent for every other request that takes a listener.
        /// </summary>
        private const string NoStore = "{\"code\":3,\"msg\":\"Store is not available\"}";

        public static ManagedRaven Instance
        {
            get
            {
                // Built on first access and reused for all later calls.
                if (instance == null)
                    instance = new ManagedRaven();
                return instance;
            }
        }

        /// <summary>
        /// Drops the reply silently for a null listener. Otherwise it schedules onResponse with the
        /// given type and JSON through ManagedSdk.Later instead of calling it inline.
        /// </summary>
        private static void Answer(OnCallback listener, CallbackType type, string json)
        {
            if (listener == null) return;
            ManagedSdk.Later(() =>
            {
                listener.onResponse(type, json);
            });
        }

        /// <summary>
        /// Accepted and ignored, so settings have no effect here.
        /// </summary>
        public void setZone(string zone) { }
        public void setUseNmsLog(bool isUsed) { }
        public void setUseSkuAlert(bool isUsed) { }
        public void setNmsLogUrl(string url) { }

        public void createIAP(string storeType, bool debuggable, string gameCode, OnCallback listener)
            => Answer(listener, CallbackType.CREATE, Ok);
        public void getRemainTransactions(OnCallback listener)
            => Answer(listener, CallbackType.GETREMAIN, NoStore);

        public void consumeItems(ConsumeData consumeData, OnCallback listener)
            => Answer(listener, CallbackType.CONSUME, NoStore);
        public void purchase(PurchaseData purchaseData, OnCallback listener)
            => Answer(listener, CallbackType.PURCHASE, NoStore);
        public void skuList(SkuData skuData, OnCallback listener)
            => Answer(listener, CallbackType.SKULIST, NoStore);
        public void antiFraud(TransactionData transactionData, OnCallback listener)
            => Answer(listener, CallbackType.ANTIFRAUD, NoStore);
        public void replaceSubscription(string oldSubsItem, string newSubsItem, OnCallback listener)
            => Answer(listener, CallbackType.REPLACESUBS, NoStore);
        public void skuListCustom(SkuData skuData, OnCallback listener)
            => Answer(listener, CallbackType.SKULISTCUSTOM, NoStore);

        public void registerGooglePromoListener(OnIabBroadcastDelegate iabBroadcastDelegate, OnCallback listener)
            => Answer(listener, CallbackType.REGISTERDELEGATE, NoStore);
        /// <summary>
        /// Neither call produces a response, and setIapObserver never uses its listener.
        /// </summary>
        public void unregisterGooglePromoListener() { }
        public void setIapObserver(OnCallback listener) { }
        public void getPromotionOrder(OnCallback listener)
            => Answer(listener, CallbackType.GETPROMOORDER, NoStore);
        public void setPromotionOrder(List<string> productIdList, OnCallback listener)
            => Answer(listener, CallbackType.SETPROMOORDER, NoStore);
        public void getPromotionVisibility(string productId, OnCallback listener)
            => Answer(listener, CallbackType.GETPROMOVISIBILITY, NoStore);
        public void setPromotionVisibility(string productId, PromoVisibility visibility, OnCallback listener)
            => Answer(listener, CallbackType.SETPROMOVISIBILITY, NoStore);
    }
}
