/*
 * Spends item 10301 through a DungeonClearPass request for the selected dungeon. Start uses the
 * play counters to choose between the ticket panel and the crystal-cost panel, colouring the cost
 * red when MainSystem.user.Cash is too low. OnClickByTicket checks the item count, asks for price
 * confirmation when a charge applies, and calls RequestUseClearTicket. On success that method
 * updates the local counters, balances and inventory, shows the reward popup, logs the play and
 * refreshes the RuneDungeonDeckEdit passed to SetUpdateCallback.
 */
using System.Collections;

using UnityEngine;

public class RuneDungeonUseClearticketPopup : BasePopup
{
    [SerializeField] UILabel warningClearticketEmpty;

    [SerializeField] GameObject useByTicket;
    [SerializeField] GameObject useByCrystal;
    [SerializeField] UILabel consumeCrystalCount;
    /// <summary>
    /// Only passed through to the play log in RequestUseClearTicket.
    /// </summary>
    bool hasSynergyCard = false;

    /// <summary>
    /// Optional; when null the popup skips the deck refreshes, the attendance callback and the
    /// resync after a CanNotStart error.
    /// </summary>
    RuneDungeonDeckEdit updateCallbackListener = null;

    public override void Start()
    {
        base.Start();
        
        InventorySystem.Common.GetItemCount( 10301 );
        
        if( IsChargePlayTicket() == false )
        {
            useByTicket.SetActive( true );
            useByCrystal.SetActive( false );
        }
        else
        {
            useByTicket.SetActive( false );
            useByCrystal.SetActive( true );

            UILabel consumeCash = useByCrystal.GetComponentInChildren<UILabel>();
            int cash = CalcPlayableCash();
            consumeCash.text = string.Format("{0}", cash);

            if (MainSystem.user.Cash < cash)
            {
                consumeCash.color = Color.red;
            }
            else
            {
                consumeCash.color = Color.white;
            }
        }
    }

	public void SetHasSynergyCard( bool _has )
	{
		this.hasSynergyCard = _has;
	}

    private int CalcPlayableCash()
    {
        RuneDungeon.PlayInfo playInfo = MainSystem.user.runeDungeon.playInfo;
        // The cost grows linearly past the free plays: with base 100, a per-play cost of 50 and
        // DUNGEON_PLAY_AMOUNT 5, play_count 7 gives 100 + 2*50 = 200.
        int cash = GameBridge.Setting.DUNGEON_PLAY_ADD_BASE + (playInfo.play_count - GameBridge.Setting.DUNGEON_PLAY_AMOUNT) * GameBridge.Setting.DUNGEON_PLAY_ADD;

        return cash;
    }

    private bool IsChargePlayTicket()
    {
        RuneDungeon.PlayInfo playInfo = MainSystem.user.runeDungeon.playInfo;
        // E.g. DUNGEON_PLAY_AMOUNT 5, play_count 6 and use_cash_count 2 give 1, so no charge;
        // play_count 7 with use_cash_count 2 gives 0, so a charge applies.
        int maxPlayableCount = GameBridge.Setting.DUNGEON_PLAY_AMOUNT - playInfo.play_count + playInfo.use_cash_count; // 실제 클리어 패스를 사용할 수 있는 횟수

        if (maxPlayableCount > 0 )
        {
            return false; // 클리어 티켓 사용
        }
        return true; // 충전
    }
    
    public void SetUpdateCallback(RuneDungeonDeckEdit deckedit)
    {
        updateCallbackListener = deckedit;
    }

