/*
 * Shows the rune dungeon result popup. The caller supplies the card and level that were played,
 * the winning team and the server's game-over response, and the popup fills two reward tables and
 * the mission outcome from them. SetCardProperty and SetWin must run before SetData, because the
 * reward methods read winnerTeam, myCardproperty and mylevel at that moment. OpenPopup scales the
 * popup to the screen, shows the portrait, plays the win or lose music and asks the server for
 * fresh dungeon info, which it stores on the user's rune dungeon state. Every spawned rune or
 * material icon is wired to SelectedRuneDesc, which shows a toast describing it.
 */
using UnityEngine;

public class IngameResult_Rune : PopupSystem
{
    [SerializeField]
    GameResultPlayerPortrait_Rune playerPortrait;
    [SerializeField]
    public GoodsItem rewardGoodsPrefab;
    [SerializeField]
    RuneItem rewardRunePrefab;
    [SerializeField]
    UITable basicClearTable;
    [SerializeField]
    UITable missionClearTable;
    [SerializeField]
    UILabel missionCardFail;
    [SerializeField]
    GameObject[] failDescs;

    /// <summary>
    /// Compared with UnitManager.MyTeam to decide whether the reward tables are shown at all.
    /// SetSound treats Neutral as a loss.
    /// </summary>
    private TeamType winnerTeam;

    /// <summary>
    /// The card and level the player used. Mission success needs this card's id to match the
    /// mission card and the level to reach the required level.
    /// </summary>
    CardProperty myCardproperty;
    private int mylevel;

    public void SetCardProperty( CardProperty _data, int _level )
    {
        myCardproperty = _data;
        mylevel = _level;
    }

    public void SetWin( TeamType _winnerTeam )
    {
        winnerTeam = _winnerTeam;
    }

    public void SetData(WWWResponse.GameoverForPve res)
    {
        // reward_list may be null. In that case the basic rewards get no rune list and a gold
        // value of 0, so only the empty table is laid out.
        var basicReward = res.reward_list != null ? res.reward_list.rune_list : null;
        var missionReward = res.mission_reward_list.rune_list;

        // A gold value of 0 spawns no gold icon, because UpdateBasicRewardUI only adds one when
        // gold > 0.
        UpdateBasicRewardUI(res.reward_list != null ? res.reward_list.RewardGold : 0, basicReward);
        UpdateMissionRewardUI(missionReward);
    }

    public override void OpenPopup()
    {
        float aspect = MathUtil.GetAspectScale(transform);
        // The scale is clamped to at most 1. An aspect scale of 0.8 shrinks the popup to 0.8,
        // while 1.3 leaves it at 1, so the popup can shrink but never grows.
        transform.localScale = Vector3.one * Mathf.Min(aspect, 1.0f);
        m_ObjectRoot.SetActive(true);
        playerPortrait.UpdateUI(myCardproperty, winnerTeam);
        playerPortrait.gameObject.SetActive(true);

        SetSound();

        // When the request succeeds, the play, deck, dungeon and schedule info are stored into the
        // user's rune dungeon data and the callback returns true. On failure it returns false and
        // stores nothing.
        WWWHelper.GetDungeonInfo(_response =>
        {
            if (true == WWWError.IsSuccess(_response))
            {
                MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
                return true;
            }
            else
            {
                return false;
            }
        });
    }

    public override void ClosePopup()
    {
    }

    void UpdateBasicRewardUI(long gold, WWWResponse.RuneReward reward)
    {
        // On a loss the basic table is hidden and no reward icons are spawned.
        if (winnerTeam != UnitManager.MyTeam)
        {
            basicClearTable.gameObject.SetActive(false);
            return;
        }

        if (gold > 0)
        {
            // 골드 보상
            var data = Instantiate(rewardGoodsPrefab);
            // Each icon is parented under the table, and its local position and scale are reset so
            // that the table's Reposition can lay it out.
            data.transform.parent = basicClearTable.transform;
            data.transform.localPosition = Vector3.zero;
            data.transform.localScale = Vector3.one;
            // The long gold amount is cast to int for display.
            data.UpdateUI(ProductEnum.Gold, (int)gold);
        }

        if (reward != null && reward.equip != null)
        {
            // Spawns one rune icon per equip entry.
            for (int i = 0; i < reward.equip.Length; ++i)
            {
                WWWResponse.RuneReward.RewardRune eqData = reward.equip[i];
                RuneItem item = Instantiate(rewardRunePrefab);
                item.onClickEvent += SelectedRuneDesc;
                item.transform.parent = basicClearTable.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.UpdateUI(30, Equipment.SubType.Rune, eqData.item_id);
            }
        }

        if (reward != null && reward.material != null)
        {
            for (int i = 0; i < reward.material.Length; ++i)
            {
                WWWResponse.RuneReward.RewardRuneMaterial itemData = reward.material[i];
                // Material entries are expanded by count: an entry with item_count 3 spawns three
                // separate icons with the same id.
                for (int j = 0; j < itemData.item_count; ++j)
                {
                    RuneItem item = Instantiate(rewardRunePrefab);
                    item.onClickEvent += SelectedRuneDesc;
                    item.transform.parent = basicClearTable.transform;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;
                    CommonItemProperty data = GameBridge.GetCommonItemProperty(itemData.item_id);
                    // The second argument is item_id % 10, so an item_id of 2013 passes 3.
                    item.UpdateMaterial(data.ICON_RESOURCE, (itemData.item_id % 10), itemData.item_id, false);
                }
            }
        }

        // Runs once, after every child has been added, so the table arranges the whole set in one
        // pass.
        basicClearTable.Reposition();
    }

