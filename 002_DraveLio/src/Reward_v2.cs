/*
 * Lobby reward screen that shows match rewards (victory and attend), the free reward cooldown and
 * the premium booster state, and opens popups for claiming or buying. UpdateUI refreshes all three
 * areas. The free reward and booster areas each own one timer coroutine; a timer is stopped before
 * a new one starts and again in OnDestroy, and each timer calls back into a refresh when its
 * period ends. Match rewards switch between the user's own data and ranked 2v2 data through the
 * selector on a runtime-created VictoryRewardStatus. A stored bool under
 * PremiumBooster.IsExtendPopupShown limits the booster extend popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Reward_v2 : SceneUIRoot
{
    public const int GRADE_MAX = 3;

    #region Match Reward

    [Header("Victory Reward")]
    [SerializeField]
    private VictoryRewardStatus statusPrefab;
    [SerializeField]
    private GameObject statusRoot;

    private VictoryRewardStatus victoryRewardStatus;
    /// <summary>
    /// True when the match area shows ranked 2v2 data instead of the user's own; it is forced back
    /// to false whenever 2v2 data is unavailable.
    /// </summary>
    private bool showRankedTwoVsTwo;

    #endregion



    #region Free Reward

    [Header("Free Reward")]
    [SerializeField]
    private GameObject freeActiveGroup;
    [SerializeField]
    private GameObject freeDeactiveGroup;
    [SerializeField]
    private UILabel freeRemainTimeLabel;
    [SerializeField]
    private GameObject freeRewardActiveEffect;

    /// <summary>
    /// Handle of the running FreeRemainTimer, kept so it can be stopped before a restart or on
    /// destroy.
    /// </summary>
    private UnityEngine.Coroutine freeRewardTimerProc = null;

    #endregion



    #region Attend Reward

    [Header("Attend Reward")]
    [SerializeField]
    private VictoryRewardIcon attendRewardIcon;
    [SerializeField]
    private UILabel attendRewardValueLabel;
    [SerializeField]
    private UILabel attendRewardCounterLabel;

    #endregion



    #region Booster

    [Header("Booster")]
    [SerializeField]
    private GameObject boosterDisableGroup;
    [SerializeField]
    private GameObject boosterExpGroup;
    [SerializeField]
    private GameObject boosterNotExpGroup;
    [SerializeField]
    private UILabel boosterExpRemainLabel;
    [SerializeField]
    private UILabel boosterNotExpRemainLabel;
    [SerializeField]
    private UILabel boosterRatioLabel;
    [SerializeField]
    private UILabel boosterTooptipLabel;

    /// <summary>
    /// Handle of the running BoosterTimeAsync, with the same stop-before-restart rule as the free
    /// reward timer.
    /// </summary>
    private UnityEngine.Coroutine boosterTimerProc = null;

    #endregion



    protected override IEnumerator Start()
    {
        freeActiveGroup.SetActive(false);
        yield return null;

        // The status widget is created here under statusRoot with its local transform reset. It
        // must exist before UpdateUI, because UpdateMatchRewardUI dereferences
        // victoryRewardStatus.
        victoryRewardStatus = Instantiate<VictoryRewardStatus>(statusPrefab);
        victoryRewardStatus.transform.parent = statusRoot.transform;
        victoryRewardStatus.transform.localPosition = Vector3.zero;
        victoryRewardStatus.transform.localScale = Vector3.one;
        // A refresh raised by the widget re-runs only the match reward part.
        victoryRewardStatus.RewardsRefreshed += UpdateMatchRewardUI;
        yield return null;

        UpdateUI();
        CheckRemainTransactions();

        yield return StartCoroutine(base.Start());

        // The extend popup needs three things: an active booster term, the flag not yet set, and
        // an expiry within 86400 of the current server time. Setting the flag keeps it from
        // reappearing until OnDestroy clears the flag.
        if (MainSystem.user.IsTermActivated(NMPremium.SKill_Booster_Token) && !DraveLioDK.GetBool("PremiumBooster.IsExtendPopupShown"))
        {
            if (MainSystem.user.GetTermExpireTime(NMPremium.SKill_Booster_Token) - TimerManager.currServerTime <= 86400)
            {
                var _extendPopup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.DisplayBoosterExtendPopup>();
                _extendPopup.UpdateUI(NMPremium.SKill_Booster_Token);

                DraveLioDK.SetBool("PremiumBooster.IsExtendPopupShown", true);
            }
        }
    }

    public void OnApplicationPause(bool pause)
    {
    }

    public void CheckRemainTransactions()
    {
        if (MainSystem.IAP.IsEnable)
        {
            // UpdateUI is handed over as the callback for pending purchase transactions.
            MainSystem.IAP.GetNotApplyTransactions(UpdateUI);
        }
    }

    protected override void OnDestroy()
    {
        if (freeRewardTimerProc != null)
        {
            base.StopCoroutine(freeRewardTimerProc);
            freeRewardTimerProc = null;
        }

        if (boosterTimerProc != null)
        {
            base.StopCoroutine(boosterTimerProc);
            boosterTimerProc = null;
        }

        base.OnDestroy();

        if (MainSystem.IAP.IsEnable)
        {
            // The same call is made with a null callback in place of UpdateUI.
            MainSystem.IAP.GetNotApplyTransactions(null);
        }

        // The shown flag is cleared only when more than 86400 remains on the term, so after an
        // extension the popup can show again in the next expiry window. A term still inside the
        // window keeps the flag set.
        if (MainSystem.user.IsTermActivated(NMPremium.SKill_Booster_Token) &&
            MainSystem.user.GetTermExpireTime(NMPremium.SKill_Booster_Token) - TimerManager.currServerTime > 86400)
        {
            DraveLioDK.SetBool("PremiumBooster.IsExtendPopupShown", false);
        }
    }

    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        // Going back moves the global menu to the lobby instead of loading a level.
        MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);

        yield return null;
    }

    public override void Fadein()
    {
        base.Fadein();

        // 메뉴 숨기기
        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
    }

    public void UpdateUI()
    {
        UpdateMatchRewardUI();
        UpdateFreeRewardUI();
        UpdateBoosterUI();
    }



    #region Match Reward

    /// <summary>
    /// Callback given to the mode selector; it does nothing when the selection is unchanged.
    /// </summary>
    private void SelectRewardMode(bool twoVsTwo)
    {
        if (showRankedTwoVsTwo != twoVsTwo)
        {
            showRankedTwoVsTwo = twoVsTwo;
            UpdateMatchRewardUI();
        }
    }

    private void UpdateMatchRewardUI()
    {
        // Ranked data is used only while RankedOn, and 2v2 is selectable only when both the
        // victory and attend rewards exist. The &= clears a 2v2 selection that is no longer
        // available.
        UserRewardData rankedData = TeamPlay.RankedOn ? TeamPlay.DailyRewards2v2 : null;
        bool twoVsTwo = rankedData?.victoryReward != null && rankedData?.attendReward != null;
        showRankedTwoVsTwo &= twoVsTwo;

        victoryRewardStatus.UpdateModeSelector(twoVsTwo, showRankedTwoVsTwo, SelectRewardMode);

        UserRewardData rewardData = showRankedTwoVsTwo ? rankedData : MainSystem.user.RewardData;
        if (rewardData?.victoryReward != null)
        {
            int darkTeam = TeamType.Dark.ToInt();
            int lightTeam = TeamType.Light.ToInt();
            // Each team's tier comes from the ladder in 2v2 mode and from the user's own tiers
            // otherwise.
            int darkTier = showRankedTwoVsTwo ? TeamPlay.LadderTier(darkTeam) : MainSystem.user.GetTier(darkTeam);
            int lightTier = showRankedTwoVsTwo ? TeamPlay.LadderTier(lightTeam) : MainSystem.user.GetTier(lightTeam);
            victoryRewardStatus.UpdateUI(rewardData.victoryReward, darkTier, lightTier);
        }

        // This call runs even when rewardData is null, so the attend counter can fall back to "-".
        UpdateAttendRewardUI(rewardData?.attendReward);
    }

    #endregion



    #region Free Reward

    /// <summary>
    /// 무료 보상 얻기 UI 업데이트
    /// </summary>
    public void UpdateFreeRewardUI()
    {
        // Zero or negative left time means the free reward can be claimed. Missing reward data
        // returns 0, so it also counts as claimable.
        long leftTime = CalcFreeRewardLeftTime();
        bool isActive = leftTime <= 0;

        freeActiveGroup.SetActive(isActive);
        freeDeactiveGroup.SetActive(!isActive);
        freeRewardActiveEffect.SetActive(isActive);

        // The previous timer is stopped first, so at most one FreeRemainTimer runs.
        if (freeRewardTimerProc != null)
        {
            base.StopCoroutine(freeRewardTimerProc);
            freeRewardTimerProc = null;
        }

        if (!isActive)
        {
            freeRewardTimerProc = base.StartCoroutine(FreeRemainTimer());
        }
    }

    IEnumerator FreeRemainTimer()
    {
        while (true)
        {
            // The +3 shifts both the shown time and the exit point. With 60 left the label shows
            // 63. At -2 the value is 1 and the loop continues; at -4 it is -1 and the loop ends.
            long leftTime = CalcFreeRewardLeftTime() + 3;
            if (leftTime < 0)
                break;

            // 00:00:00 형태로 표시
            freeRemainTimeLabel.text = string.Format(StringTable.Get("REWARD_FREE_COOLTIME"), TimeUtil.GetTimeText(leftTime));
            yield return null;
        }

        // The handle is cleared before UpdateFreeRewardUI runs; that call then finds leftTime at
        // or below 0 and shows the active group.
        if (freeRewardTimerProc != null)
        {
            base.StopCoroutine(freeRewardTimerProc);
            freeRewardTimerProc = null;
        }

        UpdateFreeRewardUI();
    }

    public static long CalcFreeRewardLeftTime()
    {
        if (MainSystem.user.RewardData == null)
            return 0L;

        return MainSystem.user.RewardData.freeReward.possibleTime - TimerManager.currServerTime;
    }

    #endregion



    #region Attend Reward

    /// <summary>
    /// 참가 보상 UI 업데이트
    /// </summary>
    /// <param name="reward"></param>
    private void UpdateAttendRewardUI(UserRewardData.AttendReward reward)
    {
        // On null only the counter is reset; the icon and value labels keep what they last showed.
        if (reward == null)
        {
            attendRewardCounterLabel.text = "-";
            return;
        }

        // The reward is looked up by attend tier and current faction. If none is found, no label
        // changes.
        RewardData.BattleDefeat rewardData = GameBridge.GetRewardBattleDefeat(reward.tier, MainSystem.user.CurrentFactionId);
        if (rewardData != null)
        {
            attendRewardIcon.UpdateUI(rewardData.ITEM_TYPE, rewardData.ITEM_VALUE, rewardData.ITEM_COUNT);
            attendRewardValueLabel.text = string.Format("x{0}", rewardData.ITEM_COUNT);

            RewardData.Config config = GameBridge.GetRewardConfig();
            // The step is capped at the configured maximum, e.g. step 7 with max 5 shows "5/5".
            attendRewardCounterLabel.text = string.Format("{0}/{1}", Mathf.Min(reward.step, config.REWARD_DEFEAT_COUNT_MAX), config.REWARD_DEFEAT_COUNT_MAX);
        }
    }

    #endregion



    #region Booster

    /// <summary>
    /// 지속성 아이템 UI 업데이트
    /// </summary>
    private void UpdateBoosterUI()
    {
        bool isActivate = MainSystem.user.IsTermActivated(NMPremium.SKill_Booster_Token);
        long leftTime = MainSystem.user.GetTermLeftTime(NMPremium.SKill_Booster_Token);

        if (boosterTimerProc != null)
        {
            base.StopCoroutine(boosterTimerProc);
            boosterTimerProc = null;
        }

        if (isActivate)
        {
            boosterDisableGroup.SetActive(false);

            // 유료 기간권이 남은 시간이 연장 최대 시간을 넘으면 연장 금지
            if (leftTime > GameBridge.Setting.PREMIUM_EXTEND_MAX * 3600)
            {
                boosterExpGroup.SetActive(false);
                boosterNotExpGroup.SetActive(true);
            }
            else
            {
                boosterExpGroup.SetActive(true);
                boosterNotExpGroup.SetActive(false);
            }

            // The timer receives the term's expiry time and keeps the remaining-time label
            // running.
            boosterTimerProc = StartCoroutine(BoosterTimeAsync(MainSystem.user.GetTermExpireTime(NMPremium.SKill_Booster_Token)));
        }
        else
        {
            boosterDisableGroup.SetActive(true);
            boosterExpGroup.SetActive(false);
            boosterNotExpGroup.SetActive(false);
        }

        var config = GameBridge.GetRewardConfig();
        // PREMIUM_BOOST_1 is a multiplier turned into a bonus percent: 1.5 gives 150 - 100, shown
        // as "+ 50%". The cast truncates, so 1.234 gives 23.
        int percent = (int)(config.PREMIUM_BOOST_1 * 100f) - 100;
        boosterRatioLabel.text = string.Format("+ {0}%", percent);
        boosterTooptipLabel.text = string.Format(
            StringTable.Get("REWARD_PREMIUM_GUIDE_1"),
            StringTable.GetNumber("G", config.PREMIUM_BOOST_1));
    }

    IEnumerator BoosterTimeAsync(LeftTimer _timer)
    {
        // The do/while form writes the label on the first frame, before any completion check.
        do
        {
            if( MainSystem.user.GetTermLeftTime(NMPremium.SKill_Booster_Token) > GameBridge.Setting.PREMIUM_EXTEND_MAX * 3600)
            {
                boosterNotExpRemainLabel.text = _timer.LeftTimeText;
            }
            else
            {
                // 연장 가능 시간 아래로 떨어지면 UI 전환 필요
                boosterExpRemainLabel.text = _timer.LeftTimeText;
                // Once left time reaches the threshold while the extendable group is still hidden,
                // the loop exits so UpdateUI can switch the layout.
                if (!boosterExpGroup.activeSelf)
                    break;
            }
            

            yield return null;
        }
        while (!_timer.IsComplete);

        // Runs after completion or a threshold switch. A term that has ended then shows the
        // disabled group, and the match and free areas are refreshed too.
        UpdateUI();
    }

    #endregion



    public void ShowRewardEffect(WWWResponse.RewardValue _rewardValue, WWWResponse.Reward _rewardItem)
    {
        StartCoroutine(ShowRewardEffectAsync(_rewardValue, _rewardItem));
    }

    private IEnumerator ShowRewardEffectAsync(WWWResponse.RewardValue _rewardValue, WWWResponse.Reward _rewardItem )
    {
        // The back button stays locked while the reward popup is built and open, and is released
        // when the using block exits.
        using (BackButtonScope.Lock())
        {
            List<CustomRewardCard> _cards = new List<CustomRewardCard>();

            int _goodsId = 0;
            // Only pack rewards pass their item value as the goods id; other types pass 0.
            if (_rewardValue.reward_item_type == (int)NMItemType.Pack)
            {//팩보상 획득이면
                _goodsId = (int)_rewardValue.reward_item_value;
            }

            if (_rewardItem.card_list != null && _rewardItem.card_list.Length > 0)
            {
                for (int i = 0; i < _rewardItem.card_list.Length; ++i)
                {
                    _cards.Add(new CustomRewardCard(_rewardItem.card_list[i].card_id, _rewardItem.card_list[i].added_cnt, 0));
                }
            }

            OpenPopup op = OpenPopup.Show(_goodsId,
                new CustomRewardCardPack(_rewardItem.added_gold, _rewardItem.added_cash, _rewardItem.added_mileage, 0, 0, _cards),
                ProductEnum.Pack);

            // Polls each frame until the popup reports closed, so the lock is held the whole time.
            while (op.IsClosed == false)
            {
                yield return null;
            }
        }
    }

    #region Button onClick

    public void OnClick_RecvFreeReward()
    {
        MainSystem.ui.main.Popup.CreatePopup<FreeRewardPopup>();
    }

    public void OnClick_BuyBooster()
    {
        // An active term opens the extend popup; otherwise the normal purchase popup opens.
        if (MainSystem.user.IsTermActivated(NMPremium.SKill_Booster_Token))
        {
            var _popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.DisplayBoosterExtendPopup>();
            _popup.UpdateUI(NMPremium.General_Booster_Token);
        }
        else
        {
            var _popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.DisplayBoosterNormalPopup>();
            _popup.UpdateUI();
        }
    }

    public void OnClick_LimitBooster()
    {
        //구매가 불가능한 경우 문구 노출
        MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("PACKSLOT_PREMIUM_MSG_EXTEND_ALERT_2"), TimeUtil.GetTimeText(GameBridge.Setting.PREMIUM_EXTEND_MAX * 3600));
    }

    #endregion
}
