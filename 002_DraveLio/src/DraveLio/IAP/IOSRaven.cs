/*
 * Keeps a single IOSRaven component alive and routes string responses into one shared static
 * OnCallback. Instance finds or creates the component. Each on* handler passes its response on
 * unchanged, tagged with the CallbackType for that operation, so one listener can tell the
 * responses apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

namespace DraveLio.IAP
{
    internal sealed class IOSRaven : MonoBehaviour, IIAP
    {
        /// <summary>
        /// The null comparison uses Unity's overloaded equality, so an instance whose GameObject
        /// has been destroyed counts as null and the lookup runs again.
        /// </summary>
        public static IOSRaven Instance
        {
            get
            {
                if (null == _instance)
                {
                    // A component already present in a loaded scene is reused before a new one is
                    // made. A component found this way is not passed to DontDestroyOnLoad, so it
                    // lasts only as long as its scene.
                    _instance = FindObjectOfType(typeof(IOSRaven)) as IOSRaven;

                    if (null == _instance)
                    {
                        // Only when none exists does a new GameObject named by objectName get the
                        // component, and DontDestroyOnLoad keeps it across scene loads.
                        _instance = new GameObject(objectName).AddComponent<IOSRaven>();

                        DontDestroyOnLoad(_instance);
                    }
                }

                return _instance;
            }
        }

        public void setZone(string zone)
        {
        }

        public void setUseNmsLog(bool isUsed)
        {
        }

        public void setUseSkuAlert(bool isUsed)
        {
        }

        public void setNmsLogUrl(string url)
        {
        }

        public void createIAP(string storeType, bool debuggable, string gameCode, OnCallback listener)
        {
        }

        public void getRemainTransactions(OnCallback listener)
        {
        }

        public void consumeItems(ConsumeData consumeData, OnCallback listener)
        {
        }

        public void purchase(PurchaseData purchaseData, OnCallback listener)
        {
        }

        public void skuList(SkuData skuData, OnCallback listener)
        {
        }

        public void antiFraud(TransactionData transactionData, OnCallback listener)
        {
        }

        public void replaceSubscription(string oldSubsItem, string newSubsItem, OnCallback listener)
        {
        }

        public void skuListCustom(SkuData skuData, OnCallback listener)
        {
        }

        public void registerGooglePromoListener(
            OnIabBroadcastDelegate receiver, OnCallback listener)
        {
        }

        public void setIapObserver(OnCallback listener)
        {
        }

        public void getPromotionOrder(OnCallback listener)
        {
        }

        public void setPromotionOrder(List<String> productIdList, OnCallback listener)
        {
        }

        public void getPromotionVisibility(String productId, OnCallback listener)
        {
        }

        public void setPromotionVisibility(String productId, PromoVisibility visibility, OnCallback listener)
        {
        }

        public void unregisterGooglePromoListener()
        {
        }

        /// <summary>
        /// Each handler needs callback to be set and response to be non-null; otherwise the call
        /// throws NullReferenceException.
        /// </summary>
        public void onCreateIAP(string response)
        {
            callback.onResponse(CallbackType.CREATE, response.ToString());
        }

        public void onGetRemainTransactions(string response)
        {
            callback.onResponse(CallbackType.GETREMAIN, response.ToString());
        }

        public void onConsumeItems(string response)
        {
            callback.onResponse(CallbackType.CONSUME, response.ToString());
        }

        public void onPurchase(string response)
        {
            callback.onResponse(CallbackType.PURCHASE, response.ToString());
        }

        public void onSkuList(string response)
        {
            callback.onResponse(CallbackType.SKULIST, response.ToString());
        }

        public void onFraud(string response)
        {
            callback.onResponse(CallbackType.ANTIFRAUD, response.ToString());
        }

        public void onSkuListCustom(string response)
        {
            callback.onResponse(CallbackType.SKULISTCUSTOM, response.ToString());
        }

        public void onStartPurchase(string response)
        {
            callback.onResponse(CallbackType.STARTPURCHASE, response.ToString());
        }

        public void onGetPromotionOrder(string response)
        {
            callback.onResponse(CallbackType.GETPROMOORDER, response.ToString());
        }

        public void onSetPromotionOrder(string response)
        {
            callback.onResponse(CallbackType.SETPROMOORDER, response.ToString());
        }

        public void onGetPromotionVisibility(string response)
        {
            callback.onResponse(CallbackType.GETPROMOVISIBILITY, response.ToString());
        }

        public void onSetPromotionVisibility(string response)
        {
            callback.onResponse(CallbackType.SETPROMOVISIBILITY, response.ToString());
        }

        public void onStartPromoPurchase(string response)
        {
            callback.onResponse(CallbackType.STARTPROMOPURCHASE, response.ToString());
        }

        void Awake()
        {
        }

        /// <summary>
        /// This is the name given to the GameObject that Instance creates. Anything that finds or
        /// messages that object by name depends on this string.
        /// </summary>
        private static string objectName = "IOSRaven";
        private static IOSRaven _instance;

        /// <summary>
        /// The field is static, so handlers on any IOSRaven instance all report to the same single
        /// listener.
        /// </summary>
        private static OnCallback callback;
    }
}
