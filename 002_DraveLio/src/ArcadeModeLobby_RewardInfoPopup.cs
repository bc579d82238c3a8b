/*
 * Shows a reward preview popup for one arcade mode entry and lets the player start that entry for
 * free or for a price. UpdateUI must run first: it stores the id, paid type and callbacks, looks
 * up the mode data, and fills the titles, start buttons, cost and the min/max reward rows from the
 * reward list for the player's tier. The start handlers check the player's funds, then
 * RequestStartMode checks the server-time window and sends the start request. On success its
 * callback syncs balances, calls startCallback and logs the cost. A start click that passes the
 * funds check closes the popup at once, and closing fires closeCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeModeLobby_RewardInfoPopup : BasePopup
{
    [SerializeField]
    private UILabel     titleLabel; // 타이틀 텍스트
    [SerializeField]
    private UILabel     productTitleLabel; // 타이틀 텍스트
    [SerializeField]
    private UISprite    maxRewardImg; // 대표 보상 이미지
    [SerializeField]
    private UISprite    maxRewardBG; // 대표 보상 테두리
    [SerializeField]
    private UISprite    minRewardImg; // 최소 보상 이미지
    [SerializeField]
    private UISprite    minRewardBG; // 최소 보상 테두리
    [SerializeField]
    private GameObject  minReward_None; // 최소 보상 없음
    [SerializeField]
    private UITable     tableMin;
    [SerializeField]
    private GameObject[] minRewardGroup;
    [SerializeField]
    private UILabel[]   minRewardLabel;
    [SerializeField]
    private UITable     tableMax;
    [SerializeField]
    private GameObject[] maxRewardGroup;
    [SerializeField]
    private UILabel[]   maxRewardLabel;
    [SerializeField]
    private GameObject  freeStartBtn; // 무료 시작 버튼
    [SerializeField]
    private GameObject  paidStartBtn; // 유료 시작 버튼
    [SerializeField]
    private UISprite    imgCostType; // 비용 타입
    [SerializeField]
    private UILabel     labelCostValue; // 비용 값

    /// <summary>
    /// Stays -1 until UpdateUI sets it; RequestStartMode and the start log reuse it to name the
    /// entry.
    /// </summary>
    private int   uniqueId            = -1;
    private Arcade.PaidType paidType = Arcade.PaidType.None;
    /// <summary>
    /// Null until UpdateUI runs, yet onClick_Start_Paid and IsStartableMode read it, so UpdateUI
    /// must be called before any button is usable.
    /// </summary>
    private ArcadeData.ModeData modeData = null;
    private System.Action<Arcade.PaidType> startCallback = null;
    private System.Action closeCallback = null;
    /// <summary>
    /// Min reward border color when there is no min reward.
    /// </summary>
    private Color NoneColor = new Color (0.314f, 0.318f, 0.322f);//회색
    /// <summary>
    /// Min reward border color when the min pack holds base cards.
    /// </summary>
    private Color OneColor =  new Color (0.24f, 0.3f, 0.35f); //파랑

    public void UpdateUI(int _uniqueId, Arcade.PaidType _paidType, System.Action<Arcade.PaidType> _startCallback, System.Action _closeCallback = null)
    {
        uniqueId    = _uniqueId;
        paidType    = _paidType;

        this.startCallback = _startCallback;
        this.closeCallback  = _closeCallback;

        modeData            = MainSystem.user.arcade.GetModeData(uniqueId);

        int modeId          = modeData.modeId;
        long endTime         = modeData.endTime;

        // Price type and price count come from this object, chosen by the mode's challengeComplete
        // state.
        ArcadeModeSuccessFailCheck checkArcade  = GameBridge.GetArcadeModeSuccessFailCheck(modeData.challengeComplete);

        //DESC 아케이드 타이틀 FG에서 변경 : 노말 : ARCADE_NORMAL_TITLE,  챌린지 : ARCADE_CHALLENGE_TITLE

        productTitleLabel.text = _paidType == Arcade.PaidType.Free ? StringTable.Get("ARCADE_NORMAL_TITLE") : StringTable.Get("ARCADE_CHALLENGE_TITLE");
        // The window title copies the product title that was just chosen.
        titleLabel.text = productTitleLabel.text;
        
        // Only Free and Paid are handled; any other value leaves the buttons and reward sprites as
        // they were.
        switch (paidType) {
            case Arcade.PaidType.Free:
                {
                    freeStartBtn.SetActive(true);
                    paidStartBtn.SetActive(false);

                    maxRewardImg.spriteName = "arcademode_normal_max";
                    minRewardImg.spriteName = "arcademode_normal_min";
                }
                break;
            case Arcade.PaidType.Paid:
                {
                    freeStartBtn.SetActive(false);
                    paidStartBtn.SetActive(true);

                    // Built from the price type, so type 1 gives "Price_Type_1".
                    imgCostType.spriteName  = string.Format("Price_Type_{0}", checkArcade.PLAY_PRICE_TYPE);
                    labelCostValue.text     = StringTable.GetNumber("N0", checkArcade.PLAY_PRICE_COUNT);

                    // Mode id 207 has its own challenge sprites; every other paid mode shares one
                    // pair.
                    if (modeId == 207) {
                        maxRewardImg.spriteName = "ARCADE_CHALLENGE_MAX_207";
                        minRewardImg.spriteName = "ARCADE_CHALLENGE_MIN_207";
                    }
                    else {
                        maxRewardImg.spriteName = "arcademode_challenge_max";
                        minRewardImg.spriteName = "arcademode_challenge_min";
                    }
                }
                break;
        }

        #region Reward Data
        // Integer division, so a high tier of 1250 gives tier 12.
        int     maxTier     = MainSystem.user.CurrentHighTier / 100;
        
        // Every type other than Free reads the challenge reward table.
        List<ArcedeModeReward> rewardList = GameBridge.GetArcadeModeRewardList((paidType != Arcade.PaidType.Free) ? modeData.challengeReward : modeData.normalReward, maxTier);
        if (rewardList != null && 0 < rewardList.Count) {
            // The first entry is shown as the min reward and the last as the max; with a single
            // entry both rows show the same reward.
            ArcedeModeReward min    = rewardList[0];
            ArcedeModeReward max    = rewardList[rewardList.Count - 1];

            PackProperty     pack   = null;

            // rare pack은 모드별 min, max에 의해 내용물이 결정됨. (카드 개수는 유저 최고 팩의 기준으로 변경) CommonPacks의 min과 max를 참고하면 됨.
            #region Reward_Min
            if(min.REWARD_COUNT <= 0) {
                // A REWARD_COUNT of zero or less shows the "none" marker, hides the min table and
                // grays the border.
                minReward_None.SetActive(true);
                this.tableMin.gameObject.SetActive(false);
                minRewardBG.color = NoneColor;
            }
            else {
				// Stays black unless the pack has base cards.
				Color minRareColor = Color.black;

                minReward_None.SetActive(false);
                this.tableMin.gameObject.SetActive(true);

                pack        = GameBridge.GetPack(min.REWARD_VALUE, true);
                
                // Slot 0 holds the base card count with the grade 1 icon in white, so a
                // CARD_AMOUNT of 5 reads "x 5".
                if (0 < pack.CARD_AMOUNT) {
                    minRewardGroup[0].SetActive(true);
                    UISprite iconSprite = minRewardGroup[0].GetComponent<UISprite>();
                    iconSprite.spriteName = StringTable.GetGradeIconSprite(1);
                    iconSprite.color = Color.white;                    
                    minRewardLabel[0].text = string.Format("x {0}", pack.CARD_AMOUNT);

                    minRareColor = OneColor;
                }
                else {
                    minRewardGroup[0].SetActive(false);
                }

                //해당 구간은 매 팩의 고정으로 나오는 등급이 변경되는 부분임. (해당 등급에 대한 컬러는 StringTable.cs로 결정나므로 오차가 없어야함)
                for (int i = 0; i < maxRewardGroup.Length - 1; i++) {
                    // Loop index i fills slot i + 1, one slot per fixed card grade entry of the
                    // pack.
                    UpdateRareRewardData(minRewardGroup, minRewardLabel, pack, i);
                }

                minRewardBG.color = minRareColor;
            }

            // Lays the min table out again after its slots were turned on or off.
            tableMin.Reposition();

            #endregion

            #region Reward_Max
            // The max row has no "none" case and never changes its border color.
            pack        = GameBridge.GetPack(max.REWARD_VALUE, true);

            if (0 < pack.CARD_AMOUNT) {
                maxRewardGroup[0].SetActive(true);
                UISprite iconSprite = maxRewardGroup[0].GetComponent<UISprite>();
                iconSprite.spriteName = StringTable.GetGradeIconSprite(1);
                iconSprite.color = Color.white;  
                maxRewardLabel[0].text = string.Format("x {0}", pack.CARD_AMOUNT);
            }
            else {
                maxRewardGroup[0].SetActive(false);
            }

            //해당 구간은 매 팩의 고정으로 나오는 등급이 변경되는 부분임. (해당 등급에 대한 컬러는 StringTable.cs로 결정나므로 오차가 없어야함)
            for (int i = 0; i < maxRewardGroup.Length - 1; i++) {
                UpdateRareRewardData(maxRewardGroup, maxRewardLabel, pack, i);
            }

            #endregion
        }
        // Runs even when the reward list is empty or null.
        tableMax.Reposition();
        #endregion
    }

    /// <summary>
    /// Fills one fixed-grade slot. Slot 0 belongs to the base cards, so the grade entry at index
    /// lands in slot index + 1. A grade above zero shows that grade's icon in its config color with
    /// its amount, e.g. grade 3 with amount 2 reads "x 2". A grade of zero hides the slot. Both
    /// arrays need at least index + 2 entries.
    /// </summary>
    public void UpdateRareRewardData(GameObject[] arrayTogle, UILabel[] arrayLable, PackProperty packProp, int index) {
        if (packProp.GetFixCardGrade(index) > 0) {
            arrayTogle[index + 1].SetActive(true);
            UISprite sprite             = arrayTogle[index + 1].GetComponent<UISprite>();
            sprite.spriteName           = StringTable.GetGradeIconSprite(packProp.GetFixCardGrade(index));
            sprite.color                = MainSystem.config.GetGradeColor(packProp.GetFixCardGrade(index)).Basic;
            arrayLable[index + 1].text  = string.Format("x {0}", packProp.GetFixCardAmount(index));
        }
        else {
            arrayTogle[index + 1].SetActive(false);
        }
    }
    
    /// <summary>
    /// Every close path, start clicks included, runs closeCallback before the base close.
    /// </summary>
    public override bool Close()
    {
        if (closeCallback != null)
        {
            closeCallback();
        }

        return base.Close();
    }

    public void onClick_Start_Paid()
    {
        ArcadeModeSuccessFailCheck checkArcade  = GameBridge.GetArcadeModeSuccessFailCheck(modeData.challengeComplete);

        // Type 1 is checked against Gold and type 2 against Cash; other types skip the check.
        // Short funds open the matching charge popup and return without starting or closing.
        if(checkArcade.PLAY_PRICE_TYPE == 1) {
            if(MainSystem.user.Gold < checkArcade.PLAY_PRICE_COUNT) {
                ShopUI.ChargePopup.Show(ProductPriceEnum.Gold, null);
                return;
            }
        } else if(checkArcade.PLAY_PRICE_TYPE == 2) {
            if(MainSystem.user.Cash < checkArcade.PLAY_PRICE_COUNT) {
                ShopUI.ChargePopup.Show(ProductPriceEnum.Cash, null);
                return;
            }
        }

        // The popup closes right after the request is sent, without waiting for the response.
        RequestStartMode(Arcade.PaidType.Paid);
        
        Close();
    }
    public void onClick_Start_Free()
    {
        RequestStartMode(Arcade.PaidType.Free);
        
        Close();
    }

    public void onClick_Close()
    {
        Close();
    }

    private void RequestStartMode(Arcade.PaidType _paidType)
    {
        // Outside the mode's time window nothing is sent, but the caller still closes the popup.
        if (IsStartableMode() == false)
            return;

        // Balances from before the request are kept for the start log.
        long		beforeGold	= MainSystem.user.Gold;
		long		beforeCash	= MainSystem.user.Cash;

        WWWHelper.RequestArcadeStart(uniqueId, _paidType == Arcade.PaidType.Paid, delegate (WWWResponse.ArcadeStart _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                // Local balances are replaced with the values the server returns.
                MainSystem.user.Gold        = _response.balance_gold;
                MainSystem.user.Cash        = _response.balance_cash;
                MainSystem.user.Mileage     = _response.balance_mileage;

                if (startCallback != null)
                    startCallback(_paidType);

				// The price is looked up again from the current mode data for the log.
				ArcadeModeSuccessFailCheck checkArcade  = GameBridge.GetArcadeModeSuccessFailCheck(MainSystem.user.arcade.GetModeData(uniqueId).challengeComplete);
				
				// The cost is logged as gold or as cash according to the price type, and as zero
				// for the other currency.
				NMLogSender.ArcadeChallenge(uniqueId, beforeGold, checkArcade.PLAY_PRICE_TYPE == 1 ? checkArcade.PLAY_PRICE_COUNT : 0, _response.balance_gold,
                            beforeCash, checkArcade.PLAY_PRICE_TYPE == 2 ? checkArcade.PLAY_PRICE_COUNT : 0, _response.balance_cash);
				
                return true;
            }

            return false;
        });
    }
    private bool IsStartableMode()
    {
        long startTime       = modeData.startTime;
        long endTime         = modeData.endTime;

		// Both ends of the window count as open.
		if ( startTime <= TimerManager.currServerTime && TimerManager.currServerTime <= endTime ) {
			return true; 
		}
        else {
			return false;
		}
	}
}
