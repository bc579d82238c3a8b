/*
 * Bridges the game's IIAP calls to a native Android billing plugin through Unity's Java interop,
 * as a single persistent component. Each API method stores the caller's listener in one shared
 * callback field. It then posts a static call on the plugin class to the Android UI thread,
 * passing this GameObject's name and the name of a receiver method. The plugin later replies with
 * a string to that receiver, which forwards the raw response to the stored listener tagged with a
 * CallbackType. Awake must capture the current activity before any API call. The promotion order
 * and visibility methods answer at once with a not-supported result and never reach the plugin.
 */
namespace DraveLio.IAP 
{
    using UnityEngine;
    using LitJson;

    /// <summary>
    /// Android Raven IAP component.
    /// </summary>
    internal sealed class AndroidRaven : MonoBehaviour, IIAP
    {
        /// <summary>
        /// Fully qualified Java class whose static methods every native request invokes; _plugins
        /// loads it lazily.
        /// </summary>
        private const string AndroidJavaRavenClass = "net.fenreto.m.billing.raven.ext.NativeProxy";
        /// <summary>
        /// Name given to the created GameObject and sent to the plugin with each request that
        /// expects a reply, together with the name of the receiver method.
        /// </summary>
        private static string objectName = "AndroidRaven";
        private static AndroidRaven _instance;

        /// <summary>
        /// The instance of this AndroidRaven.
        /// </summary>
        public static AndroidRaven Instance
        {
            get
            {
                // Lazily resolves the singleton: it first reuses any AndroidRaven already in the
                // scene, and creates a new GameObject with the component only if none exists.
                // AddComponent runs Awake immediately, so the returned instance already holds the
                // activity; DontDestroyOnLoad keeps the object across scene loads.
                if (null == _instance)
                {
                    _instance = UnityEngine.Object.FindObjectOfType(typeof(AndroidRaven)) as AndroidRaven;

                    if (null == _instance)
                    {
                        GameObject singleton = new GameObject(objectName);
                        _instance = singleton.AddComponent<AndroidRaven>();
                        DontDestroyOnLoad(_instance);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Single listener shared by every request: each API call overwrites it, so if two requests
        /// overlap, both replies go to the listener of the later call.
        /// </summary>
        private OnCallback callback;
        /// <summary>
        /// Current Android activity captured in Awake; every request posts its work through it with
        /// runOnUiThread, and most also pass it to the plugin as the first argument.
        /// </summary>
        private AndroidJavaObject unityActivity;
        private AndroidJavaClass ravenJava;

        /// <summary>
        /// The Plugins for raven.
        /// </summary>
        private AndroidJavaClass _plugins
        {
            get
            {
                // Created on first access and cached, so the Java class lookup happens once per
                // instance.
                if (ravenJava == null)
                {
                    ravenJava = new AndroidJavaClass(AndroidJavaRavenClass);
                    if (ravenJava == null)
                    {
                        throw new MissingReferenceException( string.Format("AndroidRaven failed to load {0} class", AndroidJavaRavenClass));
                    }
                }
                return ravenJava;
            }
        }

        #region Unity Event Methods

        private void Awake()
        {
            // Reads the static currentActivity field of Unity's player class; this must happen
            // before any API method, since all of them call through unityActivity.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            unityActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        #endregion
        #region API Method

        /// <summary>
        /// Set zone.
        /// </summary>
        public void setZone(string zone)
        {
            // Posts the plugin call to the Android UI thread, so setZone can return before the
            // plugin has applied the zone.
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("setZone", zone);
            }));
        }

        /// <summary>
        /// Same UI-thread forwarding as setZone; these setters take no listener and name no
        /// receiver method.
        /// </summary>
        public void setUseNmsLog(bool isUsed)
        {
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("setUseNmsLog", isUsed);
            }));
        }

