/*
 * Sets up PVE mode 4, where the player's leader and ally AI leaders face enemy AI leaders, all
 * read from a stage asset picked by chapter and stage. OnPreLoad loads the asset, chooses the team
 * and loads the level. It then registers player data and match-user info for the player, each ally
 * and each enemy. OnPreProcessLoad loads the map prefab. LoadLevel prepares the battle world and
 * sends each deck as an entity list. StartGame creates the ally and enemy leader entities at team
 * spawn slots and activates their AI. In each step, ally ids count up from usn+1 and enemy ids
 * from usn+100.
 */
using System.Collections;
using UnityEngine;


public class PVEManyLeaderAiElement : GameBaseElement
{
    public GameObject GameStageFSM;

    /// <summary>
    /// Filled with chapter id, then stage id. For example, chapter 2 and stage 5 give
    /// PVE/Chapter/Stage_2_5.asset.
    /// </summary>
    public static readonly string GAME_STAGE_ASSET_NAME = "PVE/Chapter/Stage_{0}_{1}.asset";

    private PveStageAsset pveAssetData;

    public static bool IsMode()
    {
        if (MainSystem.current_PveData == null) return false;
        if (MainSystem.current_PveData.GAME_MODE != 4) return false;
        return true;
    }

    public override void OnPreLoad()
    {
        int chapter_id = MainSystem.current_PveData.CHAPTER_ID;
        int stage_id = MainSystem.current_PveData.STAGE_ID;

        // Everything after this line, and LoadLevel and StartGame, read pveAssetData, so the asset
        // is loaded first.
        pveAssetData = ResourceManager.Load<PveStageAsset>(string.Format(GAME_STAGE_ASSET_NAME, chapter_id, stage_id), true);

        // 리더 카드 데이터 읽기
        CardProperty leaderCard = this.GetMyLeaderProperty();

        // ally team & temp setup
        UnitManager.ChooseTeam(GetMyTeam(), TeamType.Unknown);

        BundleManager.UnloadBundle(false);

        // map 구성
        StageListProperty stageList = GameBridge.GetStageList(MainSystem.current_PveData.MAP_STAGE_ID);
        // The stage list row maps the PVE MAP_STAGE_ID to the level resource id and stage id.
        // LoadLevel and OnPreProcessLoad read these back from MainSystem.level.
        MainSystem.level.SetId(stageList.RESOURCE_LEVEL);
        MainSystem.level.SetStageId(stageList.STAGE_ID);
        MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);

        //player data 추가 
        AddPlayerData();

        //ally ai data 추가
        AddAllyAiData();