    public void RequestUseClearTicket(int dungeonId)
    {
        // Balances and the item count are captured before the request so the log can report
        // before, change and after values.
        long beforeCash = MainSystem.user.Cash;
        long beforeGold = MainSystem.user.Gold;
        int beforeClearTicketCount = InventorySystem.Common.GetItemCount(10301);
        bool isExtraPlay = MainSystem.user.runeDungeon.playInfo.play_count >= GameBridge.Setting.DUNGEON_PLAY_AMOUNT;
        // Cash is sent only for plays at or beyond DUNGEON_PLAY_AMOUNT and only when the computed
        // cost is positive; otherwise 0 is sent.
        int consumeCash = (isExtraPlay && CalcPlayableCash() > 0) ? CalcPlayableCash() : 0;

        WWWHelper.DungeonClearPass(dungeonId, consumeCash, (_response) =>
        {
            if (WWWError.IsSuccess(_response))
            {
                // The local count is decremented and item 10301 is set from it, while the item
                // named in the response is set to its after_item_qty.
                MainSystem.user.ClearTicket--;
                InventorySystem.Common.SetItem(10301, (int)MainSystem.user.ClearTicket); 
                InventorySystem.Common.SetItem(_response.item_id, _response.after_item_qty); 

                var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonClearRewardPopup>();
                if (popup)
                {
                    RuneDungeon.DungeonInfo dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
                    if (updateCallbackListener != null)
                    {
                        // The deck editor's CheckAttandanceReward is handed to the reward popup as
                        // its callback.
                        popup.UpdateUI(_response, dungeonInfo.mission_card_id, updateCallbackListener.CheckAttandanceReward);
                    }
                    else
                    {
                        popup.UpdateUI(_response, dungeonInfo.mission_card_id, null);
                    }
                }

                // Counters are raised locally to mirror the play, and balances are replaced with
                // the server's values rather than adjusted.
                MainSystem.user.runeDungeon.playInfo.play_count++;
                MainSystem.user.runeDungeon.playInfo.add_reward_play_count++;
                MainSystem.user.Gold = _response.balance_gold;
                MainSystem.user.Cash = _response.balance_cash;
                MainSystem.user.Mileage = _response.balance_mileage;

                // Both normal and mission rewards are added: runes to the equip inventory by ISN
                // and id, materials to the common inventory by id and count.
                for (int i = 0, imax = _response.reward_list.RewardRuneList.Length; i < imax; i++)
                {
                    IRewardEquipItem item = _response.reward_list.RewardRuneList[i];
                    InventorySystem.Equip.AddItem(item.RewardISN, item.RewardID);
                }

                for (int i = 0, imax = _response.reward_list.RewardRuneMaterialList.Length; i < imax; i++)
                {
                    IRewardCommonItem item = _response.reward_list.RewardRuneMaterialList[i];
                    InventorySystem.Common.Add(item.RewardID, item.RewardCount);
                }

                for (int i = 0, imax = _response.mission_reward_list.RewardRuneList.Length; i < imax; i++)
                {
                    IRewardEquipItem item = _response.mission_reward_list.RewardRuneList[i];
                    InventorySystem.Equip.AddItem(item.RewardISN, item.RewardID);
                }

                for (int i = 0, imax = _response.mission_reward_list.RewardRuneMaterialList.Length; i < imax; i++)
                {
                    IRewardCommonItem item = _response.mission_reward_list.RewardRuneMaterialList[i];
                    InventorySystem.Common.Add(item.RewardID, item.RewardCount);
                }
                // Logged after the inventory updates so the after-count of item 10301 is current;
                // the cash change is before minus after, and the gold change is after minus
                // before.
                NMLogSender.CombatDataQuestPlay(0, dungeonId, hasSynergyCard, MainSystem.user.runeDungeon.playInfo.play_count,
                beforeCash, beforeCash - _response.balance_cash, _response.balance_cash,
                beforeGold, _response.balance_gold - beforeGold, _response.balance_gold,
                10301, beforeClearTicketCount, InventorySystem.Common.GetItemCount(10301),
                _response.reward_list, _response.mission_reward_list);

                if (updateCallbackListener != null)
                {
                    updateCallbackListener.UpdateUI();
                }

                return true;
            }
            else
            {
                // NoData and CanNotStart are handled here with a popup and count as handled;
                // CanNotStart resyncs the dungeon info after the alert.
                if (WWWError.IsError(_response, WWWError.NoData))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get( "DUNGEON_NOTICE_NOT_USE_CLEARTICKET"), true);
                    return true;
                }
                else if (WWWError.IsError(_response, WWWError.CanNotStart))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get( "DUNGEON_NOTICE_CHANGE"), true, () =>
                    {
                        if (updateCallbackListener)
                        {
                            updateCallbackListener.RequestSyncDungeonInfo();
                        }
                    });

                    return true;
                }
                else 
                {
                    // Any other error refreshes the deck editor and returns false, unlike the two
                    // handled cases above.
                    if (updateCallbackListener != null)
                    {
                        updateCallbackListener.UpdateUI();
                    }

                    return false;
                }              
            }
        });
    }

    public void OnClickByTicket()
    {
        // With no item 10301 a toast is shown and the popup closes without a request.
        if (InventorySystem.Common.GetItemCount(10301) == 0)
        {
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get( "DUNGEON_NOTICE_NONE_CLEARTICKET"));
            OnCloseClick();
            return;
        }

        int dungeonId = MainSystem.user.runeDungeon.dungeonId;
        // When a charge applies, the request waits for confirmation in a price popup showing
        // CalcPlayableCash; dungeonId is captured now, so the confirmed request uses the id from
        // click time.
        if (IsChargePlayTicket())
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<AlertPricePopup>();
            popup.UpdateUI(StringTable.Get( "DUNGEON_ADDITIONAL_PLAY_TITLE"), StringTable.Get( "DUNGEON_ADDITIONAL_PLAY_DESC"), ProductPriceEnum.Cash, StringTable.GetNumber("N0", CalcPlayableCash()), () =>
            {
                RequestUseClearTicket(dungeonId);
            }, null);
        }
        else
        {
            RequestUseClearTicket(dungeonId);
        }
        // Closes in both branches, before the confirmation or the server response arrives.
        OnCloseClick();
    }

    public void OkAction()
    {
        MainSystem.RunSystemCoroutine(GotoInventoryScene(), null);
    }
   
    /// <summary>
    /// Loads the RuneGrow scene, then opens the RuneManage popup, one after the other.
    /// </summary>
    public IEnumerator GotoInventoryScene()
    {
        yield return MainSystem.LoadNextSceneAync("RuneGrow", string.Empty);
        yield return MainSystem.OpenPopupAync("RuneManage", string.Empty);
    }
}
