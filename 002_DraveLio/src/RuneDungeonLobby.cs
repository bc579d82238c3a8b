/*
 * Builds the rune dungeon lobby from MainSystem.user.runeDungeon. When the cached data is dirty it
 * is fetched again, then the schedule and stage list of the current dungeon group fill the title,
 * mission card, reward progress and a grid of RuneDungeonListItem rows. Awake locks camera events
 * and the back button, and Start releases them only after the era info request finishes. After a
 * refresh, a one-second polling coroutine waits for the data to turn dirty again. When the bonus
 * play count reaches DUNGEON_REWARD_MAX, a bonus request pays out, shows the reward popup and
 * refetches.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class RuneDungeonLobby : SceneUIRoot
{
	[Header("Main")]
	public UIWidget mainWidget;
	
	[Header("Title")]
	public UILabel factionLabel;
	public UISprite factionImg;
	public UILabel dungeonTitleLabel;
	public UILabel dungeonDescLabel;
	public UILabel playCountLabel;
	public UILabel tooltipLabel;
	
	[Header("MissionCard")]
	public CardItem missionCard;
	public UILabel[] requireDesc;
	public UISprite[] requireCheck;
	public Color requireYesColor = Color.white;
	public Color requireNoColor = Color.black;

	[Header("SynergyCard")]
	public DeckItem synergyCard;
	public UILabel leaderNameLabel;

	[Header("Reward")]
	public UILabel rewardProgressLabel;
	public UISprite rewardProgressImg;

	[Header("Stage List")]
	public List<RuneDungeonListItem> runeDungeonList = new List<RuneDungeonListItem>();
	public RuneDungeonListItem stageItemPrefab;
	public UIGrid grid;

	CardEraEnum eraEnum;
	TeamType teamType = TeamType.Unknown;
	RuneDungeonData.Schedule scheduleData;
	List<RuneDungeonData.List> listDatas;
	/// <summary>
	/// Guards UpdateRuneDungeonInfo: it is set on the first call and never reset in this class, so
	/// every later call returns without fetching.
	/// </summary>
	bool updateRuneDungeon = false;

	[Header("Faction Texture")]
	public UITexture[] factionBgTexture;

	protected override void Awake()
	{
		// Both locks are held until Start has waited for the era info; the matching Release calls
		// come at the end of Start.
		DisableCameraEventScope.Lock();
		BackButtonScope.Lock();
		base.Awake();
		InitDungeonInfo();
		mainWidget.alpha = 0f;
	}

	public void InitDungeonInfo()
	{
		// Without playInfo there is nothing to show, so the bonus check, the refresh and the UI
		// build are all skipped.
		if( MainSystem.user.runeDungeon.playInfo != null )
		{
			CheckAttandanceReward();
			UpdateRuneDungeonInfo();
			UpdateData();
		}
	}

	/// <summary>
	/// Returns null for a negative index or one at or past the row count instead of throwing.
	/// </summary>
	public RuneDungeonListItem GetRuneDungeonItem(int index)
	{
		if (index < 0)
			return null;
		if (runeDungeonList.Count <= index)
			return null;
		return runeDungeonList[index];
	}

	protected override IEnumerator Start()
	{
		yield return StartCoroutine( base.Start() );

		yield return StartCoroutine( CheckEraInfo() );
		DisableCameraEventScope.Release();
		BackButtonScope.Release();
	}

	public IEnumerator CheckEraInfo()
	{
		// A null request means nothing was sent, so the coroutine ends at once; otherwise it
		// yields once per frame until the response arrives.
		WWWRequest _request = MainSystem.user.EraSkillData.RequestEarInfo();
		if( _request != null )
		{
			while( _request.IsDone == false )
				yield return null;
		}
	}

	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.UnRankedMatch), null);
	}

	void UpdateRuneDungeonInfo()
	{
		if( updateRuneDungeon == true ) return;

		updateRuneDungeon = true;
		// Fetches only when the cached data is reported dirty; any running timer is stopped first,
		// so at most one polling coroutine exists once the response starts a new one.
		if( MainSystem.user.runeDungeon.IsDirtyRuneDungeonInfo() == true )
		{
			if( runeDungeonProc != null )
			{
				StopCoroutine( runeDungeonProc );
				runeDungeonProc = null;
			}

			WWWHelper.GetDungeonInfo((_response) => {
				if (WWWError.IsSuccess(_response))
				{
					MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
					UpdateData();
					runeDungeonProc = StartCoroutine( UpdateRuneDungeonTimer() );
					return true;
				}
				return false;
			});
		}
	}

	Coroutine runeDungeonProc = null;
	/// <summary>
	/// Waits one second, then checks dirtiness once per second; when the data turns dirty it calls
	/// UpdateRuneDungeonInfo and ends.
	/// </summary>
	IEnumerator UpdateRuneDungeonTimer()
	{
		yield return new WaitForSeconds( 1f );
		while( MainSystem.user.runeDungeon.IsDirtyRuneDungeonInfo() == false )
			yield return new WaitForSeconds( 1f );

		UpdateRuneDungeonInfo();
	}

	public override IEnumerator LoadingProcess(string parameter)
	{
		// The fetch finishes before the base loading step, and InitDungeonInfo runs again from the
		// callback to rebuild the UI from the new data.
		if( MainSystem.user.runeDungeon.IsDirtyRuneDungeonInfo() == true )
		{
			WWWRequest reqest = WWWHelper.GetDungeonInfo( (_response) => {
				if( WWWError.IsSuccess( _response ) )
				{
					MainSystem.user.runeDungeon.SetData( _response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info );
					InitDungeonInfo();
					return true;
				}
				return false;
			} );

			while( reqest.IsDone == false )
				yield return null;
		}

		yield return base.LoadingProcess(parameter);
	}

	public override void Fadein()
	{
		MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
	}
	
	void CheckAttandanceReward()
	{
		// E.g. with DUNGEON_REWARD_MAX 10, a count of 9 returns here and 10 or more sends the
		// bonus request; on success the local count is reset to 0 before the popup is shown.
		if( MainSystem.user.runeDungeon.playInfo.add_reward_play_count < GameBridge.Setting.DUNGEON_REWARD_MAX  )
			return;
		
		WWWHelper.DungeonGetBonus((_response) => {
			bool isSuccess = false;
			if( WWWError.IsSuccess( _response ) )
			{
				var _reward = _response.bonus_reward_list;
				
				MainSystem.user.runeDungeon.playInfo.add_reward_play_count = 0;
				
				OnAttandanceReward( _reward );
				
				isSuccess = true;
			}
			return isSuccess;
		});
	}
	
	void UpdateData()
	{
		var dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
		
		if( dungeonInfo == null )
			return;
		
		scheduleData = GameBridge.GetRuneDungeonSchedule( dungeonInfo.dungeon_group_id );
		
		if ( scheduleData != null )
		{
			listDatas = GameBridge.GetRuneDungeonList_ByGroupId( dungeonInfo.dungeon_group_id );
			if( listDatas != null )
			{
				UpdateUI();
			}
		}
	}


	void UpdateUI()
	{
		eraEnum = (CardEraEnum)scheduleData.DUNGEON_ERA.Value;
		teamType = CardEraEnumExtension.ConvertTeamType(eraEnum);

		// Light shows background texture 1; Dark and every other team show texture 0.
		switch (teamType)
		{
			case TeamType.Dark:
				factionBgTexture[0].gameObject.SetActive(true);
				factionBgTexture[1].gameObject.SetActive(false);
				break;
			case TeamType.Light:
				factionBgTexture[0].gameObject.SetActive(false);
				factionBgTexture[1].gameObject.SetActive(true);
				break;
			default:
				factionBgTexture[0].gameObject.SetActive(true);
				factionBgTexture[1].gameObject.SetActive(false);
				break;
		}

		RuneDungeon.DungeonInfo dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
		RuneDungeon.PlayInfo playInfo = MainSystem.user.runeDungeon.playInfo;
		
		// The era named in the faction title comes from the first stage of the group's list,
		// looked up again here rather than taken from listDatas.
		RuneDungeonData.List _data = GameBridge.GetRuneDungeonList(GameBridge.GetRuneDungeonList_ByGroupId(MainSystem.user.runeDungeon.dungeonInfo.dungeon_group_id)[0].DUNGEON_ID);
		
		// Title
		factionLabel.text = string.Format(StringTable.Get( "DUNGEON_TITLE_QUEST_ERA" ),StringTable.GetEra(_data.DUNGEON_ERA.Value));
		
		// The faction image uses the inverse of the dungeon's team.
		factionImg.spriteName = StringTable.GetFactionSprite2(TeamTypeExtension.InverseTeam(teamType).ToInt());
		dungeonTitleLabel.text = StringTable.GetRuneDungeonTitle(scheduleData.DUNGEON_GROUP_ID);
		dungeonDescLabel.text = StringTable.GetRuneDungeonDesc(scheduleData.DUNGEON_GROUP_ID);
		// Remaining plays clamp at zero: with DUNGEON_PLAY_AMOUNT 5, play_count 2 shows "3 / 5"
		// and play_count 7 shows "0 / 5".
		playCountLabel.text = string.Format("{0} / {1}", GameBridge.Setting.DUNGEON_PLAY_AMOUNT - Mathf.Min(playInfo.play_count, GameBridge.Setting.DUNGEON_PLAY_AMOUNT), GameBridge.Setting.DUNGEON_PLAY_AMOUNT );

		// Card
		synergyCard.UpdateLeaderUI(dungeonInfo.mission_card_id, 0);
		leaderNameLabel.text = StringTable.GetCardName(dungeonInfo.mission_card_id);
		// The leader card's collider is turned off so the card does not take clicks in the lobby.
		BoxCollider2D bc = synergyCard.GetComponent<BoxCollider2D>();
		if (bc)
		{
			bc.enabled = false;
		}
		
		// Reward
		rewardProgressLabel.text = string.Format("{0} / {1}",playInfo.add_reward_play_count, GameBridge.Setting.DUNGEON_REWARD_MAX);
		// E.g. 3 of 10 bonus plays gives a fill of 0.3; the float cast keeps integer division from
		// truncating it to 0.
		rewardProgressImg.fillAmount = (float)playInfo.add_reward_play_count / GameBridge.Setting.DUNGEON_REWARD_MAX;

		// Map
		runeDungeonList.Clear();

		// Rows are rebuilt from scratch, with the list cleared and the grid's children removed, so
		// GetRuneDungeonItem(i) matches listDatas[i].
		grid.RemoveAllChild();
		for (int i = 0; i < listDatas.Count; i++)
		{
			var item = Instantiate(stageItemPrefab);
			item.transform.parent = grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			item.UpdateUI(listDatas[i].DUNGEON_ID, listDatas[i].DUNGEON_LEVEL, listDatas[i].DUNGEON_RECOMMEND_TIER, listDatas[i].DUNGEON_RESOURCE_LEVEL, teamType);

			runeDungeonList.Add(item);
		}

		// Repositioned once after every row is parented, so the grid lays them all out together.
		grid.Reposition();
	}
	
	public void OnApplyTooltipText()
	{
		if ( tooltipLabel != null && scheduleData != null )
		{
			tooltipLabel.text = StringTable.GetRuneDungeonInfo( scheduleData.DUNGEON_GROUP_ID );
		}
	}
	
	public void OnClick_Reward()
	{
		var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonAdditionalRewardPopup>();
		popup.SetRewardGuideMode( true );
		popup.UpdateUI();
	}

	/// <summary>
	/// Shows the reward, adds the runes and materials to the local inventory and logs them, then
	/// fetches dungeon info again so the lobby redraws with the server's counts.
	/// </summary>
	public void OnAttandanceReward(WWWResponse.Reward reward)
	{
		var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonAdditionalRewardPopup>();
		popup.SetReward(reward);
		popup.UpdateUI();

		InventorySystem.Equip.AddItemList(reward.RewardRuneList);
		InventorySystem.Common.AddList(reward.RewardRuneMaterialList);
		
		NMLogSender.CombatDataQuestAttendanceReward(reward);
		
		WWWHelper.GetDungeonInfo((_response) => {
			if( WWWError.IsSuccess( _response ) )
			{
				MainSystem.user.runeDungeon.SetData( _response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info );
				UpdateData();
				return true;
			}
			return false;
		} );
	}

}
