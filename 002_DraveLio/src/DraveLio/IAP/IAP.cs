using System;
using System.Collections.Generic;

namespace DraveLio.IAP{
	/// <summary>
	/// Static facade over a single IIAP backend. Every request stores its listener in one static
	/// slot, so only the latest listener per request type hears the reply. Two overlapping calls of
	/// the same kind send both replies to the second listener.
	/// </summary>
	public sealed class IAP{

		/// <summary>
		/// Single callback object handed to every native call. It routes each reply by CallbackType
		/// to the matching static handler. Unknown types fall through to default and are dropped
		/// without notice.
		/// </summary>
		private class Response : OnCallback {
			
			public void onResponse(CallbackType type, string response) {
				
				switch(type){
				case (CallbackType.CREATE):
					responseCreate(response);
					break;
				case (CallbackType.GETREMAIN):
					responseGetRemainTransactions(response);
					break;
				case (CallbackType.CONSUME):
					responseConsume(response);
					break;
				case (CallbackType.PURCHASE):
					responsePurchase(response);
					break;
				case (CallbackType.SKULIST):
					responseSkuList(response);
					break;
				case (CallbackType.ANTIFRAUD):
					responseFraud(response);
					break;
				case (CallbackType.REPLACESUBS):
					responseReplaceSubscription(response);
					break;
				case(CallbackType.SKULISTCUSTOM):
					responseSkuListCustom(response);
					break;
				case(CallbackType.STARTPURCHASE):
					onStartPurchase(response);
					break;
				case(CallbackType.REGISTERDELEGATE):
					responseRegisterGooglePromoListener(response);
					break;
				case(CallbackType.GETPROMOORDER):
					responseGetPromotionOrderListener(response);
					break;
				case(CallbackType.SETPROMOORDER):
					responseSetPromotionOrderListener(response);
					break;
				case(CallbackType.GETPROMOVISIBILITY):
					responseGetPromotionVisibilityListener(response);
					break;
				case(CallbackType.SETPROMOVISIBILITY):
					responseSetPromotionVisibilityListener(response);
					break;
				case(CallbackType.STARTPROMOPURCHASE):
					onStartPromoPurchase(response);
					break;
				default:
					break;
				}	
			}
		}

		/// <summary>
		/// One shared Response instance is passed to every backend call. The backend therefore
		/// identifies a reply by its CallbackType alone, never by which call it came from.
		/// </summary>
		private static Response response = new Response();
		/// <summary>
		/// Set only by createIAP. Until then getStoreType returns an empty string.
		/// </summary>
		private static string mStoreType = string.Empty;
		/// <summary>
		/// Nothing in the shown code assigns this, so getApplicationId returns an empty string.
		/// </summary>
		private static string mApplicationId = string.Empty;
		private static OnCreateIAPDelegate createIAPListener = null;
		private static OnPurchaseDelegate purchaseListener = null;
		private static OnGetRemainTransactionsDeleate getRemainTransactionListener = null;
		private static OnConsumeItemsDelegate consumeListener = null;
		private static OnSkuDelegate skuListener = null;
		private static OnFraudDelegate fraudListener = null;
		private static OnReplaceSubscriptionDelegate replaceSubscriptionListener = null;
		private static OnSkuCustomDelegate skuCustomListener = null;
		private static OnRegisterGooglePromoDelegate registerGooglePromoDelegate = null;
		/// <summary>
		/// These promotion and start-purchase delegates are public, so callers can overwrite or
		/// clear them directly and skip the setters' null checks.
		/// </summary>
		public static OnStartPurchaseDelegate startPurchaseDelegate = null;
		public static OnGetPromotionOrderDelegate getPromotionOrderDelegate = null;
		public static OnSetPromotionOrderDelegate setPromotionOrderDelegate = null;
		public static OnGetPromotionVisibilityDelegate getPromotionVisibilityDelegate = null;
		public static OnSetPromotionVisibilityDelegate setPromotionVisibilityDelegate = null;
		public static OnPromotionIAPDelegate promotionIAPDelegate = null;
		
		public IAP() { }

		private IIAP iap;
		private static string VERSION = "4.2.0_r2";
		private static object lockInstance = new object();
		private static IAP _instance;
		/// <summary>
		/// Lazily created singleton with double-checked locking. The lock is taken only on the
		/// first access, when _instance is still null.
		/// </summary>
		internal static IAP instance
		{
			get
			{
				if (_instance == null) 
				{
					lock (lockInstance)
					{
						if (_instance == null)
						{
							_instance = new IAP ();
						}
					}						
				}
				return _instance;
			}
		}

		/// <summary>
		/// Binds the backend the first time it is needed. The Equals(null) test also catches a
		/// backend object that compares equal to null without being a null reference, and rebinds
		/// in that case.
		/// </summary>
		private static void checkIAP(){
			if(instance.iap == null || instance.iap.Equals(null)){
				instance.iap = ManagedRaven.Instance;
				Console.WriteLine ("DraveLio.IAP.Unity_v" + VERSION);
			}
		}

		internal static string getStoreType(){
			return mStoreType;
		}

		internal static string getApplicationId(){
			return mApplicationId;
		}

		/**
		 * @brief		IAP 버전을 반환합니다.
		 */
		public static string getVersion(){
			return VERSION;
		}

