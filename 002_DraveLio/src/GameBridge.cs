/*
 * Static bridge between the game's data tables, its native AI and world engine, and the device
 * platform. LoadData and SyncCSVData read CSV and JSON into keyed tables that the many Get/Find
 * lookups serve. Some of those texts are also pushed to the engine through SetResourceStream,
 * which keeps a copy of each so that BeginImportedReplay can swap in tables and engine streams
 * from a recorded file. EndImportedReplay later puts the saved tables back and re-pushes the saved
 * streams. The remaining methods pass world, entity, level and platform calls straight to
 * OsGameBridge.GameBridgeImpl.
 */
using AOT;
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public static class GameBridge
{
    /// <summary>
    /// Undo action built by BeginImportedReplay. It puts back the tables and engine streams that
    /// were live before the import. It is null when no import is active, and EndImportedReplay runs
    /// it at most once.
    /// </summary>
    static Action restoreImportedTables;
    /// <summary>
    /// Streams read from the imported file, keyed as ReplayStreamKey builds them. While this is
    /// non-null, ListenRequestResourceStream serves engine requests from it, and SetResourceStream
    /// stops recording into liveReplayStreams.
    /// </summary>
    static Dictionary<string, string> importedStreams;
    /// <summary>
    /// Level JSON from the imported file. LoadLevel uses it in place of the bundled level, but only
    /// for the stage held in importedStage.
    /// </summary>
    static string importedLevelText;
    /// <summary>
    /// Stage id read from the imported file's metadata. It decides which stage LoadLevel gives
    /// importedLevelText to.
    /// </summary>
    static int importedStage;
    /// <summary>
    /// True only while BeginImportedReplay is parsing. It makes the text overload of Parse
    /// normalise line endings and run ValidateImportedCsv before CSV.Read.
    /// </summary>
    static bool importedCsvParsing;
    /// <summary>
    /// Last text the engine accepted for each stream key outside an import, with NaviConfig left
    /// out. BeginImportedReplay snapshots it so the restore action can push the same texts again.
    /// </summary>
    static readonly Dictionary<string, string> liveReplayStreams =
        new Dictionary<string, string>();
    /// <summary>
    /// Divisor and multiplier used to pack two numbers into one id. For example, skill 1234 belongs
    /// to card 1234 / 100 = 12, and a tier code of 1203 gives tier 1203 / 100 = 12.
    /// </summary>
    public const int SKILL_PER_CARD = 100;

    /// <summary>
    /// Builds the key used by importedStreams and liveReplayStreams: the stream's enum value as an
    /// integer, a colon, then the resource name. A stream of value 5 named "a.json" gives
    /// "5:a.json", and an unnamed stream gives "5:". Readers split on the first colon to recover
    /// both parts.
    /// </summary>
    static string ReplayStreamKey(StreamResource type, string name)
    {
        return ((int)type).ToString() + ":" + name;
    }

    /// <summary>
    /// Checks imported CSV text against the public fields and properties of T before CSV.Read turns
    /// it into objects. It throws InvalidDataException naming the type, column, row and value on
    /// the first problem. It only checks shape and numeric syntax, not meaning.
    /// </summary>
    static void ValidateImportedCsv<T>(string text)
    {
        // Line endings are folded to "\n", and RemoveEmptyEntries drops blank lines, so trailing
        // newlines and blank rows do not count toward the row limit.
        string[] rows = text.Replace("\r\n", "\n")
                            .Replace('\r', '\n')
                            .Split(new string[] { "\n" },
                                   StringSplitOptions.RemoveEmptyEntries);
        // The header counts as a row, so a valid table has between 1 and 16383 data rows. A
        // header-only table is rejected.
        if (rows.Length < 2 || rows.Length > 16384)
        {
            throw new InvalidDataException("Historical table row limit.");
        }
        // Fields are split on every comma with no quoting. A cell that holds a comma therefore
        // changes the field count and fails the per-row check below.
        string[] headers = rows[0].Split(',');
        if (headers.Length > 256)
        {
            throw new InvalidDataException("Historical table column limit.");
        }
        for (int i = 1; i < rows.Length; i++)
        {
            string[] fields = rows[i].Split(',');
            if (fields.Length != headers.Length)
            {
                throw new InvalidDataException("Malformed historical CSV row.");
            }
            for (int j = 0; j < headers.Length; j++)
            {
                // Each header name, trimmed, is looked up first as a public instance field, then
                // as a property. The member's type decides how the cell is checked.
                FieldInfo field = typeof(T).GetField(headers[j].Trim(),
                    BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo property = typeof(T).GetProperty(headers[j].Trim(),
                    BindingFlags.Public | BindingFlags.Instance);
                Type expected = field != null ? field.FieldType :
                    (property != null ? property.PropertyType : null);
                // Columns that match no member, string columns and empty cells are not checked at
                // all.
                if (expected == null || expected == typeof(string) ||
                    fields[j] == "")
                {
                    continue;
                }
                // Floating columns, including the two Nm wrapper types, must parse in invariant
                // culture and be finite and within float range. "1.5e3" passes; "NaN", "Infinity"
                // and "1e39" fail.
                if (expected == typeof(float) || expected == typeof(double) ||
                    expected == typeof(NmFloatImpl) ||
                    expected == typeof(NmDoubleImpl))
                {
                    double value;
                    if (!double.TryParse(fields[j],
                            NumberStyles.Float,
                            CultureInfo.InvariantCulture, out value) ||
                        double.IsNaN(value) || double.IsInfinity(value) ||
                        Math.Abs(value) > float.MaxValue)
                    {
                        throw new InvalidDataException("Invalid historical numeric field: " +
                            typeof(T).Name + "." + headers[j] + " row " + i +
                            " value " + fields[j]);
                    }
                    continue;
                }
                // Every other typed column must parse as a long. int and NmIntImpl columns must
                // also fit in 32 bits, so "3000000000" is rejected for them. A non-numeric cell
                // such as "true" fails for any non-floating, non-string member.
                long integer;
                if (!long.TryParse(fields[j], NumberStyles.Integer,
                        CultureInfo.InvariantCulture, out integer) ||
                    ((expected == typeof(int) || expected == typeof(NmIntImpl)) &&
                     (integer < int.MinValue || integer > int.MaxValue)))
                {
                    throw new InvalidDataException("Invalid historical integer field: " +
                        typeof(T).Name + "." + headers[j] + " row " + i +
                        " value " + fields[j]);
                }
            }
        }
    }

    /// <summary>
    /// The undo action is read and cleared before it runs, so a second call does nothing.
    /// importedStreams is nulled first, so SetResourceStream calls made by the restore record into
    /// liveReplayStreams again. importedStage is left as it was, but LoadLevel also needs
    /// importedLevelText, which is cleared here.
    /// </summary>
    public static void EndImportedReplay()
    {
        Action restore = restoreImportedTables;
        restoreImportedTables = null;
        importedStreams = null;
        importedLevelText = null;
        if (restore != null)
        {
            restore();
        }
    }

    /// <summary>
    /// Switches the session to the tables and engine streams stored in a replay file. Any earlier
    /// import is ended first. Current tables and the liveReplayStreams snapshot are saved into
    /// restoreImportedTables. New tables are parsed under invariant culture with CSV validation on,
    /// the stage and level are resolved, and matching engine tables are pushed. On any failure
    /// everything is rolled back through EndImportedReplay and the exception is rethrown.
    /// </summary>
    public static void BeginImportedReplay(SWFA.Port.ZrplPreview file)
    {
        EndImportedReplay();
        // If the file has no history, the method returns with the live tables untouched and no
        // import active.
        if (!SWFA.Port.ZrplHistory.Available(file))
        {
            return;
        }
        Dictionary<string, string> streams = SWFA.Port.ZrplHistory.Read(file);
        // Fetches the unnamed stream of a numbered type, keyed as "number:". A missing stream
        // raises KeyNotFoundException, which the catch below turns into a rollback.
        Func<int, string> get = delegate(int type) {
            return streams[ReplayStreamKey((StreamResource)type, "")];
        };
        // References to the live tables are kept rather than copies. The import assigns new table
        // objects to the fields, so the saved objects stay as they were and can simply be
        // reassigned.
        ListMap<int, CardProperty> oldCard = cardDic;
        ListMap<int, EntityProperty> oldEntity = entityDic;
        ListMap<int, SkillProperty> oldSkill = skillDic;
        ListMap<int, AbilityProperty> oldAbility = abilityDic;
        ListMap<int, EquipSkillProperty> oldEquip = equipSkillDic;
        ListMap<int, FormationProperty> oldFormation = formationDic;
        ListMap<int, AiInfoProperty> oldAi = aiInfoDic;
        StageListProperty[] oldStage = stageListDic;
        ListMap<string, Configuration.AiStageConfig> oldStageConfig =
            stageConfigDic;
        ListMap<int, LeaderTraining.TrainingProperty> oldTraining =
            trainingInfoDic;
        ListMap<int, WaveSpawnData> oldWave = waveSpawnDic;
        ListMap<int, List<EraSkillData>> oldEra = eraSkillInfoDic;
        // Copied so later SetResourceStream calls cannot change the snapshot the restore action
        // replays.
        Dictionary<string, string> native =
            new Dictionary<string, string>(liveReplayStreams);
        // The restore action reassigns every table the import replaces, then pushes each saved
        // stream back to the engine. The type and name come from splitting the key at its first
        // colon, so "5:a.json" becomes type 5, name "a.json".
        restoreImportedTables = delegate() {
            cardDic = oldCard;
            entityDic = oldEntity;
            skillDic = oldSkill;
            abilityDic = oldAbility;
            equipSkillDic = oldEquip;
            formationDic = oldFormation;
            aiInfoDic = oldAi;
            stageListDic = oldStage;
            stageConfigDic = oldStageConfig;
            trainingInfoDic = oldTraining;
            waveSpawnDic = oldWave;
            eraSkillInfoDic = oldEra;
            foreach (KeyValuePair<string, string> kv in native)
            {
                int split = kv.Key.IndexOf(':');
                StreamResource type = (StreamResource)int.Parse(
                    kv.Key.Substring(0, split), CultureInfo.InvariantCulture);
                SetResourceStream(kv.Value, type, kv.Key.Substring(split + 1));
            }
        };
        CultureInfo oldCulture = CultureInfo.CurrentCulture;
        try
        {
            // Invariant culture keeps number parsing in CSV.Read independent of device locale,
            // matching the invariant parsing in ValidateImportedCsv. The old culture is restored
            // in finally.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            importedCsvParsing = true;
            Parse(get(1), out cardDic);
            Parse(get(2), out entityDic);
            Parse(get(3), out skillDic);
            SkillProperty[] era;
            // The stream read here is parsed twice: once as skills merged into skillDic, and again
            // below grouped into eraSkillInfoDic, mirroring LoadData.
            Parse(get(11), out era);
            foreach (SkillProperty item in era)
            {
                // Indexer assignment lets a skill with an existing key replace it instead of being
                // added twice.
                skillDic[item.GetKey()] = item;
            }
            Parse(get(4), out abilityDic);
            Parse(get(16), out equipSkillDic);
            // Abilities must be parsed before this loop. Each positive ability id found in
            // abilityDic gets its ABIL_PARAM1 overwritten with the matching abilityParam entry.
            // The equip skill is then stored in skillDic under its own key.
            for (int i = 0; i < equipSkillDic.Count; i++)
            {
                EquipSkillProperty equip = equipSkillDic.GetAt(i);
                for (int j = 0; j < equip.abilityList.Length; j++)
                {
                    if ((int)equip.abilityList[j] > 0 &&
                        abilityDic.ContainsKey((int)equip.abilityList[j]))
                    {
                        abilityDic[(int)equip.abilityList[j]].ABIL_PARAM1.Value =
                            equip.abilityParam[j];
                    }
                }
                skillDic[equip.GetKey()] = equip;
            }
            Parse(get(5), out formationDic);
            Parse(get(9), out aiInfoDic);
            Parse(get(12), out stageListDic);
            Parse(get(14), out trainingInfoDic);
            Parse(get(15), out waveSpawnDic);
            Parse(get(11), out eraSkillInfoDic);
            // A new map is created instead of clearing the live one, so the saved oldStageConfig
            // keeps its entries for the restore.
            stageConfigDic = new ListMap<string, Configuration.AiStageConfig>();
            // Every stream keyed "13:name" holds one stage config JSON. It is stored under the
            // name after the prefix, for example "13:default.json" becomes "default.json".
            foreach (KeyValuePair<string, string> kv in streams)
            {
                if (kv.Key.StartsWith("13:", StringComparison.Ordinal))
                {
                    stageConfigDic[kv.Key.Substring(3)] =
                        LitJson.JsonMapper.ToObject<Configuration.AiStageConfig>(kv.Value);
                }
            }
            // The stage id comes from the file metadata. A missing or non-numeric entry throws and
            // so rolls the import back.
            importedStage = (int)file.Metadata["stage_id"];
            StageListProperty stage = GetStageList(importedStage);
            // The imported stage must exist in the imported stage list, and its GAME_CONFIG must
            // have been read from a "13:" stream. Otherwise the import is rejected.
            if (stage == null || !stageConfigDic.ContainsKey(stage.GAME_CONFIG))
            {
                throw new InvalidDataException("Historical map configuration is missing.");
            }
            // The level JSON is keyed "100:" plus the stage's JSON name. A missing key throws and
            // rolls back.
            importedLevelText = streams["100:" + stage.JSON];
            // Set before the engine pushes below, so SetResourceStream treats them as imported and
            // leaves liveReplayStreams holding the native texts.
            importedStreams = streams;
            foreach (KeyValuePair<string, string> kv in streams)
            {
                int split = kv.Key.IndexOf(':');
                int type = int.Parse(kv.Key.Substring(0, split), CultureInfo.InvariantCulture);
                // Only streams whose type falls between the card table and the equipment skill
                // table in enum order are pushed, and only if the live session had also pushed
                // that exact key. A push the engine refuses aborts the import.
                if (type >= (int)StreamResource.enumSR_CardTable &&
                    type <= (int)StreamResource.enumSR_EquipmentSkillTable &&
                    native.ContainsKey(kv.Key) &&
                    !SetResourceStream(kv.Value, (StreamResource)type,
                        kv.Key.Substring(split + 1)))
                {
                    throw new InvalidDataException("Historical engine table was not accepted.");
                }
            }
        }
        catch
        {
            // Rollback restores the saved tables and native streams and clears the import state.
            // The original exception is then rethrown.
            EndImportedReplay();
            throw;
        }
        finally
        {
            // Runs on success and failure, so CSV validation never stays on and the caller's
            // culture is always restored.
            importedCsvParsing = false;
            CultureInfo.CurrentCulture = oldCulture;
        }
    }

    #region Property

    static ListMap<int, RankingRewardData> rankingRewardDic;
    static ListMap<int, CardProperty> cardDic;
    static ListMap<int, EntityProperty> entityDic;
    static ListMap<int, CardUpgradeProperty> cardUpgradeDic;
    static ListMap<int, List<CardInfoProperty>> cardInfoDic;
    static ListMap<int, SkillProperty> skillDic;
    static ListMap<int, SynastryInfoProperty> synastryInfoDic;
    static ListMap<int, AbilityProperty> abilityDic;
    static ListMap<int, SkillInfoProperty> skillInfoDic;
    static ListMap<int, List<EraSkillData>> eraSkillInfoDic;
    static ListMap<int, AiInfoProperty> aiInfoDic;
    static ListMap<int, AiBiasLevelProperty> aiBiasLevelDic;
    static ListMap<int, FormationProperty> formationDic;
    static ListMap<int, PackProperty> packDic;
    static ListMap<int, List<FoilPackProperty>> foilPackDic;
    static ListMap<int, PersonalPackProperty> personalPackDic;
    static ListMap<int, RunePackProperty> runePackDic;
    static ListMap<int, StageRotationProperty> stageRotationDic;
    static StageListProperty[] stageListDic;
    /// <summary>
    /// Created up front because LoadStageConfigInfo calls Clear on it before any load has assigned
    /// it.
    /// </summary>
    static ListMap<string, Configuration.AiStageConfig> stageConfigDic = new ListMap<string, Configuration.AiStageConfig>();
    static ListMap<int, MapInfoProperty> mapListDic;
    static ListMap<int, BannerParametersData> bannerParameterDic;
    static ExchangeProperty[] exchangeList;
    static SettingProperty[] settingList;
    static TierProperty[] tierList;
    static ListMap<int, UserLevelProperty> userLevelDic;
    static ListMap<int, UserLevelMaxProperty> userLevelMaxProperty;
    static ListMap<int, PushProperty> pushDic;
    static InboxProperty[] inboxList;
    static PickProperty[] pickList;
    static ListMap<int, List<PlayPackRewardProperty>> playPackRewardDic;
    static ListMap<int, List<TutorialRewardProperty>> tutorialRewardDic;
    static ListMap<int, GameEventProperty> gameEventDic;
    static ListMap<int, MissionGroupData> missionGroupDic;
    static ListMap<int, MissionInfoData> missionInfoDic;
    static DailyMissionGroupData[] dailyMissionGroupDic;
    static ListMap<int, DailyMissionInfoData> dailyMissionInfoDic;
    static ListMap<int, DailyMissionBonusData> dailyMissionBonusDic;

    static ListMap<int, GuildMissionInfoData> guildMissionInfoDic;
    static ListMap<int, GuildMissionGroupData> guildMissionGroupDic;
    static ListMap<int, GuildMissionRewardData> guildMissionRewardDic;

    static ListMap<int, PickWinnerEventProperty> pickWinnerEventDic;
    static PickWinnerConfigProperty[] pickWinnerConfigDic;

    static ArcedeModeReward[] arcadeModeRewardDic;
    static ListMap<int, ArcadeModeSuccessFailCheck> arcadeModeSuccessFailCheckDic;
    static EmotionListData[] emotionList;
    static CountryProperty[] countryList;
    static TipGroupProperty[] tipGroupList;
    static ListMap<int, List<TipProperty>> tipDic;

    static ListMap<int, TrainingPvEData> trainingPvEDic;

    static ListMap<int, TrainingPvEMissionData> trainingPvEMissionDic;

    static ListMap<int, List<TokenEventDropData>> tokenEventDropDic;
    static ListMap<int, TokenEventProperty> tokenEventDic;

    static ListMap<int, BoardGameEventPlayData> boardGameEventPlayDic;
    static ListMap<int, List<BoardGameEventRewardData>> boardGameEventRewardDic;
    static ListMap<int, List<BoardGameEventCompleteData>> boardGameEventCompleteDic;

    static ListMap<int, LeaderTraining.LeaderTrainingProperty> leaderTrainingDic;
    static ListMap<int, LeaderTraining.CardDecomposeProperty> cardDecomposeDic;
    static ListMap<int, LeaderTraining.LeaderTrainingInfoProperty> leaderTrainingInfoDic;
    static ListMap<int, LeaderTraining.TrainingProperty> trainingInfoDic;
    static ListMap<int, CommonItemProperty> commonItemDic;

    static RewardData.Config[] rewardConfigList;
    static ListMap<int, RewardData.CardPack> rewardCardPackDic;
    static RewardData.BattleGacha[] rewardBattleGachaDic;
    static RewardData.BattleFree[] rewardBattleFreeList;
    static RewardData.BattleDefeat[] rewardBattleDefeatList;

    static ListMap<int, WaveSpawnData> waveSpawnDic;
    static ListMap<int, EquipSkillProperty> equipSkillDic;
    static ListMap<Equipment.SubType, ListMap<int, Equipment.Property>> equipmentList;
    /// <summary>
    /// Reusable buffer returned by GetRuneSetSkill. Each call clears and refills the same list
    /// instance.
    /// </summary>
    static List<RuneSetSkillList> _runeSetSkillList = new List<RuneSetSkillList>();

    static ListMap<int, RuneInfoProperty> runeInfoList;
    static ListMap<int, RuneSetGroup> runeSetGroupList;
    static ListMap<int, RuneSetSkillList> runeSetSkillList;
    static ListMap<int, RuneSlotOpen> runeSlotOpen;

    static ListMap<int, RuneDungeonData.Schedule> runeDungeonScheduleDic;
    static RuneDungeonData.Drop[] runeDungeonDropList;
    static ListMap<int, RuneDungeonData.List> runeDungeonListDic;
    static RuneDungeonData.MissionCard[] runeDungeonMissionCardList;
    static RuneDungeonData.Stage[] runeDungeonStageList;
    static RuneDungeonData.Reward[] runeDungeonRewardList;

    static ListMap<int, DeckExpansionData> deckExpansionDic;

    static ListMap<int, CollectionProperty> collectionDic;
    static ListMap<int, List<CollectionCardProperty>> collectionCardDic;

    /// <summary>
    /// First row of GAME_CONFIG_CLIENT.csv. It needs LoadData to have run with at least one row.
    /// </summary>
    public static SettingProperty Setting { get { return settingList[0]; } }
    /// <summary>
    /// First row of the pick-winner config table, read the same way as Setting.
    /// </summary>
    public static PickWinnerConfigProperty PickWinnerConfig { get { return pickWinnerConfigDic[0]; } }

    /// <summary>
    /// Loads only the tip tables, so tips can be shown before LoadData runs. LoadData parses both
    /// files again.
    /// </summary>
    public static void LoadInitialData()
    {
        string file;
        Parse("data/TIP_GROUP.csv", out file, out tipGroupList);
        Parse("data/TIP_LIST.csv", out file, out tipDic);
    }

    /// <summary>
    /// Parses every bundled table and pushes the engine-facing ones through SetResourceStream.
    /// Order matters: skills precede the era and equipment merges into skillDic, abilities precede
    /// equipment skills, and the stage list precedes LoadStageConfigInfo.
    /// </summary>
    public static void LoadData(Configuration _config)
    {
        string file = string.Empty;

        // With a configuration, its navigation settings and default stage config are pushed first.
        // The stage config goes under the name "default.json".
        if (_config != null)
        {
            SetResourceStream(_config.WriteToString(), StreamResource.enumSR_NaviConfig);
            SetResourceStream(_config.WriteToString_StageConfig(), StreamResource.enumSR_StageConfig, "default.json");
        }

        Parse("data/GAME_CONFIG_CLIENT.csv", out file, out settingList);

        Parse("data/CARD_LIST.csv", out file, out cardDic); SetResourceStream(file, StreamResource.enumSR_CardTable);
        Parse("data/UNIT_LIST.csv", out file, out entityDic); SetResourceStream(file, StreamResource.enumSR_UnitTable);
        Parse("data/SKILL_LIST.csv", out file, out skillDic); SetResourceStream(file, StreamResource.enumSR_SkillTable);
        // Era skills are appended to skillDic, and their raw text is pushed as a separate stream.
        // The same file is parsed again later into eraSkillInfoDic.
        ParseAndAdd("data/ERA_SKILL_LIST.csv", out file, ref skillDic); SetResourceStream(file, StreamResource.enumSR_EraSkillTable);
        Parse("data/ABILITY_LIST.csv", out file, out abilityDic); SetResourceStream(file, StreamResource.enumSR_AbilityTable);

        Parse("data/EQUIPMENT_SKILL_LIST.csv", out file, out equipSkillDic);
        // Each equipment skill writes its ability parameters into the matching abilityDic entries.
        // It is then added to skillDic with Add rather than the indexer used on the import path.
        for (int i = 0, count = equipSkillDic.Count; i < count; i++)
        {
            EquipSkillProperty property = equipSkillDic.GetAt(i);
            for (int j = 0, count2 = property.abilityList.Length; j < count2; j++)
            {
                if (property.abilityList[j] > 0 && abilityDic.ContainsKey(property.abilityList[j]))
                {
                    abilityDic[property.abilityList[j]].ABIL_PARAM1.Value = property.abilityParam[j];
                }
            }
            skillDic.Add(property.GetKey(), property);
        }
        SetResourceStream(file, StreamResource.enumSR_EquipmentSkillTable);


        Parse("data/EntitySpawnPattern.csv", out file, out formationDic); SetResourceStream(file, StreamResource.enumSR_UnitSpawnTable);
        Parse("data/AI_INFO.csv", out file, out aiInfoDic); SetResourceStream(file, StreamResource.enumSR_AiInfoTable);
        Parse("data/AI_BIAS_LEVEL.csv", out file, out aiBiasLevelDic);
        Parse("data/UPGRADE_TYPE.csv", out file, out cardUpgradeDic);

        Parse("data/PACK_LIST.csv", out file, out packDic);
        Parse("data/PERSONAL_PACK_DATA.csv", out file, out personalPackDic);
        Parse("data/FOIL_PACK_DATA.csv", out file, out foilPackDic);
        Parse("data/RUNE_PACK_LIST.csv", out file, out runePackDic);

        // ParsingStageList is run on each rotation row so FindStageId can index its StageList.
        Parse("data/STAGE_ROTATION.csv", out file, out stageRotationDic); ParseExtraInfo(stageRotationDic);
        Parse("data/STAGE_LIST.csv", out file, out stageListDic); SetResourceStream(file, StreamResource.enumSR_StageTable);
        LoadStageConfigInfo();

        Parse("data/MAP_INFO.csv", out file, out mapListDic);

        Parse("data/CARD_INFO.csv", out file, out cardInfoDic);
        Parse("data/SYNASTRY_INFO.csv", out file, out synastryInfoDic);

        Parse("data/RANKING_REWARD.csv", out file, out rankingRewardDic);

        Parse("data/EXCHANGE.csv", out file, out exchangeList);
        Parse("data/LEVEL_UP.csv", out file, out userLevelDic);
        Parse("data/LEVEL_UP_MAX.csv", out file, out userLevelMaxProperty);
        Parse("data/TIER_LIST.csv", out file, out tierList);

        Parse("data/SKILL_INFO.csv", out file, out skillInfoDic);
        Parse("data/ERA_SKILL_LIST.csv", out file, out eraSkillInfoDic);
        Parse("data/LOCAL_PUSH.csv", out file, out pushDic);
        Parse("data/INBOX_LIST.csv", out file, out inboxList);
        Parse("data/PICK_LIST.csv", out file, out pickList);
        Parse("data/PLAYPACK_REWARD.csv", out file, out playPackRewardDic);
        Parse("data/TUTORIAL_REWARD_DISPLAY.csv", out file, out tutorialRewardDic);
        Parse("data/EVENT_TEXT.csv", out file, out gameEventDic);

        // Mission groups of the Weekly type are dropped straight after parsing, so lookups never
        // see them.
        Parse("data/MISSION_GROUP.csv", out file, out missionGroupDic); RemoveMissionGroupByGroupType((int)GameMissionType.Weekly);
        Parse("data/MISSION_LIST.csv", out file, out missionInfoDic);
        Parse("data/MISSION_DAILY_GROUP.csv", out file, out dailyMissionGroupDic);
        Parse("data/MISSION_DAILY_LIST.csv", out file, out dailyMissionInfoDic);
        Parse("data/MISSION_DAILY_BONUS.csv", out file, out dailyMissionBonusDic);

        Parse("data/MISSION_GUILD.csv", out file, out guildMissionInfoDic);
        Parse("data/MISSION_GUILD_SCHEDULE.csv", out file, out guildMissionGroupDic);
        Parse("data/MISSION_GUILD_REWARD.csv", out file, out guildMissionRewardDic);

        Parse("data/ARCADE_MODE_REWARD.csv", out file, out arcadeModeRewardDic);
        Parse("data/ARCADE_MODE_SUCCESS_FAIL_CHECK.csv", out file, out arcadeModeSuccessFailCheckDic);

        Parse("data/EMOTICON_LIST.csv", out file, out emotionList);

        Parse("data/COUNTRY_LIST.csv", out file, out countryList);

        Parse("data/TIP_GROUP.csv", out file, out tipGroupList);
        Parse("data/TIP_LIST.csv", out file, out tipDic);

        Parse("data/PICK_WINNER_EVENT.csv", out file, out pickWinnerEventDic);
        Parse("data/PICK_WINNER_CONFIG.csv", out file, out pickWinnerConfigDic);

        Parse("data/PVE_TACTICAL_LIST.csv", out file, out trainingPvEDic);
        Parse("data/PVE_TACTICAL_MISSION.csv", out file, out trainingPvEMissionDic);

        Parse("data/COIN_EVENT_DROP.csv", out file, out tokenEventDropDic);
        Parse("data/COIN_EVENT_CONFIG.csv", out file, out tokenEventDic);

        Parse("data/BOARDGAME_EVENT_PLAY.csv", out file, out boardGameEventPlayDic);
        Parse("data/BOARDGAME_EVENT_REWARD.csv", out file, out boardGameEventRewardDic);
        Parse("data/BOARDGAME_EVENT_COMPLETEREWARD.csv", out file, out boardGameEventCompleteDic);

        Parse("data/LEADER_TRAINING.csv", out file, out leaderTrainingDic);
        Parse("data/CARD_DECOMPOSE.csv", out file, out cardDecomposeDic);
        Parse("data/TRAINING_INFO.csv", out file, out leaderTrainingInfoDic);
        Parse("data/TRAINING_LIST.csv", out file, out trainingInfoDic); SetResourceStream(file, StreamResource.enumSR_AiTrainingTable);
        Parse("data/COMMON_ITEM_LIST.csv", out file, out commonItemDic);

        Parse("data/REWARD_CONFIG.csv", out file, out rewardConfigList);
        Parse("data/REWARD_CARDPACK.csv", out file, out rewardCardPackDic);
        Parse("data/REWARD_BATTLE_GACHA.csv", out file, out rewardBattleGachaDic);
        Parse("data/REWARD_FREE.csv", out file, out rewardBattleFreeList);
        Parse("data/REWARD_BATTLE_DEFEAT.csv", out file, out rewardBattleDefeatList);

        Parse("data/EQUIPMENT.csv", out file, out equipmentList);

        Parse("data/RUNE_INFORMATION.csv", out file, out runeInfoList);
        Parse("data/RUNE_SET_GROUP_LIST.csv", out file, out runeSetGroupList);
        Parse("data/RUNE_SET_SKILL_LIST.csv", out file, out runeSetSkillList);
        Parse("data/RUNE_SLOT_OPEN.csv", out file, out runeSlotOpen);

        Parse("data/SUMMON_LIST.csv", out file, out waveSpawnDic); SetResourceStream(file, StreamResource.enumSR_WaveSpawnTable);

        Parse("data/DUNGEON_SCHEDULE_LIST.csv", out file, out runeDungeonScheduleDic);
        Parse("data/DUNGEON_DROP_CLIENT.csv", out file, out runeDungeonDropList);
        Parse("data/DUNGEON_LIST.csv", out file, out runeDungeonListDic);
        Parse("data/DUNGEON_MISSION_CARD.csv", out file, out runeDungeonMissionCardList);
        Parse("data/DUNGEON_STAGE_GROUP.csv", out file, out runeDungeonStageList);
        Parse("data/DUNGEON_REWARD_CLIENT.csv", out file, out runeDungeonRewardList);

        Parse("data/DECK_EXPANSION.csv", out file, out deckExpansionDic);

        Parse("data/CHARACTER_GALLERY_CONFIG.csv", out file, out collectionDic);
        Parse("data/CHARACTER_GALLERY_CARD.csv", out file, out collectionCardDic);

        Parse("data/BANNER_LINK_PARAMETER.csv", out file, out bannerParameterDic);

        // Countries are ordered by COUNTRY_SEQ after loading. FindCountrysByName depends on this
        // when it skips index 0.
        Array.Sort(countryList, (CountryProperty r, CountryProperty l) => { return r.COUNTRY_SEQ.CompareTo(l.COUNTRY_SEQ); });
    }

    #region PARSING_DATA
    /// <summary>
    /// Removes every mission group whose MISSION_GROUP_Type equals the argument. Keys are gathered
    /// in a first pass and removed in a second, because removing while the key enumerator is live
    /// would invalidate it.
    /// </summary>
    private static void RemoveMissionGroupByGroupType(int _removeType)
    {
        List<int> keys = new List<int>();
        Dictionary<int, MissionGroupData>.KeyCollection.Enumerator it = missionGroupDic.GetKeyEnumerator();
        while (it.MoveNext())
        {
            int key = it.Current;
            if (missionGroupDic[key].MISSION_GROUP_Type == _removeType)
            {
                keys.Add(key);
            }
        }
        if (0 < keys.Count)
        {
            for (int i = 0, iCount = keys.Count; i < iCount; i++)
            {
                missionGroupDic.Remove(keys[i]);
            }
        }
    }

    /// <summary>
    /// Replaces only the tables whose text the server sent. Null fields keep the current table.
    /// Tables the engine uses are pushed again, and a new stage list reloads the stage configs.
    /// </summary>
    public static void SyncCSVData(WWWResponse.SyncClientCSV.ClientCSV syncStream)
    {
        if (syncStream.CARD_LIST != null)
        {
            Parse(syncStream.CARD_LIST, out cardDic);
            SetResourceStream(syncStream.CARD_LIST, StreamResource.enumSR_CardTable);
        }
        if (syncStream.UNIT_LIST != null)
        {
            Parse(syncStream.UNIT_LIST, out entityDic);
            SetResourceStream(syncStream.UNIT_LIST, StreamResource.enumSR_UnitTable);
        }
        if (syncStream.AI_INFO != null)
        {
            Parse(syncStream.AI_INFO, out aiInfoDic);
            SetResourceStream(syncStream.AI_INFO, StreamResource.enumSR_AiInfoTable);
        }
        if (syncStream.PACK_LIST != null) { Parse(syncStream.PACK_LIST, out packDic); }
        if (syncStream.STAGE_LIST != null)
        {
            Parse(syncStream.STAGE_LIST, out stageListDic);
            SetResourceStream(syncStream.STAGE_LIST, StreamResource.enumSR_StageTable);
            LoadStageConfigInfo();
        }
        if (syncStream.EXCHANGE != null) { Parse(syncStream.EXCHANGE, out exchangeList); }
        if (syncStream.LEVEL_UP != null) { Parse(syncStream.LEVEL_UP, out userLevelDic); }
        if (syncStream.TIER_LIST != null) { Parse(syncStream.TIER_LIST, out tierList); }

        if (syncStream.PLAYPACK_REWARD != null) { Parse(syncStream.PLAYPACK_REWARD, out playPackRewardDic); }

        if (syncStream.MISSION_GROUP != null) { Parse(syncStream.MISSION_GROUP, out missionGroupDic); }
        if (syncStream.MISSION_LIST != null) { Parse(syncStream.MISSION_LIST, out missionInfoDic); }
        if (syncStream.MISSION_DAILY_GROUP != null) { Parse(syncStream.MISSION_DAILY_GROUP, out dailyMissionGroupDic); }
        if (syncStream.MISSION_DAILY_LIST != null) { Parse(syncStream.MISSION_DAILY_LIST, out dailyMissionInfoDic); }
        if (syncStream.MISSION_GUILD != null) { Parse(syncStream.MISSION_GUILD, out guildMissionInfoDic); }
        if (syncStream.MISSION_GUILD_SCHEDULE != null) { Parse(syncStream.MISSION_GUILD_SCHEDULE, out guildMissionGroupDic); }

        if (syncStream.ARCADE_MODE_SUCCESS_FAIL_CHECK != null) { Parse(syncStream.ARCADE_MODE_SUCCESS_FAIL_CHECK, out arcadeModeSuccessFailCheckDic); }

        if (syncStream.PICK_WINNER_EVENT != null) { Parse(syncStream.PICK_WINNER_EVENT, out pickWinnerEventDic); }
        if (syncStream.PICK_WINNER_CONFIG != null) { Parse(syncStream.PICK_WINNER_CONFIG, out pickWinnerConfigDic); }
        if (syncStream.AI_BIAS_LEVEL != null) { Parse(syncStream.AI_BIAS_LEVEL, out aiBiasLevelDic); }

        if (syncStream.ARCADE_MODE_REWARD != null) { Parse(syncStream.ARCADE_MODE_REWARD, out arcadeModeRewardDic); }

        if (syncStream.COIN_EVENT_DROP != null) { Parse(syncStream.COIN_EVENT_DROP, out tokenEventDropDic); }
        if (syncStream.COIN_EVENT_CONFIG != null) { Parse(syncStream.COIN_EVENT_CONFIG, out tokenEventDic); }

        if (syncStream.INBOX_LIST != null) { Parse(syncStream.INBOX_LIST, out inboxList); }

        if (syncStream.MISSION_GUILD_REWARD != null) { Parse(syncStream.MISSION_GUILD_REWARD, out guildMissionRewardDic); }

        if (syncStream.PICK_LIST != null) { Parse(syncStream.PICK_LIST, out pickList); }

        if (syncStream.STAGE_ROTATION != null) { Parse(syncStream.STAGE_ROTATION, out stageRotationDic); ParseExtraInfo(stageRotationDic); }

        if (syncStream.BOARDGAME_EVENT_PLAY != null) { Parse(syncStream.BOARDGAME_EVENT_PLAY, out boardGameEventPlayDic); }
        if (syncStream.BOARDGAME_EVENT_REWARD != null) { Parse(syncStream.BOARDGAME_EVENT_REWARD, out boardGameEventRewardDic); }
        if (syncStream.BOARDGAME_EVENT_COMPLETE != null) { Parse(syncStream.BOARDGAME_EVENT_COMPLETE, out boardGameEventCompleteDic); }

    }

    /// <summary>
    /// Replaces the unit table from text without pushing it to the engine.
    /// </summary>
    public static void ParseUnitList(string text)
    {
        Parse(text, out entityDic);
    }

    /// <summary>
    /// Replaces the map info table from text.
    /// </summary>
    public static void ParseMapInfo(string text)
    {
        Parse(text, out mapListDic);
    }

    /// <summary>
    /// Loads a bundled file and groups its rows by key, keeping file order within each list. Two
    /// rows with key 7 give one entry 7 that holds both rows.
    /// </summary>
    private static void Parse<TKey, TValue>(string _file, out string _text, out ListMap<TKey, List<TValue>> _table)
        where TValue : IProperty<TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_file, out _text, out valueList);

        _table = new ListMap<TKey, List<TValue>>();
        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            List<TValue> template = null;
            if (!_table.TryGetValue(value.GetKey(), out template))
            {
                template = _table[value.GetKey()] = new List<TValue>();
            }
            template.Add(value);
        }
    }
    /// <summary>
    /// Text form of the grouping parse. It goes through the text Parse, so it is validated while an
    /// import is running.
    /// </summary>
    private static void Parse<TKey, TValue>(string _text, out ListMap<TKey, List<TValue>> _table)
        where TValue : IProperty<TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_text, out valueList);

        _table = new ListMap<TKey, List<TValue>>();
        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            List<TValue> template = null;
            if (!_table.TryGetValue(value.GetKey(), out template))
            {
                template = _table[value.GetKey()] = new List<TValue>();
            }
            template.Add(value);
        }
    }

    /// <summary>
    /// Loads a bundled file into a one-row-per-key map. With duplicate keys, the later row replaces
    /// the earlier one through the indexer.
    /// </summary>
    private static void Parse<TKey, TValue>(string _file, out string _text, out ListMap<TKey, TValue> _table)
        where TValue : IProperty<TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_file, out _text, out valueList);

        _table = new ListMap<TKey, TValue>(valueList.Length);
        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            _table[value.GetKey()] = value;
        }
    }

    /// <summary>
    /// Builds a two-level map: subtype first, then key. Each subtype's inner map is created the
    /// first time that subtype appears, and a repeated subtype/key pair keeps the later row.
    /// </summary>
    private static void Parse<TKey, TSubType, TValue>(string _file, out string _text, out ListMap<TSubType, ListMap<TKey, TValue>> _table)
        where TValue : IPropertySubType<TSubType, TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_file, out _text, out valueList);

        _table = new ListMap<TSubType, ListMap<TKey, TValue>>(valueList.Length);
        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            TSubType subtype = value.GetSubType();
            if (!_table.ContainsKey(subtype))
            {
                _table[subtype] = new ListMap<TKey, TValue>();
            }
            _table[value.GetSubType()][value.GetKey()] = value;
        }
    }

    /// <summary>
    /// Text form of the keyed parse. It is used by SyncCSVData and BeginImportedReplay, so imported
    /// text is validated here.
    /// </summary>
    private static void Parse<TKey, TValue>(string _text, out ListMap<TKey, TValue> _table)
        where TValue : IProperty<TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_text, out valueList);

        _table = new ListMap<TKey, TValue>(valueList.Length);
        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            _table[value.GetKey()] = value;
        }
    }

    /// <summary>
    /// Parses a bundled file and adds its rows to an existing map. The file text is returned even
    /// when the map is null, in which case nothing is added. A key that is already present is
    /// logged before Add is called with it.
    /// </summary>
    private static void ParseAndAdd<TKey, TValue>(string _file, out string _text, ref ListMap<TKey, TValue> _table)
        where TValue : IProperty<TKey>, new()
    {
        TValue[] valueList = null;
        Parse(_file, out _text, out valueList);

        if (_table == null)
        {
            return;
        }

        for (int i = 0; i < valueList.Length; i++)
        {
            TValue value = valueList[i];
            if (_table.ContainsKey(value.GetKey()))
            {
                Debug.LogError("key " + value.GetKey());
            }
            _table.Add(value.GetKey(), value);
        }
    }

    /// <summary>
    /// Loads a bundled TextAsset by resource path and hands its text back to the caller, so it can
    /// also be pushed to the engine. This overload never runs the import validation.
    /// </summary>
    private static void Parse<TValue>(string _file, out string _text, out TValue[] _valueList)
        where TValue : new()
    {
        TextAsset textAsset = ResourceManager.Load<TextAsset>(_file);
        _text = textAsset.text;

        CSV.Read(_text, out _valueList);
    }

    /// <summary>
    /// Parses CSV text. During an import, line endings are first folded to "\n" so CSV.Read gets
    /// the same text that ValidateImportedCsv accepted.
    /// </summary>
    private static void Parse<TValue>(string _text, out TValue[] _valueList)
        where TValue : new()
    {
        if (importedCsvParsing)
        {
            _text = _text.Replace("\r\n", "\n").Replace('\r', '\n');
            ValidateImportedCsv<TValue>(_text);
        }
        CSV.Read(_text, out _valueList);
    }

    /// <summary>
    /// Lets each rotation row fill its StageList from its own fields. It runs after every load or
    /// sync of STAGE_ROTATION.
    /// </summary>
    private static void ParseExtraInfo(ListMap<int, StageRotationProperty> stageRotationDic)
    {
        for (int i = 0; i < stageRotationDic.Count; i++)
        {
            StageRotationProperty templet = stageRotationDic.GetAt(i);
            templet.ParsingStageList();
        }
    }

    #endregion
    #endregion

    #region Card Data

    /// <summary>		카드 데이터 가져오기		</summary>
    public static CardProperty GetCardProperty(int _cardId)
    {
        // Logs an error and returns null when the id is not in CARD_LIST.
        CardProperty property;
        if (cardDic.TryGetValue(_cardId, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[CARD_LIST.csv] {0} not found!", _cardId));
        return null;
    }

    /// <summary>
    /// Returns -1 when the card is missing, after GetCardProperty has logged it.
    /// </summary>
    public static int GetCardGrade(int _cardId)
    {
        CardProperty card = GetCardProperty(_cardId);
        if (card != null)
        {
            return card.GRADE;
        }
        return -1;
    }

    /// <summary>		카드 컨테이너 가져오기		</summary>
    public static IListMap<int, CardProperty> GetCardContainer()
    {
        return cardDic;
    }

    /// <summary>
    /// Linear scan in table order. It returns the first card whose BOUND equals the given id, or
    /// null.
    /// </summary>
    public static CardProperty FindUniqueCard(int _cardId)
    {
        for (int i = 0; i < cardDic.Count; i++)
        {
            CardProperty card = cardDic.GetAt(i);
            if (card.BOUND == _cardId)
            {
                return card;
            }
        }
        return null;
    }

    #endregion

    #region Entity Data

    /// <summary>		카드 유닛 데이터 가져오기		</summary>
    public static EntityProperty GetEntity(int _cardId)
    {
        // A missing unit is logged as a system warning rather than an error, and null is returned.
        EntityProperty property;
        if (entityDic.TryGetValue(_cardId, out property))
        {
            return property;
        }
        Debug.LogWarning(string.Format("[UNIT_LIST.csv] {0} not found!", _cardId), null, LogFilter.SYSTEM);
        return null;
    }

    #endregion

    #region Skill Data

    /// <summary>
    /// The upgrade table is keyed by type * 1000 + level. Type 3 at level 15 looks up 3015.
    /// </summary>
    public static CardUpgradeProperty GetCardUpgrade(int _type, int _level)
    {
        CardUpgradeProperty property = null;
        if (cardUpgradeDic.TryGetValue(_type * 1000 + _level, out property))
        {
            return property;
        }
        return null;
    }

    /// <summary>
    /// Returns every CARD_INFO row grouped under the card id, or logs and returns null.
    /// </summary>
    public static List<CardInfoProperty> GetCardInfo(int _cardId)
    {
        List<CardInfoProperty> property;
        if (cardInfoDic.TryGetValue(_cardId, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[CARD_INFO.csv] {0} not found!", _cardId));
        return null;
    }

    /// <summary>		카드 스킬 데이터 가져오기		</summary>
    public static SkillProperty GetSkillProperty(int _skillId)
    {
        // Returns null without logging. skillDic also holds era and equipment skills merged in at
        // load.
        SkillProperty property;
        if (skillDic.TryGetValue(_skillId, out property))
        {
            return property;
        }
        return null;
    }

    public static SynastryInfoProperty GetSynastryInfo(int _cardId)
    {
        SynastryInfoProperty property;
        if (synastryInfoDic.TryGetValue(_cardId, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[SYNASTRY_INFO.csv] {0} not found!", _cardId));
        return null;
    }

    /// <summary>
    /// Scans every skill and keeps the largest SKILL_RANGE among those whose SKILL_ID / 100 equals
    /// the card id. Skill 1234 counts for card 12. With no match the result is 0.
    /// </summary>
    public static float GetMaxSkillRange(int _cardId)
    {
        float ret = 0;
        for (int i = 0; i < skillDic.Count; i++)
        {
            SkillProperty property = skillDic.GetAt(i);
            if (_cardId == property.SKILL_ID / SKILL_PER_CARD)
            {
                if (ret < property.SKILL_RANGE)
                {
                    ret = property.SKILL_RANGE;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Checks ten runs of ids, starting at card * 100 + i * 10 for i from 0 to 9. Each run stops at
    /// the first id missing from skillDic, or after 100 ids, and the largest DAMAGE_RADIUS seen is
    /// kept. For card 12 the runs start at 1200, 1210 and so on up to 1290.
    /// </summary>
    public static float GetMaxDamageRadius(int _cardId)
    {
        float ret = 0;
        for (int i = 0; i < 10; ++i)
        {
            for (int j = _cardId * SKILL_PER_CARD + i * 10; j < (_cardId * SKILL_PER_CARD + i * 10) + SKILL_PER_CARD && skillDic.ContainsKey(j); j++)
            {
                SkillProperty property = skillDic.Get(j);
                ret = Mathf.Max(ret, property.DAMAGE_RADIUS);
            }
        }

        return ret;
    }

    /// <summary>
    /// Collects, in table order, every skill whose SKILL_ID / 100 equals the card id.
    /// </summary>
    public static List<SkillProperty> GetSkillAtCard(int _cardId)
    {
        List<SkillProperty> ret = new List<SkillProperty>();
        for (int i = 0; i < skillDic.Count; i++)
        {
            SkillProperty property = skillDic.GetAt(i);
            if (_cardId == property.SKILL_ID / SKILL_PER_CARD)
            {
                ret.Add(property);
            }
        }

        return ret;
    }

    public static SkillInfoProperty GetSkillInfo(int _cardId)
    {
        SkillInfoProperty property;
        if (skillInfoDic.TryGetValue(_cardId, out property))
        {
            return property;
        }
        return null;
    }

    /// <summary>
    /// Looks up a spawn formation. A missing id is logged and gives null.
    /// </summary>
    public static FormationProperty GetFormation(int _id)
    {
        FormationProperty property = null;
        if (formationDic.TryGetValue(_id, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[EntitySpawnPattern.csv] {0} not found!", _id));
        return null;
    }
    #endregion

    #region Pack Data

    public static IListMap<int, PackProperty> GetPackContainer()
    {
        return packDic;
    }

    /// <summary>		카드팩 정보 가져오기		</summary>
    public static PackProperty GetPack(int _packId, bool isDebug = true)
    {
        // Non-positive ids return null without a lookup or log. isDebug only controls whether a
        // missing positive id is logged.
        if (_packId > 0)
        {
            PackProperty property;
            if (packDic.TryGetValue(_packId, out property))
            {
                return property;
            }
            else
            {
                if (isDebug)
                {
                    Debug.LogError(string.Format("[PACK_LIST.csv] {0} not found!", _packId));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same rules as GetPack, applied to the rune pack table.
    /// </summary>
    public static RunePackProperty GetRunePack(int _packId, bool isDebug = true)
    {
        if (_packId > 0)
        {
            RunePackProperty property;
            if (runePackDic.TryGetValue(_packId, out property))
            {
                return property;
            }
            else
            {
                if (isDebug)
                {
                    Debug.LogError(string.Format("[RUNE_PACK_LIST.cvs] {0} not found!", _packId));
                }
            }
        }
        return null;
    }
    #endregion

    #region AbilityProperty

    /// <summary>
    /// Looks up by the table key, named here as an ability group id, and logs when it is missing.
    /// </summary>
    public static AbilityProperty GetAbility(int _abilGroupId)
    {
        AbilityProperty property;
        if (abilityDic.TryGetValue(_abilGroupId, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[ABILITY_LIST.csv] {0} not found!", _abilGroupId));
        return null;
    }

    /// <summary>
    /// Linear search by ABIL_ID instead of by the table key. It returns the first match or null,
    /// without logging.
    /// </summary>
    public static AbilityProperty GetAbilityFromID(int abilityId)
    {
        for (int i = 0; i < abilityDic.Count; i++)
        {
            AbilityProperty prop = abilityDic.GetAt(i);
            if (prop.ABIL_ID == abilityId)
            {
                return prop;
            }
        }

        return null;
    }

    #endregion

    #region AiInfoProperty

    /// <summary>
    /// Direct lookup by AI id, logging when absent.
    /// </summary>
    public static AiInfoProperty GetAiInfo(int _AiInfoId)
    {
        AiInfoProperty property;
        if (aiInfoDic.TryGetValue(_AiInfoId, out property))
        {
            return property;
        }
        Debug.LogError(string.Format("[AI_INFO.csv] {0} not found!", _AiInfoId));
        return null;
    }

    /// <summary>
    /// An exact match on all three fields returns at once. Otherwise a row matches if each field is
    /// 0 or equal to the query, and the last such row in table order is returned. For rows (0,0,0)
    /// and (1,0,2), the query (1,7,2) returns the second row.
    /// </summary>
    public static AiInfoProperty GetAiInfo(int function_type, int leaderID, int difficulty)
    {
        AiInfoProperty _aiData = null;

        for (int i = 0; i < aiInfoDic.Count; i++)
        {
            AiInfoProperty _aiInfoProperty = aiInfoDic.GetAt(i);
            // 함수타입, 리더ID, 어려움 검색
            if (_aiInfoProperty.FUNCTION_TYPE == function_type && _aiInfoProperty.LEADERCARD_ID == leaderID && _aiInfoProperty.DIFFICULTY == difficulty)
            {
                return _aiInfoProperty;
            }

            if (_aiInfoProperty.FUNCTION_TYPE == 0 || _aiInfoProperty.FUNCTION_TYPE == function_type)
            {
                if (_aiInfoProperty.LEADERCARD_ID == 0 || _aiInfoProperty.LEADERCARD_ID == leaderID)
                {
                    if (_aiInfoProperty.DIFFICULTY == 0 || _aiInfoProperty.DIFFICULTY == difficulty)
                    {
                        _aiData = _aiInfoProperty;
                    }
                }
            }
        }

        return _aiData;
    }

    /// <summary>
    /// Returns the first row matching the function type, the team as a FACTION number, and the
    /// difficulty, or null.
    /// </summary>
    public static AiInfoProperty GetAiInfo(int function_type, TeamType team, int difficulty)
    {
        for (int i = 0; i < aiInfoDic.Count; i++)
        {
            AiInfoProperty aiInfoProperty = aiInfoDic.GetAt(i);
            if (aiInfoProperty.FUNCTION_TYPE == function_type && aiInfoProperty.FACTION == (int)team && aiInfoProperty.DIFFICULTY == difficulty)
            {
                return aiInfoProperty;
            }
        }

        return null;
    }

    /// <summary>
    /// Walks AI ids upward from 0, skipping ids with no row, until Count rows have been seen. Rows
    /// with FUNCTION_TYPE 1 are split by FACTION 1 and 2. One row is then picked at random from the
    /// list that belongs to the requested team.
    /// </summary>
    public static AiInfoProperty GetRandomAiInfo(TeamType CandidateTeam)
    {
        List<AiInfoProperty> Red = new List<AiInfoProperty>();
        List<AiInfoProperty> Blue = new List<AiInfoProperty>();

        int id = 0;
        for (int i = 0; i < aiInfoDic.Count;)
        {
            AiInfoProperty aiInfoProperty;
            if (aiInfoDic.TryGetValue(id, out aiInfoProperty))
            {
                if (aiInfoProperty.FUNCTION_TYPE == 1)
                {
                    if (aiInfoProperty.FACTION == 1)
                    {
                        Red.Add(aiInfoProperty);
                    }
                    else if (aiInfoProperty.FACTION == 2)
                    {
                        Blue.Add(aiInfoProperty);
                    }
                }

                ++i;
            }
            ++id;
        }

        switch (CandidateTeam)
        {
            case TeamType.Dark:
                {
                    // Random.Range with int bounds excludes the upper bound, so num is always a
                    // valid index into a non-empty list.
                    int num = UnityEngine.Random.Range(0, Red.Count);
                    return Red[num];
                }

            case TeamType.Light:
                {
                    int num = UnityEngine.Random.Range(0, Blue.Count);
                    return Blue[num];
                }
        }

        return null;
    }

    #endregion

    #region StageListProperty

    /// <summary>
    /// Returns the first stage whose RESOURCE_LEVEL matches. If none does, it falls back to the
    /// first stage row instead of null.
    /// </summary>
    public static StageListProperty FindStageByLevelId(int _level)
    {
        for (int i = 0; i < stageListDic.Length; i++)
        {
            StageListProperty templet = stageListDic[i];
            if (templet.RESOURCE_LEVEL == _level)
            {
                return templet;
            }
        }

        return stageListDic[0];
    }

    /// <summary>
    /// Like FindStageByLevelId, but matches STAGE_ID, with the same fallback to the first row.
    /// </summary>
    public static StageListProperty FindStageByStageId(int _stageId)
    {
        for (int i = 0; i < stageListDic.Length; i++)
        {
            StageListProperty templet = stageListDic[i];
            if (templet.STAGE_ID == _stageId)
            {
                return templet;
            }
        }

        return stageListDic[0];
    }

    /// <summary>
    /// Returns the key of the first stage whose NEED_TIER equals tier. If none matches, it logs and
    /// returns the first stage's key.
    /// </summary>
    public static int FindStageByTier(int battleMode, int tier = 0)
    {
        for (int i = 0; i < stageListDic.Length; i++)
        {
            StageListProperty templet = stageListDic[i];
            if (templet.NEED_TIER == tier)
            {
                return templet.GetKey();
            }
        }

        Debug.LogError("Not Found StargeList By Tier.");
        return stageListDic[0].GetKey();
    }

    /// <summary>
    /// Builds the STAGE_ROTATION key for a mode. One-on-one and training modes add the player's
    /// tier, so mode value 1 with CurrentTier 1203 gives 1 * 100 + 12 = 112. The 2vs2 modes share
    /// the fixed key 20200, and other modes use mode * 100.
    /// </summary>
    public static int GenFindStageKey(BattleEnum battleMode)
    {
        switch (battleMode)
        {
            case BattleEnum.On_1vs1:
            case BattleEnum.Off_Training:
                return (int)battleMode * SKILL_PER_CARD + MainSystem.user.CurrentTier / SKILL_PER_CARD;
            case BattleEnum.On_2vs2:
            case BattleEnum.Arcade_2vs2:
            case BattleEnum.Clan_Friendly_2vs2:
            case BattleEnum.Clan_Other_2vs2:
                return 20200;
            default:
                return (int)battleMode * SKILL_PER_CARD;
        }
    }

    /// <summary>
    /// Picks the stage from the current UTC time of day. With DURATION_MIN 30 at 13:45, minute 825
    /// gives index 27, and the stage is StageList[27 % count]. The next index is (28 * 30 % 1440) /
    /// 30 = 28. At 23:45 it wraps to 0, and nextLevelId receives that stage's RESOURCE_LEVEL.
    /// </summary>
    public static int FindStageId(BattleEnum battleMode, long currTime, out int nextLevelId)
    {
        int key = GenFindStageKey(battleMode);
        StageRotationProperty rotation = stageRotationDic[key];
        int index = (DateTime.UtcNow.Hour * 60 + DateTime.UtcNow.Minute) / rotation.DURATION_MIN;
        int nextIndex = ((index + 1) * rotation.DURATION_MIN % 1440) / rotation.DURATION_MIN;
        int ret = rotation.StageList[index % rotation.StageList.Count];
        int nextRet = rotation.StageList[nextIndex % rotation.StageList.Count];
        StageListProperty nextStageLevel = GetStageList(nextRet);
        nextLevelId = nextStageLevel.RESOURCE_LEVEL;

        return ret;
    }

    /// <summary>
    /// Returns current plus the seconds left until the next rotation boundary. At 13:45:10 with a
    /// 30-minute rotation: 49510 s / 1800 = 27, the next boundary is 28 * 1800 = 50400, and 890 is
    /// added to current.
    /// </summary>
    public static long FindNextStageTime(BattleEnum battleMode, long current)
    {
        int key = GenFindStageKey(battleMode);
        StageRotationProperty rotation = stageRotationDic[key];

        int remainSec = DateTime.UtcNow.Hour * 60 * 60 + DateTime.UtcNow.Minute * 60 + DateTime.UtcNow.Second;

        int nextIndex = (remainSec / (rotation.DURATION_MIN * 60) + 1) * (rotation.DURATION_MIN * 60);
        int nextSec = (nextIndex - remainSec);

        return current + nextSec;
    }

    /// <summary>
    /// Convenience form that passes the current timestamp.
    /// </summary>
    public static int FindStageId(BattleEnum _mode, out int nextLevelResourceId)
    {
        return FindStageId(_mode, TimeUtil.GetCurrentTimestamp(), out nextLevelResourceId);
    }

    /// <summary>
    /// Linear search by STAGE_ID. A miss is logged and returns null, which BeginImportedReplay and
    /// GetStageConfigInfo both check for.
    /// </summary>
    public static StageListProperty GetStageList(int _stageId)
    {
        for (int i = 0; i < stageListDic.Length; i++)
        {
            if (stageListDic[i].STAGE_ID == _stageId)
            {
                return stageListDic[i];
            }
        }
        Debug.LogError(string.Format("[STAGE_LIST.csv] {0} not found!", _stageId));
        return null;
    }

    #endregion

    #region MapInfoProperty

    /// <summary>
    /// Map lookups keyed by level. Missing levels give null here, and the defaults 40 and "1vs1" in
    /// the methods below.
    /// </summary>
    public static MapInfoProperty GetStageTheme(int level)
    {
        if (mapListDic.ContainsKey(level))
        {
            return mapListDic[level];
        }

        return null;
    }

    public static float GetMapWide(int level)
    {
        if (mapListDic.ContainsKey(level))
        {
            return mapListDic[level].WIDTH;
        }

        return 40f;
    }

    public static float GetMapHeight(int level)
    {
        if (mapListDic.ContainsKey(level))
        {
            return mapListDic[level].HEIGHT;
        }

        return 40f;
    }

    public static string GetMinimapSpriteName(int level)
    {
        if (mapListDic.ContainsKey(level))
        {
            return mapListDic[level].MINIMAP_RESOURCE;
        }

        return "1vs1";
    }

    #endregion

    #region RankingRewardData

    /// <summary>
    /// Returns a new list of all ranking rewards sorted by REWARD_ID ascending. The table itself is
    /// left untouched.
    /// </summary>
    public static List<RankingRewardData> GetRankingRewardList()
    {
        List<RankingRewardData> ret = new List<RankingRewardData>();
        for (int i = 0; i < rankingRewardDic.Count; i++)
        {
            ret.Add(rankingRewardDic.GetAt(i));
        }

        ret.Sort((RankingRewardData a, RankingRewardData b) => { return a.REWARD_ID - b.REWARD_ID; });

        return ret;
    }

    /// <summary>
    /// Scans in table order and returns the first reward whose RANK is at least the rank (for
    /// number rows) or the percentage (for other rows). For number rows with RANK 1, 3 and 10, rank
    /// 5 gives the third. If nothing matches, it uses the last row's REWARD_ID.
    /// </summary>
    public static int GetRankingRewardID(int ranking, float percentage)
    {
        for (int i = 0; i < rankingRewardDic.Count; i++)
        {
            RankingRewardData reward = rankingRewardDic.GetAt(i);
            //  RANK_TYPE (1 : 등수, 2 : 퍼센트)
            if (reward.RANK_TYPE == (int)RewardData.RankType.Number)
            {
                if (reward.RANK >= ranking)
                {
                    return reward.REWARD_ID;
                }
            }
            else
            {
                if (reward.RANK >= percentage)
                {
                    return reward.REWARD_ID;
                }
            }
        }

        return rankingRewardDic.GetAt(rankingRewardDic.Count - 1).REWARD_ID;
    }

    /// <summary>
    /// Linear search by REWARD_ID, returning null when absent.
    /// </summary>
    public static RankingRewardData GetRankingRewardData(int id)
    {
        for (int i = 0; i < rankingRewardDic.Count; i++)
        {
            RankingRewardData data = rankingRewardDic.GetAt(i);
            if (data.REWARD_ID == id)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Same rule as GetRankingRewardID, but visits keys 1 to Count in number order and skips any
    /// key that is absent. It returns the row itself, falling back to the last row.
    /// </summary>
    public static RankingRewardData GetRankingRewardData(int ranking, float percentage)
    {
        for (int i = 0; i < rankingRewardDic.Count; i++)
        {
            if (rankingRewardDic.ContainsKey(i + 1))
            {
                RankingRewardData reward = rankingRewardDic[i + 1];
                //  RANK_TYPE (1 : 등수, 2 : 퍼센트)
                if (reward.RANK_TYPE == (int)RewardData.RankType.Number)
                {
                    if (reward.RANK >= ranking)
                    {
                        return reward;
                    }
                }
                else
                {
                    if (reward.RANK >= percentage)
                    {
                        return reward;
                    }
                }
            }
        }
        return rankingRewardDic.GetAt(rankingRewardDic.Count - 1);
    }

    #endregion

    #region TierProperty

    /// <summary>
    /// Returns the tier after the first entry with this TIER_CODE. It returns null when that entry
    /// is last or the code is not found.
    /// </summary>
    public static TierProperty GetNextTier(int _tiecode)
    {
        for (int i = 0; i < tierList.Length; i++)
        {
            if (tierList[i].TIER_CODE == _tiecode)
            {
                if (tierList.Valid(i + 1))
                {
                    return tierList[i + 1];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the entry just before the match. It returns null when the match is first or absent.
    /// </summary>
    public static TierProperty GetPrevTier(int _tiecode)
    {
        TierProperty prev = null;
        for (int i = 0; i < tierList.Length; i++)
        {
            TierProperty curr = tierList[i];
            if (curr.TIER_CODE == _tiecode)
            {
                return prev;
            }
            prev = curr;
        }
        return null;
    }

    /// <summary>
    /// Finds the row with both TIER_ID and TIER_GRADE equal, logging an error when none exists.
    /// </summary>
    public static TierProperty FindTier(int _tier, int _grade)
    {
        for (int i = 0; i < tierList.Length; i++)
        {
            TierProperty it = tierList[i];
            if (it.TIER_ID == _tier && it.TIER_GRADE == _grade)
            {
                return it;
            }
        }
        Debug.LogError(string.Format("[TIER_LIST.csv] Not found! tier : {0} grade : {1}", _tier, _grade));
        return null;
    }

    /// <summary>
    /// Splits a tier code into tier and grade: 1203 becomes tier 12, grade 3.
    /// </summary>
    public static TierProperty FindTier(int _tiercode)
    {
        int tier = _tiercode / 100;
        int grade = _tiercode % 100;
        return FindTier(tier, grade);
    }

    /// <summary>
    /// Assumes the tier list is ordered, so the first row has the lowest id. An empty list is not
    /// handled here, unlike GetMaxTierId.
    /// </summary>
    public static int GetMinTierId()
    {
        return tierList[0].TIER_ID;
    }

    public static int GetMaxTierId()
    {
        if (tierList.Length == 0)
        {
            return 0;
        }
        return tierList[tierList.Length - 1].TIER_ID;
    }

    /// <summary>
    /// Reads SLOT_MAX from grade 1 of the tier and of the tier before it. With no previous tier,
    /// for example tier 1, prevCnt equals curCnt. A missing tier gives 0.
    /// </summary>
    public static void GetUnlockSlotMaxCnt(int _tier, out int prevCnt, out int curCnt)
    {
        TierProperty prop = FindTier(_tier, 1);
        TierProperty prevProp = (_tier - 1 <= 0 ? null : FindTier(_tier - 1, 1));

        int currSlotCountMax = 0;
        int prevSlotCountMax = 0;
        if (prop != null)
        {
            currSlotCountMax = prevSlotCountMax = prop.SLOT_MAX;
        }

        if (prevProp != null)
        {
            prevSlotCountMax = prevProp.SLOT_MAX;
        }

        curCnt = currSlotCountMax;
        prevCnt = prevSlotCountMax;
    }

    /// <summary>
    /// Finds the tier at which the slot count first reaches the given value. Tier ids from min + 1
    /// to max - 1 are checked. With SLOT_MAX 4, 4, 5 for tiers 1 to 3, a count of 5 returns 3, and
    /// no match returns -1.
    /// </summary>
    public static int GetUnlockSlotTier(int _slotCount)
    {
        int minTierId = GetMinTierId();
        int maxTierId = GetMaxTierId();

        for (int i = minTierId + 1; i < maxTierId; ++i)
        {
            TierProperty prevProp = FindTier(i - 1, 1);
            TierProperty prop = FindTier(i, 1);
            if (prop.SLOT_MAX == _slotCount && prevProp.SLOT_MAX != prop.SLOT_MAX)
            {
                return prop.TIER_ID;
            }
        }

        return -1;
    }

    #endregion

    #region DailyMissionData

    /// <summary>
    /// Uses the player's highest tier, CurrentHighTier / 100, as the tier part of the key.
    /// </summary>
    public static DailyMissionBonusData GetDailyMissionBonusData(int _id)
    {
        int tier = MainSystem.user.CurrentHighTier / SKILL_PER_CARD;
        return GetDailyMissionBonusData(_id, tier);
    }

    public static DailyMissionBonusData GetDailyMissionBonusData(int _id, int _tier)
    {
        // The key packs id and tier as id * 100 + tier, so id 4 at tier 12 looks up 412.
        int code = _id * SKILL_PER_CARD + _tier;
        if (!dailyMissionBonusDic.ContainsKey(code))
        {
            return null;
        }
        return dailyMissionBonusDic[code];
    }

    /// <summary>
    /// Same shape as GetUnlockSlotMaxCnt, but reads MISSION_DAILY_COUNT.
    /// </summary>
    public static void GetDailyMissionCnt(int _tier, out int prevCnt, out int curCnt)
    {
        TierProperty prop = FindTier(_tier, 1);
        TierProperty prevProp = (_tier - 1 <= 0 ? null : FindTier(_tier - 1, 1));

        int currCount = 0;
        int prevCount = 0;
        if (prop != null)
        {
            currCount = prevCount = prop.MISSION_DAILY_COUNT;
        }

        if (prevProp != null)
        {
            prevCount = prevProp.MISSION_DAILY_COUNT;
        }

        curCnt = currCount;
        prevCnt = prevCount;
    }

    #endregion

    #region UserLevelProperty

    public static UserLevelProperty GetUserLevelInfo(int _level)
    {
        if (!userLevelDic.ContainsKey(_level))
        {
            return null;
        }
        return userLevelDic[_level];
    }

    /// <summary>
    /// NEED_EXP acts as a cumulative threshold. The level returned is the first whose NEED_EXP is
    /// greater than totalExp. With thresholds 100 and 300 for levels 1 and 2, totalExp 150 gives
    /// level 2, and reaching every threshold gives the maximum level.
    /// </summary>
    public static int GetCurrentUserLevel(long totalExp)
    {
        int max = GetUserLevelMax();
        for (int level = 1; level <= max; ++level)
        {
            if (userLevelDic[level].NEED_EXP > totalExp)
            {
                return userLevelDic[level].LEVEL;
            }
        }

        return max;
    }

    /// <summary>
    /// Experience earned within the current level: total minus the previous level's threshold.
    /// Level 2 with total 150 and a level-1 threshold of 100 gives 50.
    /// </summary>
    public static long GetCurrentUserExp(int _level, long _totalExp)
    {
        long prevExp = 0;
        if (_level > 1)
        {
            prevExp = userLevelDic[_level - 1].NEED_EXP;
        }

        return _totalExp - prevExp;
    }

    /// <summary>
    /// The player level cap comes from the LEVEL_UP_MAX row keyed 99. Other keys of the same table
    /// hold card grade caps.
    /// </summary>
    public static int GetUserLevelMax()
    {
        return userLevelMaxProperty[99].LEVEL_MAX;
    }

    /// <summary>
    /// Card level cap per grade. An unknown grade is logged and falls back to 999.
    /// </summary>
    public static int GetCardLevelMax(CardGradeEnum _gradeEnum)
    {
        if (userLevelMaxProperty.ContainsKey((int)_gradeEnum))
        {
            return userLevelMaxProperty[(int)_gradeEnum].LEVEL_MAX;
        }

        Debug.LogError("LEVEL_UP_MAX 테이블에 매칭되는 데이터가 없습니다.  key : " + (int)_gradeEnum);

        return 999;
    }

    /// <summary>
    /// Size of a level's experience band. With thresholds 100 and 300, level 2 spans 300 - 100 =
    /// 200.
    /// </summary>
    public static long GetCurrentUserExpMax(int _level)
    {
        long expMax = GetUserLevelInfo(_level).NEED_EXP;
        if (_level > 1)
        {
            expMax -= GetUserLevelInfo(_level - 1).NEED_EXP;
        }
        return expMax;
    }

    #endregion

    #region ExchangeProperty

    /// <summary>
    /// Uses the first exchange row whose Exchange_Max is at least the gold amount and rounds the
    /// cost up. 250 gold at price 100 gives 3. Amounts above every row give 0.
    /// </summary>
    public static long ExchangeGoldToCash(long _gold)
    {
        for (int i = 0; i < exchangeList.Length; i++)
        {
            ExchangeProperty exchange = exchangeList[i];
            if (_gold <= exchange.Exchange_Max)
            {
                return Mathf.CeilToInt(_gold / (float)exchange.Exchange_Price);
            }
        }

        return 0;
    }

    #endregion

    #region PushProperty

    /// <summary>
    /// The table may be unloaded, so a null table is treated as a miss.
    /// </summary>
    public static PushProperty GetPush(int _pushId)
    {
        PushProperty property = null;
        if (pushDic != null && pushDic.TryGetValue(_pushId, out property))
        {
            return property;
        }
        return null;
    }

    #endregion

    #region Listen Methods

    /// <summary>
    /// Called by the native engine when it needs a resource text, which is why it is a static
    /// MonoPInvokeCallback for AOT builds. During an import the recorded stream for the same key
    /// takes priority. Otherwise behaviour or stage config JSON is loaded by type and pushed back.
    /// A missing asset pushes nothing.
    /// </summary>
    [MonoPInvokeCallback(typeof(RequestResourceStreamDelegate))]
    public static void ListenRequestResourceStream(StreamResource enumStream, string resourceName)
    {
        string imported;
        if (importedStreams != null &&
            importedStreams.TryGetValue(ReplayStreamKey(enumStream, resourceName),
                out imported))
        {
            SetResourceStream(imported, enumStream, resourceName);
            return;
        }

        switch (enumStream)
        {
            case StreamResource.enumSR_BehaviorUnitTable:
                {
                    TextAsset textAsset = ResourceManager.Load<TextAsset>("data/Behavior/AI_" + resourceName + ".json");
                    if (textAsset)
                    {
                        // The unit behaviour table is pushed without a name. The leader, card and
                        // module tables below pass the asset name, and stage configs pass the
                        // requested name.
                        SetResourceStream(textAsset.text, StreamResource.enumSR_BehaviorUnitTable);
                    }
                    break;
                }

            case StreamResource.enumSR_BehaviorLeaderTable:
                {
                    TextAsset textAsset = ResourceManager.Load<TextAsset>("data/Behavior/Leader/" + resourceName + ".json");
                    if (textAsset)
                    {
                        SetResourceStream(textAsset.text, StreamResource.enumSR_BehaviorLeaderTable, textAsset.name);
                    }
                    break;
                }

            case StreamResource.enumSR_BehaviorCardTable:
                {
                    TextAsset textAsset = ResourceManager.Load<TextAsset>("data/Behavior/Card/" + resourceName + ".json");
                    if (textAsset)
                    {
                        SetResourceStream(textAsset.text, StreamResource.enumSR_BehaviorCardTable, textAsset.name);
                    }
                    break;
                }

            case StreamResource.enumSR_BehaviorModuleTable:
                {
                    TextAsset textAsset = ResourceManager.Load<TextAsset>("data/Behavior/Module/" + resourceName + ".json");
                    if (textAsset)
                    {
                        SetResourceStream(textAsset.text, StreamResource.enumSR_BehaviorModuleTable, textAsset.name);
                    }
                    break;
                }

            case StreamResource.enumSR_StageConfig:
                {
                    TextAsset textAsset = ResourceManager.Load<TextAsset>("Levels_data/Config/" + resourceName);
                    if (textAsset)
                    {
                        SetResourceStream(textAsset.text, StreamResource.enumSR_StageConfig, resourceName);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// These values must match the logType numbers the native logger sends.
    /// </summary>
    private enum enumGameBridgeLogger
    {
        // DLog레벨1 = info
        // DLog레벨2 = error
        // DLog레벨3 = warning
        Info = 1,
        Error = 2,
        Warning = 3,
    }

    /// <summary>
    /// Native log callback. It copies dataLen bytes out of native memory before decoding, because
    /// the pointer is only read during this call. It decodes with the platform default encoding,
    /// and ignores log types it does not know.
    /// </summary>
    [MonoPInvokeCallback(typeof(GameBridgeLoggerDelegate))]
    public static void ListenGameBridgeLogger(int worldId, int logType, IntPtr data, int dataLen)
    {
        byte[] dataBytes = new byte[dataLen];
        Marshal.Copy(data, dataBytes, 0, dataLen);

        string dataString = Encoding.Default.GetString(dataBytes);

        switch (logType)
        {
            case (int)enumGameBridgeLogger.Info:
                Debug.LogInfo(dataString, null, LogFilter.SYSTEM);
                break;
            case (int)enumGameBridgeLogger.Error:
                Debug.LogError(dataString);
                break;
            case (int)enumGameBridgeLogger.Warning:
                Debug.LogWarning(dataString, null, LogFilter.SYSTEM);
                break;
        }
    }


    /// <summary>
    /// Returns the number of emoticon rows.
    /// </summary>
    public static int GetEmotionCount()
    {
        if (emotionList.Length == 0)
        {
            return 0;
        }

        return emotionList.Length;
    }

    // serve에서 넘어오는 emoid값으로 EmotionListData를 가져오는 함수
    public static EmotionListData GetEmotionIcon_Server(int serverIdx)
    {
        // Server emoticon ids are matched against SERVER_EMO_ID, not the position in the list.
        if (emotionList.Length == 0)
        {
            return null;
        }

        for (int i = 0; i < emotionList.Length; ++i)
        {
            if (emotionList[i].SERVER_EMO_ID == serverIdx)
            {
                return emotionList[i];
            }
        }
        return null;
    }

    // 이모션 리스트의 index값으로 EmotionListData를 가져오는 함수
    public static EmotionListData GetEmotionIcon(int idx)
    {
        // An index at or past the end gives null instead of throwing.
        if (emotionList.Length <= idx)
        {
            return null;
        }

        if (emotionList.Length == 0)
        {
            return null;
        }

        return emotionList[idx];
    }

    #endregion

    #region Configuration

    /// <summary>
    /// Rebuilds stageConfigDic from the current stage list. Each distinct GAME_CONFIG name is
    /// loaded once from Levels_data/Config and parsed as JSON with LitJson. Names with no asset are
    /// skipped, so GetStageConfigInfo returns null for them.
    /// </summary>
    private static void LoadStageConfigInfo()
    {
        stageConfigDic.Clear();

        for (int i = 0; i < stageListDic.Length; i++)
        {
            if (!stageConfigDic.ContainsKey(stageListDic[i].GAME_CONFIG))
            {
                TextAsset textAsset = ResourceManager.Load<TextAsset>("Levels_data/Config/" + stageListDic[i].GAME_CONFIG);
                if (textAsset)
                {
                    Configuration.AiStageConfig config = JsonMapper.ToObject<Configuration.AiStageConfig>(textAsset.text);
                    stageConfigDic.Add(stageListDic[i].GAME_CONFIG, config);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the stage's GAME_CONFIG and returns its parsed config. It returns null when the
    /// stage or config is missing.
    /// </summary>
    public static Configuration.AiStageConfig GetStageConfigInfo(int _stageId)
    {
        StageListProperty stageInfo = GameBridge.GetStageList(_stageId);
        if (stageInfo != null && stageConfigDic.ContainsKey(stageInfo.GAME_CONFIG))
        {
            return stageConfigDic.Get(stageInfo.GAME_CONFIG);
        }

        return null;
    }

    #endregion

    #region PickWinnerEvent

    /// <summary>
    /// Returns null for unknown event keys.
    /// </summary>
    public static PickWinnerEventProperty GetPickWinnerEvent(int eventKey)
    {
        if (!pickWinnerEventDic.ContainsKey(eventKey))
        {
            return null;
        }
        return pickWinnerEventDic[eventKey];
    }

    #endregion

    #region Guild Mission

    /// <summary>
    /// 특정 주차의 미션코드 리스트에 삽입 
    /// </summary>
    /// <param name="_groupId">주차ID</param>
    /// <param name="codes">저장될 리스트</param>
    public static void GetGuildMissionCode(int _groupId, List<int> codes)
    {
        // The caller's list is cleared first, then filled with the ids of every guild mission in
        // the group, in table order.
        codes.Clear();

        for (int i = 0; i < guildMissionInfoDic.Count; i++)
        {
            GuildMissionInfoData data = guildMissionInfoDic.GetAt(i);

            if (data.GUILD_MISSION_GROUP_ID == _groupId)
            {
                codes.Add(data.GUILD_MISSION_ID);
            }
        }
    }

    public static GuildMissionGroupData GetGuildMissionGroup(int _week)
    {
        // Reduces a week code to the week id compared with GUILD_MISSION_WEEK_ID. 123456 % 10000 =
        // 3456, and 3456 / 100 gives 34.
        _week = _week % 10000 / SKILL_PER_CARD;
        for (int i = 0; i < guildMissionGroupDic.Count; i++)
        {
            GuildMissionGroupData data = guildMissionGroupDic.GetAt(i);
            if (data.GUILD_MISSION_WEEK_ID == _week)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when the id is absent.
    /// </summary>
    public static GuildMissionInfoData GetGuildMissionData(int groupID)
    {
        GuildMissionInfoData data = null;
        guildMissionInfoDic.TryGetValue(groupID, out data);
        return data;
    }

    public static PackProperty GetGuildMissionReward(int missionID)
    {
        int tier = MainSystem.user.CurrentHighTier / SKILL_PER_CARD;
        // The reward key is missionID * 10000 + tier. Only rows with REWARD_TYPE 7 are resolved to
        // a pack, and other types return null.
        int code = missionID * 10000 + tier;

        if (!guildMissionRewardDic.ContainsKey(code))
        {
            return null;
        }

        if (guildMissionRewardDic[code].REWARD_TYPE != 7)
        {
            return null;
        }

        return GameBridge.GetPack(guildMissionRewardDic[code].REWARD_ID);
    }
    #endregion

    #region Mission

    /// <summary>
    /// Weekly groups were removed at load, so they give null here.
    /// </summary>
    public static MissionGroupData GetMissionGroupData(int groupID)
    {
        if (!missionGroupDic.ContainsKey(groupID))
        {
            return null;
        }

        return missionGroupDic[groupID];
    }

    /// <summary>
    /// 해당 요일에 월월수목금토일 기준 첫번째에 해당하는 그룹을 반환
    /// </summary>
    /// <param name="week">요일</param>
    public static int GetDailyMissionGroupCode(int week)
    {
        // Returns the first group shown on the given day with MISSION_SORT 1, or 0 when there is
        // none.
        for (int i = 0; i < dailyMissionGroupDic.Length; ++i)
        {
            DailyMissionGroupData data = dailyMissionGroupDic[i];
            if (data.DISPLAY_DAY == week && data.MISSION_SORT == 1)
            {
                return data.DAILY_GROUP_ID;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same match as GetDailyMissionGroupCode, but returns the row or null.
    /// </summary>
    public static DailyMissionGroupData GetDailyMissionGroupData(int week)
    {
        for (int i = 0; i < dailyMissionGroupDic.Length; ++i)
        {
            DailyMissionGroupData data = dailyMissionGroupDic[i];
            if (data.DISPLAY_DAY == week && data.MISSION_SORT == 1)
            {
                return data;
            }
        }

        return null;
    }

    public static ListMap<int, MissionGroupData> GetMissionGroups()
    {
        return missionGroupDic;
    }

    public static DailyMissionInfoData GetDailyMissionInofData(int missionID)
    {
        if (!dailyMissionInfoDic.ContainsKey(missionID))
        {
            return null;
        }

        return dailyMissionInfoDic[missionID];
    }

    public static ListMap<int, MissionInfoData> GetMissionInfos()
    {
        return missionInfoDic;
    }

    public static MissionInfoData GetMissionInfoData(int missionID)
    {
        if (!missionInfoDic.ContainsKey(missionID))
        {
            return null;
        }

        return missionInfoDic[missionID];
    }

    /// <summary>
    /// Returns the first mission in the group with a reward type other than NONE, or 0.
    /// </summary>
    public static int GetGroupMissionID(int groupID)
    {
        for (int i = 0; i < missionInfoDic.Count; i++)
        {
            if (missionInfoDic.GetAt(i).MISSION_Group_ID == groupID && missionInfoDic.GetAt(i).MISSION_REWARD_TYPE != (int)eMissionRewardType.NONE)
            {
                return missionInfoDic.GetAt(i).MISSION_List_ID;
            }
        }

        return 0;
    }

	/// <summary>
	/// Asks the user's card collection for the card, except in the tutorial mode, which returns
	/// null.
	/// </summary>
	public static CardData GetDeckData(int cardID)
	{
	    if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
            return null; // 튜토리얼은 서버에 데이터가 없다.

        return MainSystem.user.GetCard(cardID);
	}
    #endregion

    #region CountryProperty

    public static CountryProperty[] GetCountryList()
    {
        return countryList;
    }

    /// <summary>
    /// Search by COUNTRY_ID, returning the first match or null.
    /// </summary>
    public static CountryProperty GetCountry(int index)
    {
        for (int i = 0; i < countryList.Length; i++)
        {
            if (countryList[i].COUNTRY_ID == index)
            {
                return countryList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Refills the caller's list with countries whose name contains the text. Index 0 of the
    /// COUNTRY_SEQ-sorted list is skipped, and a null list is left as is.
    /// </summary>
    public static void FindCountrysByName(string _name, ref List<CountryProperty> _list)
    {
        if (_list == null) { return; }

        _list.Clear();
        for (int i = 1; i < countryList.Length; ++i)
        {
            if (countryList[i].GetCountryName().Contains(_name, true))
            {
                _list.Add(countryList[i]);
            }
        }
    }
    #endregion

    #region TipProperty

    /// <summary>
    /// Returns the first group matching both type and user type, or 0 when none does.
    /// </summary>
    public static int FindTipGroupId(int _type, int _user = 0)
    {
        for (int i = 0; i < tipGroupList.Length; ++i)
        {
            TipGroupProperty prop = tipGroupList[i];
            if (prop.TIP_TYPE == _type && prop.TIP_USER_TYPE == _user)
            {
                return prop.TIP_GROUP_ID;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns null when the group has no tips.
    /// </summary>
    public static List<TipProperty> GetTipList(int _groupId)
    {
        List<TipProperty> list = null;
        tipDic.TryGetValue(_groupId, out list);
        return list;
    }

    #endregion


    /// <summary>
    /// Returns the first inbox row with this category and type, or null.
    /// </summary>
    public static InboxProperty FindInbox(int _category, int _type)
    {
        for (int i = 0; i < inboxList.Length; ++i)
        {
            InboxProperty prop = inboxList[i];
            if (prop.MSG_CATEGORY == _category && prop.MSG_TYPE == _type)
            {
                return prop;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the card ids of every row with this pick id, in table order. The list is empty if
    /// there is none.
    /// </summary>
    public static List<int> GetPickCardIdList(int _pickId)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < pickList.Length; ++i)
        {
            PickProperty prop = pickList[i];
            if (prop.PICK_ID == _pickId)
            {
                ids.Add(prop.CARD_ID);
            }
        }
        return ids;
    }

    /// <summary>
    /// An unknown tier gets an empty list stored in the table, so the same list object comes back
    /// later. The list is sorted in place on every call.
    /// </summary>
    public static List<PlayPackRewardProperty> GetPlayPackRewardList(int _tier)
    {
        List<PlayPackRewardProperty> list = null;
        if (!playPackRewardDic.TryGetValue(_tier, out list))
        {
            // 구버전 타입 대응
            list = playPackRewardDic[_tier] = new List<PlayPackRewardProperty>();
        }
        list.Sort(); // 보상 시퀀스를 보장하려면 반드시 필요
        return list;
    }

    /// <summary>
    /// Returns null when the card has no tutorial rewards.
    /// </summary>
    public static List<TutorialRewardProperty> GetTutorialRewardList(int _cardId)
    {
        List<TutorialRewardProperty> list = null;
        tutorialRewardDic.TryGetValue(_cardId, out list);
        return list;
    }

    public static GameEventProperty GetGameEvent(int _type)
    {
        GameEventProperty prop = null;
        gameEventDic.TryGetValue(_type, out prop);
        return prop;
    }

    #region ArcadeModeReward
 
    /// <summary>
    /// The argument is used as a zero-based row position in the array, not matched against
    /// REWARD_ID.
    /// </summary>
    public static ArcedeModeReward GetArcadeModeReward(int _rewardId)
    {
        return arcadeModeRewardDic[_rewardId];
    }

    /// <summary>
    /// Returns the rows whose REWARD_ID and TIER both match, in table order.
    /// </summary>
    public static List<ArcedeModeReward> GetArcadeModeRewardList(int _rewardId, int _tier)
    {
        List<ArcedeModeReward> rewardList = new List<ArcedeModeReward>();
        for (int i = 0; i < arcadeModeRewardDic.Length; ++i)
        {
            if (arcadeModeRewardDic[i].REWARD_ID != _rewardId ||
                arcadeModeRewardDic[i].TIER != _tier)
            {
                continue;
            }
            rewardList.Add(arcadeModeRewardDic[i]);
        }
        return rewardList;
    }

    #endregion


    #region ArcadeModeSuccessFailCheck

    public static ArcadeModeSuccessFailCheck GetArcadeModeSuccessFailCheck(int _checkId)
    {
        if (!arcadeModeSuccessFailCheckDic.ContainsKey(_checkId))
        {
            return null;
        }
        return arcadeModeSuccessFailCheckDic[_checkId];
    }

    #endregion

    /// <summary>
    /// Returns the era skills grouped under the era key, or null.
    /// </summary>
    public static List<EraSkillData> GetEraSkillInfoList(int era)
    {
        if (!eraSkillInfoDic.ContainsKey(era))
            return null;

        return eraSkillInfoDic[era];

    }

    /// <summary>
    /// Returns the era keys in table order.
    /// </summary>
    public static List<int> getEraSkillGroupCode()
    {
        List<int> codeList = new List<int>();

        for (int i = 0; i < eraSkillInfoDic.Count; ++i)
        {
            codeList.Add(eraSkillInfoDic.GetKeyAt(i));
        }
        return codeList;
    }

    public static int getAiBiasLevel(enumLevelBiasRarity rarity, AiFunctionType aiFunc, float value)
    {
        // A difficulty of 0 is treated as 1 and written back to trainingInfo before the key is
        // built.
        if (MainSystem.trainingInfo.aiDifficulty == 0)
        {
            MainSystem.trainingInfo.aiDifficulty = 1;
        }
        // The key packs function and difficulty as function * 10000 + difficulty: function 2 at
        // difficulty 3 gives 20003.
        int key = (int)aiFunc * 10000 + MainSystem.trainingInfo.aiDifficulty;
        if (aiBiasLevelDic[key] == null)
        {
            Debug.LogError("Unknown key at getAiBiasLevel");
        }
        return aiBiasLevelDic[key].GetBiasedLevel(rarity, aiFunc, value);
    }

    #region TrainingPvE

    public static TrainingPvEData GetTrainingPvEData(int index)
    {
        if (!trainingPvEDic.ContainsKey(index))
        {
            return null;
        }

        return trainingPvEDic[index];
    }

    /// <summary>
    /// Returns every stage of the chapter in table order. Null rows are skipped.
    /// </summary>
    public static List<TrainingPvEData> GetTrainingPvEStageList(int chapterID)
    {
        List<TrainingPvEData> stageList = new List<TrainingPvEData>();
        for (int i = 0; i < trainingPvEDic.Count; i++)
        {
            TrainingPvEData stageData = trainingPvEDic.GetAt(i);
            if (stageData != null && stageData.CHAPTER_ID == chapterID)
            {
                stageList.Add(stageData);
            }
        }
        return stageList;
    }

    public static IListMap<int, TrainingPvEData> GetTrainingPvEContainer()
    {
        return trainingPvEDic;
    }

    public static TrainingPvEMissionData GetTrainingPvEMission(int missionId)
    {
        if (!trainingPvEMissionDic.ContainsKey(missionId))
        {
            return null;
        }
        return trainingPvEMissionDic[missionId];
    }

    /// <summary>
    /// The next stage is the first one whose OPEN_CONDITION equals the given stage index, that is,
    /// the stage unlocked by clearing it.
    /// </summary>
    public static TrainingPvEData GetNextTrainingPvEData(int curIndex)
    {
        for (int i = 0; i < trainingPvEDic.Count; i++)
        {
            TrainingPvEData stageData = trainingPvEDic.GetAt(i);
            if (stageData != null &&
                stageData.OPEN_CONDITION == curIndex)
            {
                return stageData;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first stage of the chapter in table order.
    /// </summary>
    public static TrainingPvEData GetTrainingPveFromChater(int chapterId)
    {
        for (int i = 0; i < trainingPvEDic.Count; i++)
        {
            TrainingPvEData stageData = trainingPvEDic.GetAt(i);
            if (stageData != null &&
                stageData.CHAPTER_ID == chapterId)
            {
                return stageData;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns one entry per chapter: the first stage seen for each CHAPTER_ID, in table order.
    /// </summary>
    public static List<TrainingPvEData> GetTrainingPveChapterList()
    {
        List<int> idList = new List<int>();
        List<TrainingPvEData> retList = new List<TrainingPvEData>();

        for (int index = 0; index < trainingPvEDic.Count; index++)
        {
            TrainingPvEData stageData = trainingPvEDic.GetAt(index);
            if (stageData != null &&
                !idList.Contains(stageData.CHAPTER_ID))
            {
                idList.Add(stageData.CHAPTER_ID);
                retList.Add(stageData);
            }
        }

        return retList;
    }

    /// <summary>
    /// Offers the next stage only if it exists, is visible, and the player's tier (CurrentTier /
    /// 100) has reached its OPEN_TIER. Otherwise it stays on the stage last cleared.
    /// </summary>
    public static TrainingPvEData GetTrainingInProgress(int lastClearIndex)
    {
        TrainingPvEData nextData = GetNextTrainingPvEData(lastClearIndex);
        if (nextData == null)
        {
            Debug.LogWarning("failed nextData from curDataIndex : " + lastClearIndex, null, LogFilter.SYSTEM);
            return GetTrainingPvEData(lastClearIndex);
        }

        if (MainSystem.user.CurrentTier / SKILL_PER_CARD >= nextData.OPEN_TIER &&
            nextData.VISIBLE > 0)
        {
            return nextData;
        }
        else
        {
            return GetTrainingPvEData(lastClearIndex);
        }
    }

    #endregion

    #region TokenProperty

    /// <summary>
    /// Returns the drop row for the coin whose ITEM_VALUE equals the product id. An unloaded table,
    /// an unknown coin or no match gives null.
    /// </summary>
    public static TokenEventDropData GetTokenEventDropData(int coin_id, int productID)
	{
		if (tokenEventDropDic == null)
			return null;

		if (!tokenEventDropDic.ContainsKey(coin_id))
			return null;

		List<TokenEventDropData> list = tokenEventDropDic[coin_id];
	    for (int i = 0; i < list.Count; ++i)
		{
            TokenEventDropData tokenEventDropData = list[i];
            if (tokenEventDropData.ITEM_VALUE == productID)
			{
				return tokenEventDropData;
			}
		}
		return null;
	}

    /// <summary>
    /// Null-safe lookup, giving null when the table is unloaded or the coin is unknown.
    /// </summary>
    public static TokenEventProperty GetTokenEventProperty(int coin_id)
    {
        if (tokenEventDic == null)
            return null;

        if(tokenEventDic.ContainsKey(coin_id))
            return tokenEventDic[coin_id];

        return null;
    }
    #endregion

    #region BoardGame

    /// <summary>
    /// Null-safe lookup by event id.
    /// </summary>
    public static BoardGameEventPlayData GetBoardGameEventPlayData(int eventId)
    {
        if (boardGameEventPlayDic == null)
            return null;

        if (boardGameEventPlayDic.ContainsKey(eventId))
            return boardGameEventPlayDic[eventId];

        return null;
    }

    /// <summary>
    /// An unknown event gets an empty list stored in the table and returned, so callers never
    /// receive null.
    /// </summary>
    public static List<BoardGameEventRewardData> GetBoardGameEventRewardData(int eventId)
    {
        List<BoardGameEventRewardData> retDataList = null;
        if (!boardGameEventRewardDic.TryGetValue(eventId, out retDataList))
        {
            retDataList = boardGameEventRewardDic[eventId] = new List<BoardGameEventRewardData>();
        }
        return retDataList;
    }

    /// <summary>
    /// Finds the board entry within the event's reward list. It returns null when no BOARD_ID
    /// matches.
    /// </summary>
    public static BoardGameEventRewardData GetBoardGameEventRewardData(int eventId, int boardId)
    {
        List<BoardGameEventRewardData> retDataList = GetBoardGameEventRewardData(eventId);
        if (retDataList != null)
        {
            for (int i = 0; i < retDataList.Count; i++)
            {
                if (retDataList[i].BOARD_ID == boardId)
                {
                    return retDataList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same insert-on-miss rule as the reward lookup.
    /// </summary>
    public static List<BoardGameEventCompleteData> GetBoardGameEventCompleteData(int eventId)
    {
        List<BoardGameEventCompleteData> retDataList = null;
        if (!boardGameEventCompleteDic.TryGetValue(eventId, out retDataList))
        {
            retDataList = boardGameEventCompleteDic[eventId] = new List<BoardGameEventCompleteData>();
        }
        return retDataList;
    }

    #endregion

    #region PackDetail

    /// <summary>
    /// Returns 0 when the pack has no personalised data.
    /// </summary>
    public static int GetPersonalCardMinAmount(int packID)
    {
        if (!personalPackDic.ContainsKey(packID))
        {
            return 0;
        }

        return personalPackDic[packID].PERSONALIZE_CARD_MIN;
    }
    public static PersonalPackProperty GetPersonalCardPackData(int packID)
    {
        if (!personalPackDic.ContainsKey(packID))
        {
            return null;
        }

        return personalPackDic[packID];
    }

    #region FoilPackProperty

    /// <summary>
    /// Returns null when the pack has no foil data.
    /// </summary>
    public static List<FoilPackProperty> GetFoilPackList(int _packId)
    {
        List<FoilPackProperty> ret = null;
        foilPackDic.TryGetValue(_packId, out ret);
        return ret;
    }

    #endregion

    #endregion

    #region LeaderTraining

    #region LeaderTrainingProperty

    public static LeaderTraining.LeaderTrainingProperty GetLeaderTrainingProperty(int trainingID)
    {
        if (!leaderTrainingDic.ContainsKey(trainingID))
        {
            return null;
        }

        return leaderTrainingDic[trainingID];
    }

    /// <summary>
    /// Returns every leader training row for the card, in table order.
    /// </summary>
    public static List<LeaderTraining.LeaderTrainingProperty> GetLeaderTrainingPropertyList(int cardID)
    {
        List<LeaderTraining.LeaderTrainingProperty> retList = new List<LeaderTraining.LeaderTrainingProperty>();
        for (int i = 0, count = leaderTrainingDic.Count; i < count; ++i)
        {
            LeaderTraining.LeaderTrainingProperty prop = leaderTrainingDic.GetAt(i);
            if (prop.CARD_ID == cardID)
            {
                retList.Add(prop);
            }
        }
        return retList;
    }

    #endregion

    #region LeaderTrainingInfoProperty

    public static LeaderTraining.LeaderTrainingInfoProperty GetLeaderTrainingInfoProperty(int trainingID)
    {
        if (!leaderTrainingInfoDic.ContainsKey(trainingID))
        {
            return null;
        }

        return leaderTrainingInfoDic[trainingID];
    }

    #endregion

    #region TrainingProperty

    public static LeaderTraining.TrainingProperty GetTrainingProperty(int trainingID)
    {
        if (!trainingInfoDic.ContainsKey(trainingID))
        {
            return null;
        }

        return trainingInfoDic[trainingID];
    }

    public static List<LeaderTraining.TrainingProperty> GetTrainingPropertyList(int cardID)
    {
        List<LeaderTraining.TrainingProperty> retList = new List<LeaderTraining.TrainingProperty>();
        for (int i = 0, count = trainingInfoDic.Count; i < count; ++i)
        {
            LeaderTraining.TrainingProperty prop = trainingInfoDic.GetAt(i);
            // Training ids pack the card id in front: TRAINING_ID / 100 == cardID, so training
            // 1203 belongs to card 12.
            if (prop.TRAINING_ID.Value / SKILL_PER_CARD == cardID)
            {
                retList.Add(prop);
            }
        }
        return retList;
    }

    #endregion

    #region CardDecomposeProperty

    public static LeaderTraining.CardDecomposeProperty GetCardDecomposeProperty(int cardGrade)
    {
        if (!cardDecomposeDic.ContainsKey(cardGrade))
        {
            return null;
        }

        return cardDecomposeDic[cardGrade];
    }

    #endregion

    #endregion

    #region CommonItemProperty

    public static CommonItemProperty GetCommonItemProperty(int itemID)
    {
        if (!commonItemDic.ContainsKey(itemID))
        {
            return null;
        }

        return commonItemDic[itemID];
    }

    #endregion

    #region RewardData

    public static RewardData.Config GetRewardConfig()
    {
        // CSV 상에서 단 하나의 행/열만 정의하는데, 개수를 넣어서 Array로 리턴하니까 인덱스를 거는 것이 요상해서 이렇게 보정한다.
        if (rewardConfigList != null && rewardConfigList.Length != 0)
        {
            return rewardConfigList[0];
        }
        return null;
    }

    public static RewardData.CardPack GetRewardCardPack(int rewardCode)
    {
        if (rewardCardPackDic.ContainsKey(rewardCode))
        {
            return rewardCardPackDic[rewardCode];
        }
        return null;
    }

    /// <summary>
    /// Returns the rows matching group, faction and tier, sorted by STEP ascending.
    /// </summary>
    public static List<RewardData.BattleGacha> GetRewardBattleGacha(int groupId, int faction, int tier)
    {
        List<RewardData.BattleGacha> list = new List<RewardData.BattleGacha>();
        for (int i = 0; i < rewardBattleGachaDic.Length; ++i)
        {
            RewardData.BattleGacha data = rewardBattleGachaDic[i];
            if (data.GROUP_ID == groupId && data.FACTION == faction && data.TIER_ID == tier)
            {
                list.Add(data);
            }
        }

        list.Sort((RewardData.BattleGacha a, RewardData.BattleGacha b) => { return a.STEP - b.STEP; });

        return list;
    }

    /// <summary>
    /// Returns every free reward row of the tier, in table order.
    /// </summary>
    public static List<RewardData.BattleFree> GetRewardBattleFreeList(int tier)
    {
        List<RewardData.BattleFree> list = new List<RewardData.BattleFree>();
        for (int i = 0; i < rewardBattleFreeList.Length; ++i)
        {
            RewardData.BattleFree data = rewardBattleFreeList[i];
            if (data.TIER_ID == tier)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// Searches tier ids 1, 2, 3 and so on, and stops at the first tier with no rows, so tiers
    /// after a gap are never searched. The returned index is the position within that tier's list.
    /// </summary>
    public static int GetRewardBattleFreeIndex(int itemType, int itemValue, int itemCount)
    {
        int index = 1; // 전체 tier_id 그룹에 걸쳐서 유니크한 인덱스다.
        while (true)
        {
            List<RewardData.BattleFree> list = GetRewardBattleFreeList(index);
            if (list.Count <= 0)
            {
                break;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].ITEM_TYPE == itemType && list[i].ITEM_VALUE == itemValue && list[i].ITEM_COUNT == itemCount)
                {
                    return i; // tier_id별 인덱스를 리턴한다.
                }
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Returns the first row matching tier and faction, or null.
    /// </summary>
    public static RewardData.BattleDefeat GetRewardBattleDefeat(int tier, int faction)
    {
        for (int i = 0; i < rewardBattleDefeatList.Length; ++i)
        {
            RewardData.BattleDefeat data = rewardBattleDefeatList[i];
            if (data.TIER_ID == tier && data.FACTION == faction)
            {
                return data;
            }
        }

        return null;
    }
    #endregion

    #region WaveSpawnData
    #endregion

    #region EquipmentProperty

    public static EquipSkillProperty GetEquipSkill(int _id)
    {
        if (equipSkillDic.ContainsKey(_id))
        {
            return equipSkillDic[_id];
        }
        return null;
    }

    /// <summary>
    /// Searches each subtype map in enumeration order and returns the GOODS_TYPE of the first item
    /// with this id. It returns None when the id is in no subtype.
    /// </summary>
    public static EquipInventory.Type GetEquipmentType(int _id)
    {
        Dictionary<Equipment.SubType, ListMap<int, Equipment.Property>>.KeyCollection.Enumerator it = equipmentList.GetKeyEnumerator();
        while (it.MoveNext())
        {
            Equipment.SubType key = it.Current;
            if (equipmentList[key].ContainsKey(_id))
            {
                return (EquipInventory.Type)equipmentList[key][_id].GOODS_TYPE;
            }
        }
        return EquipInventory.Type.None;
    }

    /// <summary>
    /// Returns null when no equipment of the subtype was loaded.
    /// </summary>
    public static ListMap<int, Equipment.Property> GetEquipmentList(Equipment.SubType _subType)
    {
        if (equipmentList.ContainsKey(_subType))
        {
            return equipmentList[_subType];
        }
        return null;
    }

    public static Equipment.Property GetEquipment(Equipment.SubType _type, int _id)
    {
        if (equipmentList.ContainsKey(_type) && equipmentList[_type].ContainsKey(_id))
        {
            return equipmentList[_type][_id];
        }
        return null;
    }

    #endregion

    #region RuneProperty
    public static RuneInfoProperty GetRuneInfoProperty(int _id)
    {
        if (runeInfoList.ContainsKey(_id))
        {
            return runeInfoList[_id];
        }
        return null;
    }

    public static RuneSetGroup GetRuneSetGroup(int ID)
    {
        if (runeSetGroupList.ContainsKey(ID))
        {
            return runeSetGroupList[ID];
        }
        return null;
    }

    /// <summary>
    /// Returns the first set group, in dictionary enumeration order, whose RUNE_SET_SKILL_ID
    /// matches.
    /// </summary>
    public static RuneSetGroup GetSetGroupBySkillID(int SkillID)
    {
        Dictionary<int, RuneSetGroup>.ValueCollection.Enumerator it = runeSetGroupList.GetValueEnumerator();
        while (it.MoveNext())
        {
            RuneSetGroup data = it.Current;
            if (data.RUNE_SET_SKILL_ID == SkillID)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects ids ID * 100 + 1 upward until the first missing one or 99. ID 5 reads 501, 502 and
    /// so on. The same buffer is returned each time, so a later call changes a list a caller still
    /// holds.
    /// </summary>
    public static List<RuneSetSkillList> GetRuneSetSkill(int ID)
    {
        _runeSetSkillList.Clear();
        for (int i = 1; SKILL_PER_CARD > i; ++i)
        {
            int id = ID * SKILL_PER_CARD + i;
            if (!runeSetSkillList.ContainsKey(id))
            {
                break; // 카드별로 5단위(과 여유분)로 넘어가는데 여기서 빈 슬롯이 나옴.
            }

            _runeSetSkillList.Add(runeSetSkillList[id]);
        }
        return _runeSetSkillList;
    }

    public static RuneSlotOpen GetRuneSlotOpen(int _era, int slotID)
    {
        // The key packs era and slot as era * 100 + slotID.
        int code = _era * SKILL_PER_CARD + slotID;
        if (runeSlotOpen.ContainsKey(code))
        {
            return runeSlotOpen[code];
        }
        return null;
    }

    #region RuneDungeonSchedule

    public static RuneDungeonData.Schedule GetRuneDungeonSchedule(int _groupId)
    {
        if (runeDungeonScheduleDic.ContainsKey(_groupId))
        {
            return runeDungeonScheduleDic[_groupId];
        }
        return null;
    }

    #endregion

    #region RuneDungeonDrop

    /// <summary>
    /// Returns every drop row of the dungeon in table order.
    /// </summary>
    public static List<RuneDungeonData.Drop> GetRuneDungeonDrop(int _dungeonId)
    {
        List<RuneDungeonData.Drop> ret = new List<RuneDungeonData.Drop>();
        for (int i = 0; i < runeDungeonDropList.Length; i++)
        {
            if (runeDungeonDropList[i].DUNGEON_ID == _dungeonId)
            {
                ret.Add(runeDungeonDropList[i]);
            }
        }
        return ret;
    }

    #endregion

    #region RuneDungeonList

    /// <summary>
    /// Sets every dungeon's recommended tier to 1 in the loaded table. The change lasts until
    /// LoadData parses DUNGEON_LIST.csv again. It does nothing if the table is not loaded.
    /// </summary>
    public static void OpenAllRuneDungeons()
    {
        if (runeDungeonListDic == null)
        {
            return;
        }

        for (int i = 0; i < runeDungeonListDic.Count; i++)
        {
            runeDungeonListDic.GetAt(i).DUNGEON_RECOMMEND_TIER.Value = 1;
        }
    }

    public static RuneDungeonData.List GetRuneDungeonList(int _dungeonId)
    {
        if (runeDungeonListDic.ContainsKey(_dungeonId))
        {
            return runeDungeonListDic[_dungeonId];
        }
        return null;
    }

    /// <summary>
    /// Returns the dungeons of a group sorted by DUNGEON_ID ascending.
    /// </summary>
    public static List<RuneDungeonData.List> GetRuneDungeonList_ByGroupId(int _groupId)
    {
        List<RuneDungeonData.List> ret = new List<RuneDungeonData.List>();
        for (int i = 0; i < runeDungeonListDic.Count; i++)
        {
            RuneDungeonData.List data = runeDungeonListDic.GetAt(i);
            if (data.DUNGEON_GROUP_ID == _groupId)
            {
                ret.Add(data);
            }
        }

        ret.Sort((RuneDungeonData.List _dataA, RuneDungeonData.List _dataB) => { return _dataA.DUNGEON_ID - _dataB.DUNGEON_ID; });

        return ret;
    }

    #endregion

    #region RuneDungeonMissionCard

    /// <summary>
    /// Returns a group's mission cards sorted by DUNGEON_MISSION_CARD_SORT_ID.
    /// </summary>
    public static List<RuneDungeonData.MissionCard> GetRuneDungeonMissionCard(int _groupId)
    {
        List<RuneDungeonData.MissionCard> ret = new List<RuneDungeonData.MissionCard>();
        for (int i = 0; i < runeDungeonMissionCardList.Length; i++)
        {
            if (runeDungeonMissionCardList[i].DUNGEON_GROUP_ID == _groupId)
            {
                ret.Add(runeDungeonMissionCardList[i]);
            }
        }

        ret.Sort((RuneDungeonData.MissionCard _dataA, RuneDungeonData.MissionCard _dataB) => { return _dataA.DUNGEON_MISSION_CARD_SORT_ID - _dataB.DUNGEON_MISSION_CARD_SORT_ID; });

        return ret;
    }

    #endregion

    #region RuneDungeonStage

    /// <summary>
    /// Returns every stage row of the dungeon in table order.
    /// </summary>
    public static List<RuneDungeonData.Stage> GetRuneDungeonStageList(int _dungeonId)
    {
        List<RuneDungeonData.Stage> ret = new List<RuneDungeonData.Stage>();
        for (int i = 0; i < runeDungeonStageList.Length; i++)
        {
            if (runeDungeonStageList[i].DUNGEON_ID == _dungeonId)
            {
                ret.Add(runeDungeonStageList[i]);
            }
        }

        return ret;
    }

    #endregion

    #region RuneDungeonReward
    /// <summary>
    /// Returns the table array itself, so changes made by a caller affect later lookups.
    /// </summary>
    public static RuneDungeonData.Reward[] GetRuneDungeonRewardList()
    {
        return runeDungeonRewardList;
    }
    #endregion

    #endregion

    #region DeckExpansion

    public static DeckExpansionData GetDeckExpansionData(int sloat)
    {
        if (!deckExpansionDic.ContainsKey(sloat))
        {
            return null;
        }
        return deckExpansionDic[sloat];
    }

    #endregion

    #region CollectionData

    public static ListMap<int, CollectionProperty> GetCollectionTable()
    {
        return collectionDic;
    }

    public static List<CollectionCardProperty> GetCollectionCardList(int _collectionId)
    {
        List<CollectionCardProperty> ret = null;
        collectionCardDic.TryGetValue(_collectionId, out ret);
        return ret;
    }

    #endregion

    #region BannerParameter
    public static BannerParametersData GetBannerParameterData(int id)
    {
        // Null-safe lookup, giving null when the table is unloaded or the id is missing.
        if (bannerParameterDic == null) { return null; }
        if (!bannerParameterDic.ContainsKey(id)) { return null; }

        return bannerParameterDic[id];
    }
    #endregion


    #region DLL Method
    // Initialize
    private static void Initialize_Unity()
    {
        OsGameBridge.GameBridgeImpl.AiHelper_Initialize_Unity();
    }

    /// <summary>
    /// Pushes text to the native engine and returns whether it was accepted. Accepted streams are
    /// recorded in liveReplayStreams only outside an import, and never for NaviConfig, so the
    /// import restore can replay them. A refusal is logged with the stream type.
    /// </summary>
    private static bool SetResourceStream(string str, StreamResource enumStream, string resourceName = "")
    {
        bool value = OsGameBridge.GameBridgeImpl.AiHelper_SetResourceStream(str, enumStream, resourceName);
        if (value && importedStreams == null && enumStream !=
            StreamResource.enumSR_NaviConfig)
        {
            liveReplayStreams[ReplayStreamKey(enumStream, resourceName)] = str;
        }
        if (!value)
        {
            Debug.LogError("Fail Resource Stream:" + enumStream.ToString());
        }

        return value;
    }

    private static void SetEntityLevel(int stageId, string str)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetEntityLevel(stageId, str);
    }

    private static void DestroyEntityLevel(int stageId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_DestroyEntityLevel(stageId);
    }

    private static void SetNaviData(int stageId, byte[] bytes, int length)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetNaviData(stageId, bytes, length);
    }

    public static void SetBitmapLevelData(int stageId, byte[] bytes, int length)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetBitmapLevelData(stageId, bytes, length);
    }

    public static void DestroyBitmapLevelData(int stageId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_DestroyBitmapLevelData(stageId);
    }

    // World
    public static void PrepareWorld(int WorldId, int levelId, int stageId,
        int redteamLevel, int blueteamLevel,
        int redteamFaction, int blueteamFaction, int gameMode, int aiTeam, int battlePointMultiple)
    {
        // Passes world setup to the engine unchanged. Team levels, factions, mode and battle point
        // multiple are forwarded as given.
        OsGameBridge.GameBridgeImpl.AiHelper_PrepareWorld(WorldId, levelId, stageId, redteamLevel, blueteamLevel, redteamFaction, blueteamFaction, gameMode, aiTeam, battlePointMultiple);
    }

    public static void StartWorld(int WorldId, float timeScale = 1f)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_StartWorld(WorldId, timeScale);
    }

    public static void FinishWorld(int WorldId = 0)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_FinishWorld(WorldId);
    }

    private static void Destroy()
    {
        OsGameBridge.GameBridgeImpl.AiHelper_Destroy();
    }

    private static void Update(float deltaTime)
    {
        // Skips the native tick while Time.timeScale is at or below 0.000001, so a paused game
        // also pauses the simulation. deltaTime is forwarded as received.
        if (Time.timeScale > 0.000001f)
        {
            OsGameBridge.GameBridgeImpl.AiHelper_Update(deltaTime);
        }
    }

    public static float ElapsedTime(int WorldId = 0)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_ElapsedTime(WorldId);
    }

    /// <summary>
    /// The Register methods hand delegates to the native side. Callers must keep those delegates
    /// alive for as long as the engine may call them.
    /// </summary>
    public static void RegisterCreateEntity(CreateAiEntityDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterCreateEntity(fp);
    }

    public static void RegisterUpdateEntity(UpdateAiEntityDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterUpdateEntity(fp);
    }

    public static void RegisterDestroyEntity(DestroyAiEntityDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterDestroyEntity(fp);
    }

    public static void RegisterGameOver(GameOverDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterGameOver(fp);
    }

    public static void RegisterRequestResourceStream(RequestResourceStreamDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterRequestResourceStream(fp);
    }

    public static void RegisterGameBridgeLogger(GameBridgeLoggerDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterGameBridgeLogger(fp);
    }

    // Entity & Game
    public static void ActivateAiLeader(int worldId, long usn, bool onoff, int functionType)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActivateAiLeader(worldId, usn, onoff, functionType);
    }

    public static void ActivateAiLeader_LevelofDifficulty(int worldId, long usn, bool onoff, int functionType, int difficulty)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActivateAiLeader_LevelofDifficulty(worldId, usn, onoff, functionType, difficulty);
    }

    public static void ReceiveEntityList(int worldId, long usn, int slotIndex, int handSlotCount, [In, MarshalAs(UnmanagedType.LPArray)] int[] UnitList, int aiMode, int aiId, int team, int eraSkillId = -1, int trainingIndex = 0, int foilTrainingID = -1, int equipSkillCount = 0, [In, MarshalAs(UnmanagedType.LPArray)] int[] equipSkillList = null)
    {
        // The leader card id is taken from the first unit as UnitList[0] / 100 and set up for
        // training before the list is sent. An empty list skips this step.
        if (UnitList.Length > 0)
        {
            UnitManager.SetLeaderTraining(usn, UnitList[0] / SKILL_PER_CARD, trainingIndex, foilTrainingID);
        }
        // The array length is sent as the count, so the engine reads exactly UnitList.Length
        // entries.
        OsGameBridge.GameBridgeImpl.AiHelper_ReceiveEntityList(worldId, usn, slotIndex, handSlotCount, UnitList.Length, UnitList, aiMode, aiId, team, eraSkillId, trainingIndex, foilTrainingID, equipSkillCount, equipSkillList);
    }

    public static void ResetEntityList(int worldId, long usn, int handSlotCount, int unitListCount, int[] UnitList, bool shuffle)
    {
        // The count sent is UnitList.Length. The unitListCount argument does not reach the engine.
        OsGameBridge.GameBridgeImpl.AiHelper_ResetEntityList(worldId, usn, handSlotCount, UnitList.Length, UnitList, shuffle);
    }

    public static void DontCombatAllEntity()
    {
        // Sets flag value 4 on every known unit in world 0, with dead entities also included as
        // targets.
        const UInt32 UI_FLAG = (1 << 2);
        for (int i = 0; i < UnitManager.UnitList.Count; i++)
        {
            Unit unit = UnitManager.UnitList.GetAt(i);
            SetAimodeFlag(0, unit.EntityID, (int)UI_FLAG, true);
        }
    }

    public static void CreateEntity(int worldId, int parentId, int entity_flag, float x, float y, float z, float dir_x, float dir_y, float dir_z, long usn)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_CreateEntity(worldId, parentId, entity_flag, x, y, z, dir_x, dir_y, dir_z, usn);
    }

    public static void CreateEntity_Fixed(int worldId, int parentId, int entity_flag, float x, float y, float z, float dir_x, float dir_y, float dir_z, int extraSetting, long usn)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_CreateEntity_Fixed(worldId, parentId, entity_flag, x, y, z, dir_x, dir_y, dir_z, extraSetting, usn);
    }

    public static void CreateEntityWithEntityId(int worldId, int parentId, int entity_flag, float x, float y, float z, float dir_x, float dir_y, float dir_z, long usn, int entityId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_CreateEntityWithEntityId(worldId, parentId, entity_flag, x, y, z, dir_x, dir_y, dir_z, usn, entityId);
    }

    public static void AiHelper_ReplaceCard(int worldId, int playerId, int slotIndex, int unitId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ReplaceCard(worldId, playerId, slotIndex, unitId);
    }

    public static void SetAimodeFlag(int worldId, int entityId, int aimodeFlag, bool bDeadEntityAlsoTarget)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetAimodeFlag(worldId, entityId, aimodeFlag, bDeadEntityAlsoTarget);
    }

    public static void AiHelper_EnableGameStageTransition(int worldId, bool enable)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_EnableGameStageTransition(worldId, enable);
    }

    public static void SetPositionEntity(int worldId, int entity_id, float x, float y, float z)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetPositionEntity(worldId, entity_id, x, y, z);
    }

    public static void GoPositionEntity(int worldId, int entity_id, float x, float y, float z, int SmartArea, int skillId = -1)
    {
        // The native call takes skillId before the coordinates, unlike this wrapper's parameter
        // order.
        OsGameBridge.GameBridgeImpl.AiHelper_GoPositionEntity(worldId, entity_id, skillId, x, y, z, SmartArea);
    }

    public static void UpdateEntity(int worldId, int entityId, int updateKind, byte[] data = null)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_UpdateEntity(worldId, entityId, updateKind, data);
    }

    public static void DeltaMoveEntity(int worldId, int entity_id, float x, float y, float z)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_DeltaMoveEntity(worldId, entity_id, x, y, z);
    }

    public static void AttackToTarget(int worldId, int attackerId, int defnederId, int skillId = -1)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_AttackToTarget(worldId, attackerId, defnederId, skillId);
    }

    public static void AddCostUp(int worldId, int playerEntityId, int addBattlePoint)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_AddCostUp(worldId, playerEntityId, addBattlePoint);
    }

    public static void SetCost(int worldId, int playerEntityId, int battlePoint)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SetCost(worldId, playerEntityId, battlePoint);
    }

    public static void SquadFormation(int worldId, int leaderId, int doFormation)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SquadFormation(worldId, leaderId, doFormation);
    }

    public static void UseSkill(int worldId, int skillId, int casterId, int targetId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_UseSkill(worldId, skillId, casterId, targetId);
    }

    public static void UsePositionSkill(int worldId, int skillId, int casterId, float x, float y, float z, int isAutoPosition)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_UsePositionSkill(worldId, skillId, casterId, x, y, z, isAutoPosition);
    }

    public static bool CheckMovableBitmap(int stageId, Vector3 pos)
    {
        // Positions are converted to navigation space with ToNav before the bitmap check, and 0 is
        // passed as the second argument.
        Vector3 navPos = pos.ToNav();
        return OsGameBridge.GameBridgeImpl.AiHelper_CheckMovableBitmap(stageId, 0, navPos.x, navPos.y, navPos.z);
    }

    public static void ActivateAiCard(int worldId, long usn, bool onoff)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActivateAiCard(worldId, usn, onoff);
    }

    public static void ActivatePlayerAiCard(int worldId, long usn, bool onoff)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActivatePlayerAiCard(worldId, usn, onoff);
    }

    public static void ActivatePlayerAiControl(int worldId, long usn, bool onoff)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActivatePlayerAiControl(worldId, usn, onoff);
    }

    public static bool ReviveEntity(int worldId, int entityId)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_ReviveEntity(worldId, entityId);
    }

    public static bool WakeupEntity(int worldId, int entityId)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_WakeupEntity(worldId, entityId);
    }

    public static bool ForceRemoveEntity(int worldId, TeamType team, GameEntityMajorType entityType)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_ForceRemoveEntity(worldId, (int)team, (int)entityType);
    }

    public static bool FinishSkillEntity(int worldId, int entityId, int skillId)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_FinishSkillEntity(worldId, entityId, skillId);
    }

    public static bool CancelAbilityEntity(int worldId, int entityId, int abilityId)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_CancelAbilityEntity(worldId, entityId, abilityId);
    }

    public static void SkillCastMode(int worldId, int casterId, int mode)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_SkillCastMode(worldId, casterId, mode);
    }

    public static void GetUnitEntityList(int MapId, long usn, [Out, MarshalAs(UnmanagedType.LPArray)] int[] UnitList)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_GetUnitEntityList(MapId, usn, UnitList);
    }

    public static void InHouseTest_SetPlayerAttackSimulationMode(int worldId, int red_mode, int blue_mode)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetPlayerAttackSimulationMode(worldId, red_mode, blue_mode);
    }

    public static void InHouseTest_SetEntityDamageSimulationMode(int worldId, int entityTypeId, float damage)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetEntityDamageSimulationMode(worldId, entityTypeId, damage);
    }

    public static void InHouseTest_SetEnableCooltime(int worldId, bool enable)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetEnableCooltime(worldId, enable);
    }

    public static void InHouseTest_SetDebugBehaviorTree(int worldID, int entityID, bool debugBT)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetDebugBehaviorTree(worldID, entityID, debugBT);
    }

    public static void InHouseTest_SetDebugCardBehaviorTree(int worldID, int entityID, bool debugBT)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetDebugCardBehaviorTree(worldID, entityID, debugBT);
    }

    public static void RegisterDebugBehaviorTree(int worldID, int entityID, DebugBehaviorTreeDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterDebugBehaviorTree(worldID, entityID, fp);
    }

    public static void RegisterDebugCardBehaviorTree(int worldID, int entityID, DebugBehaviorTreeDelegate fp)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_RegisterDebugCardBehaviorTree(worldID, entityID, fp);
    }

    public static void InHouseTest_SetLeaderAI(int worldID, int entityID, bool leaderAI)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetLeaderAI(worldID, entityID, leaderAI);
    }

    public static void InHouseTest_SetBattlePointMultiple(int worldID, int entityID, int BPPointMultiple)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_InHouseTest_SetBattlePointMultiple(worldID, entityID, BPPointMultiple);
    }

    public static void ActiveTempLeaderAiId(int worldId, int entityId, int aiId)
    {
        OsGameBridge.GameBridgeImpl.AiHelper_ActiveTempLeaderAiId(worldId, entityId, aiId);
    }

    public static int GetSizeOfUpdateEntityMergePacket(int worldId)
    {
        return OsGameBridge.GameBridgeImpl.AiHelper_GetSizeOfUpdateEntityMergePacket(worldId);
    }

    #endregion

    #region Platform Method

    /// <summary>
    /// Clears FLAG_SHOW_WHEN_LOCKED on the current Android activity's window. Initialize schedules
    /// it with runOnUiThread, because Android window changes belong on the UI thread.
    /// </summary>
    private static void SetWindowLayoutParam()
    {
        using (AndroidJavaClass @class = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = @class.GetStatic<AndroidJavaObject>("currentActivity");
            using (UnityEngine.AndroidJavaClass flagClass = new AndroidJavaClass("android/view/WindowManager$LayoutParams"))
            {
                int FLAG_SHOW_WHEN_LOCKED = flagClass.GetStatic<int>("FLAG_SHOW_WHEN_LOCKED");

                activity.Call<AndroidJavaObject>("getWindow")
                    .Call("clearFlags", FLAG_SHOW_WHEN_LOCKED);
            }
        }
    }

    /// <summary>
    /// On Android the window flag change is queued on the UI thread. The native AI helper is
    /// initialised on every platform.
    /// </summary>
    public static void Initialize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (UnityEngine.AndroidJavaClass classPlayer = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (UnityEngine.AndroidJavaObject objActivity = classPlayer.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
                {
                    objActivity.Call("runOnUiThread", new AndroidJavaRunnable(SetWindowLayoutParam));
                }
            }
        }

        Initialize_Unity();
    }

    /// <summary>
    /// Unhooks the update tick, then destroys the native helper.
    /// </summary>
    public static void DeInitialize()
    {
        DestroyNavigation();
    }

    public static string GetCertificationValue(string _token)
    {
        return OsGameBridge.GameBridgeImpl.NmssSa_GetCertificationValue(_token);
    }

    public static void OnCertificationFailed(bool showMsgBox = true, bool terminateApp = true)
    {
        OsGameBridge.GameBridgeImpl.NmssSa_OnCertificationFailed(showMsgBox, terminateApp);
    }

    public static void InitializeNmssSa()
    {
        // Debug builds pass a fixed literal app id. Other builds pass DraveLioDK.PlayerID.
        OsGameBridge.GameBridgeImpl.NmssSa_Initialize(Debug.isDebugBuild ? "YOUR_DEV_APP_ID" : DraveLioDK.PlayerID);
    }

    public static long GetAvailableStorageSize()
    {
        return OsGameBridge.GameBridgeImpl.GetAvailableStorageSize();
    }

    public static void SetClipboardText(string _text)
    {
        OsGameBridge.GameBridgeImpl.WriteStringToClipboard(_text);
    }

    /// <summary>
    /// The id is cached in a global string. The platform is asked only when the cache is empty, and
    /// the answer is stored for later calls.
    /// </summary>
    public static string GetUDID()
    {
        string ret = DraveLioDK.GetGlobalString("System.UDID", string.Empty);
        if (string.IsNullOrEmpty(ret))
        {
            ret = OsGameBridge.GameBridgeImpl.GetUDID();
            DraveLioDK.SetGlobalString("System.UDID", ret);
        }
        return ret;
    }

    public static string GetPlatformADID()
    {
        return OsGameBridge.GameBridgeImpl.GetPlatformADID();
    }

    public static void SetBadgeNumber(int _count)
    {
        OsGameBridge.GameBridgeImpl.SetApplicationIconBadgeNumber(_count);
    }

    public static bool CheckOtherAudioPlaying()
    {
        return OsGameBridge.GameBridgeImpl.IsOtherAudioPlaying();
    }

    public static void GenerateHeavyFeedback()
    {
        OsGameBridge.GameBridgeImpl.GenerateHeavyFeedback();
    }

    public static void GenerateLightFeedback()
    {
        OsGameBridge.GameBridgeImpl.GenerateLightFeedback();
    }

    public static bool IsRecordingAvailable()
    {
        // Recording is reported as available or active only when the server feature flag is on.
        // Otherwise the platform is not asked.
        return (MainSystem.server.feature.recording_yn ? OsGameBridge.GameBridgeImpl.IsRecordingAvailable() : false);
    }

    public static void PrepareRecording()
    {
        OsGameBridge.GameBridgeImpl.PrepareRecording(MainSystem.server.feature.microphone_yn);
    }

    public static bool IsRecording()
    {
        return (MainSystem.server.feature.recording_yn ? OsGameBridge.GameBridgeImpl.IsRecording() : false);
    }

    public static void StartRecording()
    {
        // Starts only when AudioManager does not already report a recording. This method does not
        // set that flag itself.
        if (false == AudioManager.GetVideoRecording())
        {
            OsGameBridge.GameBridgeImpl.StartRecording();
        }
    }

    public static void StopRecording(bool discard = false)
    {
        // The recording flag is cleared before the platform stop call, so a second StopRecording
        // does nothing.
        if (true == AudioManager.GetVideoRecording())
        {
            AudioManager.SetVideoRecording(false);
            OsGameBridge.GameBridgeImpl.StopRecording(discard);
        }
    }

    public static string GetShortcutItemType()
    {
        return OsGameBridge.GameBridgeImpl.GetShortcutItemType();
    }

    public static int SetLocalNotification(int sec, string title, string body, string attachment, int notificationId)
    {
        return OsGameBridge.GameBridgeImpl.SetLocalNotification(sec, title, body, attachment, notificationId);
    }

    public static void CancelLocalNotification(int localPushId)
    {
        OsGameBridge.GameBridgeImpl.CancelLocalNotification(localPushId);
    }

    public static bool IsReadWriteEnabled()
    {
        return OsGameBridge.GameBridgeImpl.IsReadWriteEnabled();
    }

    public static void RegisterIapBroadcastReceiver()
    {
        OsGameBridge.GameBridgeImpl.RegisterIapBroadcastReceiver();
    }

    public static void UnregisterIapBroadcastReceiver()
    {
        OsGameBridge.GameBridgeImpl.UnregisterIapBroadcastReceiver();
    }

    public static void DLog(int _level, string _log)
    {
        OsGameBridge.GameBridgeImpl.DLog(_level, _log);
    }

    public static void UnlockAchievement(string _id)
    {
        OsGameBridge.GameBridgeImpl.UnlockAchievement(_id);
    }

    public static void SubmitScoreToLeaderboard(string _id, int _score)
    {
        OsGameBridge.GameBridgeImpl.SubmitScoreToLeaderboard(_id, _score);
    }

    public static void ShowAchievement()
    {
        OsGameBridge.GameBridgeImpl.ShowAchievement();
    }

    public static void ShowLeaderboard(string _id)
    {
        OsGameBridge.GameBridgeImpl.ShowLeaderboard(_id);
    }

    public static AR.CompatibilityEnum GetARCompatibility()
    {
        return OsGameBridge.GameBridgeImpl.GetARCompatibility();
    }

    public static int GetCameraAuthorizationStatus()
    {
        return OsGameBridge.GameBridgeImpl.GetCameraAuthorizationStatus();
    }

    public static string GetBundleTarget()
    {
        return OsGameBridge.GameBridgeImpl.GetBundleTarget();
    }

    public static void InitFacebook()
    {
        OsGameBridge.GameBridgeImpl.InitFacebook();
    }

    public static void RequestFacebookFriendsList(string _fields, string _method)
    {
        OsGameBridge.GameBridgeImpl.RequestFacebookFriendsList(_fields, _method);
    }

    public static void RequestFacebookGameRequests(string _method)
    {
        OsGameBridge.GameBridgeImpl.RequestFacebookGameRequests(_method);
    }

    public static void InviteFacebookFriends(string _message)
    {
        OsGameBridge.GameBridgeImpl.InviteFacebookFriends(_message);
    }

    #endregion

    #region Routine Method
    public static void LoadLevel(int stageId, int levelId, bool singleMode = true)
    {
        // In single mode, or in a network game using local path finding, the entity level and
        // navigation data are loaded. The imported level text replaces the bundled level when it
        // was read for this same stage. Bitmap data is loaded in every case.
        if (singleMode)
        {
            TextAsset textAsset = ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceProbs));
            SetEntityLevel(stageId, importedLevelText != null && importedStage == stageId ? importedLevelText : textAsset.text);
            textAsset = ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceNavi));
            SetNaviData(stageId, textAsset.bytes, textAsset.bytes.Length);
        }
        else if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
        {
            TextAsset textAsset = ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceProbs));
            SetEntityLevel(stageId, importedLevelText != null && importedStage == stageId ? importedLevelText : textAsset.text);
            textAsset = ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceNavi));
            SetNaviData(stageId, textAsset.bytes, textAsset.bytes.Length);
        }

        {
            TextAsset textAsset = ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(stageId, LevelResourceType.ResourceBitmap));
            SetBitmapLevelData(stageId, textAsset.bytes, textAsset.bytes.Length);
        }
    }

    /// <summary>
    /// Frees the entity level and bitmap data. Navigation data set by LoadLevel is not released
    /// here.
    /// </summary>
    public static void DestroyLevel(int stageId)
    {
        DestroyEntityLevel(stageId);
        DestroyBitmapLevelData(stageId);
    }

    public static void StartNavigation()
    {
        // Removing before adding keeps a single subscription even if StartNavigation is called
        // repeatedly, so the engine is ticked once per update.
        Plugins.onUpdate -= Update;
        Plugins.onUpdate += Update;
    }

    public static void StopNavigation()
    {
        Plugins.onUpdate -= Update;
    }

    /// <summary>
    /// The tick is removed before Destroy, so Update cannot call into a destroyed helper.
    /// </summary>
    public static void DestroyNavigation()
    {
        StopNavigation();
        Destroy();
    }

    public static void SetHomeIndicatorAutoHidden(bool tf)
    {
    }

    public static void SwizzleMethod_for_iOS()
    {
    }

    public static int GetFreeMemory()
    {
        return OsGameBridge.GameBridgeImpl.GetFreeMemory();
    }

    #endregion
}
