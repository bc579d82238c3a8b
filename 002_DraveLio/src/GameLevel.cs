/*
 * Keeps the state of the current battle level (level and stage ids, stage config, map, battle
 * mode) and passes start and stop calls on to the map whenever one is set. SetMode also sets the
 * config's single-mode flag from IsStandAloneGame, and LoadLevel later reads that flag, so the
 * mode should be set before a level is loaded. A three-slot cache holds preloaded assets: slot 0
 * is the current map prefab, slot 1 the next map prefab, and slot 2 the intro FSM prefab.
 * StartPreloadingPrefab empties all slots before its coroutine fills them, and Unload empties them
 * again before destroying the level.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using SwfaEngine;
using UnityEngine;

public class GameLevel
{
    public bool isChangeLevel;
    public int id { get; private set; }
    public int stageId { get; private set; }
    public Configuration.AiStageConfig stageConfig { get; private set; }
    public Map map { get; set; }
    public BattleEnum mode { get; private set; }

    /// <summary>
    /// Handle of the running preload coroutine; it is null when none is running, and the coroutine
    /// clears it itself when it finishes.
    /// </summary>
    public SWCoroutine preloadingRoutine { get; private set; }

    /// <summary>
    /// PreloadPrefab is a struct, so Clear and the field writes below act on these array elements
    /// in place; copying a slot into a local would change only the copy.
    /// </summary>
    private readonly PreloadPrefab[] preloadPrefabs = new PreloadPrefab[3];

    /// <summary>
    /// Starting in Off_None makes a new level count as standalone, so the config is switched to
    /// single mode as soon as it exists.
    /// </summary>
    public GameLevel()
    {
        SetMode(BattleEnum.Off_None);
    }

    public void StartGame(int redTeamLV, int blueTeamLV, int[] decks, int unitATId = 0)
    {
        if (map != null) map.StartGame(redTeamLV, blueTeamLV, decks, unitATId);
    }

    public void StartGame()
    {
        if (map != null) map.StartGame();
    }

    public void StartGame_forTestMode(int redTeamLV, int blueTeamLV, int[] decks, int BPPointMultiple, int handSlotCount, BattleEnum battleEnum, List<List<int>> allyDecks = null, List<List<int>> enemyDecks = null, List<int> allyAiIds = null, List<int> enemyAiIds = null, int trainingIndex = 0, int foilTrainingID = 0, int[] equipSkillList = null)
    {
        if (map != null) map.StartGame_forTestMode(redTeamLV, blueTeamLV, decks, BPPointMultiple, handSlotCount, battleEnum, allyDecks, enemyDecks, allyAiIds, enemyAiIds, trainingIndex, foilTrainingID, equipSkillList);
    }

    public void StopGame()
    {
        if (map != null) map.StopGame();
    }

    /// <summary>
    /// The two MainSystem flags are reset for every load, and GameBridge receives the single-mode
    /// flag that SetMode last wrote.
    /// </summary>
    public void LoadLevel(int _stageId, int _levelId)
    {
        MainSystem.ReconnectedGame = false;
        MainSystem.BlockLocalPathFinding = false;
        GameBridge.LoadLevel(_stageId, _levelId, MainSystem.config.isSingleMode);
    }

    public void SetId(int level)
    {
        this.id = level;
    }

    public void SetStageId(int _id)
    {
        this.stageId = _id;
        // The id and the stage config are kept in step here, so stageConfig is always the one for
        // the stage id last set.
        UpdateStageConfig(this.stageId);
    }

    private void UpdateStageConfig( int _stageId)
    {
        // -1 means "no stage", which uses the default config; an id that GameBridge cannot resolve
        // also falls back to the default.
        if (_stageId == -1)
        {
            stageConfig = MainSystem.config.StageConfig;
            return;
        }

        var stageConfigInfo = GameBridge.GetStageConfigInfo(_stageId);
        if (stageConfigInfo != null)
        {
            stageConfig = stageConfigInfo;
        }
        else
        {
            stageConfig = MainSystem.config.StageConfig;
        }

    }

    public void SetMode(BattleEnum _mode)
    {
        this.mode = _mode;

        // 싱글, 멀티 플레이 지정
        if (MainSystem.config)
        {
            if (IsStandAloneGame())
                MainSystem.config.SetSingleMode(true);
            else
                MainSystem.config.SetSingleMode(false);
        }
    }

    public void Unload()
    {
        UnloadPreloadingMapPrefab();
        UnloadPreloadingIntroPrefab();
        GameBridge.DestroyLevel(stageId);
        this.map = null;
    }

    /// <summary>
    /// Any mode not listed logs an error, breaks out of the switch and is treated as standalone
    /// (true).
    /// </summary>
    public bool IsStandAloneGame()
    {
        switch (this.mode)
        {
            // 멀티 플레이
            case BattleEnum.Clan_Friendly_1vs1:
            case BattleEnum.Clan_Friendly_2vs2:
            case BattleEnum.Clan_Other_2vs2:
                return false;

            // 단독 플레이
            case BattleEnum.Off_None:
            case BattleEnum.Off_Training:
            case BattleEnum.Off_PreviewUnit:
            case BattleEnum.Off_PVE_Mode:
            case BattleEnum.Off_Tutorial:
            case BattleEnum.Off_Rune:
            case BattleEnum.Off_Rune_AT:
            case BattleEnum.Replay:
                return true;

            case BattleEnum.On_1vs1:
            case BattleEnum.On_2vs2:
            case BattleEnum.On_3vs3:
            case BattleEnum.On_4vs4:
            case BattleEnum.On_6vs6:
            case BattleEnum.On_GlobalLeagueVersus:
            case BattleEnum.On_ChaosVersus:
            case BattleEnum.Arcade_Draft:
            case BattleEnum.Arcade_EnergyBoost:
            case BattleEnum.Arcade_TotalWar:

            case BattleEnum.Observer:
            {
                return false;
            }

            default:
            {
                Debug.LogError("Unknown Game Mode", null);
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the three Arcade_* modes count as arcade.
    /// </summary>
    public static bool IsArcadeMode(BattleEnum _battleEnum)
    {
        if (_battleEnum == BattleEnum.Arcade_Draft || _battleEnum == BattleEnum.Arcade_EnergyBoost || _battleEnum == BattleEnum.Arcade_TotalWar)
            return true;

        return false; 
    }

    /// <summary>
    /// Answers true for On_1vs1 and the arcade modes. For Replay it checks the mode that was
    /// recorded, so a replay of an arcade match gives true but a replay of On_1vs1 gives false.
    /// </summary>
    public static bool IsFactionFreeMode(BattleEnum _battleEnum)
    {
        switch (_battleEnum)
        {
            case BattleEnum.On_1vs1:
            case BattleEnum.Arcade_TotalWar:
            case BattleEnum.Arcade_Draft:
            case BattleEnum.Arcade_EnergyBoost:
                return true;
            case BattleEnum.Replay:
            {
                switch (ReplaySystem.BattleEnum)
                {
                    case BattleEnum.Arcade_TotalWar:
                    case BattleEnum.Arcade_Draft:
                    case BattleEnum.Arcade_EnergyBoost:
                        return true;
                    default:
                        return false;
                }
            }
            default:
                return false;
        }
    }

    #region preloadingPrefabs
    /// <summary>
    /// Slot 2 is returned only when both its map id and its team match; on a mismatch the caller
    /// gets null and has to load the intro itself.
    /// </summary>
    public PlayMakerFSM GetPreloadIntroPrefab(int mapId, TeamType team)
    {
        if (preloadPrefabs == null || preloadPrefabs[2].id != mapId || preloadPrefabs[2].team != team)
            return null;
        return preloadPrefabs[2].obj as PlayMakerFSM;
    }
    /// <summary>
    /// Slot 0 is compared against this level's id, not against a parameter, so SetId must already
    /// hold the map id that was passed to StartPreloadingPrefab.
    /// </summary>
    public GameObject GetPreloadingPrefab(TeamType team)
    {
        if (preloadPrefabs == null || preloadPrefabs[0].id != id || preloadPrefabs[0].team != team)
            return null;
        return preloadPrefabs[0].obj as GameObject;
    }
    /// <summary>
    /// A running preload is killed and all three slots are unloaded first, so assets from an
    /// earlier request can never mix with the new ones.
    /// </summary>
    public SWCoroutine StartPreloadingPrefab(int map, int nextMap, TeamType team)
    {
        StopPreloadingPrefab();
        UnloadPreloadingMapPrefab();
        UnloadPreloadingIntroPrefab();
        preloadingRoutine = MainSystem.RunSystemCoroutine(_StartPreloadingPrefab(map, nextMap, team));
        return preloadingRoutine;
    }
    /// <summary>
    /// Loads run one after another through a single AsyncResource: map, then next map, then intro.
    /// A slot is filled only when its load returned an asset.
    /// </summary>
    IEnumerator _StartPreloadingPrefab(int map, int nextMap, TeamType team)
    {
        string mapName = MapInfo.GetMapPrefabName(map, team);
        string nextName = MapInfo.GetMapPrefabName(nextMap, team);

        ResourceManager.AsyncResource async = new ResourceManager.AsyncResource();

        yield return ResourceManager.LoadAsync<GameObject>(mapName, async);
        if (async.asset != null)
        {
            preloadPrefabs[0].id = map;
            preloadPrefabs[0].team = team;
            preloadPrefabs[0].obj = async.asset;
            // The shared AsyncResource is emptied before it is reused; otherwise a failed next-map
            // load would leave the map asset in place, and that asset would be stored in slot 1.
            async.asset = null;
        }

        yield return ResourceManager.LoadAsync<GameObject>(nextName, async);
        if (async.asset != null)
        {
            preloadPrefabs[1].id = nextMap;
            preloadPrefabs[1].team = team;
            preloadPrefabs[1].obj = async.asset;
            async.asset = null;
        }

        if ((int)team != preloadPrefabs[2].id)
        {
            var curStageListProperty = GameBridge.FindStageByLevelId(map);
            string season = string.Empty;
            if (curStageListProperty != null)
            {
                season = curStageListProperty.SEASON;
            }

            // A stage with a SEASON gets a season-prefixed intro path, otherwise the generic one.
            // The team name is lower-cased into the file name, e.g. "Intro/intro_red.prefab" for a
            // team named Red.
            var introPrefabName = string.Empty;
            introPrefabName = string.IsNullOrEmpty(season) 
                ? string.Format("Intro/intro_{0}.prefab", team.ToString().ToLower()) 
                : string.Format("Intro/{0}_intro_{1}.prefab", season, team.ToString().ToLower());

            yield return ResourceManager.LoadAsync<PlayMakerFSM>(introPrefabName, async, true);
            // Slot 2's id and team are recorded even when the intro load returned nothing; in that
            // case GetPreloadIntroPrefab matches the slot but returns null.
            preloadPrefabs[2].id = map;
            preloadPrefabs[2].team = team;
            preloadPrefabs[2].obj = async.asset;
        }

        preloadingRoutine = null;
    }
    /// <summary>
    /// Safe to call when nothing is running; the slots are left as they are, so any assets already
    /// loaded stay cached.
    /// </summary>
    public void StopPreloadingPrefab()
    {
        if (preloadingRoutine != null)
            MainSystem.KillSystemCoroutine(preloadingRoutine);
        preloadingRoutine = null;
    }
    public void UnloadPreloadingMapPrefab()
    {
        preloadPrefabs[0].Clear();
        preloadPrefabs[1].Clear();
    }
    public void UnloadPreloadingIntroPrefab()
    {
        preloadPrefabs[2].Clear();
    }
    /// <summary>
    /// One cache slot: the map id, the team and the loaded asset. id 0 with TeamType.Unknown marks
    /// an empty slot.
    /// </summary>
    public struct PreloadPrefab
    {
        public int id;
        public TeamType team;
        public Object obj;
        public PreloadPrefab(int _id, TeamType _team, Object _obj)
        {
            this.id = _id;
            this.team = _team;
            this.obj = _obj;
        }
        /// <summary>
        /// Hands the asset back to ResourceManager before resetting, so a cleared slot no longer
        /// holds the asset.
        /// </summary>
        public void Clear()
        {
            ResourceManager.Unload(obj);
            id = 0;
            team = TeamType.Unknown;
            obj = null;
        }
    }
    #endregion
}
