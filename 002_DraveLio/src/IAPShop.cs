/*
 * Runs in-app purchases for a Google Play build: it sets up the billing SDK, loads the SKU list
 * into the shop, opens a transaction on the game server, has the SDK charge the user, sends the
 * receipt to the server for verification, and then asks the SDK to consume the item. Control
 * passes from BillingStart to onBillingStart, then to the SDK purchase and onPurchase, then to
 * BillingVerify and onBillingVerify, and ends in onConsumeItems. The shared verifyType field
 * decides how onBillingVerify reads each response, so it is set before every BillingVerify call. A
 * receipt whose verification request fails is saved to local storage under a count and indexed
 * keys, and GetNotApplyTransactions replays those receipts after login before asking the SDK for
 * its remaining transactions. CreateIAP must run first, because purchases and remain queries are
 * gated on enable, and only OnResCreateIAP sets it.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using DraveLio;
using DraveLio.IAP;

public class IAPShop
{
    public delegate void GetRemainTransactionsDelegate();
    /// <summary>
    /// Called with the verify response when a purchase passes verification, in place of
    /// DefaultPurchaseItem, so a caller that supplies it must apply the granted goods itself.
    /// </summary>
    public delegate void GetVerifyTransactionsDelegate(WWWResponse.BillingVerify _response);

    /// <summary>
    /// Purchase makes BillingVerify keep the payload for later saving, and Remain makes
    /// onBillingVerify consume whatever the server returned. The value lives in one field shared by
    /// every verification.
    /// </summary>
    private enum VerifyType { Purchase, Remain }

    public bool IsEnable { get { return enable; } }
    /// <summary>
    /// Becomes true as soon as a remain verification request is sent. The failure popup in
    /// onBillingVerify resets it to false.
    /// </summary>
    public bool CheckRemainList { get { return checkRemainList; } }

    /// <summary>
    /// Set in CreateIAP to the lowercased Google Play store name. It goes with every server request
    /// and is compared ordinally with each remain purchase's store type.
    /// </summary>
    private string          storeType = string.Empty;
    private string          mGameCode = string.Empty;
    private string          mUserKey = string.Empty;

    /// <summary>
    /// Filled in CreateIAP. It is sent with billing start and verify requests and is written into
    /// the SDK purchase payload.
    /// </summary>
    public string           countryCode = string.Empty; //국가 코드
    
    //storeSku 서버로 보내지 않도록 임시로 사용
    private bool            useStoreSku = true;

    private PurchaseData    purchaseInfo = null;
    private List<Purchase>  purchases = null;

    /// <summary>
    /// Server transaction id from the last successful billing start.
    /// </summary>
    private string          currTransactionId = string.Empty;

    private bool            enable;
    private bool            checkRemainList;
    private VerifyType      verifyType;

    public GetVerifyTransactionsDelegate  getVerifyTransactionsEvent = null;
    public GetRemainTransactionsDelegate  getRemainTransactionsEvent = null;

    /// <summary>
    /// JSON of the last purchase-type verification payload. AddNotApplyTransactions saves it if
    /// that verification request fails.
    /// </summary>
    private string           currentPurchase = String.Empty;
    //IAP 미지급에 대한 로그 심기
    private int usedStorageCount;
    
    /// <summary>
    /// Product type of the most recently started purchase.
    /// </summary>
    private ProductEnum type;

    public IAPShop()
    {
        purchases = new List<Purchase>();
    }

    #region NotApply Processs

    /// <summary>
    /// 로긴 완료 후 미처리 영수증 확인
    /// </summary>
    /// <param name="callback"></param>
    public void GetNotApplyTransactions(GetRemainTransactionsDelegate callback = null)
    {
        List<string> notApplyTransactions = null;
        int sNotCount = 0;
        StringBuilder sKey = null;

        // The callback is invoked only from OnGetRemainTransactions, after the SDK's remaining
        // list is verified. If the SDK reports nothing, or IAP is not enabled, it never fires.
        getRemainTransactionsEvent = callback;

        // Saved receipts sit under "NotApplyTransaction_" plus the index with at least two digits,
        // e.g. index 3 gives "NotApplyTransaction_03" and index 100 gives
        // "NotApplyTransaction_100".
        sNotCount = DraveLioDK.GetInt("NotApplyCount", 0);

        if (sNotCount > 0)
        {
            sKey = new StringBuilder();
            notApplyTransactions = new List<string>();

            for (int i = 0; i < sNotCount; i++)
            {
                sKey.Clear();
                sKey.Append("NotApplyTransaction_");
                sKey.Append(i.ToString("00"));

                // A missing key yields an empty string, which is still added and later sent for
                // verification.
                string tempTran = DraveLioDK.GetString(sKey.ToString(), string.Empty);
                notApplyTransactions.Add(tempTran);
            }

            Debug.LogWarning("Not Apply Transaction Count : " + sNotCount, null, LogFilter.SYSTEM);
            // Receipts are verified one at a time, and each next request starts only inside the
            // previous one's callback.
            VerifyRemainTransactionsProc(notApplyTransactions, 0);
        }
        else
        {
            //GCA의 Gameboot를 보내기 전에 미처리(Remain) 목록조회 먼저 실행
            GetRemainTransactions();
        }

    }

    /// <summary>
    /// 미처리 구매 목록 처리 요청
    /// </summary>
    /// <param name="transactionst"></param>
    /// <param name="index"></param>
    private void VerifyRemainTransactionsProc(List<string> transactionst, int index)
    {
        // Expects index to lie inside the list. It is first called with a non-empty list and index
        // 0.
        Debug.LogWarning("notApplyTransactions[" + index + "] : " + transactionst[index], null, LogFilter.SYSTEM);

        // Marks the request as Remain so onBillingVerify consumes the result and never re-saves a
        // failed receipt through AddNotApplyTransactions.
        verifyType = VerifyType.Remain;

        BillingVerify(transactionst[index], (response) =>
        {
            bool result = onBillingVerify(response);

            // With two saved receipts, index 0 verifies and recurses to index 1. After that
            // callback, storage is cleared and the SDK remaining list is requested.
            if (index + 1 < transactionst.Count)
                VerifyRemainTransactionsProc(transactionst, index + 1);
            else
            {
                // Runs after the last callback whatever the verification results were.
                ClearNotApplyTransactions();

                GetRemainTransactions();
            }

            return result;
        });
    }

    /// <summary>
    /// 구매 상품 저장
    /// </summary>
    public void AddNotApplyTransactions()
    {
        // Appends at the next free index and then bumps the count, e.g. a count of 2 writes key
        // "_02" and stores 3. Called from onBillingVerify when a purchase verification request
        // fails.
        int sNotCount = DraveLioDK.GetInt("NotApplyCount", 0);

        StringBuilder sKey = new StringBuilder();
        sKey.Clear();
        sKey.Append("NotApplyTransaction_");
        sKey.Append(sNotCount.ToString("00"));

        DraveLioDK.SetString(sKey.ToString(), currentPurchase);

        sNotCount++;
        DraveLioDK.SetInt("NotApplyCount", sNotCount);
    }

    /// <summary>
    /// Remain 명령 수행 후 저장 데이터 제거
    /// </summary>
    public void ClearNotApplyTransactions()
    {
        // Blanks every saved key up to the stored count and resets the count to 0. The keys stay
        // in storage with empty values.
        int sNotCount = DraveLioDK.GetInt("NotApplyCount", 0);

        StringBuilder sKey = new StringBuilder();

        for (int i = 0; i < sNotCount; i++)
        {
            sKey.Clear();
            sKey.Append("NotApplyTransaction_");
            sKey.Append(i.ToString("00"));

            DraveLioDK.SetString(sKey.ToString(), string.Empty);
        }

        DraveLioDK.SetInt("NotApplyCount", 0);
    }
    #endregion

    #region NMSDK Callback
    //PG 사 정보 객체 생성

    public void CreateIAP()
    {
        storeType = (StoreType.GooglePlay).ToString();
        storeType = storeType.ToLower();

        // User key, game code and country code are read once here, and later requests use these
        // cached values.
        mUserKey = DraveLioDK.PlayerID;
        mGameCode = DraveLioDK.GameCode;
        countryCode = DraveLioDK.CountryCode;

        IAP.setZone(DraveLio.Configuration.GetZone());
        // OnResCreateIAP receives the result.
        IAP.createIAP(storeType, true, mGameCode, OnResCreateIAP);
    }

    //PG사 정보 콜백 함수

    public void OnResCreateIAP(IAPResult result)
    {
        // On failure enable stays false, so BillingStart and GetRemainTransactions do nothing.
        if (!result.isSuccess())
        {
            enable = false;
            return;
        }

        enable = true;

        SkuData skuData = new SkuData(storeType, mGameCode, mUserKey);

        // An exception from requesting the SKU list is only logged, and enable stays true.
        try
        {
            IAP.skuList(skuData, OnSkuList);
        }
        catch (Exception e)
        {
            Debug.LogError("IAPShop.cs >> OnResCreateIAP() - GetSkuList Exception! : " + e.ToString());
        }

    }

    //SKU 콜백 함수

    public void OnSkuList(IAPResult result, List<IAPSku> skuList)
    {
        // The shop is updated only with a successful, non-empty list.
        if (result.isSuccess() && skuList != null && skuList.Count > 0)
        {
            MainSystem.shop.ReadFromResponse(skuList);
        }
    }

    /// <summary>
    /// 이전에 구매했다가 반영 되지 않은 트랜잭션 불러오기(처리 내역이 없을 시 콜백 함수에서 빈 배열 반환)
    /// </summary>

    public void GetRemainTransactions()
    {
        if (enable)
        {
            IAP.getRemainTransactions(OnGetRemainTransactions);
        }
    }

    //미지급 영수증 확인 Callback

    public void OnGetRemainTransactions(IAPResult result, List<Purchase> remainPurchases)
    {
        // A failed query or an empty list does nothing, and getRemainTransactionsEvent is not
        // invoked.
        if (result.isSuccess() && remainPurchases != null && remainPurchases.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            var writer = new LitJson.JsonWriter(sb);

            // Builds a JSON array of only those purchases whose store type exactly matches
            // storeType. If none match, "[]" is still sent.
            writer.WriteArrayStart();

            for (int i = 0; i < remainPurchases.Count; ++i)
            {
                if (remainPurchases[i].getStoreType().Equals(storeType, StringComparison.Ordinal))
                {
                    purchases.Add(remainPurchases[i]);

                    remainPurchases[i].toJSONWriter(ref writer);
                }
            }

            writer.WriteArrayEnd();

            verifyType = VerifyType.Remain;

            // The stored callback runs after onBillingVerify, so the remain popups and the consume
            // request are issued first.
            BillingVerify(sb.ToString(), (response) =>
            {
                bool verified = onBillingVerify(response);
                
                if(getRemainTransactionsEvent != null)
                    getRemainTransactionsEvent();

                return verified;
            });

            Debug.LogWarning("############# Server verify purchases data : " + sb.ToString(), null, LogFilter.SYSTEM);

            // Set when the request is sent, not when the response arrives.
            checkRemainList = true;

            sb.Clear();
        }
    }


    // For Billing Start
    public void BillingStart(string storeId, GetVerifyTransactionsDelegate _callback = null)
    {
        if (!enable)
        {
            return;
        }

        ProductData product = MainSystem.shop.GetProductData(storeId);

        if (product == null)
        {
            Debug.LogError(storeId + ": does not exist at ProdcutData.");
            return;
        }

        // This overload passes 1 as promotedIap, while callers of the other overload get 0 by
        // default.
        BillingStart(product, _callback, 1);
    }

    public void BillingStart(IProductData _data, GetVerifyTransactionsDelegate _callback = null, int promotedIap = 0)
    {
        if (enable == false)
        {
            return;
        }

        type = _data.ProductType;

        // Replaces any earlier callback. onConsumeItems clears it once consumption finishes.
        getVerifyTransactionsEvent = _callback;

        // The server opens the transaction, and onBillingStart handles its response.
        WWWHelper.BillingStart(mUserKey, storeType, _data.ProductId, _data.StoreId, countryCode, promotedIap
            , onBillingStart);
    }

    /// <summary>
    /// Every branch returns true. Success locks UI input and the back button until onPurchase
    /// restores them, then starts the SDK purchase. Errors are checked in order: not enough money,
    /// invalid request, extension over the limit, and then any other code.
    /// </summary>
    public bool onBillingStart(WWWResponse.BillingStart respons)
    {
        if (WWWError.IsSuccess(respons))
        {
            NGUIExtentsion.EnableEventMask(MainSystem.ui.camera, false);
            BackButtonScope.Use = false;

            currTransactionId = respons.transactionId;

            IAP.purchase(SetBillingSDKData(respons), onPurchase);

            return true;
        }

        // 재화 체크
        if (WWWError.IsError(respons, WWWError.NotEnoughMoney))
        {
            MainSystem.ui.main.Popup.CreateErrorPopup(respons);

            return true;
        }

        // 잘못된 주문
        if (WWWError.IsError(respons, WWWError.InvalidRequest))
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_FAIL_5", _isCloseable: true);

            return true;
        }

        //패키지 만료시간 연장 관련 Error 처리
        if (WWWError.IsError(respons, WWWError.Over))
        {
            // The maximum extension setting is multiplied by the seconds-per-hour constant before
            // being formatted as time text.
            MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("PACKSLOT_PREMIUM_MSG_EXTEND_ALERT_2"),
                TimeUtil.GetTimeText(GameBridge.Setting.PREMIUM_EXTEND_MAX * NumberUtil.SEC_OF_1_HOUR));
            return true;
        }

        // Any other error shows the generic failure text with the server result code.
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_1"), respons.resultCode), true);

        return true;
    }

    /// <summary>
    /// Copies the billing start fields into a JSON object, adds the platform and country codes, and
    /// wraps it with the user key as the SDK purchase payload.
    /// </summary>
    PurchaseData SetBillingSDKData(WWWResponse.BillingStart respons)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            var writer = new LitJson.JsonWriter(sb);

            writer.WriteObjectStart();
            writer.WritePropertyName("resCode");         writer.Write(respons.resCode);
            writer.WritePropertyName("amount");          writer.Write(respons.amount);
            writer.WritePropertyName("productId");       writer.Write(respons.productId);
            writer.WritePropertyName("applicationId");   writer.Write(respons.applicationId);
            writer.WritePropertyName("transactionId");   writer.Write(respons.transactionId);
            writer.WritePropertyName("productName");     writer.Write(respons.productName);
            writer.WritePropertyName("currencyUnit");    writer.Write(respons.currencyUnit);
            writer.WritePropertyName(ItemKeys.PLATFORM_CD);     writer.Write("NM");
            writer.WritePropertyName(ItemKeys.COUNTRY_CD);     writer.Write(countryCode);
            writer.WriteObjectEnd();

            PurchaseData data = new PurchaseData(mUserKey, "fenreto", sb.ToString());

            sb.Clear();

            return data;
        }
        catch (System.Exception)
        {

        }
        // Reached only if building the payload throws. The null is then passed to IAP.purchase.
        return null;
    }

    public void onPurchase(IAPResult result, Purchase purchase)
    {
        // Restores the input that onBillingStart locked, before the result is checked.
        NGUIExtentsion.EnableEventMask(MainSystem.ui.camera, true);
        BackButtonScope.Use = true;
        if (result.isSuccess() && purchase != null)
        {
            StringBuilder sb = new StringBuilder();
            var writer = new LitJson.JsonWriter(sb);

            // The single purchase goes into a one-element array, the same shape as the remain
            // payload.
            writer.WriteArrayStart();
            purchase.toJSONWriter(ref writer);

            writer.WriteArrayEnd();
            // Purchase type makes BillingVerify store this payload in currentPurchase so a failed
            // request can be saved.
            verifyType = VerifyType.Purchase;

            BillingVerify(sb.ToString(), onBillingVerify);

            sb.Clear();
        }
        else
        {
            //미처리 구매 처리 팝업 출력
            if (result.getResponse() == ResultCode.PURCHASE_INCOMPLETE)
            {
                // An incomplete purchase shows its own message, and every other failure shows the
                // generic one with the SDK response code.
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_4"), result.getResponse()), true);
            }
            else
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_1"), result.getResponse()), true);
            }
        }
    }



    #endregion

    #region BillingVerify_global
    // For BillingVerify

    /// <summary>
    /// purchases - item(1개) list or [item(1개),...,n개] list
    /// </summary>
    /// <param name="purchases"></param>
    /// <param name="_callback"></param>
    public void BillingVerify(string purchases, System.Func<WWWResponse.BillingVerify, bool> _callback)
    {
        // Only purchase payloads are remembered. Remain payloads are not kept.
        if (verifyType == VerifyType.Purchase)
        {
            currentPurchase = purchases;
        }

        WWWHelper.BillingVerify(mUserKey, storeType, purchases, countryCode, _callback);
    }

    //영수증 검증 서버 Callback

    public bool onBillingVerify(WWWResponse.BillingVerify response)
    {
        // Remain responses are handled here and always end with a consume request. Purchase
        // responses continue below.
        if (verifyType == VerifyType.Remain)
        {
            ConsumeData data = new ConsumeData(false, response.billing_result);

            if (WWWError.IsSuccess(response))
            {
                // Null lists from ConsumeData become empty lists.
                List<Purchase> consumeDatas = data.getConsumeData() != null ? data.getConsumeData() : new List<Purchase>();
                List<ConsumeData.Result> resultDatas = data.getPurchaseResults() != null ? data.getPurchaseResults() : new List<ConsumeData.Result>();


                if (consumeDatas.Count > 0 && (resultDatas[0].result == 0 || resultDatas[0].result == 2))
                {
                    //Consume을 위한 조건: 반영 완료 성공(0) or 반영 완료 실패(2)
                    WriteNMLog(response, consumeDatas);

                    DefaultPurchaseItem(response);

                    string shopName = string.Empty;

                    // The product name comes from the first log entry's goods id. It stays empty
                    // if there is no log or the product is unknown.
                    if (response.nm_log_list.Length != 0)
                    {
                        int itemId = response.nm_log_list[0].goods_id;

                        ProductData data2 = MainSystem.shop.GetProductData(itemId);

                        if (data2!=null)
                        {
                            shopName = data2.ProductName;
                        }
                    }
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_REMAIN_VERIFY_SUCCESS"), shopName), _isCloseable: true);

                }
                else
                {
                    //상품 종류가 integ인 경우에는 일일, 누적 충전 Max 횟수 초과로 지급 실패건.
                    int result = 0;

                    // The first result code is shown, or 0 when there are no results.
                    if (resultDatas.Count>0)
                    {
                        result = resultDatas[0].result;                        
                    }

                    // Pressing OK opens the customer support FAQ.
                    System.Action ButtonCB = delegate ()
                    {
                        UIView.Show(CustomerSupport.FAQ, _result =>
                        {

                        });
                    };

                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_REMAIN_VERIFY_FAIL"), result), _isCloseable: true , _onOkEvent: ButtonCB );

                }
            }

            // Consume is requested for every Remain response, whether or not the server reported
            // success.
            IAP.consumeItems(data, onConsumeItems);

            return true;
        }


        if (WWWError.IsSuccess(response))
        {
            ConsumeData data = new ConsumeData(true, response.billing_result);
            List<Purchase> consumeDatas = data.getConsumeData();


            if (consumeDatas.Count > 0)
            {
                int result = data.getResult();

                WriteNMLog(response, consumeDatas);

                // A caller-supplied callback replaces the default grant of gold, cash, terms and
                // cards.
                if (getVerifyTransactionsEvent != null)
                    getVerifyTransactionsEvent(response);
                else
                    DefaultPurchaseItem(response);

                IAP.consumeItems(data, onConsumeItems);

                // Clears every saved receipt, not just the one verified here.
                ClearNotApplyTransactions();
            }
            else
            {
                // Success with nothing to consume shows the first result code. OK resets
                // checkRemainList, invalidates the shop and returns to the logo screen.
                List<ConsumeData.Result> resultDatas = data.getPurchaseResults();

                //미처리 건 조회(제조회)
                int result = 0;

                if (resultDatas.Count>0)
                {
                    result = resultDatas[0].result;
                    
                }

                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_3"), result), true, () => 
                {
                    checkRemainList = false;

                    MainSystem.shop.Invalidate();
                    MainSystem.ReturnToLogo();
                });
            }

            return true;
        }

        // The request itself failed, so the payload is saved for replay and nothing is consumed.
        AddNotApplyTransactions();

        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_3"), response.resultCode), true);

        return true;
    }

    /// <summary>
    /// 로그 작성(BillingVerif에서만)
    /// </summary>
    /// <param name="respons"></param>
    /// <param name="result"></param>
    public void WriteNMLog(WWWResponse.BillingVerify respons, List<Purchase> result)
    {
        // Running balances start from the user's current values, and each logged purchase adds its
        // deltas so the next log sees the updated balance. Example: cash 100 and two cash logs of
        // 50 each are logged with 100 and then 150.
        long localTime = TimerManager.currServerTime;
        long premiumExpireTime = MainSystem.user.GetTermExpireTime(ExpireTermType.Package);

        // An expire time of 0 is replaced with the current server time.
        if (premiumExpireTime == 0)
            premiumExpireTime = localTime;

        long cash = MainSystem.user.Cash;
        long gold = MainSystem.user.Gold;
        long mileage = MainSystem.user.Mileage;
        long coinId = 0;

        // Holds the current token event's coin balance, or 0 when no event is ongoing.
        if (MainSystem.user.GameEvent.Token.IsOngoing())
            coinId = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin;


        for (int i = 0; i < respons.nm_log_list.Length; ++i)
        {
            var log = respons.nm_log_list[i];

            // Finds the purchase whose transaction id, as a string, ordinally equals the log's
            // tid. Logs without a match are skipped.
            Purchase pur = result.Find((item) => item.getTransactionId().ToString().Equals(log.tid, StringComparison.Ordinal));

            if (pur != null)
            {
                Debug.LogWarning("############# WriteNMLog - Find Product ID: " + pur.getProductId(), null, LogFilter.SYSTEM);

                ProductData info = MainSystem.shop.GetProductData(log.goods_id);


                if (info != null)
                {
                    Debug.LogWarning("############# IAPShop >> WriteNMLog - info.ProductType :" + info.ProductType, null, LogFilter.SYSTEM);
                    if (info.ProductType == ProductEnum.Cash)
                    {
                        NMLogSender.CashCharge(info, cash, gold, log);

                        cash += log.cash;
                    }
                    else if (info.ProductType == ProductEnum.PremiumBooster)
                    {
                        // Premium booster and booster extend purchases are logged the same way and
                        // both move the expire time to the log's value.
                        NMLogSender.ExpansionSlot(info, cash, premiumExpireTime, localTime, usedStorageCount, log);

                        cash += log.cash;
                        premiumExpireTime = log.expire_time;

                    }

                    else if (info.ProductType == ProductEnum.PremiumBoosterExtend)
                    {
                        NMLogSender.ExpansionSlot(info, cash, premiumExpireTime, localTime, usedStorageCount, log);

                        cash += log.cash;
                        premiumExpireTime = log.expire_time;

                    }

                    else if (info.ProductType == ProductEnum.Package)
                    {
                        NMLogSender.PackageBuy(info, cash, gold, mileage, premiumExpireTime, localTime, coinId, log);

                        cash += log.cash;
                        gold += log.gold;
                        mileage += log.mileage;
                        premiumExpireTime = log.expire_time;

                        // Event coin is added only when the log's coin id is the current event's
                        // coin.
                        if (MainSystem.user.GameEvent.Token.IsOngoing() && log.coin_id == MainSystem.user.GameEvent.Token.CurrentEvent.CoinId)
                            coinId += log.coin;
                    }
                    else if (info.ProductType == ProductEnum.LevelUpPackage)
                    {
                        // Level-up and daily supply logs do not change the running balances.
                        NMLogSender.LvupPackageBuy(info.ProductId, info.StoreId, info.Money, info.ProductValue, log);
                    }
                    else if (info.ProductType == ProductEnum.DailySupply)
                    {
                        NMLogSender.DailySupplyBuy(info.ProductId, info.StoreId, info.Money, info.ProductValue, log);
                    }
                }
                else
                {
                    Debug.LogWarning("WriteNMLog - Not Find Goods Id : " + log.goods_id, null, LogFilter.SYSTEM);
                }
            }
        }
    }

    public void DefaultPurchaseItem(WWWResponse.BillingVerify _response)
    {
        // Gold and cash are overwritten with the server's totals rather than added to. The term
        // list is re-initialized and reward cards are appended.
        MainSystem.user.Gold = _response.gold;
        MainSystem.user.Cash = _response.cash;

        MainSystem.user.InitTermList(_response.item.term_list);
        MainSystem.user.AddCardList(_response.item.RewardCardList);

        // Only one open view is refreshed, with DeckEdit taking priority over Reward_v2.
        if (MainSystem.ui.Get<DeckEdit>())
        {
            MainSystem.ui.Get<DeckEdit>().UpdateUI(false, false);
        }
        else if (MainSystem.ui.Get<Reward_v2>())
        {
            MainSystem.ui.Get<Reward_v2>().UpdateUI();
        }
    }
    #endregion

    /// <summary>
    /// 미지급 정산 처리
    /// </summary>
    /// <param name="purchases"></param>
    public void Forfeiture( Purchase purchases )
    {
        // Builds a one-result consume payload for the purchase with result 0, no item and reward
        // flag "N", then asks the SDK to consume it.
        Consumeer sendData = new Consumeer();

        sendData.resCode = 0;
        // Because DummyConsumeData is a struct, the assignments below write straight into the
        // array element.
        sendData.results = new DummyConsumeData[1];

        sendData.results[0].transactionId = purchases.getTransactionId();
        sendData.results[0].productId = purchases.getProductId();
        sendData.results[0].result = 0;
        
        sendData.results[0].itemId = string.Empty;
        sendData.results[0].itemAmt = 0;
        sendData.results[0].rewardFlag = "N";

        // JsonUtility serializes the public fields of these [Serializable] structs, and the field
        // names become the JSON keys.
        string itemJSONString = UnityEngine.JsonUtility.ToJson(sendData);

        IAP.consumeItems(new ConsumeData(false, itemJSONString), onConsumeItems);
    }


    //아이템 지급 완료 통보 Callback

    public void onConsumeItems(IAPResult result)
    {
        // Cleared whatever the result, so each purchase must pass its own callback again.
        getVerifyTransactionsEvent = null;

        if (!result.isSuccess())
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_3"), result.getResponse()), true);
        }
    }

    #region VariableJsonFormat
    /// <summary>
    /// Top-level shape of the consume payload built in Forfeiture.
    /// </summary>
    [Serializable]
    struct Consumeer
    {
        public int resCode;
        public DummyConsumeData[] results;
    }


    /// <summary>
    /// One consume result entry. Forfeiture fills exactly one.
    /// </summary>
    [Serializable]
    struct DummyConsumeData
    {
        public long transactionId;
        public int result;
        public string itemId;
        public string productId;
        public int itemAmt;
        public string rewardFlag; //reward_flag: 상품 구매에 대한 보상 지급 여부를 구분하기 위한 값 (Y: 보상 지급, N: 보상 미지급)
    }
    #endregion
}