		/**
		 * @brief		ZONE설정을 변경시 사용합니다.
		 * @param		zone - (required)"dev"/"rc_qa"/"live_test"/"live"
		 */
		public static void setZone(string zone){
			// Every public entry point that may be called first must run checkIAP, or instance.iap
			// is still null and the call throws NullReferenceException.
			checkIAP ();
			instance.iap.setZone (zone);
		}

		/**
		 * @brief		nms로그 사용여부를 설정합니다.
		 * @param		isUsed - (required) default : true
		 * @remark		non permission 등에 쓰입니다.
		 */
		public static void setUseNmsLog(bool isUsed){
			checkIAP ();
			instance.iap.setUseNmsLog (isUsed);
		}

		/**
		 * @brief	    SKU입력에 오류가 있을경우, Alert창을 띄울지를 설정합니다.
		 * @remark      SDK 사용자는 사용하지 마세요.
		 */
		public static void setUseSkuAlert(bool isUsed){
			checkIAP ();
			instance.iap.setUseSkuAlert (isUsed);
		}

		/**
		 * @brief		nms로그 전송 URL을 설정합니다.
		 * @param		url - (required)NMS 로그를 받을 서버 URL입니다. UrlForm.requestUrlForGetString을 통해 받는게 우선되지만, 응답과 실패시를 대비하여 초기설정을 추가하였습니다.
		 */
		public static void setNmsLogUrl(string url){
			checkIAP ();
			instance.iap.setNmsLogUrl (url);
		}

		/**
		 * @brief		iOS版IAP 생성
		 * @param		type 			- (required) "native"(Apple SKPayment 방식) / "naver"(서버에 검증 의뢰 방식)
		 * @param		debuggable		- (required) 개발 단계에서 true 로 설정하면 내부적으로 수집되는 로그가 Console 로 eedbugger message 로 출력
		 * @param		gameCode		- (required) 게임의 production code (테스트용으로 NIAP 에서 쓰이는 값은 "Q2KR")
		 * @param		listener		- response 를 받을 OnCreateIAPDelegate instance
		 * @remark		마지막 파라미터인 listener 외의 네 개의 파라미터에 빈 문자열 전송시 IAPSDK 오류 메시지 전송.
		 */ 
		public static bool createIAP(string type, bool debuggable, string gameCode, OnCreateIAPDelegate listener) {
			checkIAP ();
			// The store type is saved before the native call, so getStoreType reports it even if
			// creation later fails.
			mStoreType = type;
			createIAPListener = listener;
			instance.iap.createIAP(type, debuggable, gameCode, response);
			// Always returns true. Success or failure of creation arrives only through the
			// listener.
			return true;
		}

		/**
		 * @brief		복구 필요한 트랜젝션 획득
		 * @param		listener		- response 를 받을 OnGetRemainTransactionsDeleate instance
		 */
		public static void getRemainTransactions(OnGetRemainTransactionsDeleate listener){
			// No checkIAP here, unlike skuList. Calling this before any method that runs checkIAP
			// throws NullReferenceException.
			getRemainTransactionListener = listener;
			instance.iap.getRemainTransactions (response);
		}

		/**
		 * @brief		물품 소모
		 * @param		consumeData - (required) ConsumeData instance.
		 * @param		listener	- response 를 받을 OnConsumeItemDelegate instance
		 */
		public static void consumeItems(ConsumeData consumeData, OnConsumeItemsDelegate listener) {
			// No checkIAP here either. An earlier call such as createIAP must already have bound
			// the backend.
			consumeListener = listener;
			instance.iap.consumeItems (consumeData, response);
		}

		/**
		 * @brief		결제 요청
		 * @param		purchaseData	- (required) PurchaseData instance
		 * @param		listener		- response 를 받을 PurchaseDelegate instance
		 */
		public static void purchase(PurchaseData purchaseData, OnPurchaseDelegate listener){
			// No checkIAP here. The backend must already be bound by an earlier call that runs
			// checkIAP.
			purchaseListener = listener;
			instance.iap.purchase (purchaseData, response);
		}

		/**
		 * @brief		상품정보 확인
		 * @param		skuData	 		- (required) SKUData instance
		 * @param		listener	 	- response 를 받을 OnSkuDelegate instance
		 */
		public static void skuList(SkuData skuData, OnSkuDelegate listener){
			checkIAP ();
			skuListener = listener;
			instance.iap.skuList (skuData, response);
		}

		/**
		 * @brief		부정구매 확인 요청
		 * @param		transactionData - (required) PurchaseData instance를 받았을경우 toJSON()값을 넣어주시면 됩니다.
		 * @param		listener - response 를 받을 OnFraudDelegate instance
		 * @remark		 - Cafebazaar Store에서는 해당 메서드가 호출되더라도 항상 성공으로 반환됩니다. recover 기능은 별도로 제공하지 않습니다.
		 */
		public static void antiFraud(TransactionData transactionData, OnFraudDelegate listener){
			checkIAP ();
			fraudListener = listener;
			instance.iap.antiFraud (transactionData, response);
		}

		/** 
		 * @brief		구독상품 업그레이드 함수
		 * @brief		- oldSubsItem : 직전에 사용하던 구독상품 정보
		 * @brief		- newSubsItem : 교체(업그레이드)하고자 하는 구독상품 정보
		 * @param		oldSubsItem - (required) PurchaseData.toJSON();
		 * @param		newSubsItem - (required) PurchaseData.toJSON();
		 * @param		listener - response 를 받을 ReplaceSubscriptionDelegate instance
		 */
		public static void replaceSubscription(string oldSubsItem, string newSubsItem, OnReplaceSubscriptionDelegate listener){
			// No checkIAP here. The backend must already be bound by an earlier call that runs
			// checkIAP.
			replaceSubscriptionListener = listener;
			instance.iap.replaceSubscription (oldSubsItem, newSubsItem, response);
		}

