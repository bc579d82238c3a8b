/*
 * Runs one single-player rune dungeon match from scene start to the result screen. Start loads
 * inside a loading scope and waits for the map. PrepareWorld then sends player levels, leader
 * training and era rune skills to GameBridge, and the intro FSM plays. OnPlayIntroProc waits for
 * the intro to finish before it starts the world, logs the start and, in AT mode, starts the alarm
 * guide. At the end, GameOverDetail hands mode-specific cleanup to RuneGameLogic's current mode,
 * and FinishPresent either opens the result popup or asks the server for results.
 * disableCameraEventScope is locked in Start and released after the intro, or in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the result, pause and AT-mode HP widgets. The RuneGame_AT and RuneGame_Normal objects
/// reach them through their game reference.
/// </summary>
public class RuneGame : SingleModeGame
{
	public IngameResult_Rune ingameResultPopup;

	public InGamePausePopup pausePopup;

	[Header("Common UI")]
	public int redTeamLevel = 1;

	public int blueTeamLevel = 1;

	[Header("AT Mode UI")]
	public RuneATModeHp my_AT_Hp;

	public RuneATModeHp enemy_AT_Hp;

	/// <summary>
	/// ATActionGuideCoroutine waits each entry's delay in sequence, so every delay counts from the
	/// previous alarm, not from game start.
	/// </summary>
	public RuneGame_AT.Alarm[] AT_alarm;

	private RuneGameLogic gameLogic;

	protected override void Awake()
	{
		cardGroupRoot.SetActive(false);
		// Built before base.Awake runs, so both mode objects exist and Get<T> can resolve them
		// from this point on.
		gameLogic = new RuneGameLogic(this);
		base.Awake();
	}

	protected override IEnumerator Start()
	{
		// Paired with TimerManager.Restore in OnDestroy.
		TimerManager.Save();
		// Disposes any scope still held before a new lock is taken, so only one lock is ever held
		// at a time.
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		ingameResultPopup.gameObject.SetActive(true);
		disableCameraEventScope = DisableCameraEventScope.Lock();
		// The loading scope covers only the base start and the wait for the map. It is released
		// before PrepareWorld, which needs the loaded level data.
		using (Loading.LoadingScope loadingScope = Loading.LoadingScope.Lock())
		{
			yield return StartCoroutine(base.Start());
			// Neutral is the starting state. ReqestGameOver reports a Neutral winner as 'D'.
			WinnerTeam = TeamType.Neutral;
			yield return null;
			// Polls once per frame until the map has finished loading.
			while (!isCompletedLoadMap)
			{
				yield return null;
			}
		}
		// PrepareWorld must run after the map has loaded and before the intro starts, because
		// OnPlayIntroProc starts the world that PrepareWorld sets up.
		PrepareWorld();
		MainSystem.level.map.StartBGM();
		StartIntroPlaymaker();
		Loading.FadeOutTransition(0f, 0.5f, false);
		FollowCamera.Active.Teamtype = UnitManager.MyTeam;
	}

	/// <summary>
	/// Activates the intro FSM, sends it the "1VS1" event and starts OnPlayIntroProc, which waits
	/// for the FSM to finish.
	/// </summary>
	public void StartIntroPlaymaker()
	{
		introFSM.gameObject.SetActive(true);
		introFSM.SendEvent("1VS1");
		TordeVia.SWCoroutineManager.StartSWCoroutine(this, OnPlayIntroProc(), null);
	}

	/// <summary>
	/// The stored winner is read later by ReqestGameOver, which uses it to choose the dungeon level
	/// it reports and the result tag.
	/// </summary>
	public void SetWinner(TeamType team)
	{
		WinnerTeam = team;
		ingameResultPopup.SetWin(WinnerTeam);
	}

	public T Get<T>() where T : RuneBase
	{
		return gameLogic.Get<T>();
	}

	/// <summary>
	/// Sets up the world in GameBridge and then hands over the local player's entities, together
	/// with leader training and rune skill data.
	/// </summary>
	private void PrepareWorld()
	{
		if (UnitManager.IsAT_Unit(MainSystem.level.stageConfig.ATAT_Id))
		{
			int atUnitId = MainSystem.level.stageConfig.ATAT_Id;
		}
		// If the player's data is missing, slotIndex stays 0 and both team levels keep their
		// defaults.
		int slotIndex = 0;
		PlayerData playerData = UnitManager.GetPlayerData(MainSystem.usn);
		if (playerData != null)
		{
			slotIndex = playerData.slotIndex;
			switch (playerData.team)
			{
			case TeamType.Dark:
				redTeamLevel = playerData.accountLevel;
				break;
			case TeamType.Light:
				blueTeamLevel = playerData.accountLevel;
				break;
			}
		}
		// The enemy team is Dark for any local team other than Dark, and Light when the local team
		// is Dark.
		GameBridge.PrepareWorld(0, MainSystem.level.id, MainSystem.level.stageId, redTeamLevel, blueTeamLevel, (UnitManager.MyTeam != TeamType.Dark) ? TeamType.Dark.ToInt() : TeamType.Light.ToInt(), UnitManager.MyTeam.ToInt(), (int)MainSystem.level.mode, 0, 1);
		MatchUserData? data = null;
		// The lines that follow read data.Value, so GetMatchUserData must fill data for the local
		// usn.
		MainSystem.GetMatchUserData(MainSystem.usn, out data);
		int leaderLaining = 0;
		int foilTraining = 0;
		// For every leader training the user has completed, leaderLaining keeps the largest
		// TRAINING_ID % 10. For example, completed ids 1003 and 1005 give 5. foilTraining ends as
		// the foil id of the last completed entry whose foil training is also complete.
		List<LeaderTraining.LeaderTrainingProperty> leaderTrainingPropertyList = GameBridge.GetLeaderTrainingPropertyList(data.Value.cardId);
		for (int i = 0; i < leaderTrainingPropertyList.Count; i++)
		{
			MainSystem.user.LeaderTrainingCompleteData.Contains((int)leaderTrainingPropertyList[i].TRAINING_ID);
			if (MainSystem.user.LeaderTrainingCompleteData.Contains((int)leaderTrainingPropertyList[i].TRAINING_ID))
			{
				if (MainSystem.user.LeaderTrainingCompleteData.Contains((int)leaderTrainingPropertyList[i].FOIL_TRAINING_ID))
				{
					foilTraining = (int)leaderTrainingPropertyList[i].FOIL_TRAINING_ID;
				}
				leaderLaining = Mathf.Max((int)leaderTrainingPropertyList[i].TRAINING_ID % 10, leaderLaining);
			}
		}
		// Gathers the skill ids of runes on the current page of the card's era, followed by that
		// page's positive set-skill ids.
		List<int> skillIds = new List<int>();
		if (MainSystem.user.EraSkillData.info.ContainsKey((int)GameBridge.GetCardProperty(data.Value.cardId).ERA))
		{
			string[] splitEquipList = MainSystem.user.EraSkillData.info[(int)GameBridge.GetCardProperty(data.Value.cardId).ERA].CurPage.SplitEquipList;
			if (splitEquipList != null)
			{
				for (int j = 0; j < splitEquipList.Length; j++)
				{
					// long.Parse throws on an entry that is not numeric. An id whose item is
					// missing or is not a rune fails the pattern match and is skipped.
					if (InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, long.Parse(splitEquipList[j])) is EquipInventory.ItemRune itemRune)
					{
						skillIds.Add((int)itemRune.EquipSkillProperty.SKILL_ID);
					}
				}
			}
			int[] apply_set_skill = MainSystem.user.EraSkillData.info[(int)GameBridge.GetCardProperty(data.Value.cardId).ERA].CurPage.apply_set_skill;
			if (apply_set_skill != null)
			{
				for (int k = 0; k < apply_set_skill.Length; k++)
				{
					// Zero or negative set-skill entries are left out.
					if (apply_set_skill[k] > 0)
					{
						skillIds.Add(apply_set_skill[k]);
					}
				}
			}
		}
		// The skills are passed as a count plus an array. The array is null when no skills were
		// found.
		GameBridge.ReceiveEntityList(0, MainSystem.usn, slotIndex, 4, data.Value.decks, 0, 0, UnitManager.MyTeam.ToInt(), -1, leaderLaining, foilTraining, skillIds.Count, (skillIds.Count <= 0) ? null : skillIds.ToArray());
	}

	/// <summary>
	/// Runs once the intro finishes: it shows the play UI and starts navigation before the world,
	/// logs game start, re-enables input and, in AT mode, starts the alarm guide.
	/// </summary>
	private IEnumerator OnPlayIntroProc()
	{
		while (!introFSM.Fsm.Finished)
		{
			yield return null;
		}
		introFSM.gameObject.SetActive(false);
		ingameInfo.alert.AddMessage("INGAME_MSG_03", 10f, NoticePosition.Start);
		ShowNormalUI();
		ShowEmotionRoot();
		RepotionBattleInfoBTN();
		ingameInfo.InitForStartGame();
		SetPlayModeCamera();
		GameBridge.StartNavigation();
		GameBridge.StartWorld(0, 1f);
		// Only the local player's entry is scanned, and the loop breaks after it. A training id
		// counts only when its last two digits are below 10. For example, 2307 gives 7, while 2315
		// (15) is skipped. The maximum of the last digit wins.
		int leaderTraining = 0;
		for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
		{
			if (UnitManager.PlayerDatas[i].usn != MainSystem.usn)
			{
				continue;
			}
			int index = 0;
			int count = (UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[i].cardId) ? UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[i].cardId].Count : 0);
			while (index < count)
			{
				int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[i].cardId][index].TRAINING_ID;
				if (trainingId % 100 < 10)
				{
					leaderTraining = Mathf.Max(leaderTraining, trainingId % 10);
				}
				index++;
			}
			break;
		}
		// Joins the leader equip entries with '-', so entries 3, 8 and 12 become "3-8-12". The log
		// gets "0" when there are none.
		string equipLog = string.Empty;
		if (UnitManager.leaderEquipContainer.ContainsKey(MainSystem.usn))
		{
			for (int j = 0; j < UnitManager.leaderEquipContainer[MainSystem.usn].Count; j++)
			{
				equipLog += $"{((j > 0) ? "-" : string.Empty)}{UnitManager.leaderEquipContainer[MainSystem.usn][j].ToString()}";
			}
		}
		if (equipLog.Length <= 0)
		{
			equipLog = "0";
		}
		NMLogSender.GameStart(1, UnitManager.MyTeam, null, null, null, 1.0, 0, leaderTraining, 0, equipLog);
		// The back button becomes usable only after the intro. OnApplicationPause checks this flag
		// when deciding whether to close the pause popup.
		BackButtonScope.Use = true;
		// Releases the camera-event lock taken in Start, then clears any remaining scopes.
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		DisableCameraEventScope.Clear();
		if (MainSystem.level.mode == BattleEnum.Off_Rune_AT)
		{
			RuneGame_AT self = gameLogic.Get<RuneGame_AT>();
			self.UpdateUI();
			// The handle is stored on the AT mode so that RuneGame_AT.GameOverDetail can kill the
			// coroutine.
			self.actionGuideCoroutine = MainSystem.RunSystemCoroutine(self.ATActionGuideCoroutine(), null);
		}
	}

	/// <summary>
	/// Going back opens the pause popup instead of leaving the scene.
	/// </summary>
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		pausePopup.OnPauseButtonClick();
		yield return null;
	}

	/// <summary>
	/// Restores the timer saved in Start. It releases the camera lock if the scene is destroyed
	/// before the intro has released it, and closes an open pause popup.
	/// </summary>
	protected override void OnDestroy()
	{
		TimerManager.Restore();
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		if (pausePopup != null && pausePopup.Opened())
		{
			pausePopup.Close();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// After openResultDelayedTime it hides the result info, fade, loading and intro. In a rune
	/// game scene it opens the popup directly. Otherwise ReqestGameOver opens the popup only after
	/// a successful server reply.
	/// </summary>
	protected override IEnumerator FinishPresent()
	{
		yield return MainSystem.WaitSceneCoroutine(openResultDelayedTime);
		ingameInfo.SetEnableResult(_enable: false);
		Loading.ShowFade(show: false);
		Loading.ShowLoading(show: false);
		introFSM.gameObject.SetActive(false);
		if (MainSystem.config.IsRuneGameScene)
		{
			ingameResultPopup.OpenPopup();
		}
		else
		{
			ReqestGameOver();
		}
	}

	/// <summary>
	/// While the result popup exists, back opens pause if the popup is hidden, or exits the game if
	/// it is shown, and returns true as handled. The base handler runs only when the popup
	/// reference is gone.
	/// </summary>
	protected override bool OnBackButton()
	{
		if (ingameResultPopup)
		{
			if (!ingameResultPopup.IsVisible)
			{
				pausePopup.OnPauseButtonClick();
			}
			else
			{
				ingameResultPopup.OnExitGame();
			}
			return true;
		}
		return base.OnBackButton();
	}

	/// <summary>
	/// Plays the first UIPlaySound found under the pause popup, if there is one.
	/// </summary>
	protected override void OnBackButtonPlaySound()
	{
		if (pausePopup != null)
		{
			UIPlaySound componentInChildren = pausePopup.GetComponentInChildren<UIPlaySound>();
			if ((bool)componentInChildren)
			{
				componentInChildren.Play();
			}
		}
	}

	/// <summary>
	/// Does nothing once the result popup shows or the game is over. On pause it makes sure the
	/// pause popup is active and open.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (ingameResultPopup.IsVisible || isGameOver)
		{
			return;
		}
		if (pause)
		{
			if (!pausePopup.gameObject.activeSelf)
			{
				pausePopup.gameObject.SetActive(true);
			}
			if (!pausePopup.Opened())
			{
				pausePopup.Open();
			}
			return;
		}
		// On resume the popup is closed only while BackButtonScope.Use is false. Pending input is
		// then cancelled in every case: skill aim, selected card slot, reserved summon, exhibit,
		// cost preview and camera drag.
		if (!BackButtonScope.Use && pausePopup.gameObject.activeSelf && pausePopup.Opened())
		{
			pausePopup.Close();
		}
		GetSkillControlSystem(UnitManager.playerEntityID).CancelSkill();
		GetSelectCardSystem(UnitManager.playerEntityID).ForceDeselectSlot();
		CardUnit.ClearReservedSummon();
		UnitManager.ShowExhibit(0);
		UnitManager.ResetFollowExhibit();
		GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
		FollowCamera.Active.OnDragEnd(resetToStartPos: false);
	}

	/// <summary>
	/// Order matters here. The pause popup is closed and hidden first, then the result popup gets
	/// the player's card and level. Next come the shared and mode-specific cleanup, and finally one
	/// of two presentation coroutines. It always returns true.
	/// </summary>
	public bool GameOverDetail()
	{
		if (pausePopup != null)
		{
			if (pausePopup.Opened())
			{
				pausePopup.Close();
			}
			pausePopup.gameObject.SetActive(false);
		}
		ingameResultPopup.SetCardProperty(GameBridge.GetCardProperty(UnitManager.GetPlayerData().cardId), UnitManager.GetPlayerData().level);
		GameOverDetailImpl();
		RuneBase currentMode = gameLogic.GetCurrentMode();
		if (currentMode != null)
		{
			currentMode.GameOverDetail();
		}
		if (IsEmptyTowerDestroy())
		{
			TordeVia.SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start_Reconnect(), null);
		}
		else
		{
			TordeVia.SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start(), null);
		}
		return true;
	}

	protected void ReqestGameOver()
	{
		// The dungeon level is reported only when the local team won; otherwise 0 is sent. The
		// remaining time is truncated to an int.
		int dungeonId = MainSystem.user.runeDungeon.dungeonId;
		RuneDungeonData.List dungeonData = GameBridge.GetRuneDungeonList(dungeonId);
		int dungeonLevel = 0;
		if (WinnerTeam == UnitManager.MyTeam)
		{
			dungeonLevel = (int)dungeonData.DUNGEON_LEVEL;
		}
		// The callback returns HandleSuccess's result on a successful response and false
		// otherwise. On failure no popup is opened.
		WWWHelper.GameoverForPve(dungeonLevel, 406, (int)ingameInfo.CalcRemainTime(), (WWWResponse.GameoverForPve res) => WWWError.IsSuccess(res) ? HandleSuccess(res) : HandleError());
		bool HandleSuccess(WWWResponse.GameoverForPve res)
		{
			if (res.reward_list != null)
			{
				// Normal and mission rewards are handled alike. A null list is skipped, equip
				// runes are added by isn and item id, and materials by id and count.
				WWWResponse.RuneReward[] rewards = new WWWResponse.RuneReward[2] { res.reward_list.rune_list, res.mission_reward_list.rune_list };
				for (int i = 0; i < rewards.Length; i++)
				{
					if (rewards[i] != null)
					{
						if (rewards[i].equip != null)
						{
							for (int j = 0; j < rewards[i].equip.Length; j++)
							{
								WWWResponse.RuneReward.RewardRune rewardRune = rewards[i].equip[j];
								InventorySystem.Equip.AddItem(rewardRune.isn, rewardRune.item_id);
							}
						}
						if (rewards[i].material != null)
						{
							for (int k = 0; k < rewards[i].material.Length; k++)
							{
								WWWResponse.RuneReward.RewardRuneMaterial rewardRuneMaterial = rewards[i].material[k];
								InventorySystem.Common.Add(rewardRuneMaterial.item_id, rewardRuneMaterial.item_count);
							}
						}
					}
				}
			}
			int leaderTraining = 0;
			List<string> enemyTrainings = new List<string>();
			int enemyCount = 0;
			// The local player yields leaderTraining, using the same last-two-digits-below-10 rule
			// as at game start. Each player on the other team adds one entry starting at "0",
			// which is raised to that player's highest qualifying digit unless the mode has no
			// leader. enemyCount indexes the current enemy's entry.
			for (int idx = 0; idx < UnitManager.PlayerDatas.Count; idx++)
			{
				if (UnitManager.PlayerDatas[idx].usn == MainSystem.usn)
				{
					for (int k2 = 0; k2 < ((!UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[idx].cardId)) ? 0 : UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId].Count); k2++)
					{
						int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId][k2].TRAINING_ID;
						if (trainingId % 100 < 10)
						{
							leaderTraining = Mathf.Max(leaderTraining, trainingId % 10);
						}
					}
				}
				else if (!UnitManager.IsSameTeam(UnitManager.PlayerDatas[idx].team))
				{
					if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
					{
						enemyTrainings.Add(0.ToString());
					}
					else
					{
						enemyTrainings.Add(0.ToString());
						for (int k3 = 0; k3 < ((!UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[idx].cardId)) ? 0 : UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId].Count); k3++)
						{
							int enemyTrainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId][k3].TRAINING_ID;
							if (enemyTrainingId % 100 < 10)
							{
								enemyTrainings[enemyCount] = Mathf.Max(int.Parse(enemyTrainings[enemyCount]), enemyTrainingId % 10).ToString();
							}
						}
					}
					enemyCount++;
				}
			}
			// Enemy entries are joined with '-'. For example, two enemies with 4 and 0 give "4-0".
			string enemy_usn = string.Join("-", enemyTrainings.ToArray());
			string equipLog = string.Empty;
			if (UnitManager.leaderEquipContainer.ContainsKey(MainSystem.usn))
			{
				for (int l2 = 0; l2 < UnitManager.leaderEquipContainer[MainSystem.usn].Count; l2++)
				{
					equipLog += $"{((l2 > 0) ? "-" : string.Empty)}{UnitManager.leaderEquipContainer[MainSystem.usn][l2].ToString()}";
				}
			}
			if (equipLog.Length <= 0)
			{
				equipLog = "0";
			}
			int missionCardLevelByDifficulity = GameBridge.Setting.GetMissionCardLevelByDifficulity((int)dungeonData.DUNGEON_LEVEL);
			int mission_card_id = MainSystem.user.runeDungeon.dungeonInfo.mission_card_id;
			// True only when the player used the dungeon's mission card at or above the level
			// required for the dungeon's difficulty.
			bool isMissionCard = UnitManager.GetPlayerData().cardId == mission_card_id && missionCardLevelByDifficulity <= UnitManager.GetPlayerData().level;
			int gameType = 1;
			int? emptyValue = null;
			int playtime = res.playtime;
			int score = ((UnitManager.MyTeam != TeamType.Light) ? ingameInfo.mTowerScore_DarkSide : ingameInfo.mTowerScore_LightSide);
			// 'W' when the local team won, 'D' when the winner is still Neutral, and 'L'
			// otherwise.
			char resultTag = ((WinnerTeam == UnitManager.MyTeam) ? 'W' : ((WinnerTeam != TeamType.Neutral) ? 'L' : 'D'));
			int resultValue = 0;
			// Each amount is the total minus the reward part, logged next to the reward total. For
			// example, Gold 1500 with RewardGold 300 logs 1200 and 1500. All four amounts are 0
			// when reward_list is null.
			long gameCurrencyAmount = (res.reward_list != null) ? (res.reward_list.Gold - res.reward_list.RewardGold) : 0L;
			long gameRewardCurrencyAmount = (res.reward_list != null) ? res.reward_list.Gold : 0L;
			long pvpCurrencyAmount = (res.reward_list != null) ? (res.reward_list.Cash - res.reward_list.RewardCash) : 0L;
			long pvpRewardCurrencyAmount = (res.reward_list != null) ? res.reward_list.Cash : 0L;
			// Ranking points are logged unchanged, so the old and new values are equal.
			int rate = MainSystem.user.DarkRankingPoint;
			int new_rate = MainSystem.user.DarkRankingPoint;
			int rate2 = MainSystem.user.LightRankingPoint;
			int new_rate2 = MainSystem.user.LightRankingPoint;
			int old_score = 0;
			int new_score = 0;
			int extraValue = 0;
			TeamType team = UnitManager.MyTeam;
			long? emptyLong = null;
			int zoomMode;
			// The two GameEnd calls differ only in the argument after zoomMode: 1 when the camera
			// is not following a target, 0 when it is.
			if (!FollowCamera.Active.IsFollowTarget())
			{
				zoomMode = (int)FollowCamera.Active.ZoomMode;
				NMLogSender.GameEnd(gameType, emptyValue, null, null, null, 0, null, playtime, score, resultTag, resultValue, gameCurrencyAmount, gameRewardCurrencyAmount, pvpCurrencyAmount, pvpRewardCurrencyAmount, rate, new_rate, rate2, new_rate2, old_score, new_score, extraValue, team, null, emptyLong, null, zoomMode, 1, 0, 0, 0, "Quest.UUID", null, leaderTraining, enemy_usn, equipLog, res.reward_list, res.mission_reward_list, isMissionCard, null);
			}
			else
			{
				zoomMode = (int)FollowCamera.Active.ZoomMode;
				NMLogSender.GameEnd(gameType, emptyValue, null, null, null, 0, null, playtime, score, resultTag, resultValue, gameCurrencyAmount, gameRewardCurrencyAmount, pvpCurrencyAmount, pvpRewardCurrencyAmount, rate, new_rate, rate2, new_rate2, old_score, new_score, extraValue, team, null, emptyLong, null, zoomMode, 0, 0, 0, 0, "Quest.UUID", null, leaderTraining, enemy_usn, equipLog, res.reward_list, res.mission_reward_list, isMissionCard, null);
			}
			// The popup is filled from the response before it opens.
			ingameResultPopup.SetData(res);
			ingameResultPopup.OpenPopup();
			return true;
		}
		bool HandleError()
		{
			return false;
		}
	}

	/// <summary>
	/// Locks camera events and the back button, clears popups, stops the game, fades in and unloads
	/// bundles before changing level. The ChangeLevel callback releases the back button and clears
	/// level and unit state. The camera lock ends when the using block exits.
	/// </summary>
	public IEnumerator NextLoadLevel(SceneEnum sceneEnum)
	{
		using (DisableCameraEventScope.Lock())
		{
			BackButtonScope.Lock();
			MainSystem.ui.main.Popup.ClearPopup();
			MainSystem.level.StopGame();
			yield return Loading.FadeInTransition(0f, 0.5f, true);
			BundleManager.UnloadBundle(false);
			yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(sceneEnum, null, delegate
			{
				BackButtonScope.Release();
				MainSystem.level.Unload();
				UnitManager.PlayerDatas.Clear();
				UnitManager.entityMaskList.Clear();
				UnitManager.isInitializedCardInventory.Clear();
			}), null);
		}
	}

	/// <summary>
	/// Reports dungeon level 0, then refreshes dungeon info. Only when both requests succeed does
	/// it log the end, restore time and camera state, stop recording, store the new dungeon data
	/// and load sceneEnum. If either request fails, the scene stays as it is.
	/// </summary>
	public void GiveupGame(SceneEnum sceneEnum)
	{
		WWWHelper.GameoverForPve(0, 406, (int)ingameInfo.CalcRemainTime(), (WWWResponse.GameoverForPve res) => (!WWWError.IsSuccess(res)) ? HandleError() : HandleSuccess(res));
		bool HandleSuccess(WWWResponse.GameoverForPve res)
		{
			WWWHelper.GetDungeonInfo(delegate(WWWResponse.GetDungeonInfo _response)
			{
				if (WWWError.IsSuccess(_response))
				{
					int leaderTraining = 0;
					List<string> enemyTrainings = new List<string>();
					int enemyCount = 0;
					for (int idx = 0; idx < UnitManager.PlayerDatas.Count; idx++)
					{
						if (UnitManager.PlayerDatas[idx].usn == MainSystem.usn)
						{
							for (int k2 = 0; k2 < ((!UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[idx].cardId)) ? 0 : UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId].Count); k2++)
							{
								int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId][k2].TRAINING_ID;
								if (trainingId % 100 < 10)
								{
									leaderTraining = Mathf.Max(leaderTraining, trainingId % 10);
								}
							}
						}
						else if (!UnitManager.IsSameTeam(UnitManager.PlayerDatas[idx].team))
						{
							if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
							{
								enemyTrainings.Add(0.ToString());
							}
							else
							{
								enemyTrainings.Add(0.ToString());
								for (int k = 0; k < ((!UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[idx].cardId)) ? 0 : UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId].Count); k++)
								{
									int enemyTrainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[idx].cardId][k].TRAINING_ID;
									if (enemyTrainingId % 100 < 10)
									{
										enemyTrainings[enemyCount] = Mathf.Max(int.Parse(enemyTrainings[enemyCount]), enemyTrainingId % 10).ToString();
									}
								}
							}
							enemyCount++;
						}
					}
					string enemy_usn = string.Join("-", enemyTrainings.ToArray());
					string equipLog = string.Empty;
					if (UnitManager.leaderEquipContainer.ContainsKey(MainSystem.usn))
					{
						for (int l2 = 0; l2 < UnitManager.leaderEquipContainer[MainSystem.usn].Count; l2++)
						{
							equipLog += $"{((l2 > 0) ? "-" : string.Empty)}{UnitManager.leaderEquipContainer[MainSystem.usn][l2].ToString()}";
						}
					}
					if (equipLog.Length <= 0)
					{
						equipLog = "0";
					}
					RuneDungeonData.List dungeonData = GameBridge.GetRuneDungeonList(MainSystem.user.runeDungeon.dungeonId);
					int missionCardLevel = GameBridge.Setting.GetMissionCardLevelByDifficulity((int)dungeonData.DUNGEON_LEVEL);
					int mission_card_id = MainSystem.user.runeDungeon.dungeonInfo.mission_card_id;
					bool isMissionCard = UnitManager.GetPlayerData().cardId == mission_card_id && missionCardLevel <= UnitManager.GetPlayerData().level;
					int gameType = 1;
					int? emptyValue = null;
					int playtime = res.playtime;
					int score = ((UnitManager.MyTeam != TeamType.Light) ? ingameInfo.mTowerScore_DarkSide : ingameInfo.mTowerScore_LightSide);
					// resultCode is cast to char and passed in the result-tag slot that
					// ReqestGameOver fills with 'W', 'L' or 'D'. The currency amounts here are all
					// 0.
					int resultCode = 71;
					int resultValue = 0;
					long gameCurrencyAmount = 0L;
					long gameRewardCurrencyAmount = 0L;
					long pvpCurrencyAmount = 0L;
					long pvpRewardCurrencyAmount = 0L;
					int rate = MainSystem.user.DarkRankingPoint;
					int new_rate = MainSystem.user.DarkRankingPoint;
					int rate2 = MainSystem.user.LightRankingPoint;
					int new_rate2 = MainSystem.user.LightRankingPoint;
					int old_score = 0;
					int new_score = 0;
					int extraValue = 0;
					TeamType team = UnitManager.MyTeam;
					long? emptyLong = null;
					int zoomMode;
					if (!FollowCamera.Active.IsFollowTarget())
					{
						zoomMode = (int)FollowCamera.Active.ZoomMode;
						NMLogSender.GameEnd(gameType, emptyValue, null, null, null, 0, null, playtime, score, (char)resultCode, resultValue, gameCurrencyAmount, gameRewardCurrencyAmount, pvpCurrencyAmount, pvpRewardCurrencyAmount, rate, new_rate, rate2, new_rate2, old_score, new_score, extraValue, team, null, emptyLong, null, zoomMode, 1, 0, 0, 0, "Quest.UUID", null, leaderTraining, enemy_usn, equipLog, res.reward_list, res.mission_reward_list, isMissionCard, null);
					}
					else
					{
						zoomMode = (int)FollowCamera.Active.ZoomMode;
						NMLogSender.GameEnd(gameType, emptyValue, null, null, null, 0, null, playtime, score, (char)resultCode, resultValue, gameCurrencyAmount, gameRewardCurrencyAmount, pvpCurrencyAmount, pvpRewardCurrencyAmount, rate, new_rate, rate2, new_rate2, old_score, new_score, extraValue, team, null, emptyLong, null, zoomMode, 0, 0, 0, 0, "Quest.UUID", null, leaderTraining, enemy_usn, equipLog, res.reward_list, res.mission_reward_list, isMissionCard, null);
					}
					TimerManager.ResumeTimeScale();
					DisableCameraEventScope.Apply();
					GameBridge.StopRecording(true);
					// The refreshed dungeon data is stored before NextLoadLevel starts, so it is
					// already in place when the scene change begins.
					MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
					MainSystem.RunSystemCoroutine(NextLoadLevel(sceneEnum), null);
					return true;
				}
				return false;
			});
			return true;
		}
		bool HandleError()
		{
			return false;
		}
	}
}
