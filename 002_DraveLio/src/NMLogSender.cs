/*
 * Turns each game event into one log entry. A public method passes its log id and alternating name
 * and value arguments to Send, which builds a dictionary, converts every value through Value,
 * picks the character sequence and makes the game-log call. The class holds no state, so its
 * methods can be called in any order; the signed-in user is read only at the moment of sending.
 * Overloads that share a log id send different sets of names under that same id, so only the names
 * present tell them apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The game's analytics: each method is one game log (its log id) whose named values go to the
/// platform's game-log service through DraveLio.Log.SendGameLog, with the signed-in player's usn
/// as the character sequence. Numbers, text and enums are sent as they are; other values (server
/// answers, lists, game data) as their JSON.
/// </summary>
public static class NMLogSender
{
    /// <summary>
    /// Builds the log's data from a flat argument list read two at a time, name then value.
    /// Example: Send(1080, "patch", 7) yields {"patch": 7}, and Send(1045) with no pairs sends an
    /// empty dictionary.
    /// </summary>
    private static void Send(int logId, params object[] nameValues)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The bound i + 1 < Length stops one short, so with an odd count the final name has no
        // value and is not sent: with "a", 1, "b" only "a" arrives.
        for (int i = 0; i + 1 < nameValues.Length; i += 2)
        {
            // Each even slot is cast to string, so names must be strings. A name given twice is
            // overwritten, and only the later value is sent.
            data[(string)nameValues[i]] = Value(nameValues[i + 1]);
        }
        // The player's usn is used only when a user exists and IsInvalid is false. Before sign-in,
        // or with an invalid user, the literal "0" goes in its place, so such logs are still sent.
        string pcSeq = MainSystem.user != null && !MainSystem.user.IsInvalid ? MainSystem.user.Usn.ToString() : "0";
        // The log id, the fixed 1, the sequence text and the data go out in one call; no result is
        // checked here.
        DraveLio.Log.SendGameLog(logId, 1, pcSeq, data);
    }

    /// <summary>
    /// Decides how a single value travels: as itself, as JSON text, or as its ToString text.
    /// </summary>
    private static object Value(object value)
    {
        // Null, strings, enums and primitives (int, long, bool, char, float, double) pass through
        // unchanged. A nullable argument arrives boxed as its inner value or as null, so an int?
        // code of 5 is sent as 5 and a missing one as null.
        if (value == null || value is string || value is Enum || value.GetType().IsPrimitive)
        {
            return value;
        }
        // Everything else, such as arrays, lists, server answers and game data objects, is written
        // as JSON text by LitJson from its runtime type; an int[] holding 3 and 5 becomes the text
        // "[3,5]".
        try
        {
            return JsonMapper.ToJson(value);
        }
        catch (Exception)
        {
            // When LitJson throws on an object, that object's ToString text is logged instead, so
            // one value that cannot be written never stops the log from being sent.
            return value.ToString();
        }
    }

    /// <summary>
    /// All seven values are numbers, so every field is sent raw, each under its own parameter name.
    /// </summary>
    public static void ArcadeChallenge(int uniqueId, long beforeGold, int play_price_count, int balance_gold, long beforeCash, int play_price_count2, int balance_cash)
    {
        Send(1001, "uniqueId", uniqueId, "beforeGold", beforeGold, "play_price_count", play_price_count, "balance_gold", balance_gold, "beforeCash", beforeCash, "play_price_count2", play_price_count2, "balance_cash", balance_cash);
    }

    /// <summary>
    /// card_list is an array, so it goes as one JSON text (or null when no list was passed); the
    /// gold, cash and mileage values each come as three fields under distinct names.
    /// </summary>
    public static void ArcadeReward(NmInt uniqueId, int modeType, int dataId, NmInt winCount, int value5, int rewardValue, WWWResponse.AddedCard[] card_list, long beforeGold, long balance_gold, int balance_gold2, long beforeCash, long balance_cash, int balance_cash2, long beforeMileage, long balance_mileage, int balance_mileage2)
    {
        Send(1002, "uniqueId", uniqueId, "modeType", modeType, "dataId", dataId, "winCount", winCount, "value5", value5, "rewardValue", rewardValue, "card_list", card_list, "beforeGold", beforeGold, "balance_gold", balance_gold, "balance_gold2", balance_gold2, "beforeCash", beforeCash, "balance_cash", balance_cash, "balance_cash2", balance_cash2, "beforeMileage", beforeMileage, "balance_mileage", balance_mileage, "balance_mileage2", balance_mileage2);
    }

    /// <summary>
    /// list and receive_reward_detail are written as JSON text. productEnum passes through as an
    /// enum value, and each currency and the term expiry time are sent as two longs in argument
    /// order.
    /// </summary>
    public static void AttendanceReward(GameEventData.AttendanceEventEnum attendanceType, int value2, int day, ProductEnum productEnum, int diamondCount, List<int> list, WWWResponse.AttendanceRewardDetailItem receive_reward_detail, int valueValue, long cash, long cash2, long gold, long gold2, long mileage, long mileage2, long termExpireTime, long termExpireTime2)
    {
        Send(1003, "attendanceType", attendanceType, "value2", value2, "day", day, "productEnum", productEnum, "diamondCount", diamondCount, "list", list, "receive_reward_detail", receive_reward_detail, "valueValue", valueValue, "cash", cash, "cash2", cash2, "gold", gold, "gold2", gold2, "mileage", mileage, "mileage2", mileage2, "termExpireTime", termExpireTime, "termExpireTime2", termExpireTime2);
    }

    /// <summary>
    /// battleLog, an int array, becomes one JSON text such as "[1,2,3]"; a null array is sent as
    /// null, and game_key as plain text.
    /// </summary>
    public static void BattleLog(int[] battleLog, string game_key)
    {
        Send(1004, "battleLog", battleLog, "game_key", game_key);
    }

    public static void Benchmark(int benchmarkScore)
    {
        Send(1005, "benchmarkScore", benchmarkScore);
    }

    public static void BestgameLike(string replayId, int replayMode, int replayTier)
    {
        Send(1006, "replayId", replayId, "replayMode", replayMode, "replayTier", replayTier);
    }

    /// <summary>
    /// isAr is a bool and so is logged as true or false, not as text.
    /// </summary>
    public static void BestgamePlay(string replay_id, int mode, int topTier, bool isAr)
    {
        Send(1007, "replay_id", replay_id, "mode", mode, "topTier", topTier, "isAr", isAr);
    }

    public static void BestgameShare(string replay_id, int mode, int tier)
    {
        Send(1008, "replay_id", replay_id, "mode", mode, "tier", tier);
    }

    /// <summary>
    /// The MissionReward answer is logged whole as JSON, next to the four ids and counts given as
    /// raw numbers.
    /// </summary>
    public static void BoardGameEventMission(int curEventId, int fuelCount, int daily_mission_id, int daily_group_id, WWWResponse.MissionReward response)
    {
        Send(1009, "curEventId", curEventId, "fuelCount", fuelCount, "daily_mission_id", daily_mission_id, "daily_group_id", daily_group_id, "response", response);
    }

    public static void BoardGameEventPlay(int eventId, int fuelCount, long cash, long gold, long mileage, int cardPackId, WWWResponse.BoardGamePlay response)
    {
        Send(1010, "eventId", eventId, "fuelCount", fuelCount, "cash", cash, "gold", gold, "mileage", mileage, "cardPackId", cardPackId, "response", response);
    }

    /// <summary>
    /// response, data and resourceData are written from their runtime types, so the JSON depends on
    /// the concrete objects passed; a type LitJson cannot write falls back to its ToString text.
    /// </summary>
    public static void BuyScratchPackageItem(long cash, long gold, long mileage, WWWResponse.BuySpecialPackageItem response, IProductData data, ScratchResourceItemData resourceData)
    {
        Send(1011, "cash", cash, "gold", gold, "mileage", mileage, "response", response, "data", data, "resourceData", resourceData);
    }

    public static void CardBuy(int productId, long cash, long gold, long mileage, long num, WWWResponse.Reward response)
    {
        Send(1012, "productId", productId, "cash", cash, "gold", gold, "mileage", mileage, "num", num, "response", response);
    }

    /// <summary>
    /// decomposeCounts is a ListMap and not a primitive, so it takes the JSON route. The before,
    /// selected and after quantities of the card and of the core item are sent as separate numbers.
    /// </summary>
    public static void CardDecompose(int cardId, int beforeCardQty, int selectDecomposeCardCount, int after_card_qty, ListMap<int, int> decomposeCounts, int item_id, int beforeLtCoreQty, int added_lt_core, int after_lt_core_qty)
    {
        Send(1013, "cardId", cardId, "beforeCardQty", beforeCardQty, "selectDecomposeCardCount", selectDecomposeCardCount, "after_card_qty", after_card_qty, "decomposeCounts", decomposeCounts, "item_id", item_id, "beforeLtCoreQty", beforeLtCoreQty, "added_lt_core", added_lt_core, "after_lt_core_qty", after_lt_core_qty);
    }

    /// <summary>
    /// Every argument is a number, so all eleven fields are sent raw, including the ranking score
    /// before and after.
    /// </summary>
    public static void CardDonation(long clanId, long usn, int card_id, int card_cnt, long added_gold, long gold, int added_stack_value, int balance_stack_value, int ranking_type, int ranking_score, int ranking_score_prev)
    {
        Send(1014, "clanId", clanId, "usn", usn, "card_id", card_id, "card_cnt", card_cnt, "added_gold", added_gold, "gold", gold, "added_stack_value", added_stack_value, "balance_stack_value", balance_stack_value, "ranking_type", ranking_type, "ranking_score", ranking_score, "ranking_score_prev", ranking_score_prev);
    }

    public static void CardRequire(long clanId, int card_id)
    {
        Send(1015, "clanId", clanId, "card_id", card_id);
    }

    /// <summary>
    /// Level, count, cash, gold and both experience values come in pairs under distinct names, such
    /// as darkExp and dark_exp, so each member of a pair keeps its own field.
    /// </summary>
    public static void CardUpgrade(int cardId, int level, int level2, int count, int count2, long cash, long cash2, long gold, long gold2, long darkExp, long dark_exp, long lightExp, long light_exp)
    {
        Send(1016, "cardId", cardId, "level", level, "level2", level2, "count", count, "count2", count2, "cash", cash, "cash2", cash2, "gold", gold, "gold2", gold2, "darkExp", darkExp, "dark_exp", dark_exp, "lightExp", lightExp, "light_exp", light_exp);
    }

    public static void CashBuy(int productId, long cash, long gold, WWWResponse.BuyItem response)
    {
        Send(1017, "productId", productId, "cash", cash, "gold", gold, "response", response);
    }

    /// <summary>
    /// The ProductData info and the billing log object are both written as JSON text beside the raw
    /// cash and gold.
    /// </summary>
    public static void CashCharge(ProductData info, long cash, long gold, WWWResponse.BilligNMLogData log)
    {
        Send(1018, "info", info, "cash", cash, "gold", gold, "log", log);
    }

    public static void CashExchange(int productId, long cash, long gold, long num, WWWResponse.Reward response)
    {
        Send(1019, "productId", productId, "cash", cash, "gold", gold, "num", num, "response", response);
    }

    /// <summary>
    /// The WildCardChange answer is logged whole as JSON, with changeType as a raw number.
    /// </summary>
    public static void ChangeWildCard(WWWResponse.WildCardChange response, int changeType)
    {
        Send(1020, "response", response, "changeType", changeType);
    }

    public static void ClanApprove(long clanId, long userCode)
    {
        Send(1021, "clanId", clanId, "userCode", userCode);
    }

    public static void ClanBreak(long clanId)
    {
        Send(1022, "clanId", clanId);
    }

    public static void ClanChangeMemberGrade(long clanId, long next_usn, int prevGrade, int leader)
    {
        Send(1023, "clanId", clanId, "next_usn", next_usn, "prevGrade", prevGrade, "leader", leader);
    }

    /// <summary>
    /// The clan is named clan_no here, and the two master ids are int rather than long as usn
    /// values are in the other clan logs.
    /// </summary>
    public static void ClanChangeMemberGrade15Days(long clan_no, int next_master_usn, int prev_master_usn)
    {
        Send(1024, "clan_no", clan_no, "next_master_usn", next_master_usn, "prev_master_usn", prev_master_usn);
    }

    public static void ClanCreate(long clanId, long prevGold, long gold, long prevCash, long cash)
    {
        Send(1025, "clanId", clanId, "prevGold", prevGold, "gold", gold, "prevCash", prevCash, "cash", cash);
    }

    public static void ClanJoin(long clanCode, int reservation)
    {
        Send(1026, "clanCode", clanCode, "reservation", reservation);
    }

    public static void ClanKick(long clanId, long targetUsn)
    {
        Send(1027, "clanId", clanId, "targetUsn", targetUsn);
    }

    public static void ClanLeave(long clanId)
    {
        Send(1028, "clanId", clanId);
    }

    public static void CombatDataQuestAttendanceReward(WWWResponse.Reward reward)
    {
        Send(1029, "reward", reward);
    }

    /// <summary>
    /// One of two overloads that share log id 1030. This one sends reward_list and
    /// mission_reward_list as JSON text and carries itemCount, which the other does not.
    /// </summary>
    public static void CombatDataQuestPlay(int value1, int dungeonId, bool hasSynergyCard, int play_count, long beforeCash, long beforeCash2, int balance_cash, long beforeGold, long balance_gold, int balance_gold2, int value11, int beforeClearTicketCount, int itemCount, WWWResponse.Reward reward_list, WWWResponse.Reward mission_reward_list)
    {
        Send(1030, "value1", value1, "dungeonId", dungeonId, "hasSynergyCard", hasSynergyCard, "play_count", play_count, "beforeCash", beforeCash, "beforeCash2", beforeCash2, "balance_cash", balance_cash, "beforeGold", beforeGold, "balance_gold", balance_gold, "balance_gold2", balance_gold2, "value11", value11, "beforeClearTicketCount", beforeClearTicketCount, "itemCount", itemCount, "reward_list", reward_list, "mission_reward_list", mission_reward_list);
    }

    /// <summary>
    /// Also log 1030, but with dungeonStages, clear_ticket_item_id and balance_ticket instead of
    /// the reward lists; dungeonStages is an NmIntImpl object and goes through the JSON route.
    /// </summary>
    public static void CombatDataQuestPlay(NmIntImpl dungeonStages, int dungeonId, bool hasSynergyCard, int play_count, long beforeCash, long beforeCash2, int balance_cash, long beforeGold, long beforeGold2, int balance_gold, int clear_ticket_item_id, int beforeClearTicketCount, int balance_ticket)
    {
        Send(1030, "dungeonStages", dungeonStages, "dungeonId", dungeonId, "hasSynergyCard", hasSynergyCard, "play_count", play_count, "beforeCash", beforeCash, "beforeCash2", beforeCash2, "balance_cash", balance_cash, "beforeGold", beforeGold, "beforeGold2", beforeGold2, "balance_gold", balance_gold, "clear_ticket_item_id", clear_ticket_item_id, "beforeClearTicketCount", beforeClearTicketCount, "balance_ticket", balance_ticket);
    }

    /// <summary>
    /// beforeEquip and equip are lists of int-long pairs, each logged as its own JSON text, so the
    /// equipment before and after the change sit in one entry.
    /// </summary>
    public static void CombatdataEquip(int era_id, int curPageNo, int slotNum, List<KeyValuePair<int, long>> beforeEquip, List<KeyValuePair<int, long>> equip, int beforeCount, int beforeMaximum)
    {
        Send(1031, "era_id", era_id, "curPageNo", curPageNo, "slotNum", slotNum, "beforeEquip", beforeEquip, "equip", equip, "beforeCount", beforeCount, "beforeMaximum", beforeMaximum);
    }

    public static void CombatdataEquipPageExpansion(int selectedEraID, int curPageNo, long cashBefore, int value4, NmIntImpl expendCost, long cash)
    {
        Send(1032, "selectedEraID", selectedEraID, "curPageNo", curPageNo, "cashBefore", cashBefore, "value4", value4, "expendCost", expendCost, "cash", cash);
    }

    public static void CombatdataMaterialSell(List<KeyValuePair<int, long>> selectedList, long originalGold, long gold, int value4, long gold2, int curCount, int maxCount)
    {
        Send(1033, "selectedList", selectedList, "originalGold", originalGold, "gold", gold, "value4", value4, "gold2", gold2, "curCount", curCount, "maxCount", maxCount);
    }

    public static void CombatdataSell(List<KeyValuePair<int, long>> selectedList, long originalGold, long gold, int value4, long gold2, int curCount, int maxCount)
    {
        Send(1034, "selectedList", selectedList, "originalGold", originalGold, "gold", gold, "value4", value4, "gold2", gold2, "curCount", curCount, "maxCount", maxCount);
    }

    public static void CombatdataUnequip(int curEra, int curPageNo, int equipSlotNo, long isn, List<KeyValuePair<int, long>> changeRunes, List<KeyValuePair<int, long>> afterRunes, long gold, long cash, NmIntImpl unEquipCost, long cash2, int current, int max)
    {
        Send(1035, "curEra", curEra, "curPageNo", curPageNo, "equipSlotNo", equipSlotNo, "isn", isn, "changeRunes", changeRunes, "afterRunes", afterRunes, "gold", gold, "cash", cash, "unEquipCost", unEquipCost, "cash2", cash2, "current", current, "max", max);
    }

    /// <summary>
    /// Three int lists and one list of int-long pairs each become JSON text, while the fourteen
    /// scalar values, from era to maxCount, are sent raw.
    /// </summary>
    public static void CombatdataUpgrade(int era, int curPage, int slotNo, int mineRuneId, long mineRuneISN, int id, long isn, int toInt32, long currentGold, long gold, int totalCost, long gold2, List<int> beforeList, List<int> selected_runeUpgrade_list, List<int> afterList, List<KeyValuePair<int, long>> selected_rune_list, int curCount, int maxCount)
    {
        Send(1036, "era", era, "curPage", curPage, "slotNo", slotNo, "mineRuneId", mineRuneId, "mineRuneISN", mineRuneISN, "id", id, "isn", isn, "toInt32", toInt32, "currentGold", currentGold, "gold", gold, "totalCost", totalCost, "gold2", gold2, "beforeList", beforeList, "selected_runeUpgrade_list", selected_runeUpgrade_list, "afterList", afterList, "selected_rune_list", selected_rune_list, "curCount", curCount, "maxCount", maxCount);
    }

    public static void CooperationMissionReward(WWWResponse.ClanMissionReward response)
    {
        Send(1037, "response", response);
    }

    /// <summary>
    /// containMissionCodes is written as JSON text; a list holding 101 and 102 becomes "[101,102]".
    /// </summary>
    public static void DailyMissionRefresh(WeeklyType currentWeek, List<int> containMissionCodes)
    {
        Send(1038, "currentWeek", currentWeek, "containMissionCodes", containMissionCodes);
    }

    /// <summary>
    /// money and storeId are strings and are sent as text; the billing log object becomes JSON.
    /// </summary>
    public static void DailySupplyBuy(int productId, string storeId, string money, int productValue, WWWResponse.BilligNMLogData log)
    {
        Send(1039, "productId", productId, "storeId", storeId, "money", money, "productValue", productValue, "log", log);
    }

    public static void DeckExpansion(WWWResponse.DeckExpansion response, long cash, int expansionDeckID)
    {
        Send(1040, "response", response, "cash", cash, "expansionDeckID", expansionDeckID);
    }

    /// <summary>
    /// All four values are numbers and go raw, in argument order.
    /// </summary>
    public static void EndPatch(long currentTimestamp, long totalLength, int patch, int value4)
    {
        Send(1041, "currentTimestamp", currentTimestamp, "totalLength", totalLength, "patch", patch, "value4", value4);
    }

    public static void EquipmentInventoryExpansion(long originalCash, long cash, NmIntImpl cost, long cash2, int curCount, int maxCount)
    {
        Send(1042, "originalCash", originalCash, "cash", cash, "cost", cost, "cash2", cash2, "curCount", curCount, "maxCount", maxCount);
    }

    public static void ExpansionSlot(ProductData info, long cash, long premiumExpireTime, long localTime, int usedStorageCount, WWWResponse.BilligNMLogData log)
    {
        Send(1043, "info", info, "cash", cash, "premiumExpireTime", premiumExpireTime, "localTime", localTime, "usedStorageCount", usedStorageCount, "log", log);
    }

    /// <summary>
    /// rewardCardList is an array of an interface type, so LitJson writes it from the runtime type
    /// of each element; a null array is sent as null.
    /// </summary>
    public static void ExtendCardBuy(int productId, long pCash, long cash, long pGold, long gold, IRewardCard[] rewardCardList, int chartId, int factionId, int step)
    {
        Send(1044, "productId", productId, "pCash", pCash, "cash", cash, "pGold", pGold, "gold", gold, "rewardCardList", rewardCardList, "chartId", chartId, "factionId", factionId, "step", step);
    }

    /// <summary>
    /// No name-value pairs follow the id, so the entry carries an empty dictionary with only the
    /// character sequence.
    /// </summary>
    public static void FirstOpen()
    {
        Send(1045);
    }

    /// <summary>
    /// freeCards becomes JSON text, while the gold and cash before and after values go raw.
    /// </summary>
    public static void FreeStorage(int nFreeStorageGold, CustomRewardCard[] freeCards, long cash, long balance_cash, long gold, long balance_gold)
    {
        Send(1046, "nFreeStorageGold", nFreeStorageGold, "freeCards", freeCards, "cash", cash, "balance_cash", balance_cash, "gold", gold, "balance_gold", balance_gold);
    }

    /// <summary>
    /// The longest log, with every argument under its own parameter name. code and
    /// collectionTokenBalance are nullable and are sent as null when empty; matchResult is a char
    /// and passes as a char; subCode and progressID are typed object, so each takes whichever Value
    /// rule fits its runtime value.
    /// </summary>
    public static void GameEnd(int result, int? code, object subCode, int[] enemyLeaderIds, int[] enemyLeaderLevels, int myFoilId, object progressID, int disconnectCount, int userLevel, char matchResult, int playTime, long towerDPMe, long towerDPOpp, long entityDpMe, long entityDpOpp, int darkRankPoint, int recentDarkRankPoint, int lightRankPoint, int recentLightRankPoint, int numOfEmotions, int numOfPings, int numOfShards, TeamType team, string game_key, long? collectionTokenBalance, long[] enemyUsns, int mode, int viewType, int ranking_type, int toInt32, int toInt322, string uuid, WWWResponse.RewardItem_CardList[] card_list, int myTrainingLevel, string enemyTrainingText, string equipText, WWWResponse.Reward reward_list, WWWResponse.Reward mission_reward_list, bool isMissionCard, Game.GameOverPlayerData gameOverMyData)
    {
        Send(1047, "result", result, "code", code, "subCode", subCode, "enemyLeaderIds", enemyLeaderIds, "enemyLeaderLevels", enemyLeaderLevels, "myFoilId", myFoilId, "progressID", progressID, "disconnectCount", disconnectCount, "userLevel", userLevel, "matchResult", matchResult, "playTime", playTime, "towerDPMe", towerDPMe, "towerDPOpp", towerDPOpp, "entityDpMe", entityDpMe, "entityDpOpp", entityDpOpp, "darkRankPoint", darkRankPoint, "recentDarkRankPoint", recentDarkRankPoint, "lightRankPoint", lightRankPoint, "recentLightRankPoint", recentLightRankPoint, "numOfEmotions", numOfEmotions, "numOfPings", numOfPings, "numOfShards", numOfShards, "team", team, "game_key", game_key, "collectionTokenBalance", collectionTokenBalance, "enemyUsns", enemyUsns, "mode", mode, "viewType", viewType, "ranking_type", ranking_type, "toInt32", toInt32, "toInt322", toInt322, "uuid", uuid, "card_list", card_list, "myTrainingLevel", myTrainingLevel, "enemyTrainingText", enemyTrainingText, "equipText", equipText, "reward_list", reward_list, "mission_reward_list", mission_reward_list, "isMissionCard", isMissionCard, "gameOverMyData", gameOverMyData);
    }

    /// <summary>
    /// leaderID is a long? and goes as a number or null; enemyUsns becomes a JSON array; timeScale,
    /// a double, passes raw.
    /// </summary>
    public static void GameStart(int hasAi, TeamType myTeam, string gameKey, long? leaderID, long[] enemyUsns, double timeScale, int elo, int trainingLevel, int foilId, string equipText)
    {
        Send(1048, "hasAi", hasAi, "myTeam", myTeam, "gameKey", gameKey, "leaderID", leaderID, "enemyUsns", enemyUsns, "timeScale", timeScale, "elo", elo, "trainingLevel", trainingLevel, "foilId", foilId, "equipText", equipText);
    }

    public static void GetTierUpCardPack(int packId, CustomRewardCard[] cards)
    {
        Send(1049, "packId", packId, "cards", cards);
    }

    public static void GuildBestgamePlay(string replay_id, int mode, int tier)
    {
        Send(1050, "replay_id", replay_id, "mode", mode, "tier", tier);
    }

    public static void GuildReplayPlay(string replay_id, int mode)
    {
        Send(1051, "replay_id", replay_id, "mode", mode);
    }

    /// <summary>
    /// logInfo0 and logInfo1 are typed object, so each is handled by its runtime type; twenty
    /// name-value pairs are sent in all, ending with the whole ReceiptMessage answer as JSON.
    /// </summary>
    public static void InboxReward(long message_no, int category, object logInfo0, object logInfo1, long befGold, long gold, long befCash, long cash, long befMileage, long mileage, long befTermPremiumBoosterExpiredTime, long premium_booster, string item_value, int item_value2, long eventTokenID, long eventCoinBefCnt, long eventCoinAddCnt, long eventCoinUseCnt, long eventCoinAftCnt, WWWResponse.ReceiptMessage response)
    {
        Send(1052, "message_no", message_no, "category", category, "logInfo0", logInfo0, "logInfo1", logInfo1, "befGold", befGold, "gold", gold, "befCash", befCash, "cash", cash, "befMileage", befMileage, "mileage", mileage, "befTermPremiumBoosterExpiredTime", befTermPremiumBoosterExpiredTime, "premium_booster", premium_booster, "item_value", item_value, "item_value2", item_value2, "eventTokenID", eventTokenID, "eventCoinBefCnt", eventCoinBefCnt, "eventCoinAddCnt", eventCoinAddCnt, "eventCoinUseCnt", eventCoinUseCnt, "eventCoinAftCnt", eventCoinAftCnt, "response", response);
    }

    public static void InboxRewardAll(long last_message_no, int receipt_message_count, long bGold, long gold, long bCash, long cash, long bMileage, long mileage, WWWResponse.ReceiptMessageAll response)
    {
        Send(1053, "last_message_no", last_message_no, "receipt_message_count", receipt_message_count, "bGold", bGold, "gold", gold, "bCash", bCash, "cash", cash, "bMileage", bMileage, "mileage", mileage, "response", response);
    }

    /// <summary>
    /// Like FirstOpen, sends an empty dictionary under its own log id.
    /// </summary>
    public static void Join()
    {
        Send(1054);
    }

    /// <summary>
    /// percentage is a float, a primitive, so it is sent unchanged.
    /// </summary>
    public static void LadderReward(int rank, float percentage, int reward_id)
    {
        Send(1055, "rank", rank, "percentage", percentage, "reward_id", reward_id);
    }

    /// <summary>
    /// One of two overloads on log 1056; the PVPClient object is written through LitJson, and only
    /// this overload adds num3.
    /// </summary>
    public static void LatencyCheck(PVPClient pvpClient, int num3)
    {
        Send(1056, "pvpClient", pvpClient, "num3", num3);
    }

    /// <summary>
    /// Same log id as above, without num3, so entries of this log may or may not carry that field.
    /// </summary>
    public static void LatencyCheck(PVPClient pvpClient)
    {
        Send(1056, "pvpClient", pvpClient);
    }

    public static void LeaderTraining(CardData card, int updated_training_idx, int updated_training_idx2, int before_gold, int before_gold2, int after_gold, int req_item_id, int before_item_qty, int before_item_qty2, int after_item_qty)
    {
        Send(1057, "card", card, "updated_training_idx", updated_training_idx, "updated_training_idx2", updated_training_idx2, "before_gold", before_gold, "before_gold2", before_gold2, "after_gold", after_gold, "req_item_id", req_item_id, "before_item_qty", before_item_qty, "before_item_qty2", before_item_qty2, "after_item_qty", after_item_qty);
    }

    public static void Login(int user_state, int attended_day_count)
    {
        Send(1058, "user_state", user_state, "attended_day_count", attended_day_count);
    }

    public static void LvupPackageBuy(int productId, string storeId, string money, int productValue, WWWResponse.BilligNMLogData log)
    {
        Send(1059, "productId", productId, "storeId", storeId, "money", money, "productValue", productValue, "log", log);
    }

    public static void LvupPackageReward(int productValue, int level, long beforeCash, long cash)
    {
        Send(1060, "productValue", productValue, "level", level, "beforeCash", beforeCash, "cash", cash);
    }

    /// <summary>
    /// Both values go as they are; ceilToInt is an int.
    /// </summary>
    public static void MatchingCancel(int ceilToInt, TeamType currentFactionId)
    {
        Send(1061, "ceilToInt", ceilToInt, "currentFactionId", currentFactionId);
    }

    public static void MatchingPvPSequence(int sequence)
    {
        Send(1062, "sequence", sequence);
    }

    public static void MatchingSuccess(int ceilToInt, TeamType faction, string uuid)
    {
        Send(1063, "ceilToInt", ceilToInt, "faction", faction, "uuid", uuid);
    }

    public static void MileageCardRefresh(int productId, long goldTemp, long added_gold, long gold, long cashTemp, long added_cash, long cash, long mileageTemp, long added_mileage, long mileage)
    {
        Send(1064, "productId", productId, "goldTemp", goldTemp, "added_gold", added_gold, "gold", gold, "cashTemp", cashTemp, "added_cash", added_cash, "cash", cash, "mileageTemp", mileageTemp, "added_mileage", added_mileage, "mileage", mileage);
    }

    /// <summary>
    /// Both nicknames are plain text; a null nickname is sent as null.
    /// </summary>
    public static void NicknameChange(string nick, string nick2)
    {
        Send(1065, "nick", nick, "nick2", nick2);
    }

    /// <summary>
    /// packSb is text and response becomes JSON; the remaining fifteen values are numbers sent raw.
    /// </summary>
    public static void NoticeReward(int noticeId, long darkExp, long darkExp2, long lightExp, long lightExp2, long cashLog, long cash, long goldLog, long gold, long mileageLog, long mileage, long termExpireTime, long termExpireTime2, string packSb, int openRunePackID, WWWResponse.NoticeReward response)
    {
        Send(1066, "noticeId", noticeId, "darkExp", darkExp, "darkExp2", darkExp2, "lightExp", lightExp, "lightExp2", lightExp2, "cashLog", cashLog, "cash", cash, "goldLog", goldLog, "gold", gold, "mileageLog", mileageLog, "mileage", mileage, "termExpireTime", termExpireTime, "termExpireTime2", termExpireTime2, "packSb", packSb, "openRunePackID", openRunePackID, "response", response);
    }

    public static void ObserverEnd(string uuid)
    {
        Send(1067, "uuid", uuid);
    }

    public static void ObserverJoinStatus(string step, string status)
    {
        Send(1068, "step", step, "status", status);
    }

    /// <summary>
    /// The Reward answer is written as JSON; the eight other values are numbers sent raw.
    /// </summary>
    public static void OpenCardPack(int productId, int productValue, long cash, long gold, long mileage, int correction_group_id, int update_chart, long num, WWWResponse.Reward response)
    {
        Send(1069, "productId", productId, "productValue", productValue, "cash", cash, "gold", gold, "mileage", mileage, "correction_group_id", correction_group_id, "update_chart", update_chart, "num", num, "response", response);
    }

    public static void OpenRunePack(int productId, int productValue, long cash, long gold, long mileage, int correction_group_id, int update_chart, long value8, WWWResponse.BuyItem response)
    {
        Send(1070, "productId", productId, "productValue", productValue, "cash", cash, "gold", gold, "mileage", mileage, "correction_group_id", correction_group_id, "update_chart", update_chart, "value8", value8, "response", response);
    }

    /// <summary>
    /// The PvE data and the GameoverForPve answer are both written as JSON text, grade and gold as
    /// numbers.
    /// </summary>
    public static void PVEGameEnd(TrainingPvEData current_PveData, int grade, long gold, WWWResponse.GameoverForPve res)
    {
        Send(1071, "current_PveData", current_PveData, "grade", grade, "gold", gold, "res", res);
    }

    public static void PVEGameStart(TrainingPvEData data)
    {
        Send(1072, "data", data);
    }

    /// <summary>
    /// One of two overloads on log 1073; response is typed object, so its runtime type decides
    /// whether it goes raw or as JSON.
    /// </summary>
    public static void PackageBuy(IProductData data, long cash, long cash2, long gold, long gold2, long mileage, long mileage2, long termExpireTime, long termExpireTime2, int added_coin_id, long num, int added_coin, int balance_coin, object response)
    {
        Send(1073, "data", data, "cash", cash, "cash2", cash2, "gold", gold, "gold2", gold2, "mileage", mileage, "mileage2", mileage2, "termExpireTime", termExpireTime, "termExpireTime2", termExpireTime2, "added_coin_id", added_coin_id, "num", num, "added_coin", added_coin, "balance_coin", balance_coin, "response", response);
    }

    /// <summary>
    /// The other log 1073 overload, which sends ProductData info and the billing log as JSON with
    /// no response field.
    /// </summary>
    public static void PackageBuy(ProductData info, long cash, long gold, long mileage, long premiumExpireTime, long localTime, long coinId, WWWResponse.BilligNMLogData log)
    {
        Send(1073, "info", info, "cash", cash, "gold", gold, "mileage", mileage, "premiumExpireTime", premiumExpireTime, "localTime", localTime, "coinId", coinId, "log", log);
    }

    /// <summary>
    /// rewardList is an IList of an interface type, so LitJson writes it from the runtime type of
    /// its elements.
    /// </summary>
    public static void PickWinnerJoin(int eventKey, int eventId, int eventType, int left, int right, int factionId, int cardId, int entryCardCount, IList<IRewardCard> rewardList)
    {
        Send(1074, "eventKey", eventKey, "eventId", eventId, "eventType", eventType, "left", left, "right", right, "factionId", factionId, "cardId", cardId, "entryCardCount", entryCardCount, "rewardList", rewardList);
    }

    /// <summary>
    /// rewardCardList goes as JSON text and replay_id as text; the usn values and reward gold are
    /// longs sent raw.
    /// </summary>
    public static void PickWinnerResultCheck(int eventKey, int eventId, int eventType, long leftUsn, long rightUsn, int left, int right, int value8, long rightUsn2, long rewardGold, IRewardCard[] rewardCardList, string replay_id)
    {
        Send(1075, "eventKey", eventKey, "eventId", eventId, "eventType", eventType, "leftUsn", leftUsn, "rightUsn", rightUsn, "left", left, "right", right, "value8", value8, "rightUsn2", rightUsn2, "rewardGold", rewardGold, "rewardCardList", rewardCardList, "replay_id", replay_id);
    }

    /// <summary>
    /// All six values are scalars and are sent raw, gameKey as text.
    /// </summary>
    public static void ReMatchingInfo(int reMatchIndex, int logType, string gameKey, long requestUsn, long responseUsn, long responseTime)
    {
        Send(1076, "reMatchIndex", reMatchIndex, "logType", logType, "gameKey", gameKey, "requestUsn", requestUsn, "responseUsn", responseUsn, "responseTime", responseTime);
    }

    /// <summary>
    /// replay_id goes as text; isAr goes as a bool.
    /// </summary>
    public static void ReplayPlay(string replay_id, int mode, TeamType factionId, int darkScore, int lightScore, bool isAr)
    {
        Send(1077, "replay_id", replay_id, "mode", mode, "factionId", factionId, "darkScore", darkScore, "lightScore", lightScore, "isAr", isAr);
    }

    public static void ReplayShare(string replay_id, int mode, TeamType factionId, int darkScore, int lightScore)
    {
        Send(1078, "replay_id", replay_id, "mode", mode, "factionId", factionId, "darkScore", darkScore, "lightScore", lightScore);
    }

    /// <summary>
    /// server_list becomes one JSON text; curSelect and cacheMatchServerRegion go raw.
    /// </summary>
    public static void SelectMatchingServer(WWWResponse.MatchingServerList.MatchingServer[] server_list, int curSelect, bool cacheMatchServerRegion)
    {
        Send(1079, "server_list", server_list, "curSelect", curSelect, "cacheMatchServerRegion", cacheMatchServerRegion);
    }

    public static void StartPatch(int patch)
    {
        Send(1080, "patch", patch);
    }

    /// <summary>
    /// A single number under endType.
    /// </summary>
    public static void TutorialEnd(int endType)
    {
        Send(1081, "endType", endType);
    }

    /// <summary>
    /// Both ids go raw, in argument order.
    /// </summary>
    public static void TutorialOutgamePlay(int nextId, int cardId)
    {
        Send(1082, "nextId", nextId, "cardId", cardId);
    }

    /// <summary>
    /// The three plain ints are sent under the names value1, value2 and value3, in argument order.
    /// </summary>
    public static void TutorialPlay(int value1, int value2, int value3)
    {
        Send(1083, "value1", value1, "value2", value2, "value3", value3);
    }

    /// <summary>
    /// Sends an empty dictionary, as FirstOpen and Join do.
    /// </summary>
    public static void TutorialStart()
    {
        Send(1084);
    }
}