    void UpdateMissionRewardUI(WWWResponse.RuneReward reward)
    {
        for (int i = 0; i < failDescs.Length; ++i)
        {
            // The fail descriptions are visible only when the player's team did not win.
            failDescs[i].SetActive(!(winnerTeam == UnitManager.MyTeam));
        }

        // On a loss, both the mission table and the mission fail label are hidden and nothing is
        // spawned.
        if (winnerTeam != UnitManager.MyTeam)
        {
            missionClearTable.gameObject.SetActive(false);
            missionCardFail.gameObject.SetActive(false);
            return;
        }

        RuneDungeonData.List rd = GameBridge.GetRuneDungeonList(MainSystem.user.runeDungeon.dungeonId);
        // The required card level comes from the difficulty of the current dungeon, looked up
        // through its dungeon list entry.
        int missionCardLevel = GameBridge.Setting.GetMissionCardLevelByDifficulity(rd.DUNGEON_LEVEL);
        int missionCardId = MainSystem.user.runeDungeon.dungeonInfo.mission_card_id;
        // Both conditions must hold. With a required level of 5, the right card at level 4 fails;
        // a different card fails at any level.
        bool success = (myCardproperty.CARD_ID == missionCardId) && (missionCardLevel <= mylevel);
        // 미션 실패
        missionCardFail.gameObject.SetActive(!success);
        // The card mismatch is checked first, so a wrong card at too low a level shows only the
        // card message.
        if (false == success)
        {
            if (myCardproperty.CARD_ID != missionCardId)
            {
                missionCardFail.text = StringTable.Get("DUNGEON_TEXT_RESULT_MISSION_OFF");
            }
            else if (mylevel < missionCardLevel)
            {
                missionCardFail.text = StringTable.Get("DUNGEON_TEXT_RESULT_MISSION_OFF_LEVEL");
            }
        }

        // Mission rewards are listed whatever the mission result; only the fail label reflects
        // success.
        if (reward.equip != null)
        {
            for (int i = 0; i < reward.equip.Length; ++i)
            {
                WWWResponse.RuneReward.RewardRune eqData = reward.equip[i];
                RuneItem item = Instantiate(rewardRunePrefab);
                item.onClickEvent += SelectedRuneDesc;
                item.transform.parent = missionClearTable.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.UpdateUI(30, Equipment.SubType.Rune, eqData.item_id);
            }
        }

        if (reward.material != null)
        {
            for (int i = 0; i < reward.material.Length; ++i)
            {
                WWWResponse.RuneReward.RewardRuneMaterial itemData = reward.material[i];
                for (int j = 0; j < itemData.item_count; ++j)
                {
                    RuneItem item = Instantiate(rewardRunePrefab);
                    item.onClickEvent += SelectedRuneDesc;
                    item.transform.parent = missionClearTable.transform;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;
                    CommonItemProperty data = GameBridge.GetCommonItemProperty(itemData.item_id);
                    item.UpdateMaterial(data.ICON_RESOURCE, (itemData.item_id % 10), itemData.item_id, false);
                }
            }
        }

        missionClearTable.Reposition();
    }

    /// <summary>
    /// Looks the id up first as rune equipment and toasts its skill text. If it is not a rune, it
    /// falls back to the common item table and toasts its TEXT_KEY. The long id is cast to int for
    /// both lookups.
    /// </summary>
    public void SelectedRuneDesc(long itemId)
    {
        Equipment.Property data = GameBridge.GetEquipment(Equipment.SubType.Rune, (int)itemId);

        if (data != null)
        {
            EquipSkillProperty skill = GameBridge.GetEquipSkill(data.EQUIP_SKILL_ID);
            if (skill != null)
            {
                var mgr = MainSystem.ui.main.Popup;
                // The toast joins the skill description and its first ability parameter text with
                // a space.
                mgr.CreateToast(string.Format("{0} {1}",skill.GetDescString, skill.Abil1ParamString));
            }
        }
        else
        {
            CommonItemProperty common = GameBridge.GetCommonItemProperty((int)itemId);
            if (common != null)
            {
                var mgr = MainSystem.ui.main.Popup;
                mgr.CreateToast(common.TEXT_KEY);
            }
        }
    }

    public void OnFinishAnimation()
    {
        // Turns the back button handling back on once the result animation has finished.
        BackButtonScope.Use = true;
    }

    void SetSound()
    {
		// Only a winner on the player's own team plays the win music; Neutral and the other team
		// both play the lose music.
		SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (winnerTeam == TeamType.Neutral)
        {
            // Lose
            AudioManager.PlayBGM(game.preset.resultLoseBgm, false);
        }
        else if (UnitManager.IsSameTeam(winnerTeam))
        {
            // Win
            AudioManager.PlayBGM(game.preset.resultWinBgm, false);
        }
        else
        {
            // Lose
            AudioManager.PlayBGM(game.preset.resultLoseBgm, false);
        }
    }

    public void OnExitGame()
    {
		RuneGame game = MainSystem.ui.Get<RuneGame>();
        // If no RuneGame is registered with the UI, exiting does nothing.
        if (game != null)
        {
			MainSystem.RunSystemCoroutine(game.NextLoadLevel(SceneEnum.RuneDungeonLobby));
        }
    }
}
