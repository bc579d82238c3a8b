/*
 * Victory reward board UI. VictoryRewardStatus builds a scrollable row of cards from the dark-team
 * reward list for the group and tier, adds a tail card for the board count, and scrolls to the
 * current step. A countdown run through MainSystem ticks each second until the reset time. It then
 * asks the server for fresh info, stores the new reward data, and raises RewardsRefreshed.
 * VictoryRewardIcon shows one reward's image and can alternate it with a second pack image every
 * few seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one reward's image, chosen by type. Tooltip requests and flip changes go out through the
/// public delegates.
/// </summary>
public class VictoryRewardIcon : MonoBehaviour
{
    [SerializeField] private PackImgSetting cardPackImg;
    [SerializeField] private PackImgSetting flipCardPackImg;
    [SerializeField] private UISprite oneGradeCardImg;
    [SerializeField] private UISprite singleCardImg;
    [SerializeField] private UISprite wildCardImg;
    [SerializeField] private UISprite goodsImg;
    [SerializeField] private UISprite gradeImg;
    [SerializeField] private UISprite faceImg;
    [SerializeField] private UISprite factionImg;

    [Header("Token Event")]
    [SerializeField] private GameObject tokenEventIcon;
    [SerializeField] private UISprite tokenEventImg;
    [SerializeField] private UILabel tokenEventText;

    public Action<Vector3> OnShowTooltipEvent;
    public Action OnHideTooltipEvent;
    public Action<bool> OnFlipReward;

    /// <summary>
    /// Handle of the flip loop, kept so it can be stopped before a restart and on destroy.
    /// </summary>
    Coroutine cardFlipProc = null;

    private void OnDestroy()
    {
        if (cardFlipProc != null)
        {
            StopCoroutine(cardFlipProc);
            cardFlipProc = null;
        }
    }

    public void UpdateUI(int _itemType, int _itemValue, int _itemCount)
    {
        // Every image is hidden first so a reused icon never keeps the previous reward's visuals.
        // SingleCard and unlisted types end with nothing shown.
        cardPackImg.gameObject.SetActive(false);
        flipCardPackImg.gameObject.SetActive(false);
        oneGradeCardImg.gameObject.SetActive(false);
        singleCardImg.gameObject.SetActive(false);
        wildCardImg.gameObject.SetActive(false);
        goodsImg.gameObject.SetActive(false);
        gradeImg.gameObject.SetActive(false);
        faceImg.gameObject.SetActive(false);
        factionImg.gameObject.SetActive(false);

        tokenEventIcon.SetActive(false);

        string icon = VictoryReward.GetRewardIcon(_itemType, _itemValue);

        VictoryReward.RewardType type = (VictoryReward.RewardType)_itemType;
        switch (type)
        {
            // Gold, Cash and Exp share one goods sprite, named by GetRewardIcon.
            case VictoryReward.RewardType.Gold:
            case VictoryReward.RewardType.Cash:
            case VictoryReward.RewardType.Exp:
                {
                    goodsImg.gameObject.SetActive(true);
                    goodsImg.spriteName = icon;
                }
                break;
            case VictoryReward.RewardType.CardPack:
                {
                    string effect = VictoryReward.GetRewardEffect(_itemType, _itemValue);

                    cardPackImg.gameObject.SetActive(true);
                    cardPackImg.Set(icon, effect);
                    
                    PackProperty pack = GameBridge.GetPack(_itemValue, true);
                    // A pack with token drop data also shows the current event token sprite and
                    // its explanation.
                    if (pack.TokenDropData != null)
                    {
                        tokenEventIcon.SetActive(true);
                        tokenEventText.text = pack.TokenDropData.Explain;
                        tokenEventImg.spriteName = MainSystem.user.GameEvent.Token.CurrentEvent.GetEventTokenSprite_A;
                    }
                }
                break;
            case VictoryReward.RewardType.OneGradeCard:
                {
                    oneGradeCardImg.gameObject.SetActive(true);
                    oneGradeCardImg.spriteName = icon;

                    PackProperty pack = GameBridge.GetPack(_itemValue, true);
                }
                break;
        }
    }

    public void AddFlipCardUI(int _itemType, int _itemValue)
    {
        string icon = VictoryReward.GetRewardIcon(_itemType, _itemValue);
        string effect = VictoryReward.GetRewardEffect(_itemType, _itemValue);

        // The flip image is turned on only while Set runs. It stays hidden until the loop switches
        // to it.
        flipCardPackImg.gameObject.SetActive(true);
        flipCardPackImg.Set(icon, effect);
        flipCardPackImg.gameObject.SetActive(false);

        // Any earlier loop is stopped so that only one flip loop runs per icon.
        if (cardFlipProc != null)
        {
            StopCoroutine(cardFlipProc);
            cardFlipProc = null;
        }

        cardFlipProc = StartCoroutine(FlipCardProc(3f));
    }

    /// <summary>
    /// Every flipTerm seconds the two pack images swap and the new state is reported. Since showOrg
    /// starts true, the first tick shows the flip image and reports false. The loop runs until it
    /// is stopped or the object is destroyed.
    /// </summary>
    IEnumerator FlipCardProc(float flipTerm)
    {
        bool showOrg = true;

        while (true)
        {
            yield return new WaitForSeconds(flipTerm);

            showOrg = !showOrg;
            cardPackImg.gameObject.SetActive(showOrg);
            flipCardPackImg.gameObject.SetActive(!showOrg);              

            if (OnFlipReward != null)
                OnFlipReward(showOrg);
        }
    }

    public void OnShowTooltip()
    {
        // Passes the icon's world position so the listener can place the tooltip.
        if (OnShowTooltipEvent != null)
            OnShowTooltipEvent(gameObject.transform.position);
    }

    public void OnHideTooltip()
    {
        if (OnHideTooltipEvent != null)
            OnHideTooltipEvent();
    }
}

public class VictoryRewardStatus : MonoBehaviour
{
    [SerializeField]
    private UILabel remainTimeLabel;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private BoxCollider2D titleHelp;
    [SerializeField]
    private UILabel resetCaption;
    [SerializeField]
    private UILabel finalRewardLabel;

    [SerializeField]
    private UIGrid rewardGrid;
    [SerializeField]
    private UICenterOnChild centerOnGrid;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UILabel stepLabel;
    [SerializeField]
    private VictoryRewardStatusItem rewardItemPrefab;

    [Header("ToolTip")]
    [SerializeField]
    private LadderRankingUI.CardPackTooltip tooltip;

    /// <summary>
    /// Extra card after the step rewards; it also receives the countdown every second.
    /// </summary>
    private VictoryRewardStatusItem tailItem;
    /// <summary>
    /// Created on the first call that has available true, and only if all four header widgets are
    /// assigned.
    /// </summary>
    private RankedRewardSelector modeSelector;

    /// <summary>
    /// Server timestamp of the next reset. 0 means none is known yet.
    /// </summary>
    private long resetAt;
    /// <summary>
    /// True while a refresh request is pending; it stops a new countdown from starting.
    /// </summary>
    private bool refreshingRewards;
    private TordeVia.SWCoroutine remainTimerProc;

    public event System.Action RewardsRefreshed;

    void Start()
    {
        ResetTooltip();
    }

    void LateUpdate()
    {
        // While a selector exists, its layout is refreshed each frame after the regular updates.
        modeSelector?.UpdateLayout();
    }

    public void UpdateModeSelector(bool available, bool twoVsTwo, System.Action<bool> selectMode)
    {
        if (modeSelector == null && available &&
            titleLabel != null && titleHelp != null && resetCaption != null && remainTimeLabel != null)
        {
            modeSelector = new RankedRewardSelector(transform, titleLabel, titleHelp, resetCaption, remainTimeLabel, selectMode);
        }
        // Once the selector exists, Show runs on every call, including those with available false.
        modeSelector?.Show(available, twoVsTwo);
    }

    public void UpdateUI(UserRewardData.VictoryReward reward, int darkTier, int lightTier)
    {
        ResetTooltip();

        // Scroll motion and centring stop before the rebuild so they do not act on a half-built
        // grid.
        scrollView.DisableSpring();
        scrollView.currentMomentum = Vector3.zero;
        centerOnGrid.enabled = false;

        int groupId = reward.groupId;
        int step = reward.step;
        int startCount = reward.count;
        int maxStartCount = (int)GameBridge.GetRewardConfig().REWARD_BOARD_COUNT_MAX;
        // The board count is clamped to the configured maximum; e.g. count 5 with max 3 gives 3.
        startCount = Math.Min(startCount, maxStartCount);

        // The step label shows the group id's thousands part; e.g. 12003 shows 12.
        stepLabel.text = string.Format("{0}", groupId / 1000);

        // Tiers are divided by 100 to form the lookup key; e.g. 1250 gives 12. The dark list sets
        // the card count, and the light list gives the alternate pack at the same index.
        List<RewardData.BattleGacha> darkRewardList = GameBridge.GetRewardBattleGacha(groupId, TeamType.Dark.ToInt(), darkTier / 100);
        List<RewardData.BattleGacha> lightRewardList = GameBridge.GetRewardBattleGacha(groupId, TeamType.Light.ToInt(), lightTier / 100);

        // The wins left in this board plus 3 for each board count still below the maximum. E.g. 10
        // rewards, step 4, count 1 and max 3 give 6 + 2*3 = 12.
        int remainVictory = darkRewardList.Count - step;

        for (int i = (startCount + 1); i <= maxStartCount; i++)
        {
            remainVictory += 3;
        }
        if (remainVictory > 0)
        {
            string remainText = finalRewardLabel.text = string.Format(StringTable.Get("REWARD_REMAIN_VICTORY_COUNT"), remainVictory);
            finalRewardLabel.gameObject.SetActive(true);
        }
        else
        {
            finalRewardLabel.gameObject.SetActive(false);
        }

        // Old cards are removed before the new ones are created under the grid.
        rewardGrid.RemoveAllChild();

        VictoryRewardStatusItem item = null;
        Transform firstItemTransform = null;
        for (int i = 0; i < darkRewardList.Count; i++)
        {
            item = Instantiate(rewardItemPrefab);
            item.transform.parent = rewardGrid.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            item.OnShowTooltipEvent = OnShowTooltip;
            item.OnHideTooltipEvent = OnHideTooltip;

            RewardData.BattleGacha rewardData = darkRewardList[i];
            // Flags: current when the index equals step, done when the index is below step, last
            // for the final entry.
            item.UpdateUI((int)rewardData.ITEM_TYPE, (int)rewardData.ITEM_VALUE, (int)rewardData.ITEM_COUNT, (int)rewardData.STEP, (step == i), (step > i), (i == (darkRewardList.Count - 1)));

            // 카드팩 송출 종류 다를 때 애니메이션 추가
            if ((int)rewardData.ITEM_TYPE == (int)VictoryReward.RewardType.CardPack)
            {
                // The light list is read at the same index, so it needs an entry for every index
                // where the dark list has a CardPack.
                item.AddFlipCardUI((int)lightRewardList[i].ITEM_TYPE, (int)lightRewardList[i].ITEM_VALUE, (int)lightRewardList[i].ITEM_COUNT);
            }

            // A scroll target is picked only when step is above 1; otherwise the grid is centred
            // later.
            if (step > 1)
            {
                if (step == i)
                    firstItemTransform = item.transform;
            }
        }

        tailItem = Instantiate(rewardItemPrefab);
        tailItem.transform.parent = rewardGrid.transform;
        tailItem.transform.localScale = Vector3.one;
        tailItem.transform.localPosition = Vector3.zero;
        // The tail shows whether the count is at max, the next count capped at 3 (count 1 gives
        // 2), and whether all step rewards are done.
        tailItem.UpdateTailUI(startCount == maxStartCount, Math.Min(startCount + 1, 3), darkRewardList.Count <= step);

        // Once every step is done, the view scrolls to the tail card.
        if (step >= darkRewardList.Count)
            firstItemTransform = tailItem.transform;

        // Repositioning without animation sets the final positions at once, so the scroll reset
        // and scroll-to-left use them.
        rewardGrid.animateSmoothly = false;
        rewardGrid.Reposition();
        scrollView.ResetPosition();
        if (firstItemTransform != null)
        {
            MathUtil.ScrollPositionToLeft(scrollView, firstItemTransform.position);
        }
        else
            centerOnGrid.enabled = true;

        UpdateRemainTimerUI(reward.possibleTime);
    }

    void UpdateRemainTimerUI(long possibleTime)
    {
        // A positive server time is used first. Otherwise an earlier resetAt is kept, and only
        // when none is known does the next midnight of the server date apply.
        if (possibleTime > 0)
        {
            resetAt = possibleTime;
        }
        else if (resetAt == 0)
        {
            DateTime dateTime = TimeUtil.GetDateTimeFromTimestamp(TimerManager.currServerTime).Date;
            resetAt = TimeUtil.ConvertToTimestamp(dateTime.AddDays(1));
        }

        UpdateRemainTime();
        // Only one countdown runs, and none starts while a refresh is pending.
        if (remainTimerProc == null && !refreshingRewards)
            remainTimerProc = MainSystem.RunSystemCoroutine(RemainTimeProc());
    }

    private void UpdateRemainTime()
    {
        // Clamped at 0, so a passed reset shows zero instead of a negative time.
        long remainTime = Math.Max(0, resetAt - TimerManager.currServerTime);
        if (remainTimeLabel != null)
            remainTimeLabel.text = TimeUtil.GetTimeText(remainTime);

        // tailItem is created in UpdateUI before the timer starts, so this depends on UpdateUI
        // having run.
        tailItem.UpdateResetTime(remainTime);
    }

    IEnumerator RemainTimeProc()
    {
        // The do-while ticks at least once even if the reset has passed, then stops when server
        // time reaches resetAt.
        do {
            yield return new WaitForSeconds(1f);
            UpdateRemainTime();
        } while (TimerManager.currServerTime < resetAt);

        // The handle is cleared and the pending flag set before the request, so UpdateUI cannot
        // start another countdown until the response arrives.
        remainTimerProc = null;
        refreshingRewards = true;
        WWWHelper.RefreshInfo(OnRefreshInfoResponse);
    }

    bool OnRefreshInfoResponse(WWWResponse.RefreshInfo _response)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, and the
        // response then counts as handled.
        if (this == null)
            return true;

        refreshingRewards = false;
        if (WWWError.IsSuccess(_response))
        {
            TimerManager.lastServerTime = _response.now;
            // A newer, non-zero bundle version shows a restart popup and skips applying the data.
            if (0 != _response.bundle_version && _response.bundle_version > BundleManager.Version)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MSG_RESTART", false, MainSystem.ReturnToLogo);
                return true;
            }

            MainSystem.user.RewardData.SetData(_response.reward_info);
            TeamPlay.SetFeatures(_response.teamplay);
            TeamPlay.SetLadder(_response.ladder_2v2);

            // resetAt is cleared, so the next UpdateUI takes the new possibleTime or computes
            // midnight again.
            resetAt = 0;
            RewardsRefreshed?.Invoke();

            return true;
        }

        // A failed response leaves resetAt and the stored data unchanged and returns false.
        return false;
    }

    private void OnDestroy()
    {
        if (remainTimerProc != null)
        {
            MainSystem.KillSystemCoroutine(remainTimerProc);
            remainTimerProc = null;
        }
    }

    private void OnShowTooltip(Vector3 _pos, int _itemType, int _itemValue, int _itemCount)
    {
        // Amounts in the tooltip use a boost of 1, or the premium boost when term 1 is active.
        float boost = 1.0f;
        if (MainSystem.user.IsTermActivated(1))
            boost = GameBridge.GetRewardConfig().PREMIUM_BOOST_1.Value;

        // Here the codes are read as ProductEnum, not VictoryReward.RewardType. Each handled type
        // gets its own offset and tooltip overload.
        ProductEnum type = (ProductEnum)_itemType;
        switch (type)
        {
            case ProductEnum.Gold:
            case ProductEnum.Cash:
            case ProductEnum.EventToken:
                tooltip.SetOffset(new Vector2(280.0f, 30.0f));
                tooltip.UpdateUI(_pos, _itemType, _itemCount, boost);
                break;
            case ProductEnum.OneGradeCard:
                tooltip.SetOffset(new Vector2(220.0f, 30.0f));
                tooltip.UpdateUI(_pos, _itemType, _itemValue, _itemCount, boost);
                break;
            case ProductEnum.Pack:
                {
                    tooltip.SetOffset(new Vector2(330.0f, 70.0f));
                    PackProperty pack = GameBridge.GetPack(_itemValue, true);
                    tooltip.UpdateUI(_pos, pack, boost, false, true);
                }
                break;
            default:
                // An unknown type only logs; the tooltip is still activated below.
                Debug.LogError("Invalid type");
                break;
        }

        tooltip.gameObject.SetActive(true);
    }

    private void OnHideTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }

    public void OnClick_VictoryRewardDesc()
    {
        MainSystem.ui.main.Popup.CreatePopup<VictoryRewardDescPopup>();
    }

    /// <summary>
    /// Hides the tooltip and turns flipping off. Start calls it, and so does each rebuild.
    /// </summary>
    private void ResetTooltip()
    {
        tooltip.gameObject.SetActive(false);
        tooltip.SetUseFlip(false);
    }
}