        public void setUseSkuAlert(bool isUsed)
        {
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("setUseSkuAlert", isUsed);
            }));
        }

        public void setNmsLogUrl(string url)
        {
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("setNmsLogUrl", url);
            }));
        }

        /// <summary>
        /// Create IAP.
        /// IAPResult : IAP.onResponse(CallbackType.CREATE, String response)
        /// </summary>
        public void createIAP(string storeType, bool debuggable, string gameCode, OnCallback listener)
        {
            // The listener is stored before posting, so the reply delivered to onCreateIAP finds
            // it; unlike the other requests, no activity is passed to the plugin here.
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("createIAP", storeType, debuggable, objectName, "onCreateIAP");
            }));
        }

        /// <summary>
        /// Get remain transaction count.
        /// IAPResult : IAP.onResponse(CallbackType.GETREMAIN, String response)
        /// </summary>
        public void getRemainTransactions(OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("getRemainTransactions", unityActivity, objectName, "onGetRemainTransactions");
            }));
        }

        /// <summary>
        /// Consume purchased item.
        /// IAPResult : IAP.onResponse(CallbackType.CONSUME, String response)
        /// </summary>
        /// <param name="consumeData"> Consume data(ConsumeData) list purchased.</param>
        public void consumeItems(ConsumeData consumeData, OnCallback listener)
        {
            this.callback = listener;
            // The consume data is serialized once here for logging and again inside the posted
            // call, where the JSON string is what the plugin receives.
            System.Console.WriteLine ("AndroidRaven : " + consumeData.toJSONString ());
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("consumeItems", unityActivity, consumeData.toJSONString(), objectName, "onConsumeItems");
            }));
        }

        /// <summary>
        /// Make purchase request for item.
        /// IAPResult : IAP.onResponse(CallbackType.PURCHASE, String response)
        /// </summary>
        /// <param name="purchaseData"> Purchase data(PurchaseData) for purchase request.</param>
        public void purchase(PurchaseData purchaseData, OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The plugin receives the purchase request as JSON text, and its result comes back
                // through onPurchase as a PURCHASE callback.
                _plugins.CallStatic("purchase", unityActivity, purchaseData.toJSONString(), objectName, "onPurchase");
            }));
        }

        /// <summary>
        /// Request item information.
        /// IAPResult : IAP.onResponse(CallbackType.SKULIST, String response)
        /// </summary>
        /// <param name="skuData">IAP item information(SkuData) from server.</param>
        public void skuList(SkuData skuData, OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("skuList", unityActivity, skuData.toJSONString(), objectName, "onSkuList");
            }));
        }

        /// <summary>
        /// Verify whether a purchase receipt is vaild.
        /// IAPResult : IAP.onResponse(CallbackType.ANTIFRAUD, String response)
        /// </summary>
        /// <param name="transactionData">IAP transaction information(TransactionData) from server.</param>
        public void antiFraud(TransactionData transactionData, OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The receiver name here is onFraud, which maps to CallbackType.ANTIFRAUD.
                _plugins.CallStatic("antiFraud", unityActivity, transactionData.toJSONString(), objectName, "onFraud");
            }));
        }

        /// <summary>
        /// Make replace subscription.
        /// IAPResult : IAP.onResponse(CallbackType.REPLACESUBS, String response)
        /// </summary>
        public void replaceSubscription(string oldSubsItem, string newSubsItem, OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("replaceSubscription", unityActivity, oldSubsItem, newSubsItem, objectName, "onReplaceSubscription");
            }));
        }

        /// <summary>
        /// Request detailed item information.
        /// IAPResult : IAP.onResponse(CallbackType.SKULISTCUSTOM, String response)
        /// </summary>
        /// <param name="skuData">IAP detailed item information(SkuData) from server.</param>
        public void skuListCustom(SkuData skuData, OnCallback listener)
        {
            this.callback = listener;
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                _plugins.CallStatic("skuListCustom", unityActivity, skuData.toJSONString(), objectName, "onSkuListCustom");
            }));
        }

        /// <summary>
        /// Register the google promotion delegate and callback.
        /// </summary>
        public void registerGooglePromoListener(OnIabBroadcastDelegate receiver, OnCallback listener)
        {
            this.callback = listener;
            // A null receiver is treated as unsupported: the not-supported result is passed
            // through onRegisterGooglePromoListener synchronously, so the listener sees the same
            // REGISTERDELEGATE callback type as on the native path.
            if (receiver != null)
            {
                // Stored in the static field before the native call, so onIabBroadcastDelegate can
                // invoke it as soon as the plugin starts broadcasting.
                iabBroadcastDelegate = receiver;

                unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    // Two receiver names are passed: one for each promotion broadcast and one for
                    // the registration result.
                    _plugins.CallStatic("registerGooglePromoListener", unityActivity, objectName, "onIabBroadcastDelegate", "onRegisterGooglePromoListener");
                }));
            }
            else
            {
                IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
                onRegisterGooglePromoListener(result.toJSONString());
            }
        }

        /// <summary>
        /// Unregister the google promotion delegate.
        /// </summary>
        public void unregisterGooglePromoListener()
        {
            // Only a registered delegate triggers the native unregister; calling this twice or
            // without a prior registration does nothing.
            if (iabBroadcastDelegate != null)
            {
                // Cleared before the native call, so broadcasts that arrive afterwards are ignored
                // by onIabBroadcastDelegate.
                iabBroadcastDelegate = null;

                unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    _plugins.CallStatic("unregisterGooglePromoListener", unityActivity);
                }));
            }
        }

        public void setIapObserver(OnCallback listener)
        {
            // Only replaces the listener; no request is sent, so any plugin reply arriving later
            // goes to this listener.
            this.callback = listener;
        }

        /// <summary>
        /// Get the google promotion order.
        /// </summary>
        public void getPromotionOrder(OnCallback listener)
        {
            this.callback = listener;

            // Answered synchronously with NO_SUPPORTED_API without touching the plugin, so the
            // listener runs before this method returns; the three methods below follow the same
            // pattern with their own CallbackType.
            IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
            callback.onResponse(CallbackType.GETPROMOORDER, result.toJSONString());
        }

        /// <summary>
        /// Set the google promotion order.
        /// </summary>
        public void setPromotionOrder(System.Collections.Generic.List<string> productIdList, OnCallback listener)
        {
            this.callback = listener;

            IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
            callback.onResponse(CallbackType.SETPROMOORDER, result.toJSONString());
        }

        /// <summary>
        /// Get google promotion visibility state by productId
        /// </summary>
        public void getPromotionVisibility(string productId, OnCallback listener)
        {
            this.callback = listener;

            IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
            callback.onResponse(CallbackType.GETPROMOVISIBILITY, result.toJSONString());
        }

        /// <summary>
        /// Set google promotion visibility state by productId
        /// </summary>
        public void setPromotionVisibility(string productId, PromoVisibility visibility, OnCallback listener)
        {
            this.callback = listener;

            IAPResult result = new IAPResult(ResultCode.NO_SUPPORTED_API, "This API is not supported in this market.");
            callback.onResponse(CallbackType.SETPROMOVISIBILITY, result.toJSONString());
        }

        #endregion

        #region Message Receiver

        /// <summary>
        /// Receivers called by the plugin's replies, one per request kind; each forwards the
        /// response string unchanged to the current listener with a fixed CallbackType, so callback
        /// must already be set by the matching API method.
        /// </summary>
        public void onCreateIAP(string response)
        {
            this.callback.onResponse(CallbackType.CREATE, response.ToString());
        }

        public void onGetRemainTransactions(string response)
        {
            this.callback.onResponse(CallbackType.GETREMAIN, response.ToString());
        }

        public void onConsumeItems(string response)
        {
            this.callback.onResponse(CallbackType.CONSUME, response.ToString());
        }

        public void onPurchase(string response)
        {
            this.callback.onResponse(CallbackType.PURCHASE, response.ToString());
        }

        public void onSkuList(string response)
        {
            this.callback.onResponse(CallbackType.SKULIST, response.ToString());
        }

        public void onFraud(string response)
        {
            this.callback.onResponse(CallbackType.ANTIFRAUD, response.ToString());
        }

        public void onReplaceSubscription(string response)
        {
            this.callback.onResponse(CallbackType.REPLACESUBS, response.ToString());
        }

        public void onSkuListCustom(string response)
        {
            this.callback.onResponse(CallbackType.SKULISTCUSTOM, response.ToString());
        }

        /// <summary>
        /// No request method here names onStartPurchase, so its STARTPURCHASE reply goes to
        /// whichever listener was stored last.
        /// </summary>
        public void onStartPurchase(string response)
        {
            this.callback.onResponse(CallbackType.STARTPURCHASE, response.ToString());
        }

        public void onRegisterGooglePromoListener(string response)
        {
            this.callback.onResponse(CallbackType.REGISTERDELEGATE, response.ToString());
        }

        public void onIabBroadcastDelegate(string response)
        {
            // The response payload is ignored; the delegate is called with no arguments each time
            // the plugin broadcasts.
            if (iabBroadcastDelegate != null && iabBroadcastDelegate != null)
            {
                iabBroadcastDelegate();
            }
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Static, so the registered delegate is shared by every instance and lives independently
        /// of any one component.
        /// </summary>
        public static OnIabBroadcastDelegate iabBroadcastDelegate;

        #endregion
    }
}
