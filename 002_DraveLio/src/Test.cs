/*
 * Sets up a stand-alone battle from TestSystem settings. Awake binds the UI camera and applies a
 * static stage override. The Start coroutine loads game data, registers the leader player, loads
 * the stage map and waits for it, then builds ally and enemy players from the configured decks
 * before starting the game in test mode. OnClick later toggles AI for allied players other than
 * the leader. TestSystem.instance must already exist, since both Awake and Start read it.
 */
using UnityEngine;
using System.Collections;
using TordeVia;
using System.Collections.Generic;
public class Test: MonoBehaviour
{
	public UICamera uiCamera;
	public static int PLAYER_USN = 1;

	public static int stageId = 0;
	public int ping = 5;

	private bool ActiveAI = true;
    [SerializeField]
    private GameObject ActiveAIImg;
	private void Awake()
	{
		MainSystem.ui.camera = uiCamera;

		// A non-zero static stageId replaces TestSystem's own value, so a static 20305 wins over
		// the default 10101.
		if (stageId != 0)
		{
			TestSystem.instance.stageId = stageId;
		}
	}

	private IEnumerator Start()
    {
		GameBridge.LoadData(MainSystem.config);
		MainSystem.level.SetMode(BattleEnum.Off_None);

		// 아군 팀 결정
		TeamType myTeam = (TeamType)(TestSystem.instance.startHero / 100000);
		// Derived from myTeam, since ChooseTeam below has not set UnitManager.MyTeam yet.
		TeamType otherTeam = (TeamType)((myTeam == TeamType.Dark)? 2: 1);
		// The team comes from integer division of the start hero ID by 100000, so hero 112345
		// gives team value 1; the second team is left Unknown.
		UnitManager.ChooseTeam (myTeam, TeamType.Unknown);

		// 플레이어 정보.
		int leaderUsn = PLAYER_USN;

		{
			PlayerData player = new PlayerData();
			// Post-increment gives the leader PLAYER_USN (1 by default) and leaves leaderUsn at
			// the next free number for the AI players.
			player.usn = leaderUsn++;
			player.team = myTeam;
			player.isEscaped = false;
			player.SetHeroID(TestSystem.instance.startHero, false);
			player.eraSkillId = Util.GetEraSkillId(TestSystem.instance.startDeck);
			UnitManager.AddPlayerData(player);
		}

        #region 스테이지 정보 설정
        // 업적 이벤트를 위한 정보 전달.
        StageListProperty stageInfo = GameBridge.GetStageList(TestSystem.instance.stageId);
		// RESOURCE_LEVEL sets the level ID, and together with the team it picks the map prefab
		// name loaded below.
		MainSystem.level.SetId(stageInfo.RESOURCE_LEVEL.Value);
		MainSystem.level.SetStageId(TestSystem.instance.stageId);
        #endregion

        // 맵 로드.
		string fileName = MapInfo.GetMapPrefabName(stageInfo.RESOURCE_LEVEL.Value, myTeam);
		SWCoroutine loadlevel = SWCoroutineManager.StartSWCoroutine(this, ResourceManager.LoadLevelAsync(fileName), null);
		// Polls the load every frame, then yields one extra frame before any players are created.
		while(!loadlevel.IsDone)
		{
			yield return null;
		}
		yield return null;
        #region 아군 플레이어 검증 AI 생성
        List<List<int>> allyDeck = new List<List<int>>();
		// A deck counts only when it is non-empty and its first card is non-zero; that first card
		// is the leader card passed to AddAIPlayerData.
		if (TestSystem.instance.allyDeck_2.Length != 0)
		{
			if (TestSystem.instance.allyDeck_2[0] != 0)
			{
				var AlleyDeck = new List<int>();
				for (int i=0; i<TestSystem.instance.allyDeck_2.Length; i++)
				{
					AlleyDeck.Add(TestSystem.instance.allyDeck_2[i]);
				}
				allyDeck.Add(AlleyDeck);
				{					
					AddAIPlayerData(myTeam, leaderUsn++, TestSystem.instance.allyDeck_2[0]);
				}
			}
		}


		if (TestSystem.instance.allyDeck_3.Length != 0)
		{
			if (TestSystem.instance.allyDeck_3[0] != 0)
	     	{
				var AlleyDeck = new List<int>();
				for (int i=0; i<TestSystem.instance.allyDeck_3.Length; i++)
				{
					AlleyDeck.Add(TestSystem.instance.allyDeck_3[i]);
				}
				allyDeck.Add(AlleyDeck);
		        {
			         AddAIPlayerData(myTeam, leaderUsn++, TestSystem.instance.allyDeck_3[0]);
		        }
	    	}
		}

		// AI IDs are listed in slot order whether or not the matching decks were used.
		List<int> aiIdsForAlly = new List<int>(){
			TestSystem.instance.ally_2_AiId,
			TestSystem.instance.ally_3_AiId,
		};

        #endregion
        #region 적 플레이어 검증 AI 생성
        // Same mapping as otherTeam.
        TeamType enemyTeam = (TeamType)((myTeam == TeamType.Dark)? 2: 1);
		
		List<List<int>> enemyDeck = new List<List<int>>();
		if (TestSystem.instance.enemyDeck_1.Length != 0)
		{
			if (TestSystem.instance.enemyDeck_1[0] != 0)
			{
				var EnemyDeck = new List<int>();
				for (int i=0; i<TestSystem.instance.enemyDeck_1.Length; i++)
				{
					EnemyDeck.Add(TestSystem.instance.enemyDeck_1[i]);
				}
				enemyDeck.Add(EnemyDeck);
		        {
			        AddAIPlayerData(enemyTeam, leaderUsn++, TestSystem.instance.enemyDeck_1[0]);
		        }
			}
		}

		if (TestSystem.instance.enemyDeck_2.Length != 0)
		{
			if (TestSystem.instance.enemyDeck_2[0] != 0)
			{
				var EnemyDeck = new List<int>();
				for (int i=0; i<TestSystem.instance.enemyDeck_2.Length; i++)
				{
					EnemyDeck.Add(TestSystem.instance.enemyDeck_2[i]);
				}
				enemyDeck.Add(EnemyDeck);
		        {
			         AddAIPlayerData(enemyTeam, leaderUsn++, TestSystem.instance.enemyDeck_2[0]);
		        }
			}
		}
		
		if (TestSystem.instance.enemyDeck_3.Length != 0)
		{
			if (TestSystem.instance.enemyDeck_3[0] != 0)
			{
				var EnemyDeck = new List<int>();
				for (int i=0; i<TestSystem.instance.enemyDeck_3.Length; i++)
				{
					EnemyDeck.Add(TestSystem.instance.enemyDeck_3[i]);
				}
				enemyDeck.Add(EnemyDeck);
		        {
			         AddAIPlayerData(enemyTeam, leaderUsn++, TestSystem.instance.enemyDeck_3[0]);
		        }
			}
		}

		List<int> aiIdsForEnemy = new List<int>(){
			TestSystem.instance.enemy_1_AiId,
			TestSystem.instance.enemy_2_AiId,
			TestSystem.instance.enemy_3_AiId,

		};
        #endregion
		// Each collected deck registers another player with its first card as hero and an era
		// skill taken from the whole deck. Numbering continues from leaderUsn, so with one ally
		// and one enemy deck the usns run 1, 2, 3 and then 4, 5.
		for (int i=0; i<allyDeck.Count; i++)
		{
			PlayerData player = new PlayerData();
			player.usn = leaderUsn++;
			player.team = myTeam;
			player.isEscaped = false;
			player.SetHeroID(allyDeck[i][0], false);
		    player.eraSkillId = Util.GetEraSkillId(allyDeck[i].ToArray());
			UnitManager.AddPlayerData(player);
		}

		for (int i=0; i<enemyDeck.Count; i++)
		{
			PlayerData player = new PlayerData();
			player.usn = leaderUsn++;
			player.team = otherTeam;
			player.isEscaped = false;
			player.SetHeroID(enemyDeck[i][0], false);
		    player.eraSkillId = Util.GetEraSkillId(enemyDeck[i].ToArray());
			UnitManager.AddPlayerData(player);
		}


		// AI작동 유무
		if (!TestSystem.instance.useOtherDeck)
		{
			// Clearing happens after the players are registered, so the game start gets empty
			// decks and AI ID lists while those players stay in UnitManager.
			allyDeck.Clear();
			enemyDeck.Clear();
			aiIdsForAlly.Clear();

			aiIdsForEnemy.Clear();
		}
        #region 레벨 및 트레이닝 정보 입력
        // 게임 스타트.
        MainSystem.level.StartGame_forTestMode(TestSystem.instance.RedTeamLevel, TestSystem.instance.BlueTeamLevel, TestSystem.instance.startDeck,TestSystem.instance.BattlePointMultile, TestSystem.instance.HandCardCount, TestSystem.instance.battleEnum, allyDeck, enemyDeck, aiIdsForAlly, aiIdsForEnemy, TestSystem.instance.trainingID % 100, TestSystem.instance.foilTrainingID, TestSystem.instance.equipSkillList);

        #endregion
        // Ally카메라 처리.
        FollowCamera.Active.Teamtype = myTeam;
    }
    #region AI 플레이어 데이터 추가
    /// <summary>
    /// Registers an AI-side player with the given leader card and an era skill ID of -1.
    /// Incrementing _usn changes only the local parameter, so the caller advances its own counter.
    /// </summary>
    private void AddAIPlayerData(TeamType _teamType, long _usn, int _leaderCardId) 
	{
        PlayerData player = new PlayerData();
        player.usn = _usn++;
        player.team = _teamType;
        player.isEscaped = false;
        player.SetHeroID(_leaderCardId, false);
        player.eraSkillId = -1;
        UnitManager.AddPlayerData(player);
    }
    #endregion

    public void OnClick() 
	{
		// The flag starts true, so the first click turns it off and hides ActiveAIImg.
		ActiveAI = !ActiveAI;
        ActiveAIImg.SetActive(ActiveAI);

        for (int i=0; i<UnitManager.PlayerDatas.Count; i++) 
		{
			var playerdata = UnitManager.PlayerDatas[i];

			// Skips the leader and other teams; each remaining ally gets -1 while the flag is on
			// and 9999 while it is off.
			if (playerdata.usn != PLAYER_USN && playerdata.team == UnitManager.MyTeam)
			{
				int activeAi = 9999;
				if (ActiveAI)
				{
					activeAi = -1;
				}

				// The unit's EntityID identifies the target, so every listed ally needs its unit
				// assigned by the time of the click.
				GameBridge.ActiveTempLeaderAiId(0, playerdata.unit.EntityID, activeAi);
			}
		}
	}

}
