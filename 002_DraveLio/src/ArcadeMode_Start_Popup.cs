/*
 * Shows what it costs to enter an arcade mode, then starts that mode as a paid or free run.
 * UpdateUI must run first, because it looks up the mode data that the click handlers read without
 * checking for null. Each button opens a reward-info popup whose callback is StartMode. StartMode
 * records a new state entry, clears the deck-check flag, fires the caller's callback and closes
 * the popup.
 */
using UnityEngine;

public class ArcadeMode_Start_Popup : BasePopup
{
    [SerializeField] private UISprite imgCostType = default;
    [SerializeField] private UILabel labelCostValue = default;

    private ArcadeData.ModeData modeData = null;
    private System.Action callbackSuccess = null;

    public override bool Close()
    {
        return base.Close();
    }

    public void UpdateUI(int _uniqueId, System.Action _callbackSuccess)
    {
        callbackSuccess = _callbackSuccess;
        //아케이드 모드 정보 얻기.
        modeData = MainSystem.user.arcade.GetModeData(_uniqueId);
        if (modeData != null)
        {
            //참가 비용 정보 얻기
            ArcadeModeSuccessFailCheck scheduleProperty = GameBridge.GetArcadeModeSuccessFailCheck(modeData.challengeComplete);
            // The sprite name is built from the price type; for example, type 2 gives
            // "Price_Type_2".
            imgCostType.spriteName = string.Format("Price_Type_{0}", scheduleProperty.PLAY_PRICE_TYPE);
            labelCostValue.text = StringTable.GetNumber("N0", scheduleProperty.PLAY_PRICE_COUNT);
        }
        else
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("HELP ME!"));
            // If the mode is not found, an alert is shown and the popup closes, leaving modeData
            // null.
            Close();
        }
    }

    public void onClick_Paid()
    {
        // When 600 or fewer server-time units remain before endTime, the player must confirm a
        // YES/NO alert, and StartPaidMode runs only from its callback.
        if(modeData.endTime - TimerManager.currServerTime <= 600)
        {
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, StringTable.Get("ARCADE_MSG_TIME_END_ALERT"), true, 
                () => { StartPaidMode(); });
        }
        else
        {
            StartPaidMode();
        }
    }

    private void StartPaidMode()
    {
        MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_RewardInfoPopup>()
                    .UpdateUI(modeData.uniqueId, Arcade.PaidType.Paid, StartMode);
    }

    public void onClick_Free()
    {        
        MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_RewardInfoPopup>()
                    .UpdateUI(modeData.uniqueId, Arcade.PaidType.Free, StartMode);
    }

    public void onClick_Close()
    {
        Close();
    }

    private void StartMode(Arcade.PaidType _paidType)
    {
        ArcadeData.StateData data = new ArcadeData.StateData();
        data.uniqueId = modeData.uniqueId;
        data.modeId = modeData.modeId;
        // Paid runs are stored as 1 and free runs as 0.
        data.isChallenge.Value = _paidType == Arcade.PaidType.Paid ? 1 : 0;
        // Integer division drops the last two digits; for example, tier 1234 is stored as 12.
        data.userTier.Value = MainSystem.user.CurrentTier / 100;        //덱 검사 무시 티어.

        MainSystem.user.arcade.stateDatas.Add(data);
        
        // The flag is cleared before the callback runs, so code reached from the callback sees it
        // as false.
        DraveLioDK.SetBool("TotalWar.CheckDeck", false);

        callbackSuccess?.Invoke();
        
        Close();
    }
}
