using UnityEngine;
using DraveLio.IAP;

/// <summary>
/// Sets up and sends events to the analytics and crash SDKs.
/// </summary>
public class ThirdpartySDK : MonoBehaviour
{
	private const string TUNE_ADVERTISER_ID = "YOUR_TUNE_ADVERTISER_ID";
	private const string TUNE_CONVERSION_KEY = "YOUR_TUNE_CONVERSION_KEY";

	public SingularSDK singularSDKInstance;

    /// <summary>
    /// 서드파티 SDK의 초기화가 이루어지는 함수입니다.
    /// </summary>
    private void Awake()
	{
		Debug.LogWarning("############### ThirdpartySDK >> Awake");
		
		TuneSDK.Tune.Init(TUNE_ADVERTISER_ID, TUNE_CONVERSION_KEY);
		TuneSDK.Tune.SetFacebookEventLogging(false, false);
		// Measures a session at startup and again each time the app resumes.
		TuneSDK.Tune.MeasureSession();
  
        NMCrash.Init(DraveLioDK.GameCode);
	}

	private void Start()
	{
		SendKochavaEvent("app_open_event", new KochavaEventAppOpenEvent() { value = "run app" });
	}

	/// <summary>
	/// 서버 설정에서 Singular가 활성화된 경우에만 Singular SDK를 초기화합니다.
	/// </summary>
	public static void InitializeSingularSDK()
	{
		// Only a server feature flag enables Singular; events for it are sent under the same
		// check.
		if(MainSystem.server.feature.singularSDK_yn)
			SingularSDK.InitializeSingularSDK();
	}

	private void OnApplicationPause(bool pause)
	{
		// Only resume (pause == false) counts as a new session.
		if (pause == false)
		{
			TuneSDK.Tune.MeasureSession();
		}
    }

	/// <summary>
	/// 크래시 리포터에 유저의 고유키를 전달합니다.
	/// </summary>
	public static void SetUserKey(string userKey)
	{
		NMCrash.SetUserKey(userKey);
	}

	//Business : SendTutorial
	public static void SendTutorialCompleteEvent(string userID)
	{
		//Kochava
		ThirdpartySDK.SendKochavaEvent("marketing_event", new KochavaEventTutorialComplete() 
		{
			user_id = userID,
			value = "tutorial_complete",
		});

		//Singuler
		if (MainSystem.server.feature.singularSDK_yn)
			SingularSDK.Event("tutorial_complete", "userID", userID);
	}

	//Kochava Event 함수
	//eventName : 이벤트 명
	//value : Json형식의 Object 데이터 값
	public static void SendKochavaEvent(string eventName, object value)
	{
		// JsonUtility serializes only public or serializable fields, so the event classes need
		// those.
		string json_kochavaValue = JsonUtility.ToJson(value);
		Kochava.FireEvent(eventName, json_kochavaValue);
	}

	public static void SendPurchaseEvent(Purchase purchase)
	{
		ThirdpartySDK.SendMATPurchaseEvent(purchase);
		
		if (MainSystem.server.feature.singularSDK_yn)
			ThirdpartySDK.SendSingularPurchaseEvent(purchase);
	}

	/// <summary>
	/// 결제 이벤트 발생을 Tune Advertising SDK(이하 TUNE)에 보낸다.
	///
	/// TUNE에게 보내는 데이터에 마켓 매출은 Micro Unit 단위이라서
	/// 어느 마켓이든 Micro Unit -> Default Unit(USD, KRW, JPY 등) 으로 변경
	/// </summary>
	public static void SendMATPurchaseEvent(Purchase purchase)
	{
		double amountUsdOnMarket;

		// If the micros string fails to parse, nothing is sent.
		bool parsed = double.TryParse(
			purchase.getAmountMicrosOnMarket(),
			out amountUsdOnMarket
		);

		if (parsed)
		{
			// Converts micros to currency units, e.g. 1,990,000 becomes 1.99. The variable holds
			// the market currency, not always USD.
			amountUsdOnMarket *= 0.000001;

			TuneSDK.TuneItem tuneItem = new TuneSDK.TuneItem(
				purchase.getProductId()
			);

			tuneItem.unitPrice = amountUsdOnMarket;
			// Each purchase is reported as a single item, so unit price equals revenue.
			tuneItem.quantity = 1;
			tuneItem.revenue = amountUsdOnMarket;

			TuneSDK.TuneEvent tuneEvent = new TuneSDK.TuneEvent("Purchase");
			tuneEvent.eventItems = new TuneSDK.TuneItem[1];
			tuneEvent.eventItems[0] = tuneItem;
			tuneEvent.revenue = amountUsdOnMarket;
			tuneEvent.currencyCode = purchase.getCurrencyCodeOnMarket();
			// The transaction id is sent as the reference so the purchase can be traced.
			tuneEvent.advertiserRefId = purchase.getTransactionId().ToString();

			TuneSDK.Tune.MeasureEvent(tuneEvent);
		}
	}

	/// <summary>
	/// 결제 이벤트 발생을 Singular에게 보낸다.
	/// 싱귤러에게 보내는 데이터에 마켓 매출은 Micro Unit 단위이라서 어느 마켓이든 Micro Unit -> Default Unit(USD, KRW, JPY 등) 으로 변경
	/// </summary>
	public static void SendSingularPurchaseEvent(Purchase purchase)
	{
		double amountUsdOnMarket;

		bool parsed = double.TryParse(
			purchase.getAmountMicrosOnMarket(),
			out amountUsdOnMarket
		);

		if (parsed)
		{
			// Same micros conversion as the Tune event.
			amountUsdOnMarket *= 0.000001;

			// The product id is passed in two argument slots, and the quantity is 1.
			SingularSDK.Revenue(
				purchase.getCurrencyCodeOnMarket(),
				amountUsdOnMarket,
				purchase.getProductId(),
				purchase.getProductId(),
				purchase.getStoreType(),
				1,
				amountUsdOnMarket
			);
		}
	}
}
