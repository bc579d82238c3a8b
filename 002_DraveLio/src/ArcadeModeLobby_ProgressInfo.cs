/*
 * Shows the progress of the arcade mode currently open in ArcadeModeLobby: title, wins against the
 * success count, loss marks, tier-based reward rows, a countdown and buttons that change with the
 * mode's state. InitUI fills the static parts, restarts the countdown coroutine, then calls
 * UpdateResultDirection and UpdateUI; when time runs out the coroutine calls UpdateUI again so the
 * buttons switch to the reward button. Claiming a reward, by button or by a confirmed give-up,
 * sends a request whose success callback updates balances, logs the result and runs RewardProc,
 * which marks the state rewarded, shows granted cards, removes the state and returns to the mode
 * list. Most click handlers read the state through MainSystem.ui.Get<ArcadeModeLobby>() and do
 * nothing once isReward is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// 이벤트 중인 모드 정보를 보여주는 화면입니다.
/// </summary>
public class ArcadeModeLobby_ProgressInfo : ArcadeModeLobby_Base
{
	[SerializeField]
	private Arcade_Reward_Item rewardDescPrefab;

	[SerializeField]
	private UIGrid gridRewardDesc;

	[SerializeField]
	private GameObject objTimer;

	[SerializeField]
	private UILabel labelTime;

	[SerializeField]
	private UILabel labelArcadeName;

	[SerializeField]
	private UILabel labelWinCount;

	[SerializeField]
	private UILabel labelTotalCount;

	[SerializeField]
	private UISprite imgWinProgress;

	[SerializeField]
	private UILabel labelModeShowDeck;

	[SerializeField]
	private UITable btnTable;

	[SerializeField]
	private GameObject btnShowDeck;

	[SerializeField]
	private GameObject btnBattle;

	[SerializeField]
	private GameObject btnMakeTeam;

	[SerializeField]
	private GameObject btnReward;

	[SerializeField]
	private GameObject btnFaction;
	//0Dark, 2Light
	[SerializeField]
	private GameObject[] btnFactionSelected;
	/// <summary>
	/// Uses the same indexing as btnFactionSelected, 0 for Dark and 2 for Light; this class never
	/// touches index 1 of this array.
	/// </summary>
	[SerializeField]
	private GameObject[] btnFactionDisable;
	/// <summary>
	/// One mark per loss slot; UpdateResultDirection shows the first loseCount marks and hides the
	/// rest.
	/// </summary>
	[SerializeField]
	private GameObject[] defeatMark;
	[SerializeField]
	private GameObject giveUpBtn;

	[SerializeField]
	private UITable tableTimes;

	/// <summary>
	/// Handle to the running countdown; it is stopped on destroy and before each restart, so InitUI
	/// never leaves two countdowns running.
	/// </summary>
	private Coroutine endTimeProc;

	public override void Start()
	{
		base.Start();

	}

	protected void OnDestroy()
	{
		if (endTimeProc != null)
		{
			StopCoroutine(endTimeProc);
			endTimeProc = null;
		}
	}

	void OnApplicationPause(bool _isPaused)
	{
	}

	public override void InitUI()
	{
		gridRewardDesc.RemoveAllChild();

		var mode = MainSystem.ui.Get<ArcadeModeLobby>();

		labelArcadeName.text = StringTable.Get(string.Format("MODE_TITLE_{0}", (int)mode.GetModeType()));
		labelModeShowDeck.text = StringTable.Get(string.Format("MODE_{0}_DECK_BTN", (int)mode.GetModeType()));
		// Replaces the mode title set above with the free or challenge title, chosen by paid type;
		// the deck button label keeps its mode-specific key.
		if (mode.GetPaidType() == Arcade.PaidType.Free)
			labelArcadeName.text = StringTable.Get("ARCADE_NORMAL_TITLE");
		else
			labelArcadeName.text = StringTable.Get("ARCADE_CHALLENGE_TITLE");

		ArcadeData.StateData stateData = mode.StateData;
		if (stateData != null)
		{
			// A tier of zero or less is filled in from the deck's first card: card id / 1000 gives
			// the team, so card 2015 gives team 2, and the user's tier for that team divided by
			// 100 is stored, so 1250 becomes 12.
			if (stateData.userTier.Value <= 0)
			{
				int deckCardId = 0;
				if (mode.GetModeType() == Arcade.ModeType.Draft)
				{
					deckCardId = mode.selectedDeck[0].CardId;
				}
				else
				{
					// With no current deck the card id stays 0, which gives team 0.
					var deck = MainSystem.user.GetCurrentDeckData();
					if (deck != null)
						deckCardId = deck[0].CardId;
				}
				TeamType teamIndex = (TeamType)(deckCardId / 1000);
				stateData.userTier.Value = MainSystem.user.GetTier((int)teamIndex) / 100;
			}

			labelWinCount.text = stateData.winCount.ToString();

			var modeData = MainSystem.user.arcade.GetModeData(stateData.uniqueId);
			if (modeData != null)
			{
				// The reward table is picked by paid type and user tier, then sorted by goal range
				// before rows are built.
				var rewardList = GameBridge.GetArcadeModeRewardList((mode.GetPaidType() == Arcade.PaidType.Free)? modeData.normalReward : modeData.challengeReward, stateData.userTier);
				if (rewardList != null && rewardList.Count > 0)
				{
					rewardList.Sort(SortRewardList);

					for (int j = 0; j < rewardList.Count; ++j)
					{
						var rEle = rewardList[j];
						// Rows with zero reward value get no item; each shown row is highlighted
						// when the win count lies in its GOAL_MIN..GOAL_MAX range, and the last
						// sorted row gets true as its final argument.
						if (rEle.REWARD_VALUE != 0)
						{
							var itemScript = ResourceManager.Instantiate<Arcade_Reward_Item>( rewardDescPrefab );
							itemScript.InitValue(rEle.GOAL_MIN, rEle.REWARD_VALUE, (rEle.GOAL_MIN <= stateData.winCount && stateData.winCount <= rEle.GOAL_MAX), (j == rewardList.Count - 1)? true: false);
							itemScript.transform.SetTransform(gridRewardDesc.transform, Vector3.zero, Quaternion.identity, Vector3.one);
						}
					}
					gridRewardDesc.Reposition();
				}
			}
			// Give-up shows only after at least one win, loss or draw; free modes also need the
			// server feature flag whenever a server object exists.
			bool isShowGiveUp = (stateData.winCount + stateData.loseCount + stateData.drawCount > 0);
			if (mode.GetPaidType() == Arcade.PaidType.Free && MainSystem.server != null && !MainSystem.server.feature.arcade_mode_free_able_giveup) {
				isShowGiveUp = false;
			}
			giveUpBtn.SetActive(isShowGiveUp);
		}
		// The timer stays hidden here and EndTimeProc turns it on when it starts.
		objTimer.SetActive(false);
		labelTime.gameObject.SetActive(false);
		tableTimes.Reposition();

		if (endTimeProc != null)
		{
			StopCoroutine(endTimeProc);
			endTimeProc = null;
		}

		endTimeProc = StartCoroutine(EndTimeProc());

		UpdateResultDirection();
		UpdateUI();
	}

	public override void UpdateUI()
	{
		base.UpdateUI();

		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		// Once the mode's time or rule is over, only the reward button stays; otherwise deck and
		// battle buttons show, plus one mode-specific button.
		if (ArcadeModeLobby.IsModeTimeOver(mode.StateData) || ArcadeModeLobby.IsModeRuleOver(mode.StateData) == true)
		{
			btnFaction.SetActive(false);
			btnShowDeck.SetActive(false);
			btnBattle.SetActive(false);
			btnMakeTeam.SetActive(false);

			btnReward.SetActive(true);
			giveUpBtn.SetActive(false);
		}
		else
		{
			btnFaction.SetActive(false);
			btnShowDeck.SetActive(true);
			btnBattle.SetActive(true);
			btnReward.SetActive(false);
			btnMakeTeam.SetActive(false);

			var modeType = mode.GetModeType();
			
			switch (modeType)
			{
				case Arcade.ModeType.Fair2vs2:
					{
						btnMakeTeam.SetActive(true);
					}
					break;
				case Arcade.ModeType.TotalWar:
					{
						btnFaction.SetActive(true);

						// If Dark has no usable deck, a Dark choice moves to Light even when Light
						// has none either; if only Light lacks one, a Light choice moves to Dark.
						// The result is written back to the user's arcade data.
						TeamType selectFraction = MainSystem.user.arcade.selectFaction;
						bool isDark = ArcadeModeLobby.CheckAvailableTotalWarDeck( TeamType.Dark );
						bool isLight = ArcadeModeLobby.CheckAvailableTotalWarDeck( TeamType.Light );

						if (!isDark || !isLight)
						{
							if (!isDark)
							{
								if (selectFraction == TeamType.Dark)
									selectFraction = TeamType.Light;
							}
							else if (!isLight)
							{
								if (selectFraction == TeamType.Light)
									selectFraction = TeamType.Dark;
							}
						}

						MainSystem.user.arcade.selectFaction = selectFraction;

						// Any faction other than Dark or Light leaves the selection marks as they
						// were.
						switch (selectFraction)
						{
							case TeamType.Dark:
								btnFactionSelected[0].SetActive( true );
								btnFactionSelected[2].SetActive( false );
								break;
							case TeamType.Light:
								btnFactionSelected[0].SetActive( false );
								btnFactionSelected[2].SetActive( true );
								break;
						}

						// Each side's disable overlay shows exactly when that side has no usable
						// deck.
						if (isDark)
							btnFactionDisable[0].SetActive( false );
						else
							btnFactionDisable[0].SetActive( true );

						if (isLight)
							btnFactionDisable[2].SetActive( false );
						else
							btnFactionDisable[2].SetActive( true );
					}
					break;
			}
		}
		// Repositioned last, after all buttons have been toggled, so the table lays out only the
		// visible ones.
		btnTable.Reposition();
	}

	private void UpdateResultDirection()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		var modeData = MainSystem.user.arcade.GetModeData(mode.StateData.uniqueId);
		// Needs both StateData and its mode data; the success count comes from the normal or the
		// challenge completion table, chosen by isChallenge.
		int maxCount = GameBridge.GetArcadeModeSuccessFailCheck((mode.StateData.isChallenge == 0)? modeData.normalComplete : modeData.challengeComplete).SUCCESS_COUNT;

		labelTotalCount.text = "/" + maxCount.ToString();
		labelWinCount.text = mode.StateData.winCount.ToString();
		// The cast keeps the division in floats, so 3 wins of 12 give a fill of 0.25 instead of 0.
		imgWinProgress.fillAmount = (float)mode.StateData.winCount / maxCount;

		for(int i=0;i<defeatMark.Length;i++) {
			// With loseCount 2, marks 0 and 1 show and the rest are hidden.
			defeatMark[i].SetActive(i+1 <= mode.StateData.loseCount);
		}
	}

	private void ReceiveReward(bool isGiveUp)
	{
		ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
		if (scene.StateData == null)
			return;

		// Balances are saved before the request so the log can report each currency's before,
		// change and after values.
		var beforeGold = MainSystem.user.Gold;
		var beforeCash = MainSystem.user.Cash;
		var beforeMileage = MainSystem.user.Mileage;

		WWWHelper.RequestArcadeReward(scene.StateData.uniqueId, 0, (_response) => {
			if (WWWError.IsSuccess(_response))
			{
				MainSystem.user.Gold = _response.balance_gold;
				MainSystem.user.Cash = _response.balance_cash;
				MainSystem.user.Mileage = _response.balance_mileage;

				var modeData = MainSystem.user.arcade.GetModeData(scene.StateData.uniqueId);
				// dataId follows isChallenge and is only logged, while the reward table follows
				// paid type as in InitUI.
				int dataId = (scene.StateData.isChallenge == 0)? modeData.normalReward : modeData.challengeReward;
				var paidKind = scene.GetPaidType() == Arcade.PaidType.Free? modeData.normalReward : modeData.challengeReward;

				int rewardValue = 0;
				var rewardList = GameBridge.GetArcadeModeRewardList(paidKind, scene.StateData.userTier);
				if (rewardList != null && rewardList.Count > 0)
				{
					rewardList.Sort(SortRewardList);

					for (int j = 0; j < rewardList.Count; ++j)
					{
						var rEle = rewardList[j];
						// The first sorted row whose range holds the win count sets the logged
						// reward value; it stays 0 when no row matches.
						if (rEle.GOAL_MIN <= scene.StateData.winCount && scene.StateData.winCount <= rEle.GOAL_MAX)
						{
							rewardValue = rEle.REWARD_VALUE;
							break;
						}
					}
				}
				NMLogSender.ArcadeReward(scene.StateData.uniqueId, (int)scene.GetModeType(), dataId, scene.StateData.winCount, isGiveUp?1:0, rewardValue, _response.card_list,
					beforeGold, (_response.balance_gold - beforeGold), _response.balance_gold,
					beforeCash, (_response.balance_cash - beforeCash), _response.balance_cash,
					beforeMileage, (_response.balance_mileage - beforeMileage), _response.balance_mileage
				);

				StartCoroutine(RewardProc(_response.card_list));
				return true;
			}
			return false;
		});
	}

	IEnumerator EndTimeProc()
	{
		// The label starts blank so no stale text shows before the first tick.
		objTimer.SetActive(true);
		labelTime.gameObject.SetActive(true);
		labelTime.text = string.Empty;
		tableTimes.Reposition();

		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode.StateData != null)
		{
			// Re-reads the end time on every one-second tick; once the remaining seconds reach
			// zero or less, the end message shows in red.
			while (true)
			{
				var endTime = ArcadeModeLobby.GetModeEndTime(mode.StateData);
				var remainSec = endTime - TimerManager.currServerTime;
				if (remainSec <= 0) break;

				labelTime.text = TimeUtil.GetTimeText( remainSec );
				labelTime.color = new Color(1f, 0.476f, 0f);
				tableTimes.Reposition();

				yield return new WaitForSeconds(1f);
			}

			labelTime.text = StringTable.Get("MODE_TIME_END");
			labelTime.color = Color.red;
			tableTimes.Reposition();
		}

		// Without StateData this runs at once; the final UpdateUI lets the buttons switch to the
		// reward button after time ends.
		objTimer.SetActive(false);
		tableTimes.Reposition();
		UpdateUI();
	}

	IEnumerator RewardProc(WWWResponse.AddedCard[] _card_list)
	{
		// Sets BackButtonScope.Use to false for the rest of the reward flow; nothing in this class
		// sets it back.
		BackButtonScope.Use = false;
		var scene = MainSystem.ui.Get<ArcadeModeLobby>();

		// Marked rewarded first, so handlers that check isReward ignore clicks while the popup is
		// open.
		scene.StateData.isReward.Value = 1;

		scene.saveData.ClearSaveData();

		// With cards granted, waits until the pack popup closes, then 1.5 seconds while
		// DisableCameraEventScope is locked.
		if (_card_list != null && _card_list.Length > 0)
		{
			List<CustomRewardCard> rewardCardList = new List<CustomRewardCard>();
			for (int i = 0; i < _card_list.Length; ++i)
			{
				rewardCardList.Add( new CustomRewardCard(_card_list[i].card_id, _card_list[i].added_cnt, 0) );
			}

			var msgWindow = OpenPopup.Show(0, new CustomRewardCardPack(0, 0, 0, 0, 0, rewardCardList), ProductEnum.Pack, null);
			while (msgWindow.IsClosed == false)
			{
				yield return null;
			}
		
			DisableCameraEventScope.Lock();
			yield return new WaitForSeconds(1.5f);
			DisableCameraEventScope.Clear();
		}

		// Removes this mode's state data, then returns to the mode list panel.
		MainSystem.user.arcade.RemoveStateData( (Arcade.ModeType)scene.StateData.modeId.Value );
		scene.ChangePanel(ArcadeModeLobby.StepPanel.Step1_ModeList, 0f);
	}

	int SortRewardList(ArcedeModeReward a, ArcedeModeReward b)
	{
		// Orders rows by GOAL_MIN and then GOAL_MAX, both ascending, so (1,3), (0,5), (0,2) become
		// (0,2), (0,5), (1,3).
		if (a.GOAL_MIN == b.GOAL_MIN)
			return (a.GOAL_MAX - b.GOAL_MAX);
		else
			return (a.GOAL_MIN - b.GOAL_MIN);
	}

	private void SaveScoreData()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode != null && mode.StateData != null)
		{
			// Writes wins, losses, reward table id, tier and challenge flag to DraveLioDK before a
			// battle or clan battle starts.
			var modeData = MainSystem.user.arcade.GetModeData(mode.GetModeType(), true);

			DraveLioDK.SetInt("Arcade.Win", mode.StateData.winCount);
			DraveLioDK.SetInt("Arcade.Lose", mode.StateData.loseCount);
			DraveLioDK.SetInt("Arcade.RewardId", (mode.GetPaidType() == Arcade.PaidType.Free)? modeData.normalReward : modeData.challengeReward);
			DraveLioDK.SetInt("Arcade.UserTier", mode.StateData.userTier);
			DraveLioDK.SetInt("Arcade.IsChallenge", mode.StateData.isChallenge);
		}
	}

	public void onClick_ShowDeck()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode.StateData.isReward != 0)
			return;

		TeamType teamIndex = TeamType.Unknown;
		DeckInfo deckInfo = null;

		float deckAvgBP = 0f;

		var modeType = mode.GetModeType();
		// Draft shows the selected deck with CalcDeckBPAverage, TotalWar opens the deck edit
		// panel, and other modes average cost over the current deck.
		switch (modeType)
		{
			case Arcade.ModeType.Draft:
				teamIndex = (TeamType)(mode.selectedDeck[0].CardId / 1000);
				deckInfo = mode.selectedDeck;
				deckAvgBP = mode.CalcDeckBPAverage();

				MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_DeckListPopup>().InitData( teamIndex, deckInfo, deckAvgBP );
				break;
			case Arcade.ModeType.TotalWar:
				mode.ChangePanel(ArcadeModeLobby.StepPanel.Step_TotalWar_DeckEdit, 0f);
				break;
			default:
				teamIndex = (TeamType)MainSystem.user.GetCurrentFactionId();
				deckInfo = MainSystem.user.GetCurrentDeckData();

				// Slot 0 and empty slots (card id 0) add nothing, yet the sum is divided by Count
				// - 1, so empty slots count as zero: costs summing to 24 over 9 slots give 24 / 8
				// = 3.
				for (int i = 0; i < deckInfo.Count; ++i)
				{
					if (i == 0 || deckInfo[i].CardId == 0)
						continue;

					var cardProperty = GameBridge.GetCardProperty(deckInfo[i].CardId);
					deckAvgBP += cardProperty.UNIT_COST;
				}
				deckAvgBP = deckAvgBP / (deckInfo.Count - 1);

				MainSystem.ui.main.Popup.CreatePopup<ArcadeModeLobby_DeckListPopup>().InitData( teamIndex, deckInfo, deckAvgBP );
				break;
		}
	}
	public void onClick_StartBattle()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode.StateData.isReward == 0)
		{
			SaveScoreData();
			mode.StartBattle();
		}
	}

	public void onClick_MakeupTeam()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		// Only works for Fair2vs2 while the reward is still unclaimed.
		if (mode.StateData.isReward != 0 || mode.GetModeType() != Arcade.ModeType.Fair2vs2)
			return;

		// Without clan access an alert shows the clan open tier; without a clan a yes/no prompt
		// can move to the clan list. Otherwise scores are saved, a battle is created for this mode
		// type and the clan chat opens.
		if (MainSystem.user.IsCanJoinClan() == false)
		{
			MainSystem.ui.main.Popup.CreatePopup( AlertEnum.OK, string.Format(StringTable.Get("LOCK_MSG_04"), GameBridge.Setting.CLAN_OPEN_TIER), true, null);
			return;
		}

		MainSystem.ui.main.Menu.gameObject.SetActive(true);

		if (MainSystem.clanClient.HasClan == false)
		{
			MainSystem.ui.main.Popup.CreatePopup( AlertEnum.YES_NO, StringTable.Get("LOCK_MSG_05"), true, ()=>{
				MainSystem.user.ClanPage = ClanUI.ClanUIPage.ClanList;
				MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Clan);
				}, null, null);
			return;
		}

		SaveScoreData();

		MainSystem.clanClient.SendCreateBattle( (int)mode.GetModeType() );

		MainSystem.user.ClanPage = ClanUI.ClanUIPage.ClanChat;
		MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Clan);
	}

	public void onClick_GiveUp()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode.StateData.isReward == 0)
		{
			// Unless the config forces it, giving up needs at least one played game; the
			// confirmation claims the reward for the current win count.
			if (MainSystem.config.ForceGiveUpArcade || mode.StateData.winCount + mode.StateData.loseCount + mode.StateData.drawCount > 0)
			{
				MainSystem.ui.main.Popup.CreatePopup( AlertEnum.YES_NO, StringTable.Get("MSG_GIVEUP"), true, ()=>{ ReceiveReward(true); }, () => {; });
			}
		}
	}

	public void onClick_Reward()
	{
		var mode = MainSystem.ui.Get<ArcadeModeLobby>();
		if (mode.StateData.isReward == 0)
		{
			ReceiveReward(false);
		}
	}

	public void ChangeFaction( TeamType _teamType )
	{
		// With a usable deck the choice is saved and shown at index 0 for Dark, or index 2 for any
		// other team; otherwise a toast says whether the deck needs editing or the faction is
		// still locked.
		if (ArcadeModeLobby.CheckAvailableTotalWarDeck( _teamType ))
		{
			for (int i = 0; i < btnFactionSelected.Length; ++i)
				btnFactionSelected[i].SetActive( false );

			int index = (_teamType == TeamType.Dark)? 0: 2;
			btnFactionSelected[index].SetActive( true );

			MainSystem.user.arcade.selectFaction = _teamType;
		}
		else if (ArcadeModeLobby.IsAbleTotalWarMode( _teamType ))
		{
			MainSystem.ui.main.Popup.CreateToast( StringTable.Get("MODE_207_DECK_EDIT") );
		}
		else
		{
			MainSystem.ui.main.Popup.CreateToast( StringTable.Get("MODE_207_DECK_UNLOCK") );
		}
	}

	/// <summary>
	/// _index is ignored; each button always maps to its own fixed faction.
	/// </summary>
	public void OnClick_Faction_Dark( int _index )
	{
		ChangeFaction( TeamType.Dark );
	}

	public void OnClick_Faction_Light( int _index )
	{
		ChangeFaction( TeamType.Light );
	}
}
