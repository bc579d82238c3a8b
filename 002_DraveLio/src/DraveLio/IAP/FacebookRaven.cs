/*
 * Implements IIAP as a persistent singleton that calls no native plugin. Most methods only store
 * the listener and never answer it, and the setters do nothing. createIAP answers at once with a
 * not-supported result, and purchase only validates its input. After a valid purchase call,
 * makePurchaseData combines the transaction, user and item identifiers kept from that call with
 * payment fields from a JSON object, and returns the JSON string of a Purchase. purchase must
 * therefore run before makePurchaseData.
 */
namespace DraveLio.IAP 
{
    using UnityEngine;
    using LitJson;
    using System.Text;

    /// <summary>
    /// Facebook Raven IAP component.
    /// </summary>
    internal sealed class FacebookRaven : MonoBehaviour, IIAP
    {
        private static string objectName = "FacebookRaven";
        private static FacebookRaven _instance;

        /// <summary>
        /// The instance of this FacebookRaven.
        /// </summary>
        public static FacebookRaven Instance
        {
            get
            {
                if (null == _instance)
                {
                    // Reuses any FacebookRaven already in the scene and creates a persistent
                    // GameObject only when none exists.
                    _instance = UnityEngine.Object.FindObjectOfType (typeof(FacebookRaven)) as FacebookRaven;

                    if (null == _instance)
                    {
                        GameObject singleton = new GameObject(objectName);
                        _instance = singleton.AddComponent<FacebookRaven>();
                        DontDestroyOnLoad(_instance);
                    }
                }

                return _instance;
            }
        }

        private OnCallback callback;
        private string storeType;
        private string applicationId;
        /// <summary>
        /// transactionId, userId and itemId are filled in by purchase, even when it rejects them,
        /// and read later by makePurchaseData.
        /// </summary>
        private long transactionId;
        private string userId;
        private string itemId;

        #region Unity Event Methods

        private void Awake()
        {
        }

        #endregion

        #region IIAP Method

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
            this.callback = listener;

            IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
            // The listener receives the CREATE result synchronously, before createIAP returns.
            callback.onResponse(CallbackType.CREATE, result.toJSONString());
        }

        public void getRemainTransactions(OnCallback listener)
        {
            // Like most methods below, this only records the listener; no response is ever sent
            // for these calls.
            this.callback = listener;
        }

        public void consumeItems(ConsumeData consumeData, OnCallback listener)
        {
            this.callback = listener;
        }

        public void purchase(PurchaseData purchaseData, OnCallback listener)
        {
            this.callback = listener;
            transactionId = purchaseData.getTransactionId();
            userId = purchaseData.getAccountSeq();
            itemId = purchaseData.getProductId();

            // A zero transaction id, or a null or empty account or product id, is rejected with
            // PARAMETER_INVALIDATE; for example, transactionId 0 with a non-empty userId still
            // fails. Valid input produces no callback at all.
            if (transactionId == 0 ||
                userId == null || userId.Length <= 0 ||
                itemId == null || itemId.Length <= 0
                )
            {
                IAPResult result = new IAPResult(
                    ResultCode.PARAMETER_INVALIDATE,
                    "Invailid intent data on purchase request activity. Check your parameter.");
                callback.onResponse(CallbackType.PURCHASE, result.toJSONString());
            }
        }

        public void skuList(SkuData skuData, OnCallback listener)
        {
            this.callback = listener;
        }

        public void antiFraud(TransactionData transactionData, OnCallback listener)
        {
            this.callback = listener;
        }

        public void replaceSubscription(string oldSubsItem, string newSubsItem, OnCallback listener)
        {
            this.callback = listener;
        }

        public void skuListCustom(SkuData skuData, OnCallback listener)
        {
            this.callback = listener;
        }

        public void registerGooglePromoListener(OnIabBroadcastDelegate receiver, OnCallback listener)
        {
            this.callback = listener;
        }

        public void setIapObserver(OnCallback listener)
        {
            this.callback = listener;
        }

        public void getPromotionOrder(OnCallback listener)
        {
            this.callback = listener;
        }

        public void setPromotionOrder(System.Collections.Generic.List<string> productIdList, OnCallback listener)
        {
            this.callback = listener;
        }

        public void getPromotionVisibility(string productId, OnCallback listener)
        {
            this.callback = listener;
        }

        public void setPromotionVisibility(string productId, PromoVisibility visibility, OnCallback listener)
        {
            this.callback = listener;
        }

        public void unregisterGooglePromoListener()
        {
        }

        public string makePurchaseData(ref JsonData data)
        {
            string paymentId = string.Empty;
            string signedRequest = string.Empty;

            // data is expected to contain payment_id, signed_request, amount, currency, quantity
            // and status, each read through the indexer and converted with ToString.
            paymentId = data["payment_id"].ToString();
            signedRequest = data["signed_request"].ToString();

            StringBuilder sb = new System.Text.StringBuilder();
            JsonWriter writer = new JsonWriter(sb);
            // Builds a nested JSON object with applicationId and userId from the fields, plus
            // amount, currency, quantity and status copied from data as strings.
            writer.WriteObjectStart();
            writer.WritePropertyName("applicationId");
            writer.Write(applicationId);
            writer.WritePropertyName("userId");
            writer.Write(userId);
            writer.WritePropertyName("amount");
            writer.Write(data["amount"].ToString());
            writer.WritePropertyName("currency");
            writer.Write(data["currency"].ToString());
            writer.WritePropertyName("quantity");
            writer.Write(data["quantity"].ToString());
            writer.WritePropertyName("status");
            writer.Write(data["status"].ToString());
            writer.WriteObjectEnd();

            // The nested JSON text and the signed request, passed twice, go into the Purchase
            // along with the stored identifiers; the Purchase's own serialization is returned.
            Purchase purchase = new Purchase(storeType, applicationId, transactionId, itemId, paymentId, sb.ToString(),
                signedRequest, signedRequest, string.Empty, string.Empty, "0.0.0.0", "N", string.Empty, userId, string.Empty);

            return purchase.toJSONString();
        }
        #endregion
    }
}