        //enemy ai data 추가
        AddEnemyAiData();
    }

    public override IEnumerator OnPreProcessLoad()
    {
        // map addressable 로드
        string prefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, this.GetMyTeam());
        yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(prefabName));
    }

    void AddPlayerData()
    {
        {
            // The player's usn is the base from which every AI id below is derived.
            PlayerData playerData = new PlayerData();
            playerData.usn = MainSystem.usn;
            playerData.team = this.GetMyTeam();
            playerData.SetHeroID(this.GetMyLeaderID(), false);
            playerData.slotIndex = 0;
            playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
            playerData.isEscaped = false;
            playerData.nickname = MainSystem.user.Nick;
            playerData.accountLevel = 1;
            // The era skill comes from the stage asset's player deck.
            playerData.eraSkillId = Util.GetEraSkillId(pveAssetData.myDeckIds);

            UnitManager.AddPlayerData(playerData);

            MatchUserData? matchUserData;
            // Match-user info is added only when none exists yet for this usn.
            if (!MainSystem.GetMatchUserData(playerData.usn, out matchUserData))
            {
                PktMatchUserSimpleInfo mui = new PktMatchUserSimpleInfo();
                mui.usn = playerData.usn;
                mui.leaderCardId = this.GetMyLeaderID();
                mui.nick = playerData.nickname;
                mui.faction = (int)playerData.team;
                mui.tierCode = 0;
                mui.clanNo = 0;
                mui.clanMemberGrade = 0;

                for (int i = 0; i < pveAssetData.myDeckIds.Length; i++)
                {
                    mui.deckinfo.Add(pveAssetData.myDeckIds[i]);
                }

                mui.clanName = MainSystem.user.ClanName;

                MainSystem.AddMatchUser(new MatchUserData(mui));
            }
        }
    }

    void AddAllyAiData()
    {
        // Ally ids continue from the player's usn. The increment comes before use, so the first
        // ally gets usn+1.
        long usn = MainSystem.usn;

        //아군 ALLY_AI_count
        for (int i = 0; i < pveAssetData.allyDecks.Length; ++i)
        {
            AiDeckInfo allyai = pveAssetData.allyDecks[i];
            // Null slots and decks with no cards are skipped and use up no id.
            if (allyai == null)
                continue;
            if (allyai.deckIds.Length == 0)
                continue;

            usn++;

            PlayerData playerData = new PlayerData();
            playerData.team = GetMyTeam();
            playerData.usn = usn;
            playerData.SetHeroID(allyai.LeaderID, false);
            // The nickname is the numeric id as text. For example, usn 5000 gives allies named
            // 5001, 5002 and so on.
            playerData.nickname = usn.ToString();
            playerData.slotIndex = 0;
            playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
            playerData.isEscaped = false;
            playerData.accountLevel = 1;
            playerData.ai = true;

            UnitManager.AddPlayerData(playerData);

            MatchUserData? matchUserData;
            if (!MainSystem.GetMatchUserData(playerData.usn, out matchUserData))
            {
                PktMatchUserSimpleInfo mui = new PktMatchUserSimpleInfo();
                mui.usn = playerData.usn;
                mui.leaderCardId = allyai.LeaderID;
                mui.nick = playerData.nickname;
                mui.faction = (int)playerData.team;
                mui.tierCode = 0;
                mui.clanNo = 0;
                mui.clanMemberGrade = 0;

                for (int ix = 0; ix < allyai.deckIds.Length; ix++)
                {
                    mui.deckinfo.Add(allyai.deckIds[ix]);
                }

                mui.clanName = MainSystem.user.ClanName;

                MainSystem.AddMatchUser(new MatchUserData(mui));
            }
        }
    }

    void AddEnemyAiData()
    {
        // Enemy ids start at usn+100 and are incremented after use. They stay apart from ally ids
        // while there are fewer than 100 allies.
        long enemyusn = MainSystem.usn + 100;
        for (int i = 0; i < pveAssetData.enemyDecks.Length; ++i)
        {
            AiDeckInfo enemyai = pveAssetData.enemyDecks[i];
            if (enemyai == null)
                continue;
            if (enemyai.deckIds.Length == 0)
                continue;

            PlayerData playerData = new PlayerData();
            playerData.team = GetEnemyTeam();
            playerData.usn = enemyusn;
            playerData.SetHeroID(enemyai.LeaderID, false);
            playerData.nickname = enemyusn.ToString();
            playerData.slotIndex = 0;
            playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
            playerData.isEscaped = false;
            playerData.accountLevel = 1;
            playerData.ai = true;

            UnitManager.AddPlayerData(playerData);

            MatchUserData? matchUserData;
            if (!MainSystem.GetMatchUserData(playerData.usn, out matchUserData))
            {
                PktMatchUserSimpleInfo mui = new PktMatchUserSimpleInfo();
                mui.usn = playerData.usn;
                mui.leaderCardId = enemyai.LeaderID;
                mui.nick = playerData.nickname;
                mui.faction = (int)playerData.team;
                mui.tierCode = 0;
                mui.clanNo = 0;
                mui.clanMemberGrade = 0;

                for (int ix = 0; ix < enemyai.deckIds.Length; ix++)
                {
                    mui.deckinfo.Add(enemyai.deckIds[ix]);
                }

                // Enemies get an empty clan name, while the player and allies take the user's.
                mui.clanName = string.Empty;

                MainSystem.AddMatchUser(new MatchUserData(mui));
            }
            // Only reached for kept decks, so skipped slots leave the next enemy's id unchanged.
            enemyusn++;
        }
    }

    private CardProperty GetMyLeaderProperty(){
        if(pveAssetData == null){ return null;}
        if(pveAssetData.myDeckIds == null){ return null;}
        if(pveAssetData.myDeckIds.Length == 0){ return null;}

        // Looks up the card by the first deck id divided by 100 with integer division. For
        // example, 123456 gives card 1234. Returns null when the asset or deck is missing or
        // empty.
        return GameBridge.GetCardProperty(pveAssetData.myDeckIds[0] / 100);
    }

    /// <summary>
    /// The first id of the stage's player deck serves as the leader id. It is 0 when there is no
    /// asset or the deck is empty.
    /// </summary>
    private int GetMyLeaderID(){
        if(pveAssetData == null){ return 0;}
        if(pveAssetData.myDeckIds.Length == 0){ return 0;}

        return pveAssetData.myDeckIds[0];
    }

    private TeamType GetMyTeam(){
        // The team is the leader id divided by 100000. For example, 123456 gives team value 1, and
        // a leader id of 0 gives 0.
        return (TeamType)(this.GetMyLeaderID() / 100000);
    }

    private TeamType GetEnemyTeam(){
        // A team value of 1 gets Light as the enemy. Every other value, including 0, gets Dark.
        if(GetMyLeaderID() / 100000 == 1){ return TeamType.Light;}

        return TeamType.Dark;
    }

    public override void LoadLevel()
    {
        MainSystem.level.SetMode(BattleEnum.Off_Training);
        // The opposing team passed here is Dark unless the player is Dark, in which case it is
        // Light.
        GameBridge.PrepareWorld(
            0,
            MainSystem.level.id,
            MainSystem.level.stageId,
            1, // more than 0
            1, // more than 0
            UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt(),
            UnitManager.MyTeam.ToInt(),
            (int)MainSystem.level.mode,
            0,
            1 // start battle world
            );

        // Post-increments advance order and id after each call. The player goes in with order 0
        // and id usn, and allies follow with orders 1, 2, … and ids usn+1, usn+2, ….
        var userOrder = 0;
        var entityID = MainSystem.usn;
        var myTeam = UnitManager.MyTeam.ToInt();
        var enemyTeam = UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt();

        GameBridge.ReceiveEntityList(
            0,
            entityID++,
            userOrder++,
            4,
            pveAssetData.myDeckIds,
            0,
            0,
            UnitManager.MyTeam.ToInt(),
            -1,
            0,
            -1,
            0);

        if(pveAssetData.allyDecks != null){
            foreach (var allyDeck in pveAssetData.allyDecks)
            {
                // A null ally slot is skipped without advancing id or order, the same as in
                // StartGame.
                if(allyDeck == null){ continue;}
                
                GameBridge.ReceiveEntityList(
                    0,
                    entityID++,
                    userOrder++,
                    4,
                    allyDeck.deckIds,
                    1,
                    0,
                    myTeam,
                    -1,
                    0,
                    -1,
                    0);
            }
        }

        // Enemy orders restart at 0 and enemy ids at usn+100, the same starting values
        // AddEnemyAiData and StartGame use.
        userOrder = 0;

        if(pveAssetData.enemyDecks == null){return;}

        entityID = MainSystem.usn + 100;

        foreach (var enemyDeck in pveAssetData.enemyDecks)
        {
            if(enemyDeck == null){ continue;}

            GameBridge.ReceiveEntityList(
                0,
                entityID++,
                userOrder++,
                4,
                enemyDeck.deckIds,
                1,
                0,
                enemyTeam,
                -1,
                0,
                -1,
                0);
        }
    }

    public override void StartGame()
    {
        GameBridge.StartNavigation();

        #region Create Ally AI & entity ----------------------------------
        var userOrder = 0;
        // Only ally and enemy leaders are created here, so ally ids start at usn+1, matching the
        // ids LoadLevel gave them.
        var entityID = MainSystem.usn + 1;
        var myTeam = UnitManager.MyTeam.ToInt();
        var enemyTeam = UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt();
        var level = MainSystem.level;
        var info = level.map.Info;

        foreach (var allyDeck in pveAssetData.allyDecks)
        {
            if(allyDeck  == null){ continue;}

            // The spawn slot wraps around the team's slot count, and team value minus 1 indexes
            // info.data. For example, with 3 slots the fourth ally (order 3) reuses slot 0. Only
            // the first spawn point of a slot is used.
            var slot = userOrder % (info.data[myTeam - 1].slot_spawns.Length);
            // The entity created below packs the team into the bits from 24 upward, above the
            // leader id. For example, team 2 and leader 123456 give 33554432 + 123456 = 33677888.
            var spawn = info.data[myTeam - 1].slot_spawns[slot].spawns[0];

            // create entity
            UnitManager.CreateEntity(
                0,
                userOrder,
                (myTeam << 24) + allyDeck.LeaderID,
                spawn.position,
                Vector3.zero,
                entityID);

            // activate Ai
            AiInfoProperty aiInfo = GameBridge.GetAiInfo(allyDeck.aiId);
            // The AI function type and difficulty come from the deck's aiId row. They are applied
            // to the entity id just used in CreateEntity.
            GameBridge.ActivateAiLeader_LevelofDifficulty(
                0,
                entityID,
                true,
                aiInfo.FUNCTION_TYPE,
                aiInfo.DIFFICULTY);

            entityID++;
            userOrder++;
        }

        userOrder = 0;
        // The enemy order count starts again from 0, matching the orders LoadLevel gives.
        entityID = MainSystem.usn + 100;

        foreach (var enemyDeck in pveAssetData.enemyDecks)
        {
            if(enemyDeck == null){ continue;}

            // Enemies use the same wrap-around spawn choice, over the enemy team's slots.
            var slot = userOrder % (info.data[enemyTeam - 1].slot_spawns.Length);
            var spawn = info.data[enemyTeam - 1].slot_spawns[slot].spawns[0];

            // create entity
            UnitManager.CreateEntity(
                0,
                userOrder,
                (enemyTeam << 24) + enemyDeck.LeaderID,
                spawn.position,
                Vector3.zero,
                entityID);

            // activate Ai
            AiInfoProperty aiInfo = GameBridge.GetAiInfo(enemyDeck.aiId);
            GameBridge.ActivateAiLeader_LevelofDifficulty(
                0,
                entityID,
                true,
                aiInfo.FUNCTION_TYPE,
                aiInfo.DIFFICULTY);

            entityID++;
            userOrder++;
        }
        
        #endregion
    }
}