		/**
		 * @brief		Custom Sku 정보 확인
		 * @param		skuData	 		- (required) SKUData instance
		 * @param		listener	 	- response 를 받을 OnSkuCustomDelegate instance
		 */
		public static void skuListCustom(SkuData skuData, OnSkuCustomDelegate listener){
			checkIAP ();
			skuCustomListener = listener;
			instance.iap.skuListCustom (skuData, response);
		}

		// StartPurchase
		/**
		 * @brief		StartPurchase Event 등록
		 * @param		listener - (required) purchase 시작 시 해당 Event를 캐치할 수 있는 StartPurchaseDelegate instance
		 */
		public static bool setStartPurchaseDelegate(OnStartPurchaseDelegate listener){
			// A null listener is refused and the method returns false; the delegate already
			// registered is kept.
			if(listener != null){
				startPurchaseDelegate = listener;
				return true;
			}
			return false;
		}

		///////////////////////
		/// Google Promotion///

		/**
		 * @brief			프로모션 보상 이벤트 등록
		 * @param			listener - (required) 프로모션 보상 수령 이벤트 캐치 OnRegisterGooglePromoDelegate instance
		 * @param			receiver - (required) 보상 이벤트를 수신할 IabBroadcastReceiver instance
		 */
		public static void registerGooglePromoListener(OnRegisterGooglePromoDelegate listener, OnIabBroadcastDelegate receiver){
			checkIAP ();
			registerGooglePromoDelegate = listener;
			instance.iap.registerGooglePromoListener (receiver, response);
		}

		/**
		 * @brief		프로모션 보상 이벤트 등록 취소
		 */
		public static void unregisterGooglePromoListener(){
			checkIAP ();
			instance.iap.unregisterGooglePromoListener ();
		}



		///////////////////////
		/// iOS Promotion  ///

		/**
		 * @brief			IAP observer 등록, 인스턴스 생성 시 한번 호출되어야 합니다.
		 */
		public static void setIapObserver(OnPromotionIAPDelegate listener){
			checkIAP ();
			// With a null listener nothing is registered, not even the native observer.
			if (listener != null) {
				promotionIAPDelegate = listener;
				instance.iap.setIapObserver (response);
			}
		}

		/**
		 * @brief			프로모션 상품 우선순위 확인
		 */
		public static void getPromotionOrder(OnGetPromotionOrderDelegate listener){
			checkIAP ();
			getPromotionOrderDelegate = listener;
			instance.iap.getPromotionOrder (response);
		}
		
		/**
		 * @brief			프로모션 상품 우선순위 변경
		 * @param			productIdList - (required) 상품 이이디 List
		 */
		public static void setPromotionOrder(List<string> productIdList, OnSetPromotionOrderDelegate listener){
			checkIAP ();
			setPromotionOrderDelegate = listener;
			instance.iap.setPromotionOrder (productIdList, response);
		}

		/**
		 * @brief			프로모션 상품 visibility 확인
		 * @param			productId - (required) 상품 이이디
		 * @remark			PromoVisibility.VISIBLE 이면 성공
		 * 					PromoVisibility.HIDDEN 이면 실패
		 * 					PromoVisibility.ERROR 이면 오류
		 */
		public static void getPromotionVisibility(string productId, OnGetPromotionVisibilityDelegate listener){
			checkIAP ();
			getPromotionVisibilityDelegate = listener;
			instance.iap.getPromotionVisibility (productId, response);
		}
		
		/**
		 * @brief			프로모션 상품 visibility 설정
		 * @param			productId - (required) 상품 이이디
		 * @param			visibility - (required) PromoVisibility.VISIBLE / PromoVisibility.HIDDEN
		 * 					PromoVisibility.VISIBLE : 앱 스토어에 노출됨
		 * 					PromoVisibility.HIDDEN : 앱 스토어에 노출되지 않음
		 */
		public static void setPromotionVisibility(string productId, PromoVisibility visibility, OnSetPromotionVisibilityDelegate listener){
			checkIAP ();
			setPromotionVisibilityDelegate = listener;
			instance.iap.setPromotionVisibility (productId, visibility, response);
		}

		/// response cases begin ///

		private static void responseCreate(string response){
			IAPResult result = new IAPResult (response);

			// The duplicated null test is the same check twice; only one non-null test is really
			// applied. The same pattern repeats in the handlers below.
			if(createIAPListener != null && createIAPListener != null){
				createIAPListener (result);
			}
		}

		private static void responseGetRemainTransactions(string response){
			IAPResult result = new IAPResult (response);
			List<Purchase> proList = new List<Purchase> ();
				
			// The purchases array is read only when the code signals success. On failure the
			// listener still receives an empty list, never null.
			if (result.isSuccess ()) {
				try {
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);
				
					// Any parse error, including a missing "purchases" key, discards the partial
					// list. The listener then gets EXCEPTION_OCCURE and a null list, so callers
					// must handle both an empty list and a null one.
					for (int i = 0; i < jsonData ["purchases"].Count; i++) {		
						Purchase proData = new Purchase (jsonData ["purchases"] [i].ToJson());
						proList.Add (proData);	
					}
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (getRemainTransactionListener != null && getRemainTransactionListener != null) {
						getRemainTransactionListener (errorResult, null);
					}
					// Return here so the listener is not called a second time with the original
					// result.
					return;
				}				
			}
				
			if (getRemainTransactionListener != null && getRemainTransactionListener != null) {
				getRemainTransactionListener (result, proList);
			}
		}

		private static void responseConsume(string response){
			IAPResult result = new IAPResult (response);

			if(consumeListener != null && consumeListener != null){
				consumeListener (result);
			}
		}

		private static void responsePurchase(string response){
			Purchase purchase = null;
			IAPResult result = new IAPResult (response);

			// On a non-success code, purchase stays null and is passed to the listener together
			// with that result.
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);	
					// The "purchase" node is passed on through ToString, whereas list entries
					// elsewhere use ToJson. The Purchase constructor therefore receives whatever
					// string form LitJson gives for that node.
					purchase = new Purchase (jsonData ["purchase"].ToString());
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (purchaseListener != null && purchaseListener != null) {
						purchaseListener (errorResult, null);
					}
					return;
				}				
			}

			if(purchaseListener != null && purchaseListener != null){
				purchaseListener (result, purchase);
			}
		}

		private static void responseSkuList(string response){
			IAPResult result = new IAPResult (response);
			List<IAPSku> skuList = new List<IAPSku> ();

			// Same contract as the remaining-transactions handler: an empty list on a failure
			// code, and null after a parse exception.
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);

					for (int i = 0; i < jsonData ["skulist"].Count; i++) {
						IAPSku skuData = new IAPSku (jsonData ["skulist"] [i].ToJson());
						skuList.Add (skuData);
					}
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (skuListener != null && skuListener != null) {
						skuListener (errorResult, null);
					}
					return;
				}				
			}

			if(skuListener != null && skuListener != null){
				skuListener (result, skuList);
			}
		}

		private static void responseFraud(string response){
			IAPResult result = new IAPResult (response);

			if(fraudListener != null && fraudListener != null){
				fraudListener (result);
			}
		}

		private static void responseReplaceSubscription(string response){
			Purchase purchase = null;
			IAPResult result = new IAPResult (response);
	
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);	
					// Same parsing as responsePurchase, with the same null-purchase rule on a
					// failure code.
					purchase = new Purchase (jsonData ["purchase"].ToString());
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (replaceSubscriptionListener != null && replaceSubscriptionListener != null) {
						replaceSubscriptionListener (errorResult, null);
					}
					return;
				}				
			}

			if(replaceSubscriptionListener != null && replaceSubscriptionListener != null){
				replaceSubscriptionListener (result, purchase);
			}
		}

		private static void responseSkuListCustom(string response){
			IAPResult result = new IAPResult (response);
			List<IAPSkuCustom> skuList = new List<IAPSkuCustom> ();
			
			// Same contract: an empty list on a failure code, and null with EXCEPTION_OCCURE after
			// a parse exception.
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);
					
					for (int i = 0; i < jsonData ["skulist"].Count; i++) {
						IAPSkuCustom skuData = new IAPSkuCustom (jsonData ["skulist"] [i].ToJson());
						skuList.Add (skuData);
					}
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (skuCustomListener != null && skuCustomListener != null) {
						skuCustomListener (errorResult, null);
					}
					return;
				}				
			}
			
			if(skuCustomListener != null && skuCustomListener != null){
				skuCustomListener (result, skuList);
			}
		}

		// StartPurchase
		private static void onStartPurchase(string response){
			// No result check here. The raw reply is handed to PurchaseStartData as it is, and the
			// start-purchase delegate gets it even when the reply reports an error.
			PurchaseStartData startData = new PurchaseStartData(response);
			if (startPurchaseDelegate != null) {
				startPurchaseDelegate(startData);
			}
		}

		///////////////////////
		/// Google Promotion///

		private static void responseRegisterGooglePromoListener(string response){
			IAPResult result = new IAPResult (response);
			
			if(registerGooglePromoDelegate != null && registerGooglePromoDelegate != null){
				registerGooglePromoDelegate (result);
			}
		}

		///////////////////////
		/// iOS Promotion  ///

		private static void responseGetPromotionOrderListener(string response){
			IAPResult result = new IAPResult (response);
			List<string> productIdList = new List<string> ();
			
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);
					
					for (int i = 0; i < jsonData ["promote"].Count; i++) {
						// ToJson on a string element keeps its JSON quotes. For example, an
						// element abc is added as "abc" with the quote marks included, not as the
						// bare id.
						string productId = jsonData ["promote"] [i].ToJson();
						productIdList.Add (productId);
					}
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (getPromotionOrderDelegate != null && getPromotionOrderDelegate != null) {
						getPromotionOrderDelegate (errorResult, null);
					}
					return;
				}				
			}
			
			if(getPromotionOrderDelegate != null && getPromotionOrderDelegate != null){
				getPromotionOrderDelegate (result, productIdList);
			}
		}
		
		private static void responseSetPromotionOrderListener(string response){
			IAPResult result = new IAPResult (response);
			
			if(setPromotionOrderDelegate != null && setPromotionOrderDelegate != null){
				setPromotionOrderDelegate (result);
			}
		}
		
		private static void responseGetPromotionVisibilityListener(string response){
			IAPResult result = new IAPResult (response);
			// ERROR stays as the visibility unless a successful reply holds a non-empty "promote"
			// value.
			PromoVisibility visibility = PromoVisibility.ERROR;
			
			if (result.isSuccess ()) {				
				try {					
					LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (response);

					if (jsonData["promote"].ToString() != null && 
					    jsonData["promote"].ToString() != string.Empty) {
						// The value must be a decimal integer; it is cast to PromoVisibility
						// without a range check. For example, "1" becomes (PromoVisibility)1, and
						// a number outside the enum's members passes through as an undefined
						// value.
						visibility = (PromoVisibility)Int32.Parse (jsonData ["promote"].ToString ());
					}
				} catch (Exception e) {
					Console.WriteLine (e.ToString ());
					IAPResult errorResult = new IAPResult (ResultCode.EXCEPTION_OCCURE, "Exception occured");
					if (getPromotionVisibilityDelegate != null && getPromotionVisibilityDelegate != null) {
						getPromotionVisibilityDelegate (errorResult, PromoVisibility.ERROR);
					}
					return;
				}				
			}
			
			if(getPromotionVisibilityDelegate != null && getPromotionVisibilityDelegate != null){
				getPromotionVisibilityDelegate (result, visibility);
			}
		}
		
		private static void responseSetPromotionVisibilityListener(string response){
			IAPResult result = new IAPResult (response);
			
			if(setPromotionVisibilityDelegate != null && setPromotionVisibilityDelegate != null){
				setPromotionVisibilityDelegate (result);
			}
		}

		/// <summary>
		/// The raw reply string is forwarded as it is, with no IAPResult parsing.
		/// </summary>
		private static void onStartPromoPurchase(string response){
			if (promotionIAPDelegate != null) {
				promotionIAPDelegate (response);
			}
		}
	}

	/// DTOs definition begin ///

	public class IAPResult : IResult
	{		
		private int response;
		private string message;
		public static string KEY_CODE = "code";
		public static string KEY_MSG = "msg";

		/// <summary>
		/// Used for results built locally, such as EXCEPTION_OCCURE after a parse failure.
		/// </summary>
		public IAPResult(int response, string message){
			this.response = response;
			this.message = message;
		}

		/// <summary>
		/// Never throws. Malformed JSON or a missing "code" or "msg" key gives EXCEPTION_OCCURE
		/// with the message "Exception occured". Every response handler relies on this to read
		/// isSuccess() safely.
		/// </summary>
		public IAPResult(string json){
			try{
				LitJson.JsonData result = LitJson.JsonMapper.ToObject(json);
				// The code may arrive as a number or as a numeric string. ToString followed by
				// Convert.ToInt32 accepts both, so 0 and "0" give the same result.
				this.response = Convert.ToInt32(result[KEY_CODE].ToString());
				this.message = result[KEY_MSG].ToString();
				 
				Console.WriteLine("result : code > {0} , msg > {1}", response, message);
			}catch(Exception e) {
				this.response = ResultCode.EXCEPTION_OCCURE;
				this.message = "Exception occured";
				Console.WriteLine(e.ToString());
			}
		}
		
		public int getResponse()
		{
			return response;
		}

		public string getMessage(){
			return message;
		}

		public bool isSuccess()
		{
			// Only an exact match with ResultCode.OK counts as success. Every other code,
			// including EXCEPTION_OCCURE, is a failure.
			return response == ResultCode.OK;
		}

		/// <summary>
		/// Writes the same "code" and "msg" keys as KEY_CODE and KEY_MSG, so the output can be read
		/// back by the JSON constructor.
		/// </summary>
		public string toJSONString(){
			LitJson.JsonWriter writer = new LitJson.JsonWriter ();
			writer.WriteObjectStart ();
			writer.WritePropertyName ("code");
			writer.Write (response);
			writer.WritePropertyName ("msg");
			writer.Write (message);
			writer.WriteObjectEnd ();

			return writer.ToString ();
		}
	}

	public class IAPSku : ISku
	{		
		private string itemId = string.Empty;                    	                // 상품 식별 아이디 Fenreto Store 상품ID
		private string productId = string.Empty;                    			// 상품의 아이디 app store, google play store나 기타 마켓에 등록된 상품ID
		private string amount = string.Empty;                        				// 결제자 선택에 따라 설정된 transaction량 (transaction 1건 당 달러 구매 금액, 즉 transaction단가에 해당 )
		private string currencyCd = string.Empty;                    				// 결제자 선택에 따라 설정된 transaction량을 표현하는 화폐 단위 시스템 화폐코드 ISO 4217에 따른 표준 표기법
		private string currencySymbol = string.Empty;                				// 결제자 선택에 따라 설정된 transaction량을 표현하는 화폐 기호	시스템 화폐코드에 따른 표준 표시 기호, 추후 표시에 사용
		private string dispAmount = string.Empty;                    				// 표시용 실제 화폐 가격	-시스템 화폐코드에 따른 표준 표시 기호 또는 코드. 목록에 표시되는 가격 표시
		private string dispName = string.Empty;                    	        		// 결제창에 표시할 상품명. 다국어 처리 되어 있으며, 자국어로 전송
		private string dispNote = string.Empty;                		            	// 결제창에 표시할 게임명. 다국어 처리 되어 있으며, 자국어로 전송
		private string dsntRate = string.Empty;                    		        	// 할인율, (ex. 300%, 20%)
		private string imgUrl = string.Empty;                    			        // 표시용 아이콘 이미지 URL
		private string source = string.Empty;                    			        // 상품 prefix (fenreto_Starter Pack, my market_x아이템)
		private string itemType = string.Empty;										// 상품 타입 (GEM(재화) / PKGITM(게임컨텐츠) / SUBS(구독))
		private List<Reward> rewards = new List<Reward>();			                // 보상아이템	(여러 개의 아이템을 구입하게끔 구성된 상품의 내용)

		/// <summary>
		/// Reply keys are crossed over: PARAM_PRODUCT_ID ("PRODUCT_NO") fills itemId, and
		/// PARAM_MARKET_ID ("STORE_PRODUCT_NO") fills productId.
		/// </summary>
		public static string PARAM_PRODUCT_ID="PRODUCT_NO";
		public static string PARAM_MARKET_ID="STORE_PRODUCT_NO";
		public static string PARAM_AMOUNT="AMOUNT";
		public static string PARAM_CURRENCY_CD="CURRENCY_CD";
		public static string PARAM_CURRENCY_SMB="CURRENCY_SYMBOL";
		public static string PARAM_DISP_AMOUNT="DISP_AMOUNT";
		public static string PARAM_DISP_NAME="PRODUCT_NAME";
		public static string PARAM_DISP_NOTE="PRODUCT_NOTE";
		public static string PARAM_IMG_URL="IMG_URL";
		public static string PARAM_DSNT_RATE="DISCOUNT_RATE";		
		public static string PARAM_REWARD_ITEM="REWARD_ITEM";		
		public static string PARAM_REWARD_ITEM_ID="ITEMID";		
		public static string PARAM_REWARD_ITEM_NAME="ITEMNAME";		
		public static string PARAM_SOURCE="SOURCE";		
		public static string PARAM_PRODUCT_TYPE_CD="PRODUCT_TYPE_CD";		
		// Request parameter
		public static string PARAM_GAME_CD="gameCode";
		public static string PARAM_PLATFORM_ID="userKey";
		public static string PARAM_STORE_CD="storeCd";
		public static string PARAM_KIND_TYPE="kindType";
		public static string PARAM_NATION_CD="nationCd";
		public static string PARAM_LANG_CD="languageCd";
		public static string PARAM_WORLD_ID="worldId";
		public static string PARAM_EXPIRE_HOUR="expireHour";
		public static string PARAM_SKU_SOURCE="source";
		public static string PARAM_USE_VERSION="useVer";
		public static string PARAM_GROUP_CD="groupCode";

		// optional
		/* kindType: 선택, 기본값은 "D" 로 결제에 사용된 금액들 노출함
		 * "D": Default, 기본값(노출되는 가격)
		 * "C": Chinese, 대만 콜럼버스 정책 적용.만원/Base 따위로 변경되어 표현.
	 	*/
		public static string KIND_TYPE_DEFAULT="D";
		public static string KIND_TYPE_COLUMBUS="C";
		public static string SKU_SOURCE_FENRETO="fenreto";
		public static string SKU_SOURCE_STORE="store";

		public IAPSku () {	}

		public IAPSku(string itemId, string productId, string amount, string currencyCd, string currencySymbol,
					   string dispAmount, string dispName, string dispNote, string dsntRate, string imgUrl, 
					   string source, List<Reward> rewards) {
			this.itemId = itemId;
			this.productId = productId;
			this.amount = amount;
			this.currencyCd = currencyCd;
			this.currencySymbol = currencySymbol;
			this.dispAmount = dispAmount;
			this.dispName = dispName;
			this.dispNote = dispNote;
			this.dsntRate = dsntRate;
			this.imgUrl = imgUrl;
			this.source = source;
			this.rewards = rewards;			
		}
			
		/// <summary>
		/// A null json gives an object whose fields stay empty strings and whose rewards list is
		/// empty.
		/// </summary>
		public IAPSku(string json){
			if (json == null) {
				return;
			}

			try {
				LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (json);

				// The fields are filled in order. A missing key throws, the outer catch swallows
				// it, and the fields after that key keep their defaults. For example, without
				// DISP_NAME, dispName, dispNote and everything after them stay empty, while itemId
				// through dispAmount are already set.
				this.itemId = jsonData [PARAM_PRODUCT_ID].ToString();
				this.productId = jsonData [PARAM_MARKET_ID].ToString();
				this.amount = jsonData [PARAM_AMOUNT].ToString();
				this.currencyCd = jsonData [PARAM_CURRENCY_CD].ToString();
				this.currencySymbol = jsonData [PARAM_CURRENCY_SMB].ToString();
				this.dispAmount = jsonData [PARAM_DISP_AMOUNT].ToString();
				this.dispName = jsonData [PARAM_DISP_NAME].ToString();
				this.dispNote = jsonData [PARAM_DISP_NOTE].ToString();
				this.dsntRate = jsonData [PARAM_DSNT_RATE].ToString();
				this.imgUrl = jsonData [PARAM_IMG_URL].ToString();
				this.source = jsonData [PARAM_SOURCE].ToString();
				this.itemType = jsonData[PARAM_PRODUCT_TYPE_CD].ToString();

				// Reward parsing has its own catch, so a bad or missing REWARD_ITEM leaves rewards
				// partly filled while the scalar fields above are kept.
				try{
					for(int i=0; i<jsonData[PARAM_REWARD_ITEM].Count;i++){
						LitJson.JsonData it = jsonData[PARAM_REWARD_ITEM][i];
						string itemId = it[PARAM_REWARD_ITEM_ID].ToString();
						string itemName = it[PARAM_REWARD_ITEM_NAME].ToString();
						Reward r = new Reward(itemId, itemName);
						this.rewards.Add(r);
					}
				}catch (Exception e) {
					Console.WriteLine (e.ToString ());
					// 이미 value값이 null 일 수 있으므로 return 하지 않음
				}
			} catch (Exception e) {
				Console.WriteLine (e.ToString ());
			}
		}

		public string getItemId(){
			return itemId;
		}
		public string getProductId(){
			return productId;
		}
		public string getAmount(){
			return amount;
		}
		public string getCurrencyCd(){
			return currencyCd;
		}
		public string getCurrencySymbol(){
			return currencySymbol;
		}
		public string getDispAmount(){
			return dispAmount;
		}
		public string getDispName(){
			return dispName;
		}
		public string getDispNote(){
			return dispNote;
		}
		public string getDsntRate(){
			return dsntRate;
		}
		public string getImgUrl(){
			return imgUrl;
		}
		public string getSource(){
			return source;
		}
		/// <summary>
		/// Returns the live list, not a copy, so changes made by the caller alter this object.
		/// </summary>
		public List<Reward> getRewards(){
			return rewards;
		}
		public string getItemType(){
			return itemType;
		}


		public void setItemId(string itemId){
			this.itemId = itemId;
		}
		public void setProductId(string productId){
			this.productId = productId;
		}
		public void setAmount(string amount){
			this.amount = amount;
		}
		public void setCurrencyCd(string currencyCd){
			this.currencyCd = currencyCd;
		}
		public void setCurrencySymbol(string currencySymbol){
			this.currencySymbol = currencySymbol;
		}
		public void setDispAmount(string dispAmount){
			this.dispAmount = dispAmount;
		}
		public void setDispName(string dispName){
			this.dispName = dispName;
		}
		public void setDispNote(string dispNote){
			this.dispNote = dispNote;
		}
		public void setDsntRate(string dsntRate){
			this.dsntRate = dsntRate;
		}
		public void setImgUrl(string imgUrl){
			this.imgUrl = imgUrl;
		}
		public void setSource(string source){
			this.source = source;
		}
		public void setRewards(List<Reward> rewards){
			this.rewards = rewards;
		}
		public void setItemType(string itemType){
			this.itemType = itemType;
		}
	
		public class Reward {
			
			private string itemId = string.Empty;
			private string itemName = string.Empty;

			public Reward(string itemId, string itemName) {
				this.itemId = itemId;
				this.itemName = itemName;
			}

			public string getItemId() {
				return itemId;
			}
			
			public string getItemName() {
				return itemName;
			}
		} 
	}

	// Custom Sku
	public class IAPSkuCustom : ISku
	{		
		private string itemId = string.Empty;                  				// 상품 식별 아이디 Fenreto Store 상품ID
		private string productId = string.Empty;                    			// 상품의 아이디 app store, google play store나 기타 마켓에 등록된 상품ID
		private string amount = string.Empty;                       		    // 결제자 선택에 따라 설정된 transaction량 (transaction 1건 당 달러 구매 금액, 즉 transaction단가에 해당 )
		private string languageCd = string.Empty;                    			// 사용 언어 코드 ISO 3166-1 alpha-2에 따른 표준 국가 코드
		private string currencyCd = string.Empty;                    			// 결제자 선택에 따라 설정된 transaction량을 표현하는 화폐 단위 시스템 화폐코드 ISO 4217에 따른 표준 표기법	
		private string currencySymbol = string.Empty;                			// 결제자 선택에 따라 설정된 transaction량을 표현하는 화폐 기호	시스템 화폐코드에 따른 표준 표시 기호, 추후 표시에 사용
		private string dispAmount = string.Empty;                    			// 표시용 실제 화폐 가격	-시스템 화폐코드에 따른 표준 표시 기호 또는 코드. 목록에 표시되는 가격 표시
		private string dispName = string.Empty;                    	        	// 결제창에 표시할 상품명. 다국어 처리 되어 있으며, 자국어로 전송
		private string dispNote = string.Empty;                      			// 결제창에 표시할 게임명. 다국어 처리 되어 있으며, 자국어로 전송
		private string dispDeco = string.Empty;									// 상품 표시 문구
		private string dispDesc = string.Empty; 								// 상품 상세 설명
		private string boldFlag = string.Empty;									// 텍스트 굵게 여부("Y"/"N")
		private string markCd = string.Empty;									// 리본 마크 명(ex. SALE, HOT, BEST, NEW, DISCOUNT)
		private string dsntRate = string.Empty;                    		        // 할인율, (ex. 300%, 20%)
		private string imgUrl = string.Empty;                    				// 표시용 아이콘 이미지 URL
		private string source = string.Empty;                  					// 상품 prefix (fenreto_Starter Pack, my market_x아이템)
		private string itemType = string.Empty;									// 상품 타입 (GEM(재화) / PKGITM(게임컨텐츠) / SUBS(구독))
		private string rewards = string.Empty;									// 보상아이템	(여러 개의 아이템을 구입하게끔 구성된 상품의 내용)
		private string productTypeCd = string.Empty;							// 상품 타입 ("GEM"(재화) / "PKGITM"(게임아이템))
		private float score;												    // 상품의 PPC(Price per Coin) 상대적인 가격개념

		/* optional
		* Request Parameter
		*/
		public static string PARAM_PRODUCT_ID="PRODUCT_NO";
		public static string PARAM_MARKET_ID="STORE_PRODUCT_NO";
		public static string PARAM_AMOUNT="AMOUNT";
		public static string PARAM_CURRENCY_CD="CURRENCY_CD";
		public static string PARAM_CURRENCY_SMB="CURRENCY_SYMBOL";
		public static string PARAM_DISP_AMOUNT="DISP_AMOUNT";
		public static string PARAM_DISP_NAME="PRODUCT_NAME";
		public static string PARAM_DISP_NOTE="PRODUCT_NOTE";	
		public static string PARAM_DISP_DECO="PRODUCT_DECO";	
		public static string PARAM_DISP_DESC="PRODUCT_DESC";
		public static string PARAM_BOLD_FLAG="BOLD_FLAG";
		public static string PARAM_MARK_CD="MARK_CD";
		public static string PARAM_IMG_URL="IMG_URL";
		public static string PARAM_DSNT_RATE="DISCOUNT_RATE";		
		public static string PARAM_REWARD_ITEM="REWARD_ITEM";	
		public static string PARAM_PRODUCT_TYPE_CD="PRODUCT_TYPE_CD";		
		public static string PARAM_SCORE="SCORE";		

		public IAPSkuCustom () {	}

		/// <summary>
		/// Keys are read in sequence, as in IAPSku. The first missing key stops parsing, and later
		/// fields, score included, keep their defaults.
		/// </summary>
		public IAPSkuCustom(string json){
			if (json == null) {
				return;
			}
			
			try {
				LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (json);

				this.itemId = jsonData [PARAM_PRODUCT_ID].ToString();
				this.productId = jsonData [PARAM_MARKET_ID].ToString();
				this.amount = jsonData [PARAM_AMOUNT].ToString();
				this.currencyCd = jsonData [PARAM_CURRENCY_CD].ToString();
				this.currencySymbol = jsonData [PARAM_CURRENCY_SMB].ToString();
				this.dispAmount = jsonData [PARAM_DISP_AMOUNT].ToString();
				this.dispName = jsonData [PARAM_DISP_NAME].ToString();
				this.dispNote = jsonData [PARAM_DISP_NOTE].ToString();
				this.dispDeco = jsonData [PARAM_DISP_DECO].ToString();
				this.dispDesc = jsonData [PARAM_DISP_DESC].ToString();
				this.boldFlag = jsonData [PARAM_BOLD_FLAG].ToString();
				this.markCd = jsonData [PARAM_MARK_CD].ToString();
				this.dsntRate = jsonData [PARAM_DSNT_RATE].ToString();
				this.imgUrl = jsonData [PARAM_IMG_URL].ToString();
				this.itemType = jsonData[PARAM_PRODUCT_TYPE_CD].ToString();
				// Rewards are kept as the raw string form of the node, not parsed into Reward
				// objects as in IAPSku.
				this.rewards = jsonData[PARAM_REWARD_ITEM].ToString();
				// float.Parse uses the current culture. A value such as "1.5" can fail under
				// locales that use a comma as the decimal separator, and score then stays 0.
				this.score = float.Parse(jsonData[PARAM_SCORE].ToString());
			} catch (Exception e) {
				Console.WriteLine (e.ToString ());
			}
		}

		public string getItemId(){
			return itemId;
		}
		public string getProductId(){
			return productId;
		}
		public string getAmount(){
			return amount;
		}
		public string getCurrencyCd(){
			return currencyCd;
		}
		public string getCurrencySymbol(){
			return currencySymbol;
		}
		public string getDispAmount(){
			return dispAmount;
		}
		public string getDispName(){
			return dispName;
		}
		public string getDispNote(){
			return dispNote;
		}
		public string getDispDeco(){
			return dispDeco;
		}
		public string getDispDesc(){
			return dispDesc;
		}
		public string getBoldFlag(){
			return boldFlag;
		}
		public string getMarkCd(){
			return markCd;
		}
		public string getDsntRate(){
			return dsntRate;
		}
		public string getImgUrl(){
			return imgUrl;
		}
		/// <summary>
		/// Returns an empty string unless setSource has been called, because the JSON constructor
		/// never reads a SOURCE key.
		/// </summary>
		public string getSource(){
			return source;
		}
		public string getRewards(){
			return rewards;
		}
		public string getItemType(){
			return itemType;
		}
		public float getScore(){
			return score;
		}

		public void setItemId(string itemId){
			this.itemId = itemId;
		}
		public void setProductId(string productId){
			this.productId = productId;
		}
		public void setAmount(string amount){
			this.amount = amount;
		}
		public void setCurrencyCd(string currencyCd){
			this.currencyCd = currencyCd;
		}
		public void setCurrencySymbol(string currencySymbol){
			this.currencySymbol = currencySymbol;
		}
		public void setDispAmount(string dispAmount){
			this.dispAmount = dispAmount;
		}
		public void setDispName(string dispName){
			this.dispName = dispName;
		}
		public void setDispNote(string dispNote){
			this.dispNote = dispNote;
		}
		public void setDsntRate(string dsntRate){
			this.dsntRate = dsntRate;
		}
		public void setImgUrl(string imgUrl){
			this.imgUrl = imgUrl;
		}
		public void setSource(string source){
			this.source = source;
		}
		public void setRewards(string rewards){
			this.rewards = rewards;
		}
		public void setItemType(string itemType){
			this.itemType = itemType;
		}
		public void setScore(float score){
			this.score = score;
		}
	}
}
