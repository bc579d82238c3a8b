/*
 * Keeps a static registry of battle units keyed by entity id, with per-team lists, dead leaders
 * awaiting revival and removed non-leader units kept for reuse. Native callbacks and server
 * packets enter through the Listen* and Update* methods, which create units, apply state, damage,
 * abilities and statuses, and drive game-over handling. ReconnectEntityList rebuilds the whole
 * local picture from a server snapshot. If the map is not running yet, it caches the snapshot for
 * ProcessReconnectData to replay later. Player commands go to GameBridge in single mode and to the
 * TCP client otherwise. Arcade exhibit helpers forward to the current SingleModeGame's
 * exhibitRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TordeVia;
using AOT;
using Nettention.Proud;
using SWFA.Port.PcControls;

/// <summary>
/// All state here is static and lasts across matches. ClearAllEntity resets the unit containers and
/// per-match lookups, while PlayerDatas is only emptied through ClearPlayerData.
/// </summary>
public static class UnitManager
{
    public enum SearchType
    {
        All,
        FriendlyTeam,
        EnemyTeam,
        NeutralTeam
    }
    // Layer Mask
    public static readonly int TeamLayerMask = (1 << LayerMask.NameToLayer("Dark")) | (1 << LayerMask.NameToLayer("Light")) | (1 << LayerMask.NameToLayer("Neutral"));

    // leader revive confirm coroutine. s value is checkTime. it is reset everytime returns a leader revive or leader create.
    static SWCoroutine LeaderReviveConfirm = null;

    public static TeamType OtherFaction = TeamType.Unknown;

    /// <summary>
    /// Holds per-player data, searched linearly by usn, entity id or team and card. AddPlayerData
    /// refuses a second entry with the same usn, and ClearAllEntity does not empty this list.
    /// </summary>
    public static readonly List<PlayerData> PlayerDatas = new List<PlayerData>(4);
    /// <summary>
    /// Reset to 0 by ClearAllEntity along with the leader training and equipment containers.
    /// </summary>
    public static int FriendlyBattleRules { get; set; }
    //AT스테이지에서 사용
    public static ListMap<int, List<int>> entityMaskList = new ListMap<int, List<int>>();

    /// <summary>
    /// Emptied by ClearAllEntity and again each time the total-war time mode switches to 3.
    /// </summary>
    public static List<int> isInitializedCardInventory = new List<int>(4);
    /// <summary>
    /// Set by CreateGameEntity in Off_Rune_AT mode to the first created unit whose UnitLevelId
    /// equals the stage's ATAT_Id. Later matches are ignored because the check requires this to
    /// still be null.
    /// </summary>
    public static Unit AT_AT_Unit = null;

	// player's entity id.
	public static int playerEntityID {get; private set;} = -1;
    /// <summary>
    /// Set together with playerEntityID by InitPlayerEntityID, but ChangePlayerHero leaves it
    /// alone. It keeps the first hero's id while playerEntityID follows a swapped card; both are -1
    /// until set and after ClearAllEntity.
    /// </summary>
    public static int originPlayerEntityID { get; private set; } = -1;
    /// <summary>
    /// Chosen by SetUnitStateUpdator from a version number. While it is null,
    /// ListenUpdateEntityImpl returns before doing anything, so every entity update is dropped.
    /// </summary>
    static UnitStateUpdatorImpl unitStateUpdator = null;
    // my team
    public static TeamType MyTeam {get;private set;}

    // my faction
    public static TeamType MyFaction {get;private set;}

    // PKTComUsnListRes 받은 시점의 서버 시간
	public static float startLogicPing = 0f;

	// container for every units.
	static ListMap<int, Unit> objectDict = new ListMap<int, Unit>();
	/// <summary>
	/// Mirrors objectDict per team: Add appends, Remove and ChangeTeam move or drop units. A team's
	/// list is created on the first Add for that team and stays, possibly empty, until
	/// ClearAllEntity.
	/// </summary>
	static ListMap<TeamType, List<Unit>> groupDict = new ListMap<TeamType, List<Unit>>();
	/// <summary>
	/// Non-leader units taken out by Remove stay here so GetRemovecUnit and RestoreRemovedObject
	/// can still reach them. ClearAllEntity destroys their GameObjects.
	/// </summary>
	static List<Unit> removedObjectDict = new List<Unit>(10);
	/// <summary>
	/// Leaders taken out by Remove, keyed by entity id, wait here for ProcessRevive. GetPlayerUnit
	/// and OwnerId also look here when the live registry lacks the id.
	/// </summary>
	static ListMap<int, Unit> deadedHeroDict = new ListMap<int, Unit>(8);

	// get all unit list
	public static ListMap<int, Unit> UnitList { get { return objectDict; } }

    /// <summary>
    /// The stored option is read lazily on the first get, defaulting to true. The setter only
    /// changes the in-memory value and does not write the option back.
    /// </summary>
    public static bool AlwaysShowHUD {
        get {
            if (_alwaysShowHUD == null) {
                // The nullable backing field is what marks "not yet read", so a stored false is
                // loaded once and then kept.
                _alwaysShowHUD = DraveLioDK.GetBool("Option.AlwaysShowHUD", true);
            }
            return _alwaysShowHUD.Value;
        }
        set { _alwaysShowHUD = value; }
    }

    static bool? _alwaysShowHUD = null;

    //replay system (save cached unit and effect map)
    static List<PktReconnectData> cachedReconnectData = null;
    /// <summary>
    /// Together with cachedReconnectData and cachedReconnectBattleRecord, holds a reconnect
    /// snapshot that arrived before the map was running. ProcessReconnectData replays it only when
    /// all three are non-null, then nulls them.
    /// </summary>
    static List<PktReconnectDataUpdateEntity> cachedReconnectEffectData = null;
    /// <summary>
    /// Subtracted from Time.realtimeSinceStartup at the end of ReconnectEntityListCore; the
    /// difference is passed to UpdatePlayerData as the processing time.
    /// </summary>
    public static float cachedReconnectStartTime = 0f;
    static List<PktLeaderReconnectInfo> cachedReconnectBattleRecord = null;

    /// <summary>
    /// True while ReconnectEntityListCore runs. While it is set, ListenCreateEntity builds movable
    /// units at once instead of through the staggered formation coroutine. It is cleared on normal
    /// finish and in the exception handler.
    /// </summary>
    static bool SyncUnitList = false;
    //리더 장비 정보
    public static ListMap<long, List<int>> leaderEquipContainer = new ListMap<long, List<int>>();

    /// <summary>
    /// Keyed by card id and used by GetLeaderTraining as a fallback when no per-usn entry exists.
    /// </summary>
    public static ListMap<int, List<LeaderTraining.TrainingProperty>> leaderTrainingContainer = new ListMap<int, List<LeaderTraining.TrainingProperty>>();
    /// <summary>
    /// Keyed by usn and filled by SetLeaderTraining, which replaces any earlier list for that usn.
    /// </summary>
    public static ListMap<long, List<LeaderTraining.TrainingProperty>> leaderTrainingByPlayer = new ListMap<long, List<LeaderTraining.TrainingProperty>>();

    /// <summary>
    /// Tracer targets queued by AttachTracer when the owning leader unit could not be found.
    /// CheckTracerList attaches them once the player hero exists, then clears the list.
    /// </summary>
    static List<int> traceTargets = new List<int>();
    public static List<int> TraceTargets { get { return traceTargets; } }

    /// <summary>
    /// Entity ids that received Action_Die before their unit existed. WakeupEntity kills such a
    /// unit when it appears, unless it is a leader, and drops the id.
    /// </summary>
    static List<int> alreadyDeadList = new List<int>();

    /// <summary>
    /// SetFormation sets this from its argument. ReviveEntity switches the formation back to 0 when
    /// it is on.
    /// </summary>
    public static bool FormationMode { get; set; }

    /// <summary>
    /// Returns the stored list itself, not a copy, so callers that modify it change the manager's
    /// team grouping. It returns null for a team that never had a unit added.
    /// </summary>
    public static List<Unit> TeamUnitList(TeamType team)
    {
        if (groupDict.ContainsKey(team))
            return groupDict[team];
        return null;
    }

    /// <summary>
    /// The per-usn list wins when usn is given and known. Otherwise the per-card list is used only
    /// if at most one matched user has that card, because two leaders with the same card cannot be
    /// told apart by card id.
    /// </summary>
    public static List<LeaderTraining.TrainingProperty> GetLeaderTraining(long? usn, int cardID)
    {
        // usn 입력값 있을때 우선 시도
        if(usn != null && leaderTrainingByPlayer.ContainsKey((long)usn)) {
            return leaderTrainingByPlayer[(long)usn];
        }

        // 입력값 없을때 & 2명 이하일때만 시도
        int cntLeader = 0;
        // The && short-circuit increments cntLeader only for matching cards, and the method
        // returns null as soon as the second match is seen. For example, users with cards 7, 7 and
        // 9 queried for card 7 stop on the second user.
        for(int i = 0; i < MainSystem.matchUserList.Count; i++) {
            if((MainSystem.matchUserList[i].cardId == cardID) && ((cntLeader += 1) > 1)) {
                return null;
            }
        }

        if(!leaderTrainingContainer.ContainsKey(cardID)) {
            return null;
        }
        return leaderTrainingContainer[cardID];
    }

    /// <summary>
    /// Builds the effective training list for one player and stores it under usn: basic entries up
    /// to the trained index, then the foil entry if any.
    /// </summary>
    public static void SetLeaderTraining(long usn, int cardID, int trainingIndex, int foilTrainingID)
    {
        List<LeaderTraining.TrainingProperty> result = new List<LeaderTraining.TrainingProperty>();

        // basic
        List<LeaderTraining.TrainingProperty> list = GameBridge.GetTrainingPropertyList(cardID);
        for(int i = 0; i < list.Count; ++i) {
            // Only the last two decimal digits of the id matter here. An id of 1203 gives offset
            // 3, and 1215 gives offset 15.
            int offset = (int)list[i].TRAINING_ID % 100;
            // 101 ~ 110 : basic training, 111 ~ 120 : tier
            if(offset < 10 && offset <= trainingIndex % 100) {
                result.Add(list[i]);
            }
        }

        // foil
        if(foilTrainingID > 0)
        {
            // The foil property is appended after the basic ones only when its id is positive and
            // the lookup returns an entry.
            LeaderTraining.TrainingProperty foilProperty = GameBridge.GetTrainingProperty(foilTrainingID);
            if(foilProperty != null) {
                result.Add(foilProperty);
            }
        }

        // Assignment through the indexer replaces any list already stored for this usn.
        leaderTrainingByPlayer[usn] = result;
    }

    // get entity from id
    public static Unit GetUnit(int id)
	{
		// Looks only at live registered units, not at dead leaders or removed units; use
		// GetPlayerUnit or GetRemovecUnit for those.
		if (objectDict.ContainsKey(id))
			return objectDict[id];
		return null;
	}

    /// <summary>
    /// False both for unknown ids and for units that report themselves as not playable.
    /// </summary>
    public static bool isPlayableEntity(int entityId)
    {
        Unit unit = GetUnit(entityId);
        return unit != null && unit.isPlayableEntity();        
    }

	// calc distance from id to pos
	public static float GetDist(int entityId, Vector3 pos)
	{
		Unit unit = GetUnit(entityId);
		if (unit != null)
			return (unit.naviPosition - pos).magnitude;

		// Callers comparing distances should treat this sentinel as "no unit" rather than as a
		// real distance.
		return Const.InvalidDist; // if entity is not found, this value is used as return.
	}

    /// <summary>
    /// Linear scan of removed non-leader units that returns the first with the id, or null. Removed
    /// leaders are in deadedHeroDict instead.
    /// </summary>
    public static Unit GetRemovecUnit(int entityId)
    {
        for (int i = 0; i < removedObjectDict.Count; i++) {
            if (removedObjectDict[i].EntityID == entityId)
                return removedObjectDict[i];
        }

        return null;
    }

	// Check Unit Id
	// Boolean Test
	// True = Exist, 
	// false = Not Exist
	public static bool VerifyUnitID(int id)
	{
		// Same result as objectDict.ContainsKey; dead leaders and removed units count as not
		// existing.
		if (objectDict.ContainsKey(id) == false)
			return false;
		return true;
	}

    /// <summary>
    /// Returns the first unit of that major type in the team list's insertion order, or null when
    /// the team has no list or no match.
    /// </summary>
    public static Unit FindUnit(TeamType team, GameEntityMajorType majorType)
    {           
        List<Unit> list = TeamUnitList(team);
        if (list != null)
            for (int i = 0; i < list.Count; i++)
                if (list[i].UnitType == majorType)
                    return list[i];

        return null;
    }
    // find 1 or many unit using team and majortype.
    //   find units(mount all results in _result) (true = successful, false = not found)
    public static bool FindUnits(TeamType team, GameEntityMajorType majorType, ref List<Unit> _result)
    {
        // _result is appended to, never cleared, and the return value tests the whole list.
        // Passing a list that already holds two units returns true even when nothing new matched.
        if (_result != null)
        {
            List<Unit> list = TeamUnitList(team);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].UnitType == majorType) {
                        _result.Add(list[i]);
                    }
                }
            } 
            return _result.Count != 0;
        }
        return false;
    }

    /// <summary>
    /// Same append-and-count rules as FindUnits, but matches on parentEntityId within one team's
    /// list.
    /// </summary>
    public static bool FindChildUnits(int entityId, TeamType team, ref List<Unit> _result)
    {
        if (_result != null)
        {
            List<Unit> list = TeamUnitList(team);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].parentEntityId == entityId)
                    {
                        _result.Add(list[i]);
                    }
                }
            }
            return _result.Count != 0;
        }
        return false;
    }

    /// <summary>
    /// Resolves the current player id, which can change through ChangePlayerHero.
    /// </summary>
    public static Unit GetPlayerUnit(bool always = true)
    {
        return GetPlayerUnit(playerEntityID, always);
    }
    /// <summary>
    /// Tries the live registry first. With always set, a dead entry is returned only if it is a
    /// leader; otherwise the result is null.
    /// </summary>
    public static Unit GetPlayerUnit(int entitiyID, bool always = true)
    {
        Unit unit = GetUnit(entitiyID);
        if (unit != null)
            return unit;

        // Lets callers still reach the player's leader while it is dead and waiting in
        // deadedHeroDict.
        if (always && deadedHeroDict.ContainsKey(entitiyID))
        {
            if (deadedHeroDict[entitiyID].IsLeader)
                return deadedHeroDict[entitiyID];
            return null;
        }
        return null;

    }

    /// <summary>
    /// Destroys every unit GameObject in all three containers and clears all per-match lookups.
    /// PlayerDatas and the cached reconnect snapshot are left as they are.
    /// </summary>
    public static void ClearAllEntity()
    {
        // The player ids are reset first so IsPlayerEntityId falls back to the PlayerData search
        // until a new hero is initialised.
        playerEntityID = -1;
        originPlayerEntityID = -1;

        // Unity's Destroy takes effect at the end of the frame, so the Unit references stay
        // readable until the Clear that follows.
        for (int i = 0, len = objectDict.Count; i < len; i++)
        {
            Unit target = objectDict.GetAt(i);
            if (target != null)
                GameObject.Destroy(target.gameObject);
        }
        objectDict.Clear();

        for (int i = 0; i < removedObjectDict.Count; i++)
        {
            if(removedObjectDict[i] != null)
                GameObject.Destroy(removedObjectDict[i].gameObject);
        }
        removedObjectDict.Clear();

        for (int i = 0; i < deadedHeroDict.Count; i++)
        {
            Unit target = deadedHeroDict.GetAt(i);
            if (target != null)
                GameObject.Destroy(target.gameObject);
        }
        deadedHeroDict.Clear();

        // groupDict only holds references to units already destroyed above, so clearing it is
        // enough.
        groupDict.Clear();
        
        entityMaskList.Clear();

        isInitializedCardInventory.Clear();

        alreadyDeadList.Clear();

        leaderTrainingContainer.Clear();
        leaderTrainingByPlayer.Clear();
        FriendlyBattleRules = 0;

        leaderEquipContainer.Clear();
        // The pool holds indicators returned by units, so it is emptied together with the units.
        Unit.abilityStackIndicatorPool.Clear();
    }

    /// <summary>
    /// Registers a unit under id, adds it to its team list and moves it to the layer named after
    /// its team.
    /// </summary>
    public static void Add(int id, Unit unit)
	{
		if (!objectDict.ContainsKey(id))
		{
			objectDict.Add(id, unit);

			// The team list is created on first use, which is why Remove and ChangeTeam can index
			// groupDict by the unit's team without checking.
			if (!groupDict.ContainsKey(unit.team))
				groupDict.Add(unit.team, new List<Unit>());

			groupDict[unit.team].Add(unit);
			// ring 표시되어있다면 초기화하고, 새로운 팀의 링을 표시할 수 있게끔 레이어 변경
			unit.SetLayer(LayerMask.NameToLayer(unit.team.ToString()));
		} else
        {
            // On a duplicate id only the dictionary entry is replaced and a warning logged; the
            // team list and layer are left untouched.
            Debug.LogWarning(Debug.Append("Already added unit id: ").Append(id));
            objectDict[id] = unit;
        }
	}

	// Remove one entity from unit manager
	public static void Remove(int id)
	{
		// Unknown ids are ignored, so removing twice is harmless.
		if (!objectDict.ContainsKey(id))
			return;

		var removeItem = objectDict[id];
        objectDict.Remove(id);

        // The unit leaves its team list and moves to the Unknown layer, which clears any team ring
        // it showed.
        groupDict[removeItem.team].Remove(removeItem);
        // ring 표시되어있다면 초기화하고, Remove된 unit은 Unknown팀이므로 레이어 변경
        removeItem.SetLayer(LayerMask.NameToLayer("Unknown"));

        // 리더일 경우 부활시키기 위함
		if (removeItem.IsLeader)
		{
			// Leaders are parked by id for revival. A later removal of the same id overwrites the
			// entry.
			deadedHeroDict[id] = removeItem;
            Debug.LogWarning("Add Leader ReviveQueue:" + id);
        }
		else // AI Unit
		{
			// In offline training, losing a nexus decides the match from the client side.
			if (MainSystem.level.mode == BattleEnum.Off_Training)
			{
				Training training = MainSystem.ui.Get<Training>();

				if (training != null && removeItem.UnitType == GameEntityMajorType.Entity_Nexus)
				{
					// The other side wins: a Dark nexus gives Light, and any non-Dark nexus team
					// gives Dark.
					training.SetWinner(removeItem.team == TeamType.Dark ? TeamType.Light : TeamType.Dark);
				}
			}

            // Non-leaders are kept so RestoreRemovedObject can reuse them by card id.
            removedObjectDict.Add(removeItem);
		}
	}

	// Remove entity from unit manager by value
	public static void Remove(Unit unit)
	{
		// Finds the key by a linear scan comparing references, then reuses Remove(int). The value
		// -1 marks "not found", so an absent unit is ignored.
		int removeKey = -1;
		for (int i = 0, iend = objectDict.Count; i < iend; ++i)
		{
			if (objectDict.GetAt(i) == unit)
			{
				removeKey = objectDict.GetKeyAt(i);
				break;
			}
		}
		if (removeKey != -1)
			Remove(removeKey);
	}

    /// <summary>
    /// Swaps a unit between Dark and Light in groupDict and on its layer, and returns the new team.
    /// The unit's own team field is not changed here.
    /// </summary>
    public static TeamType ChangeTeam(Unit unit)
    {
        groupDict[unit.team].Remove(unit);
        // ring 표시되어있다면 초기화하고, 원래 unit의 팀의 링을 지우기 위해 Unknown으로 변경
        unit.SetLayer(LayerMask.NameToLayer("Unknown"));

        TeamType changedTeam = unit.team;
        // Any team other than Dark or Light maps to itself, so the unit is removed and re-added to
        // the same list and ends up last.
        switch (unit.team)
        {
            case TeamType.Dark: changedTeam = TeamType.Light; break;
            case TeamType.Light: changedTeam = TeamType.Dark; break;
            default: break;
        }

        // The target team must already have a list in groupDict, created by an earlier Add for
        // that team.
        groupDict[changedTeam].Add(unit);
        // ring 표시되어있다면 초기화하고, changedTeam의 링을 표시할 수 있게끔 레이어 변경
        unit.SetLayer(LayerMask.NameToLayer(changedTeam.ToString()));

        return changedTeam;
    }

    /// <summary>
    /// Looks up a parked dead leader. With remove set, the entry is taken out, so a second call
    /// returns null.
    /// </summary>
    public static Unit FindReviveHeroUnit(int id, bool remove = false)
    {
        if (deadedHeroDict.ContainsKey(id))
        {
            Unit unit = deadedHeroDict[id];
            if (remove)
                deadedHeroDict.Remove(id);

            return unit;
        }
        return null;
    }

    /// <summary>
    /// Reuses the first removed unit whose GameObject is inactive and whose card id matches. It
    /// clears its damage effect and takes it off the removed list, so the same unit is not handed
    /// out twice.
    /// </summary>
    public static Unit RestoreRemovedObject(int cardId)
    {
        Unit unit = null;
        for (int i = 0; i < removedObjectDict.Count; i++)
        {
            if (!removedObjectDict[i].gameObject.activeSelf && removedObjectDict[i].property.CardId == cardId)
            {
                unit = removedObjectDict[i];
                unit.actor.ResetDamageEffect();
                removedObjectDict.RemoveAt(i);
                break;
            }
        }
        return unit;
    }


    //Add Changes
    public static bool ContainsPlayerData(long usn)
    {
        // Linear lookup by usn through GetPlayerData.
        return GetPlayerData(usn) != null;
    }

    public static void AddPlayerData(PlayerData data)
    {
        // A second entry with the same usn is not added; the first one stays.
        if (ContainsPlayerData(data.usn))
        {
            Debug.Append("AddPlayerData. already contain player usn : ").Append(data.usn);
            return;
        }

        PlayerDatas.Add(data);
    }

    public static PlayerData GetPlayerData(long usn)
    {
        for (int i = 0, len = PlayerDatas.Count; i < len; i++)
        {
            if (PlayerDatas[i].usn == usn)
            { 
                return PlayerDatas[i]; 
            }
        }

        return null;
    }

    /// <summary>
    /// An exact slot match returns at once. Otherwise a team and card match is accepted only when
    /// it is the only one.
    /// </summary>
    public static PlayerData GetPlayerData(TeamType team, int cardId, int slot = -1)
    {
        PlayerData oldMethodData = null;
        int count = 0;

        foreach (var data in PlayerDatas)
        {
            if (data.team == team && data.cardId == cardId)
            {
                if (data.slotIndex == slot)
                {
                    return data;
                }

                // cache
                oldMethodData = data;

                ++count;
            }
        }

        // With two entries of team Dark and card 5 in slots 0 and 1, a call with slot 1 returns
        // the second entry. The same call with slot -1 returns null because count is 2.
        return count == 1 ? oldMethodData : null;
    }

    /// <summary>
    /// Entries whose unit is not yet assigned are skipped, so this fails for players whose leader
    /// has not been created.
    /// </summary>
    public static PlayerData GetPlayerDataByEntityID(int id)
    {
        for (int i = 0, len = PlayerDatas.Count; i < len; i++)
        {
            if (PlayerDatas[i].unit != null && PlayerDatas[i].unit.EntityID == id)
                return PlayerDatas[i];
        }

        return null;
    }

    /// <summary>
    /// Observers resolve against the entity they are watching; everyone else resolves against their
    /// own hero.
    /// </summary>
    public static PlayerData GetPlayerData()
    {
        if (MainSystem.IsObserver)
        {
            return GetPlayerDataByEntityID(MainSystem.observerInfo.targetEntityId);
        }
        else
        {
            return GetPlayerDataByEntityID(playerEntityID);
        }
    }

    /// <summary>
    /// Once InitPlayerEntityID has run, only the stored id counts. Before that, the id counts if
    /// its PlayerData belongs to the logged-in user's usn.
    /// </summary>
    public static bool IsPlayerEntityId(int entityID)
    {
        if (playerEntityID != -1)
        {
            if (playerEntityID == entityID)
            {
                return true;
            }
        }
        else
        {
            // This fallback covers the time before the player hero is registered, and the time
            // after ClearAllEntity.
            var temp = GetPlayerDataByEntityID(entityID);
            if (temp != null && temp.usn == MainSystem.user.Usn)
            {
                return true;
            }
        }
        
        return false;
    }

    public static bool IsOriginPlayerUnit(int entityId)
    {
        // After a hero swap, originPlayerEntityID still names the first hero, so the swapped-in
        // unit does not count here. Before any hero is set, this falls back to IsPlayerEntityId.
        return originPlayerEntityID != -1 ? (entityId == originPlayerEntityID) : IsPlayerEntityId(entityId);
    }

    public static void ClearPlayerData()
    {
        PlayerDatas.Clear();
    }

    // Survived Player Count
    public static int GetRemainPlayerCount()
    {
        // Counts entries whose isEscaped flag is false; disconnected or escaped players are left
        // out.
        int cnt = 0;
        for (int i = 0; i < PlayerDatas.Count; i++)
        {
            if (!PlayerDatas[i].isEscaped)
                ++cnt;
        }
        return cnt;
    }

    /// <summary>
    /// MyFaction follows MyTeam unless a faction other than Unknown is passed.
    /// </summary>
    public static void ChooseTeam(TeamType team, TeamType faction = TeamType.Unknown)
    {
        MyTeam = team;
        if (faction != TeamType.Unknown)
        {
            MyFaction = faction;
        }
        else
        {
            MyFaction = MyTeam;
        }
    }

    public static bool IsSameTeam(Unit unit)
    {
        return MyTeam == unit.team;
    }

    /// <summary>
    /// Takes the Faction of the first PlayerData on MyTeam and casts it to TeamType; Unknown when
    /// none is found.
    /// </summary>
    public static TeamType GetMyTeamFaction()
    {
        for (int i = 0; i < PlayerDatas.Count; i++)
        {
            if (PlayerDatas[i].team == MyTeam)
            {
                return (TeamType)PlayerDatas[i].property.Faction;
            }
        }
        return TeamType.Unknown;
    }

    /// <summary>
    /// Takes the first PlayerData on any team other than MyTeam, so with more than two teams the
    /// result depends on list order.
    /// </summary>
    public static TeamType GetOppositeTeamFaction()
    {
        for (int i = 0; i < PlayerDatas.Count; i++)
        {
            if (PlayerDatas[i].team != MyTeam)
            {
                return (TeamType)PlayerDatas[i].property.Faction;
            }
        }
        return TeamType.Unknown;
    }

    public static bool IsPlayerId(int Id)
    {
        if (GetPlayerDataByEntityID(Id) != null)
        {
            return true;
        }
        return false;
    }

    public static bool IsSameTeam(TeamType team)
    {
        return MyTeam == team;
    }

    /// <summary>
    /// done in create unit ~ InitPlayerHero function
    /// </summary>
    public static void InitPlayerEntityID(int entityID)
    {        
        // Sets both the current and the origin player id to the same value.
        var intValue = entityID;
        playerEntityID = intValue;
        originPlayerEntityID = intValue;
    }

    /// <summary>
    /// Last defender sent by AttackToTarget. A repeat request for the same defender is dropped
    /// until ClearEntityTarget resets this to -1.
    /// </summary>
    static int previousTargetId = -1;
    /// <summary>
    /// Set from Time.time whenever AttackToTarget passes its duplicate check, and reset to 0 by
    /// ClearEntityTarget.
    /// </summary>
    public static float previousTargetTime { get; private set; }

    public static void ClearEntityTarget()
    {
        previousTargetId = -1;
        previousTargetTime = 0f;
    }

    /// <summary>
    /// Called by CreateGameEntity for the focused player's unit. It records the id, then refreshes
    /// HUD, tower ranges, minimap and every unit's HUD so they reflect the new player.
    /// </summary>
    private static void InitPlayerHero(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        // The id is stored first so the refresh passes that follow already run with the new player
        // id.
        InitPlayerEntityID(unit.EntityID);
        
        unit.HUD.SetTeam(unit);
        unit.HUD.InitHpSegment(unit.property.MaxHp);

        unit.actor.SetIsRealPlayerActor();

        UpdateTowerAttackRange();

		// Only has an effect while MainSystem.reConnectGame is set.
		UpdateMinimapState();

		UpdateHUDState();		
    }

    // change player by selecting ai card.
    public static void ChangePlayerHero(Unit unit)
    {
        // A null unit only resets the screen alert and returns, leaving playerEntityID unchanged.
        var game = MainSystem.ui.Get<SingleModeGame>();
        if (unit == null)
        {
            if (game)
            {
                game.SetScreenAlert();
            }
            return;
        }

        // Only the current player id moves to the new unit; originPlayerEntityID keeps the first
        // hero.
        playerEntityID = unit.EntityID;

        unit.actor.SetIsRealPlayerActor();

        UpdateLeaderTargetLine();
        UpdateTowerAttackRange();

        // change gaze sensor instance
        if (game && unit.HUD) {
            game.SetScreenAlert(unit.HUD.Value);
        }
    }

    /// Only Call From ChangePlayerHero
    private static void UpdateLeaderTargetLine()
    {
        // Walks every registered unit. Leaders other than the player lose their target line, and
        // the player's leader is relinked to its selectTarget with the hero laser prefab.
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);
            if (unit == null)
                continue;

            if(unit.UnitType == GameEntityMajorType.Entity_Leader)
            {
                if(unit.EntityID != playerEntityID)
                {
                    unit.LinkTargetLine(-1, null);
                }
                else
                {
                    unit.LinkTargetLine(unit.selectTarget, "UI/Lazer_Hero.prefab");
                }
            }
        }
    }

    /// <summary>
    /// Resets the attack range of every structure that is a StaticUnit; other structures are
    /// skipped.
    /// </summary>
    private static void UpdateTowerAttackRange()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);
            if (unit == null)
                continue;

            if (unit.UnitType.IsStructure())            {
                StaticUnit target = unit as StaticUnit;

                if (target == null)
                    continue;

                target.ResetAttackRange();
            }
        }
    }

    /// <summary>
    /// Refreshes minimap entity state only in a reconnected game and only when the minimap handler
    /// exists.
    /// </summary>
    private static void UpdateMinimapState()
	{
		if (MainSystem.reConnectGame)
		{
			var game = MainSystem.ui.Get<SingleModeGame>();
			if (game && game.minimapHandler != null)
			{
				game.minimapHandler.UpdateEntityState();
			}
		}
	}

	/// <summary>
	/// Re-applies team and HP segments to every unit's HUD. The Unity object bool test also skips
	/// units already destroyed.
	/// </summary>
	private static void UpdateHUDState()
	{
		for (int i = 0, len = objectDict.Count; i < len; ++i)
		{
			Unit unit = objectDict.GetAt(i);
			if (unit)
			{
				unit.HUD.SetTeam(unit);
				unit.HUD.InitHpSegment(unit.property.MaxHp);
			}
		}
	}

	/// <summary>
	/// Index 0 is the centre. Higher indices walk square rings of odd size around it: ring 1 holds
	/// indices 1–8, ring 3 holds 9–24, and so on. Each ring is walked one side at a time.
	/// </summary>
	public static Vector3 GetTroopPoint(byte _index)
	{
		if (_index == 0)
			return new Vector3(0, 0, 0);

		// 몹 수에 맞는 진의 계산 (1, 9, 25, ...)
		int i = 1;
		int n = i + 2;
		// Finds the ring: i ends as the largest odd number with i*i <= _index. For index 9, the
		// loop moves i from 1 to 3 because 9 >= 3*3.
		while (_index >= n*n)
		{
			i = n;
			n = i + 2;
		}

		// Position within the ring. The ring with side width = i + 1 has 4 * width points; index 9
		// gives idx 0, and index 8 gives idx 7 in ring 1.
		int idx = _index - i*i;
		// x, z 를 (-, 0, +) 으로함으로써 0을 획득하는게 자연스럽게 가능하도록 함.
		int width = i + 1;
		// Each side has width points: idx / width picks the side and colX the step along it.
		int colX = idx % width;
		int rowZ = -width/2;
		int x_delta = rowZ;
		// Tracing ring 1 (width 2, start -1): indices 1–8 give x/z pairs (-1,-1), (0,-1), (1,-1),
		// (1,0), (1,1), (0,1), (-1,1), (-1,0).
		switch (idx / width)
		{
			case 0: rowZ += colX; break;
			case 1: rowZ += width; x_delta += colX; break;
			case 2: rowZ += width - colX; x_delta += width; break;
			case 3: x_delta += width - colX; break;
		}
		// The first variable becomes x and the second becomes z. The point is in formation units
		// and is scaled by DISTANCE_INTERVAL in CreateEntityAsync.
		return new Vector3(rowZ, 0f, x_delta);
	}

	/// <summary>
	/// Fills outPoints from the formation's LocationData, up to the shorter of the two lengths, and
	/// zeroes any remaining slots so stale points from an earlier call cannot leak through.
	/// </summary>
	public static void GetTroopPointList(FormationProperty property, ref Vector3[] outPoints)
	{
		int count = Mathf.Min(property.LocationData.Length, outPoints.Length);
		int i = 0;
		for (; i < count; ++i)
			outPoints[i] = GetTroopPoint((byte)property.LocationData[i]);
        if (i < outPoints.Length)
        {
            // For LocationData of length 3 and a 26-slot array, slots 3 to 25 are reset to
            // Vector3.zero.
            Array.Clear(outPoints, i, outPoints.Length - i);
        }
	}

	/// <summary>
	/// A null property or an out-of-range index yields the centre point instead of throwing.
	/// </summary>
	public static Vector3 GetTroopPoint(FormationProperty property, int index)
	{
		if (property == null)
			return Vector3.zero;

		if (index < 0 || index >= property.LocationData.Length)
			return Vector3.zero;

		return GetTroopPoint((byte)property.LocationData[index]);
	}

	// get nearest enemy direction from team, position (sub method of ListenScanFormation)
	public static Vector3 GetNearestEnemyDirection(TeamType _team, Vector3 _position)
	{
		// Falls back to Vector3.forward when no candidate exists, so callers always get a usable
		// direction.
		Unit unit = GetNearestEnemy(_team, _position);
		if(unit == null)
			return Vector3.forward;
		return Vector3.Normalize(unit.position - _position);
	}

	// get nearest enemy
	public static Unit GetNearestEnemy(TeamType _team, Vector3 _position)
	{
        // Searches the list of the team passed in, so callers pass the opposing team. Units not
        // yet woken, units with reserved death and Entity_Object units are skipped.
        float distanceMin = float.MaxValue;
        Unit unit = null;
        
        var list = TeamUnitList(_team);
        if (list == null)
            return null;

        for (int i = 0, len = list.Count; i < len; ++i)
        {
            var entity = list[i];

            if (entity.wasWakeUp == false || entity.reserveDeath != false || entity.property.UnitType == GameEntityMajorType.Entity_Object)
                continue;

            float distance = Vector3.Distance(_position, entity.position);
            if (distance < distanceMin)
            {
                distanceMin = distance;
                unit = entity;
            }
        }
		return unit;
	}

    /// <summary>
    /// Returns a spawn point for a card: the tapped position if one is fixed, otherwise a target's
    /// position plus the card offset. The target type comes from COUNT_PRESET.
    /// </summary>
    public static bool GetAutoCreationPosition(CardProperty _property, out Vector3 _position, SelectCardSystem _cardSystem = null)
    {
        // A non-zero fixed tap position overrides every other rule.
        if ((_cardSystem !=null) && (Vector3.zero != _cardSystem.fixedCardPosByTap))
        {
            _position = _cardSystem.fixedCardPosByTap;
            return true;
        }

        Unit my = GetPlayerUnit(true);
        // The ten-thousands part of COUNT_PRESET selects the target: 20345 gives 2, which is the
        // nearest enemy, and 1xxxx gives the player's own leader. Any other value leaves the
        // target null and the method returns false.
        int targetType = _property.COUNT_PRESET / 10000;
        Unit target = null;
        // The offset points toward the enemy side: +x for non-Dark players and -x for Dark, scaled
        // by the card's OFFSET.
        Vector3 offset = _property.OFFSET * (MyTeam != TeamType.Dark ? Vector3.right : Vector3.left);
        switch (targetType)
        {
            default: break;
            case 1:
                target = my;
                break;
            case 2:
                // The enemy list is Dark unless the player is Dark, in which case it is Light.
                List<Unit> list = UnitManager.TeamUnitList((MyTeam != TeamType.Dark) ? TeamType.Dark : TeamType.Light);
                if (list != null && list.Count > 0)
                {
                    float distanceMin = float.MaxValue;
                    for (int i = 0; i < list.Count; ++i)
                    {
                        Unit u = list[i];
                        // Dead enemies and object, support and unique-support types are never
                        // chosen.
                        if (u.IsDeath)
                            continue;

                        GameEntityMajorType type = u.property.UnitType;
                        if (type == GameEntityMajorType.Entity_Object ||
                            type == GameEntityMajorType.Entity_Support ||
                            type == GameEntityMajorType.Entity_UniqueSupport)
                            continue;

                        float distance = Vector3.Distance(my.position, u.position);
                        if (distance < distanceMin)
                        {
                            distanceMin = distance;
                            target = u;
                        }
                    }
                }
                break;
        }

        if (target != null)
        {
            _position = target.position + offset;
            return true;
        }

        // On failure the out position is zero and the caller must check the return value.
        _position = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Spawns a squad one member at a time around _center using the formation named by
    /// COUNT_PRESET, waiting TIME_INTERVAL between members unless packets are being replayed.
    /// </summary>
    static IEnumerator CreateEntityAsync(int world_id, CardProperty _property, int parentId, int entityId, int unitId, int teamType, Vector3 _center, float skillCoolTime, PktEntityCreateData createData)
    {
		FormationProperty _formation = GameBridge.GetFormation(_property.COUNT_PRESET);
		// Fixed at 26 slots. GetTroopPointList fills them from LocationData and zeroes the rest.
		Vector3[] _pointList = new Vector3[26];
		GetTroopPointList(_formation, ref _pointList);

        // The pivot shifts the whole pattern before scaling and rotation.
        Vector3 _pivot = new Vector3((float)_formation.OFFSET_X, 0f, (float)_formation.OFFSET_Z);

        // 유닛의 방향이 가져야할 orientation
        Quaternion _rotation = Quaternion.LookRotation(teamType != (int)(TeamType.Dark) ? Vector3.right : Vector3.left);

        // With SUMMON_PARENT_DIR set and the parent still registered, members face the parent's
        // forward instead of their team's default direction.
        if (UnitExtraSetting.CheckFlag(createData.extraSetting, UnitExtraSetting.flag.SUMMON_PARENT_DIR))
        {
            Unit parent = GetUnit(parentId);
            if (null != parent)
            {
                _rotation = Quaternion.LookRotation(parent.transform.forward);
            }            
        }

		// Members go from the last index to 0 and take ids entityId+i. For UNIT_COUNT 3 and
		// entityId 50 the order is 52, 51, 50, and only 52 is the head that plays the create
		// sound. With interval 2, point (1,0,-1) and pivot (0,0,1), the local offset before
		// rotation is (2,0,0).
		for (int i = (_property.UNIT_COUNT - 1); i >= 0; --i)
		{            
            // 0,0,0 기준으로 포메이션 간격 만큼 띄워주고, 남은 간격은 회전
            CreateGameEntity(parentId, entityId+i, unitId, teamType, _center + _rotation * (_formation.DISTANCE_INTERVAL * (_pointList[i] + _pivot)), skillCoolTime, createData,  (i == _property.UNIT_COUNT - 1)).transform.rotation = _rotation;

			// During packet-buffer processing all members are created in the same frame, so a
			// catch-up replay is not slowed by formation delays.
			if (PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferProcessing)
				yield return MainSystem.WaitSceneCoroutine(_formation.TIME_INTERVAL);
		}
    }

	/// <summary>
	/// Native creation callback. It unpacks the extra creation data and delegates to the managed
	/// overload, but only when the game is not a network game using local path finding.
	/// </summary>
	[MonoPInvokeCallback(typeof(CreateAiEntityDelegate))]
	public static void ListenCreateEntity(int WorldId, int parentId, int entityId, int teamType, int unitId, float x, float y, float z, float dir_x, float dir_y, float dir_z, long usn, float skillCoolTime, IntPtr createData)
	{
        // In a network game with local path finding, creation arrives through the server path
        // instead, so this native call is ignored.
        if (!Util.IsNetworkGame() || !Util.UseLocalPathFinding())
        {
            // The 20-byte block holds four 4-byte floats at offsets 0, 4, 8 and 12, then a 2-byte
            // short at 16 for the extra setting flags.
            byte[] list = Deserialize(createData, 20); //hp + maxHp + secondHp + maxSecondHp + extraSetting
            PktEntityCreateData data = new PktEntityCreateData();
            data.hp = System.BitConverter.ToSingle(list, 0);
            data.maxHP = System.BitConverter.ToSingle(list, 4);
            data.secondHP = System.BitConverter.ToSingle(list, 8);
            data.maxSecondHP = System.BitConverter.ToSingle(list, 12);
            data.extraSetting = System.BitConverter.ToInt16(list, 16);

            ListenCreateEntity(WorldId, parentId, entityId, teamType, unitId, x, y, z, dir_x, dir_y, dir_z, skillCoolTime, data);
        }
	}

	/// <summary>
	/// Creates the unit for unitId at a navigation-space position. Movable units are deferred or
	/// staggered unless a reconnect or replay is in progress; other units are placed at once with
	/// their facing and tower sight area.
	/// </summary>
	public static void ListenCreateEntity(int WorldId, int parentId, int entityId, int teamType, int unitId, float x, float y, float z, float dir_x, float dir_y, float dir_z, float skillCoolTime, PktEntityCreateData createData)
	{
        Game game = MainSystem.ui.current as Game;
        // Summons made by the player's own hero are recorded in the battle log.
        if (game != null && playerEntityID == parentId)
        {
            game.StoreBattleLog(unitId);
        }

        // unitId divided by 100 is the card id: unitId 123405 looks up card 1234.
        CardProperty property = GameBridge.GetCardProperty(unitId / 100);
        GameEntityMajorType type = (GameEntityMajorType)(int)property.TYPE;
        Vector3 pos = Vector3Extension.FromNav(x, y, z);
        Unit unit = null;

        // The staggered path runs only in live play: not during a reconnect game, packet-buffer
        // processing or unit-list sync, all of which need units to exist immediately.
        if (GameEntityMajorTypeExtension.IsMovableUnit(type) && !MainSystem.reConnectGame && PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferProcessing && !SyncUnitList)
        {
            // Leaders are never staggered; they appear at once facing their team's direction.
            if (type == GameEntityMajorType.Entity_Leader)
            {
                unit = CreateGameEntity(parentId, entityId, unitId, teamType, pos, skillCoolTime, createData);
                unit.transform.rotation = Quaternion.LookRotation(teamType != (int)(TeamType.Dark) ? Vector3.right : Vector3.left);
            }
            else
            {
                // The formation coroutine creates the units later, so unit stays null on this
                // path.
                MainSystem.RunSceneCoroutine(CreateEntityAsync(WorldId, property, parentId, entityId, unitId, teamType, pos, skillCoolTime, createData), null);
            }            
        }
        else
        {
            // Immediate creation marks the unit as head so its create sound plays.
            unit = CreateGameEntity(parentId, entityId, unitId, teamType, pos, skillCoolTime, createData, true);
            // Support units take the given direction; every other type faces +x for non-Dark teams
            // and -x for Dark.
            if (unit.UnitType != GameEntityMajorType.Entity_Support)
            {
                unit.transform.rotation = Quaternion.LookRotation(teamType != (int)(TeamType.Dark) ? Vector3.right : Vector3.left);
            }
            else
            {
                unit.transform.rotation = Quaternion.LookRotation(Vector3Extension.FromNav(dir_x, dir_y, dir_z));
            }
            
            // Target structures match a tower entry in the map by position (within 0.1) to set up
            // their no-summon sight area.
            if (GameEntityMajorTypeExtension.IsTargetStructure(type))
            {
                StaticUnit tower = unit as StaticUnit;
                // Map party data is indexed by team value minus one, so Dark and Light must map to
                // 1 and 2.
                MapInfo.PartyData data = MainSystem.level.map.Info.data[(int)unit.team - 1];

                for (int i = 0, len1 = data.towers.Length; i < len1; ++i)
                {
                    if (Vector3.Distance(data.towers[i], unit.position) < .1f)
                    {
                        tower.InitCantSummonArea(data.towers_data[i].sight_offset, data.towers_data[i].sight_size);
                        break;
                    }
                }
            }
        }

        // In a network game with local path finding, the player's own leader is also registered
        // with the local simulation, given AI mode flag 4 and reset to skill cast mode 0.
        if (type == GameEntityMajorType.Entity_Leader && Util.IsNetworkGame() && Util.UseLocalPathFinding() && entityId == playerEntityID)
        {
            GameBridge.CreateEntityWithEntityId(0, parentId, Util.GetEntityFlag(teamType, unitId), x, y, z, dir_x, dir_y, dir_z, unit.playerData.usn, entityId);
            GameBridge.SetAimodeFlag(0, entityId, 4, true);
            GameBridge.SkillCastMode(0, playerEntityID, 0);
        }
    }

    /// <summary>
    /// Replays a reconnect snapshot cached by ReconnectEntityListCore before the map was running.
    /// All three parts must be present, and they are cleared afterwards so the snapshot runs only
    /// once.
    /// </summary>
    public static void ProcessReconnectData()
    {
        if (cachedReconnectData != null && cachedReconnectEffectData != null && cachedReconnectBattleRecord != null)
        {
            ReconnectEntityList(0, cachedReconnectData, cachedReconnectEffectData, cachedReconnectBattleRecord);
            cachedReconnectData = null;
            cachedReconnectEffectData = null;
            cachedReconnectBattleRecord = null;
        }
    }

    /// <summary>
    /// Applies one non-leader snapshot entry: moves an existing unit or creates a missing one, then
    /// copies HP and records towers and nexus presence for the caller's score and broken-tower
    /// pass.
    /// </summary>
    public static void ProcessReconnectUnit(int WorldId, PktReconnectData unitdata, List<Unit> backup, ref bool DarkNexusDestroy, ref bool LightNexusDestroy, ref List<Vector3> DarkTowers, ref List<Vector3> LightTower)
    {
        Vector3 unitPos = Vector3Extension.FromNav(unitdata.posX, unitdata.posY, unitdata.posZ);
        Unit unit = GetUnit(unitdata.entityId);

        // An existing unit is stopped, moved to the reported position and turned to the reported
        // direction, and its target line is cleared.
        if (unit != null)
        {
            // Taking the unit out of backup marks it as confirmed by the server, so the caller's
            // cleanup does not force its death.
            backup.Remove(unit);
            unit.PlayAction(Parameter.wait, 0, false);
            unit.SetMoveDirection(Vector3.zero, false, true);
            unit.SetPosition(unitPos);
            unit.SetMoveDirection(Vector3Extension.FromNav(default(Vector3), unitdata.dirX, unitdata.dirY, unitdata.dirZ), !unit.fixedForward, true);
            unit.LinkTargetLine(-1, null);
        }
        else
        {
            // 유닛 생성
            PktEntityCreateData data = new PktEntityCreateData();
            data.hp = unitdata.Hp;
            data.maxHP = unitdata.maxHP;
            data.secondHP = unitdata.secondHP;
            data.maxSecondHP = unitdata.maxSecondHP;
            // Creation goes through ListenCreateEntity, which builds immediately here because
            // SyncUnitList is set. The unit is then re-read from the registry.
            ListenCreateEntity(WorldId, unitdata.ownerId, unitdata.entityId, unitdata.team, unitdata.entityFlag
                , unitdata.posX, unitdata.posY, unitdata.posZ
                , unitdata.dirX, unitdata.dirY, unitdata.dirZ
                , unitdata.skillCoolTime, data);
            unit = GetUnit(unitdata.entityId);
        }

        // If creation did not register a unit, nothing else is applied.
        if (unit == null)
            return;

        // HP values are copied onto the property even for new units, overriding whatever creation
        // set.
        unit.property.MaxHp = unitdata.maxHP;
        unit.property.Hp = unitdata.Hp;
        unit.property.MaxSecondHp = unitdata.maxSecondHP;
        unit.property.SecondHp = unitdata.secondHP;

        // Also cleared in UpdateGameEntityHp, so cached lifetime damage never carries across a
        // reconnect.
        unit.cachedLifeTimeDamage = 0f;

        // Surviving towers are collected per team. The caller subtracts them from the map's tower
        // count to get scores and broken towers.
        if (unit.property.UnitType == GameEntityMajorType.Entity_Tower)
        {
            if (unitdata.team == (int)TeamType.Dark)
                DarkTowers.Add(unit.position);
            if (unitdata.team == (int)TeamType.Light)
                LightTower.Add(unit.position);

            SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
            if (mode != null && mode.minimapHandler != null)
                mode.minimapHandler.OnAttack(unit.EntityID, false);
        }
        // Seeing a nexus in the snapshot means it still stands, so that team's destroyed flag is
        // cleared.
        if (unit.property.UnitType == GameEntityMajorType.Entity_Nexus)
        {
            if (unitdata.team == (int)TeamType.Dark)
                DarkNexusDestroy = false;
            if (unitdata.team == (int)TeamType.Light)
                LightNexusDestroy = false;
        }

        if (unit.HUD != null)
            unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Restore);


        // Units not yet woken are woken now, and WakeupEntity also kills them if they are in
        // alreadyDeadList.
        if (!unit.wasWakeUp)
            WakeupEntity(unit);
        // The direction is set again because WakeupEntity can change the move state.
        unit.SetMoveDirection(Vector3Extension.FromNav(default(Vector3), unitdata.dirX, unitdata.dirY, unitdata.dirZ), !unit.fixedForward, true);
    }

    /// <summary>
    /// Applies one leader snapshot entry. A positive HP revives or repositions the leader.
    /// Otherwise the leader is fetched, or created, and put into a silent death.
    /// </summary>
    public static void ProcessReconnectLeader(int WorldId, PktReconnectData unitdata)
    {
        Vector3 unitPos = Vector3Extension.FromNav(unitdata.posX, unitdata.posY, unitdata.posZ);
        Unit unit = null;
        int entityId = unitdata.entityId;

        // Leaders with HP above 0 must end up alive, registered and at the reported position.
        if (unitdata.Hp > 0f)
        {
            unit = GetUnit(entityId);
            if (unit == null)
            {
                // A leader missing from the registry may be parked in the revive queue; it is
                // taken out of the queue here.
                unit = FindReviveHeroUnit(entityId, true);

                if (unit == null)
                {
                    // 유닛 생성
                    PktEntityCreateData data = new PktEntityCreateData();
                    data.hp = unitdata.Hp;
                    data.maxHP = unitdata.maxHP;
                    data.secondHP = unitdata.secondHP;
                    data.maxSecondHP = unitdata.maxSecondHP;
                    ListenCreateEntity(WorldId, unitdata.ownerId, entityId, unitdata.team, unitdata.entityFlag
                        , unitdata.posX, unitdata.posY, unitdata.posZ
                        , unitdata.dirX, unitdata.dirY, unitdata.dirZ
                        , unitdata.skillCoolTime, data);
                    unit = GetUnit(entityId);
                }
                else
                {
                    // Coroutines and death flags are cleared and the object deactivated before
                    // ProcessRevive re-registers and reactivates it, so no death sequence resumes
                    // mid-revive.
                    unit.StopAllCoroutines();
                    SWCoroutineManager.StopAllSWCoroutines(unit);
                    unit.gameObject.SetActive(false);
                    unit.reserveDeath = false;
                    unit.deathSequence = false;

                    ProcessRevive(unit, entityId);
                    WakeupEntity(unit);
                }
            }
            else if (unit.reserveDeath)
            {
                // A leader still registered but marked for death is cancelled out of its death the
                // same way.
                unit.StopAllCoroutines();
                SWCoroutineManager.StopAllSWCoroutines(unit);
                unit.gameObject.SetActive(false);
                unit.reserveDeath = false;
                unit.deathSequence = false;

                var game = MainSystem.ui.Get<SingleModeGame>();
                // Card, skill and leadership UI exists only for the player's own leader or in
                // replays. Observers skip the card button, but all three still reset skill and
                // buff UI.
                if (game is Replay || entityId == playerEntityID)
                {
                    if (!MainSystem.IsObserver)
                    {
                        game.GetSelectCardSystem(entityId).EnableCardButton(false);
                    }
                    game.GetSkillControlSystem(entityId).DroppedPrimarySkill();
                    game.GetLeadershipSystem(entityId).Stop_LimitTimeBuff();
                }

                ProcessRevive(unit, entityId);
                WakeupEntity(unit);
            }
            else
            {
                // A leader that is alive on both sides is only stopped, moved and re-aimed.
                unit.PlayAction(Parameter.wait, 0, false);
                unit.SetMoveDirection(Vector3.zero, false, true);
                unit.SetPosition(unitPos);
                unit.SetMoveDirection(Vector3Extension.FromNav(default(Vector3), unitdata.dirX, unitdata.dirY, unitdata.dirZ), !unit.fixedForward, true);
                unit.LinkTargetLine(-1, null);
            }

            // All revive and death flags are cleared and HP copied for every living-leader path.
            unit.reserveDeathBonus = 0;
            unit.reserveDeath = false;
            unit.deathSequence = false;
            unit.reserveRevive = false;
            unit.SetPosition(unitPos);
            unit.property.MaxHp = unitdata.maxHP;
            unit.property.Hp = unitdata.Hp;
            unit.property.MaxSecondHp = unitdata.maxSecondHP;
            unit.property.SecondHp = unitdata.secondHP;

            unit.cachedLifeTimeDamage = 0f;

            if (unit.HUD != null)
                unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Restore);

            unit.SetMoveDirection(Vector3Extension.FromNav(default(Vector3), unitdata.dirX, unitdata.dirY, unitdata.dirZ), !unit.fixedForward, true);
        }
        else
        {
            // A leader with HP 0 or less must end up dead. It is fetched from the registry, the
            // revive queue or, as a last resort, created.
            unit = GetUnit(entityId);

            // if unit was revived, the unit is registered to revive queue
            if (unit == null)
            {
                unit = FindReviveHeroUnit(entityId, true);

                if (unit != null)
                {
                    // A leader pulled from the revive queue is registered again so the death
                    // handling below can act on a registered unit.
                    Add(unit.EntityID, unit);
                }
            }

            if (unit == null)
            {
                PktEntityCreateData cData = new PktEntityCreateData();
                cData.hp = unitdata.Hp;
                cData.maxHP = unitdata.maxHP;
                cData.secondHP = unitdata.secondHP;
                cData.maxSecondHP = unitdata.maxSecondHP;
                ListenCreateEntity(WorldId, unitdata.ownerId, entityId, unitdata.team, unitdata.entityFlag
                                        , unitdata.posX, unitdata.posY, unitdata.posZ
                                        , unitdata.dirX, unitdata.dirY, unitdata.dirZ
                                        , unitdata.skillCoolTime, cData);
                unit = GetUnit(entityId);
            }

            // 파괴 모션이 주어진 코드 상에서는 아래의 부분을 넣지 않을 경우 pvp 시뮬레이션 시 특정 특정 리더 button의 controll 관련 이슈가 발생 
            if (unit != null)
            {
                // The death is applied silently: position set, death reserved, coroutines stopped,
                // object hidden, then OnDeath with its second argument true.
                unit.reserveDeathBonus = 0;
                unit.PlayAction(Parameter.wait, 0, false);
                unit.SetMoveDirection(Vector3.zero, false, true);
                unit.SetPosition(unitPos);
                if (!unit.reserveDeath)
                    unit.reserveDeath = true;

                unit.StopAllCoroutines();
                SWCoroutineManager.StopAllSWCoroutines(unit);
                unit.gameObject.SetActive(false);
                unit.OnDeath(0, true);

                unit.reserveRevive = false;
            }
        }
    }

    // 리커넥트 처리부
    public static void ReconnectEntityList(int WorldId, List<PktReconnectData> entityList,
                                           List<PktReconnectDataUpdateEntity> reconnectEffect,
                                           List<PktLeaderReconnectInfo> battleRecord)
    {
        // Wraps the core so an exception still ends the unit-list sync, closes the packet buffer
        // and fades the screen in. The core's cached-snapshot early return is not affected.
        try
        {
            ReconnectEntityListCore(WorldId, entityList, reconnectEffect, battleRecord);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);

            // Cleanup only runs if the core got as far as setting SyncUnitList.
            if (SyncUnitList)
            {
                SyncUnitList = false;
                PacketBuffer.StreamClear();
                PacketBuffer.CloseBuffer();
                Loading.FadeOutTransition(1.0f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Rebuilds client state from a reconnect snapshot. It collects current non-leaders as a
    /// backup, applies every server entry, and kills backups the server did not mention. It then
    /// recomputes tower scores and replays abilities, statuses and speeds, and closes the packet
    /// buffer.
    /// </summary>
    private static void ReconnectEntityListCore(int WorldId, List<PktReconnectData> entityList,
                                           List<PktReconnectDataUpdateEntity> reconnectEffect,
                                           List<PktLeaderReconnectInfo> battleRecord)
    {
        var game = MainSystem.ui.Get<Game>();
        // Without a Game scene nothing is done, not even caching.
        if (game == null) return;
        var mainScene = game;

        // 현재 재접속을 처리 중
        MainSystem.isCurrentProcessReconnect = true;

        // 맵 로드가 끝나지 않았다면?
        if (MainSystem.level == null || MainSystem.level.map == null || MainSystem.level.map.IsRunning == false)
        {
            // Before the map runs, the snapshot is only cached for ProcessReconnectData;
            // isCurrentProcessReconnect stays true.
            cachedReconnectData = entityList;
            cachedReconnectEffectData = reconnectEffect;
            cachedReconnectBattleRecord = battleRecord;
            return;
        }

        // Buffered packets start being consumed immediately. Other code checks
        // PacketBufferProcessing to skip delays and apply damage directly.
        if (PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferClose)
        {
            PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
            PacketBuffer.UpdateConsume(TimerManager.deltaTime);
        }

        // From here on, ListenCreateEntity creates movable units at once instead of through
        // formation coroutines.
        SyncUnitList = true;

        // Stops pending scene coroutines, including unfinished formation spawns, before the
        // snapshot takes over.
        MainSystem.KillAllSceneCoroutines();
        Projectile.KillAllCreatedInstance();

        Debug.LogWarning("ReconnectEntityList Start");

        // Both nexus flags start as destroyed; ProcessReconnectUnit clears a flag when the server
        // reports that nexus.
        bool DarkNexusDestroy = true;
        bool LightNexusDestroy = true;
        List<Vector3> DarkTowers = new List<Vector3>();
        List<Vector3> LightTower = new List<Vector3>();

        //백업용 unit 리스트
        List<Unit> unitList_backup = new List<Unit>();

        // Every non-leader is a candidate for removal. Leaders are handled by
        // ProcessReconnectLeader and are never force-killed here.
        for (int i = 0; i < objectDict.Count; ++i)
        {
            Unit unit = objectDict.GetAt(i);

            if (unit.UnitType != GameEntityMajorType.Entity_Leader)
            {
                unitList_backup.Add(unit);
            }

            // Pending hits are resolved before the snapshot overwrites HP.
            unit.OnHitImmediateAll();

            //AI 유닛 카드에 부여중이던 인디케이터 회수
            if (unit.abilityStackIndicator != null)
            {
                unit.abilityStackIndicator.ClearStack();
                // Indicators go back to the pool keyed by Mass minus one, floored at 0: Mass 0 and
                // 1 both use key 0, and Mass 3 uses key 2.
                Unit.abilityStackIndicatorPool.Add(Math.Max(0, unit.property.Mass - 1), unit.abilityStackIndicator);
            }
            unit.abilityStackIndicator = null;
        }
        
        //리더 인디케이터 회수
        for (int i = 0; i < deadedHeroDict.Count; i++)
        {
            // Dead leaders are not in objectDict, so their indicators are returned separately.
            Unit unit = deadedHeroDict.GetAt(i);

            if (unit != null)
            {
                if (unit.abilityStackIndicator != null)
                {
                    unit.abilityStackIndicator.ClearStack();
                    Unit.abilityStackIndicatorPool.Add(Math.Max(0, unit.property.Mass - 1), unit.abilityStackIndicator);
                }
                unit.abilityStackIndicator = null;
            }
        }

        // Entries with a usn are leaders and the rest are other units. Each entry has its own try
        // so one failure does not abort the rest of the snapshot.
        for (int i = 0; i < entityList.Count; i++)
        {
            PktReconnectData member = entityList[i];
            // For leaders, ownerId is replaced with the local player's slot index looked up by usn
            // instead of the value sent.
            if (member.usn != 0)
            {
                // USN에 의한 entity Id 을 믿지 못하게 됨.                
                var playerData = GetPlayerData(member.usn);
                if (playerData != null)
                {
                    member.ownerId = playerData.slotIndex;
                }
            }

            // try-catch 한 줄씩을 묶어서 하나의 역할 수행하도록 하기
            try
            {
                if (member.usn == 0)
                {
                    ProcessReconnectUnit(WorldId, member, unitList_backup, ref DarkNexusDestroy, ref LightNexusDestroy, ref DarkTowers, ref LightTower);
                }
                else
                {
                    // 리더
                    ProcessReconnectLeader(WorldId, member);
                }
            }
            catch(System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        // 리커넥트 되는 시점에서 서버에서 관리하는 id가 클라에서 없다면 특이한 상태 (파괴되었으나 어떠한 이유로 자폭은 처리되지 않음) 일테니 파괴처리를 진행 한다
        for (int i = 0; i < unitList_backup.Count; ++i)
        {
            // Backups the server did not report are force-killed, except supports still in a skill
            // state, structures whose death alert is in progress, and Unknown-type units in
            // no-leader modes.
            if (GameEntityMajorTypeExtension.IsSupport(unitList_backup[i].UnitType)
                && unitList_backup[i].actor != null
                && unitList_backup[i].actor.curFSM is SkillState)
            {
                continue;
            }

            if (unitList_backup[i].UnitType.IsTargetStructure()
                && mainScene.ingameInfo != null && mainScene.ingameInfo.alert.death.IsDeathInProgress(unitList_backup[i]) == true)
            {
                continue;
            }

            // 돌격 모드의 높을 소환되는 리더 카드 예외처리
            if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) && unitList_backup[i].UnitType == GameEntityMajorType.Entity_Unknown)
            {
                continue;
            }

            unitList_backup[i].ForcedDeath(true);
        }

        unitList_backup.Clear();


        // Each side's score is the number of opposing map towers whose card type is Entity_Tower
        // minus the ones still reported standing. A destroyed nexus sets the score to 4.
        if (mainScene.ingameInfo != null)
        {
            int numRemainTower = 0;

            //Dark towers
            MapInfo.PartyData data = MainSystem.level.map.Info.data[0];
            for (int i = 0, len = data.towers_data.Length; i < len; ++i)
            {
                CardProperty code = GameBridge.GetCardProperty(data.towers_data[i].unit_id / 100);
                if (code != null && code.TYPE == (int)GameEntityMajorType.Entity_Tower)
                {
                    ++numRemainTower;
                }
            }
            // With three Dark tower entries of tower type and one surviving Dark tower, the Light
            // side scores 2.
            mainScene.ingameInfo.mTowerScore_LightSide = numRemainTower - DarkTowers.Count;
            if (DarkNexusDestroy == true)
            {
                mainScene.ingameInfo.mTowerScore_LightSide = 4;
            }

            numRemainTower = 0;
            //Light towers
            data = MainSystem.level.map.Info.data[1];
            for (int i = 0, len = data.towers_data.Length; i < len; ++i)
            {
                CardProperty code = GameBridge.GetCardProperty(data.towers_data[i].unit_id / 100);
                if (code != null && code.TYPE == (int)GameEntityMajorType.Entity_Tower)
                {
                    ++numRemainTower;
                }
            }
            mainScene.ingameInfo.mTowerScore_DarkSide = numRemainTower - LightTower.Count;
            if (LightNexusDestroy == true)
            {
                mainScene.ingameInfo.mTowerScore_DarkSide = 4;
            }
        }

        // 리커넥트 스테이터스 & 이펙트
        for (int i = 0; i < reconnectEffect.Count; i++)
        {
            // First pass over effect entries: resets stamina colours, target lines and idle
            // motion, replays an in-progress skill, then rebuilds abilities.
            int entityId = reconnectEffect[i].entityId;
            Unit unit = GetUnit(entityId);

            //abilityStamina clear
            if (unit != null && unit.HUD != null && unit.HUD.abilityStamina != null)
            {
                // Stamina is cleared and recoloured from the unit's hold, charge and count skills,
                // the same way CreateGameEntity colours it.
                unit.HUD.abilityStamina.clear();

                foreach (var item in unit.skillInfos.Values)
                {
                    if (item.SubType == (int)SkillSubType.HOLD1 ||
                        item.SubType == (int)SkillSubType.SKILL_CHARGE ||
                        item.SubType == (int)SkillSubType.SKILL_COUNT)
                    {
                        unit.HUD.abilityStamina.updateColor((SkillSubType)item.SubType);
                    }
                }
            }

            if (unit != null)
            {
                // The player's target line is restored. A negative target also clears the
                // AttackToTarget duplicate filter.
                if (entityId == playerEntityID)
                {
                    unit.selectTarget = reconnectEffect[i].skillTargetId;
                    unit.LinkTargetLine(reconnectEffect[i].skillTargetId, "UI/Lazer_Hero.prefab");
                    if (reconnectEffect[i].skillTargetId < 0)
                    {
                        ClearEntityTarget();
                    }
                }
                else if (unit.UnitType.IsStructure())
                {
                    // Structures get their target back, but only types that render a target line
                    // draw the laser.
                    unit.selectTarget = reconnectEffect[i].skillTargetId;
                    if (unit.UnitType.IsRenderTargetLine())
                    {
                        unit.LinkTargetLine(reconnectEffect[i].skillTargetId, "UI/Lazer.prefab");
                    }
                }

                // Leaders in the wait state refresh their idle motion after the snapshot moved
                // them.
                if (unit.IsLeader)
                {
                    WaitState wait = unit.actor.curFSM as WaitState;
                    if (wait != null)
                    {
                        wait.UpdateMotion(0);
                    }
                }
            }

            // 스킬사용중 리커넥트
            if (reconnectEffect[i].skillId > 0)
            {
                // A positive skill id means the unit was mid-skill, so its animation is replayed
                // through UpdatePlayAnimation.
                UpdatePlayAnimation(entityId, reconnectEffect[i].skillId,
                    reconnectEffect[i].skillInstanceId,
                    reconnectEffect[i].skillTargetId, 0);
            }

            //기존 이펙트 정보 모두 clear
            while (unit != null && unit.abilityContainer.Count > 0)
            {
                // Removal goes through UpdateGameEntityAbility with flag 0. If the container did
                // not shrink, the first entry is removed and killed directly, so this loop cannot
                // spin forever.
                var currentCount = unit.abilityContainer.Count;
                UpdateGameEntityAbility(entityId, -1, unit.abilityContainer.GetKeyAt(0), unit.abilityContainer.GetAt(0).GROUP_ID, 0, 0f);
                if (unit.abilityContainer.Count >= currentCount)
                {
                    IAbility ability = unit.abilityContainer.GetAt(0);
                    unit.abilityContainer.RemoveAt(0);
                    if (ability != null)
                        ability.Kill();
                }
            }

            // At most 10 ability slots are read, and the first -1 ends the list.
            for (int j = 0; j < 10; j++)
            {
                if (reconnectEffect[i].ability_list[j] == -1)
                {
                    break; //이펙트왕창리스트중 해당 칸이 -1이면(이펙트 없으면) break;
                }

                //능력 리커넥트
                int abnormalId = reconnectEffect[i].ability_list[j];
                float remainSec = reconnectEffect[i].ability_remain_time_list[j];
                // The ability type is the id divided by 100: an ability id of 30512 is applied as
                // type 305 within group 30512.
                UpdateGameEntityAbility(entityId, reconnectEffect[i].ability_caster_list[j], abnormalId / 100, abnormalId, 1, remainSec);

                //리더쉽 리커넥트  
                if (abnormalId / 100 / 100 == 3)
                {
                    // Ids whose ten-thousands value is 3, such as 30512 where 30512 / 100 / 100 is
                    // 3, also replay the leadership UI.
                    AbilityProperty property = GameBridge.GetAbility(abnormalId);
                    if (property != null)
                    {
                        // All three values are even, and UpdateLeadershipAbility treats an even
                        // flag as active, so each replay turns the effect on.
                        int analyzeType = 4;
                        if (AbilityTriggerTypeExtension.IsEventType((AbilityTriggerType)property.CONDITION_TYPE.Value))
                        {
                            analyzeType = 0; // 스택 쌓고, 실제 이펙트 표시용
                        }
                        else if (AbilityTriggerTypeExtension.IsSignalType((AbilityTriggerType)property.CONDITION_TYPE.Value))
                        {
                            analyzeType = 2; // 이펙트표시만
                        }
                        UpdateLeadershipAbility(reconnectEffect[i].ability_caster_list[j], abnormalId / 100, abnormalId, analyzeType, remainSec);
                    }
                }
            }
        }

        // Statuses are rebuilt in a second pass, after every unit's abilities, using the same
        // remove-until-empty guard as abilities.
        for (int i = 0; i < reconnectEffect.Count; i++)
        {
            int entityId = reconnectEffect[i].entityId;
            Unit unit = GetUnit(entityId);

            if (unit != null)
            {
                // If UpdateGameEntityStatus with flag 0 does not shrink the list, the head is
                // removed directly so the loop ends.
                while (unit.statusList.size > 0)
                {
                    var currentValue = unit.statusList.size;
                    UpdateGameEntityStatus(entityId, unit.statusList[0], 0);
                    if (unit.statusList.size >= currentValue)
                    {
                        unit.statusList.RemoveAt(0);
                    }
                }
            }

            // Like abilities, at most 10 status slots are read, and -1 terminates the list.
            for (int j = 0; j < 10; j++)
            {
                if (reconnectEffect[i].status_list[j] == -1)
                {
                    break;
                }

                int statusId = reconnectEffect[i].status_list[j];
                UpdateGameEntityStatus(entityId, statusId, 1);

                if (statusId == 17) // shield
                {
                    Unit target = GetUnit(entityId);
                    if (target != null)
                    {
                        target.PlayAction(Parameter.entry, 0, false);
                    }
                }
            }

            if (unit != null)
            {
                // The server sends speed as a bonus over 1: moveSpeed 0.2 makes walk and dash play
                // at 1.2.
                unit.actor.SetActionSpeed(Parameter.walk, 1f + reconnectEffect[i].moveSpeed);
                unit.actor.SetActionSpeed(Parameter.dash, 1f + reconnectEffect[i].moveSpeed);

                // 걷기 모션중일때는 걷기 애니메이션 속도 바로 변경하여 주기~
                if (unit.actor.curFSM is WalkState || unit.actor.curFSM is DashState)
                {
                    if (unit.actor.currentAnimationState != null)
                    {
                        unit.actor.currentAnimationState.speed = 1f + reconnectEffect[i].moveSpeed;
                    }
                }
            }
        }

        // Attack speed is applied in its own pass, with the same 1 + bonus rule as move speed, and
        // the current animation is updated if the unit is attacking.
        for (int i = 0; i < reconnectEffect.Count; i++)
        {
            int entityId = reconnectEffect[i].entityId;
            Unit unit = GetUnit(entityId);

            //공격속도
            if (unit != null)
            {
                unit.actor.SetActionSpeed(Parameter.attack, 1f + reconnectEffect[i].attackSpeed);
                if (unit.actor.curFSM is AttackState)
                {
                    if (unit.actor.currentAnimationState != null)
                    {
                        unit.actor.currentAnimationState.speed = 1f + reconnectEffect[i].attackSpeed;
                    }
                }                
            }
        }

        // The stored reconnect request is dropped once a reconnect game has been rebuilt.
        if(MainSystem.reConnectGame)
        {
            MainSystem.reconnect = null;
        }


        //화면 서서히 페이드 인. 로딩, 인게임 UI 렌더 끝난 이벤트 소멸
        Loading.FadeOutTransition(1.0f, 0.5f);

        // Ends the sync window, so later creations use the normal staggered path again.
        SyncUnitList = false;

        // The packet buffer is emptied and closed only after every entry has been applied, so
        // nothing buffered is replayed twice.
        PacketBuffer.StreamClear();
        PacketBuffer.CloseBuffer();

        Debug.LogWarning("UnitManager::ReconnectEntityList::ResetReconnect");

        // 돌아와야하는 타워의 복구 및 산탄효과
        SetBrokenTower(DarkTowers, LightTower);
        // Towers missing from the snapshot become broken markers, and a dead player gets its death
        // camera effect back.
        ForceDeathEffect();
        
        // In a network game with local path finding, the local simulation is told that no entity
        // is in combat.
        if(Util.IsNetworkGame() && Util.UseLocalPathFinding()) {
            GameBridge.DontCombatAllEntity();
        }

        // The processing time is measured from cachedReconnectStartTime, which this method does
        // not set.
        float process_time = Time.realtimeSinceStartup - cachedReconnectStartTime;
        game.UpdatePlayerData(battleRecord, process_time);

        if (game.minimapHandler != null)
            game.minimapHandler.CorrectTeamColor();

        game.ingameInfo.InitTowerAlert();

        // Team colours are corrected on the minimap first, then on every unit HUD.
        CorrectTeamColor();
    }


    /// <summary>
    /// Map party data is indexed by team minus one. Each side's standing towers are compared
    /// against that side's map towers.
    /// </summary>
    public static void SetBrokenTower( List<Vector3> curDarkTower,  List<Vector3> curLightTower)
    {
        MapInfo.TowerData[] lightTowerDatas = MainSystem.level.map.Info.data[(int)TeamType.Light-1].towers_data;
        MapInfo.TowerData[] darkTowerDatas = MainSystem.level.map.Info.data[(int)TeamType.Dark-1].towers_data;
        var lightPos = MainSystem.level.map.Info.data[(int)TeamType.Light-1].towers;
        var darkPos = MainSystem.level.map.Info.data[(int)TeamType.Dark-1].towers;

        SetBrokenTowerProc(curDarkTower, darkPos, darkTowerDatas);
        SetBrokenTowerProc(curLightTower, lightPos, lightTowerDatas);
    }

    /// <summary>
    /// Adds a minimap broken-tower marker for every map tower position missing from the standing
    /// list whose card type is Entity_Tower. towerPos and TowerDatas are read as parallel arrays.
    /// </summary>
    public static void SetBrokenTowerProc( List<Vector3> curTowerPos,  Vector3[] towerPos,  MapInfo.TowerData[] TowerDatas)
    {
        var Mode = MainSystem.ui.current as SingleModeGame;
        if (Mode == null)
            return;

        // Equal counts are taken to mean nothing is broken, so no per-position check runs.
        if (towerPos.Length == curTowerPos.Count)
            return;

        for (int i = 0; i < towerPos.Length; i++)
        {
            bool isContain = false;
            for(int j = 0; j < curTowerPos.Count; j++)
            {
                // Unity's Vector3 == compares within a small tolerance, so positions read back
                // from navigation space still match map positions.
                if(towerPos[i] == curTowerPos[j])
                {
                    isContain = true;
                    break;
                }
            }

            // 네비게이션 정보를 얻어와서 방벽타워인지 검토
            CardProperty code = GameBridge.GetCardProperty(TowerDatas[i].unit_id / 100);

            if(!isContain && code != null && code.TYPE == (int)GameEntityMajorType.Entity_Tower
                && Mode.minimapHandler != null)
            {
                Mode.minimapHandler.AddBrokenTower(towerPos[i], TowerDatas[i].unit_id, (TeamType)(int)code.FACTION);
            }
        }
    }

    // login pkt 처리
    public static void CreateLevelResources(List<PktLevelResourceData> resourceData)
    {
        // Creates the level's initial units from the login packet, at full HP and with no parent
        // (-1) and no direction.
        for (int i = 0, len = resourceData.Count; i < len; ++i)
        {
            PktLevelResourceData member = resourceData[i];
            PktEntityCreateData cData = new PktEntityCreateData();
            cData.hp = member.maxHP;
            cData.maxHP = member.maxHP;
            cData.secondHP = member.maxSecondHP;
            cData.maxSecondHP = member.maxSecondHP;
            ListenCreateEntity(0, -1, /* login pkt에 원인 정보 없음 */
                member.startEntityId,
                member.team,
                member.entityUnitId,
                member.pos_x, member.pos_y, member.pos_z,
                0, 0, 0,
                member.skillCoolTime, cData);
        }
    }

    /// <summary>
    /// Copies length bytes from native memory into a new array. Per Marshal.Copy, offset is the
    /// start index in the destination array.
    /// </summary>
    public static byte[] Deserialize(IntPtr data, int length, int offset = 0)
    {
        byte[] out_data = new byte[length];
        System.Runtime.InteropServices.Marshal.Copy(data, out_data, offset, length);
        return out_data;
    }


    /// <summary>
    /// Native update callback. The payload length comes from EntityUpdateSize for this world and
    /// update state, and the data is marked as not coming from the server.
    /// </summary>
    [MonoPInvokeCallback(typeof(UpdateAiEntityDelegate))]
    public static void ListenUpdateEntity(int WorldId, int EntityId, int UpdatState, IntPtr data, long usn)
    {
        int length = EntityUpdateSize.GetDataLength(WorldId, UpdatState);
        ListenUpdateEntityImpl(WorldId, EntityId, UpdatState, Deserialize(data, length, 0), length, false);
    }
    /// <summary>
    /// Server updates are applied only while the PvP client is connecting or a Replay scene is
    /// current.
    /// </summary>
    public static void ListenUpdateEntity(int WorldId, int EntityId, int UpdatState, Nettention.Proud.ByteArray buf)
    {
        if (MainSystem.pvpClient.IsConnecting || (MainSystem.ui.current as Replay) != null)
        {
            ListenUpdateEntityImpl(WorldId, EntityId, UpdatState, buf.data, buf.Count, true);
        }
    }

    /// <summary>
    /// Routes one entity update to the active state updator. In a network game with local path
    /// finding, server updates always pass, but local ones pass only for playable entities and only
    /// for states 2, 4, 5 and 17.
    /// </summary>
    public static void ListenUpdateEntityImpl(int WorldId, int EntityId, int UpdatState, byte[] buf, int dataSize, bool bFromServer)
    {
        // Without a loaded map or a chosen updator, every update is discarded.
        if(MainSystem.level == null || MainSystem.level.map == null || unitStateUpdator == null) {
            return;
        }

        if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
        {
            // server -> client
            if (bFromServer)
            {
                // Server updates are authoritative and pass through unfiltered.
                unitStateUpdator.UpdateEntityState(EntityId, UpdatState, buf, dataSize, bFromServer);
            }
            // client -> server
            else 
            {
				// Local updates for units that are not playable are not forwarded at all.
				if (isPlayableEntity(EntityId) == false)
					return;

                switch (UpdatState)
                {
                    // jump
                    case 2:
                        {
                            // State 2 is forwarded only when the first int of the payload is 0 and
                            // the unit is not already in JumpState.
                            if (System.BitConverter.ToInt32(buf, 0) == 0)
                            {
                                Unit unit = GetUnit(EntityId);
                                if ((unit.actor == null) || (unit.actor.curFSM is JumpState) == false)
                                {
                                    unitStateUpdator.UpdateEntityState(EntityId, UpdatState, buf, dataSize, bFromServer);
                                }
                            }
                        }
                        break;

                    // dash, move
                    case 4:
                    case 5:
                        {
                            // Move and dash need the unit to still be registered.
                            if(GetUnit(EntityId) != null)
                            {
                                unitStateUpdator.UpdateEntityState(EntityId, UpdatState, buf, dataSize, bFromServer);
                            }
                        }
                        break;

                    // custom ability
                    case 17:
                        {
                            // State 17 is forwarded only while the unit is in a move ability.
                            Unit unit = GetUnit(EntityId);
                            if (unit != null && unit.isCurrentMoveAbility)
                            {
                                unitStateUpdator.UpdateEntityState(EntityId, UpdatState, buf, dataSize, bFromServer);
                            }
                        }
                        break;
	                
                    default:
                        break;
                }
            }
        }
        else
        {
				// Without local path finding, every update goes to the updator regardless of its
				// source.
				unitStateUpdator.UpdateEntityState(EntityId, UpdatState, buf, dataSize, bFromServer);
        }
    }


    // delete an entity created by UMF

    [MonoPInvokeCallback(typeof(DestroyAiEntityDelegate))]
    public static void ListenDestroyEntity(int WorldId, int EntityId)
    {
        // not used.
    }

    /// <summary>
    /// Forwards the winner to the in-game result UI, doing nothing outside a SingleModeGame.
    /// </summary>
    public static void SetWinner(TeamType winner)
    {
        SingleModeGame mainScene = MainSystem.ui.Get<SingleModeGame>();
        if (mainScene == null)
            return;

        mainScene.ingameResult.SetWinner(winner);
    }

    /// <summary>
    /// Puts every registered unit into Action_Idle through UpdateGameEntityAction, except units
    /// casting a DETECTOR skill, whose sequence is left to finish.
    /// </summary>
    public static void SetIdleAllUnit()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            if(objectDict.ContainsKey(objectDict.GetKeyAt(i)))
            {
                Unit unit = objectDict.GetAt(i);

                // The as-cast yields null for units not in SkillState, which the first test sends
                // to idle.
                if ((unit.actor.curFSM as SkillState) == null || (unit.actor.curFSM as SkillState).skillSubType != (int)SkillSubType.DETECTOR)
                {
                    UpdateGameEntityAction(unit.EntityID, EntityActionStateType.Action_Idle);
                }
            }
        }
    }
    /// <summary>
    /// Restarts the looping sound of each unit's current animation; units without actor, sound
    /// controller or state are skipped.
    /// </summary>
    public static void PlayLoopSoundAllUnit()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);
            if (unit != null && unit.actor != null && unit.actor.soundCtrl != null && unit.actor.curFSM != null)
            {
                unit.actor.soundCtrl.PlayLoopAudio(unit.actor.curFSM.currAnim);
            }
        }
    }
    /// <summary>
    /// Counterpart of PlayLoopSoundAllUnit, stopping the loop tied to each unit's current
    /// animation.
    /// </summary>
    public static void StopLoopSoundAllUnit()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);
            if (unit != null && unit.actor != null && unit.actor.soundCtrl != null && unit.actor.curFSM != null)
            {
                unit.actor.soundCtrl.StopLoopAudio(unit.actor.curFSM.currAnim);
            }
        }
    }

    /// <summary>
    /// Opens the result popup and sets emotions to game over, except in the offline tutorial. The
    /// KDA list is not read here.
    /// </summary>
    public static void ListenGameOver(int WorldId, List<sKDA> kdaList)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode != null && MainSystem.level.mode != BattleEnum.Off_Tutorial)
        {
            MainSystem.RunSceneCoroutine(mode.OpenResultPopUp());
            mode.emotionController.SetGameOver();
        }
    }

    /// <summary>
    /// Reads one record from offset: a long usn, then eleven consecutive ints, each via
    /// BitConverter in the machine's byte order.
    /// </summary>
    static PktLeaderBattleRecord MakeGameReport(byte[] data, int offset = 0)
    {
        int current = offset;
        const int LongBytes = sizeof(long);
        const int IntBytes = sizeof(int);
        PktLeaderBattleRecord record = new PktLeaderBattleRecord();
        record.Usn = System.BitConverter.ToInt64(data, current);
        current += LongBytes;
        record.LeaderId = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.EnemyLeaderKillCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.EnemyTowerKillCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.LeaderDieCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.EnemyNexusKillCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.ActiveSkillUseCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.GetHpPackGainCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.SummonUniqueSquadCardCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.SummonEpicSquadCardCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.SummonRareSquadCardCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;
        record.SummonCommonSquadCardCount = System.BitConverter.ToInt32(data, current);
        current += IntBytes;

        return record;
    }

    /// <summary>
    /// Native game-over callback. Training and rune modes read two leader records and the one-byte
    /// result; the tutorial reads only the result.
    /// </summary>
    [MonoPInvokeCallback(typeof(GameOverDelegate))]
    public static void ListenGameOver(int WorldId, IntPtr game_data, IntPtr leader_data)
    {
        // Training applies results only once, guarded by the mode's isGameOver flag.
        if (MainSystem.level.mode == BattleEnum.Off_Training)
        {
            Training mode = MainSystem.ui.Get<Training>();
            if (mode != null && mode.isGameOver == false)
            {
                // mode game only
                int recordSize = 56; // size of PktLeaderBattleRecord;
                // Two records are read back to back, the second starting recordSize bytes after
                // the first.
                byte[] _data = Deserialize(leader_data, recordSize * 2);
                PktLeaderBattleRecord record1 = MakeGameReport(_data, 0);
                PktLeaderBattleRecord record2 = MakeGameReport(_data, recordSize);

                List<PktLeaderBattleRecord> records = new List<PktLeaderBattleRecord>();
                records.Add(record1);
                records.Add(record2);

                // Kills, towers and nexus kills are copied into the score of whichever player owns
                // each record's leader, if one is found.
                PlayerData data = GetPlayerDataByEntityID(record1.LeaderId);
                if (data != null)
                {
                    data.score.KillCount = record1.EnemyLeaderKillCount;
                    data.score.DestroyTower = record1.EnemyTowerKillCount;
                    data.score.DestroyNexus = record1.EnemyNexusKillCount;
                }

                data = GetPlayerDataByEntityID(record2.LeaderId);
                if (data != null)
                {
                    data.score.KillCount = record2.EnemyLeaderKillCount;
                    data.score.DestroyTower = record2.EnemyTowerKillCount;
                    data.score.DestroyNexus = record2.EnemyNexusKillCount;
                }

                // Only the first byte of game_data is read; a value other than 1 or 2 sets no
                // winner.
                byte[] _game_data = Deserialize(game_data, sizeof(byte));
                if (_game_data[0] == 1) //Dark win
                {
                    mode.SetWinner(TeamType.Dark);
                }
                else if (_game_data[0] == 2) //Light win
                {
                    mode.SetWinner(TeamType.Light);
                }
                mode.GameOverDetail(records);
                SetIdleAllUnit();
            }
        }
        else if (BattleEnumExtension.IsRuneMode(MainSystem.level.mode))
        {
            // Rune modes follow the same record and winner handling, then push the records into
            // the rune game's score data.
            RuneGame mode = MainSystem.ui.Get<RuneGame>();

            // mode game only
            int recordSize = 56; // size of PktLeaderBattleRecord;
            byte[] _data = Deserialize(leader_data, recordSize * 2);
            PktLeaderBattleRecord record1 = MakeGameReport(_data, 0);
            PktLeaderBattleRecord record2 = MakeGameReport(_data, recordSize);

            List<PktLeaderBattleRecord> records = new List<PktLeaderBattleRecord>();
            records.Add(record1);
            records.Add(record2);
                       
            PlayerData data = GetPlayerDataByEntityID(record1.LeaderId);
            if (data != null)
            {
                data.score.KillCount = record1.EnemyLeaderKillCount;
                data.score.DestroyTower = record1.EnemyTowerKillCount;
                data.score.DestroyNexus = record1.EnemyNexusKillCount;
            }

            data = GetPlayerDataByEntityID(record2.LeaderId);
            if (data != null)
            {
                data.score.KillCount = record2.EnemyLeaderKillCount;
                data.score.DestroyTower = record2.EnemyTowerKillCount;
                data.score.DestroyNexus = record2.EnemyNexusKillCount;
            }

            byte[] _game_data = Deserialize(game_data, sizeof(byte));
            if (_game_data[0] == 1) //Dark win
            {
                mode.SetWinner(TeamType.Dark);
            }
            else if (_game_data[0] == 2) //Light win
            {
                mode.SetWinner(TeamType.Light);
            }

            mode.UpdateGameScoreData(records);
            mode.GameOverDetail();

            SetIdleAllUnit();
        }
        else if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
        {
            TutorialGame tutorial = MainSystem.ui.Get<TutorialGame>();

            if (tutorial != null)
            {
                byte[] _game_data = Deserialize(game_data, sizeof(byte));

                // Either winner value counts as the nexus mission done and makes the tutorial wait
                // for its tower sequence.
                if (_game_data[0] == 1 || _game_data[0] == 2)
                {
                    tutorial.UpdateMissionValue(TutorialMissionCheck.MissionType.EnemyNexus, 1);   // 넥서스 제거 미션
                    tutorial.SetDeathTowerCount(false, 1);                                          // Nexus 파괴시 타워 2개 진입할때까지 대기 (방벽타워 파괴하는 연출을 거치기 위함)
                }

                // The result byte is passed through, so the tutorial report sees draws as well.
                tutorial.isGameOver = true;
                tutorial.ingameResult.OfflineGameReport(_game_data[0]);

                if (MainSystem.level.map != null)
                    MainSystem.level.map.TowerArea.SetLineOffsetUV(false);

                PlayMakerFSM.BroadcastEvent("GameOver");

                SetIdleAllUnit();

                // 게임 종료 처리
                MainSystem.level.map.StopGame();
            }
        }
    }

    /// <summary>
    /// Replays a skill cast on a unit. Skills with an actor name play as an attack or skill action;
    /// the others are only marked complete. The unit is turned toward the target when needed, and
    /// cooldown UI starts for the player's toggle and hold skills.
    /// </summary>
    public static void UpdatePlayAnimation(int entityId, int skillId, int skillInstanceId, int targetId, int angleFromTarget)
    {
        Unit unit = GetUnit(entityId);
        if (unit == null)
            return;

        // The target id is stored even when the skill lookup below fails.
        unit.targetID = targetId;

        Unit target = GetUnit(targetId);

        // Skills the unit's property pack does not contain are ignored.
        if (!unit.property.propertyPack.skillProperty.ContainsKey(skillId))
            return;

        SkillProperty property = unit.property.propertyPack.skillProperty[skillId];

        if (property == null)
            return;

        // A skill with an actor name normally needs its own state machine action. Passive,
        // DETECTOR_POS and dash-carrying skills are handled without one.
        bool notUsableSkillState = property.ACTOR_NAME.Length > 0;

        int skillSubType = (int)property.SKILL_SUBTYPE;
        bool isPassive = (skillSubType == (int)SkillSubType.PASSIVE);
        bool isInstantTime = (skillSubType == (int)SkillSubType.DETECTOR_POS); // 즉발 예외처리

        if (isPassive || isInstantTime)
        {
            notUsableSkillState = false;
        }

        // dash ability
        var abilitys = property.abilityList;
        // Any dash ability in the skill's list also runs it without the skill state, since the
        // dash ability moves the unit.
        for (int i = 0, len = abilitys.Length; i < len; ++i)
        {
            if (abilitys[i] > 0 && Ability.GetAbilityType((int)abilitys[i]) == AbilityType.Dash)
            {
                notUsableSkillState = false;
                break;
            }
        }

        if(notUsableSkillState)
        {
            SkillParameter param = new SkillParameter(skillInstanceId, skillId, targetId, angleFromTarget);

            // Skills of type NORMAL play the attack command and every other type plays the skill
            // command.
            int CommandId = property.SKILL_TYPE == (int)(SkillType.NORMAL) ? Parameter.attack : Parameter.skill;
            unit.PlayAction(CommandId, skillId, param);
        }
        else
        {
            // Marking the instance complete lets UpdateGameEntityHp apply that instance's damage
            // at once instead of splitting it into queued hits.
            if (!unit.completedSkillList.Contains(skillInstanceId))
                unit.completedSkillList.Add(skillInstanceId);
        }
        // For CAST_TARGET_TYPE 5 the unit faces its stored positionTarget; otherwise it faces the
        // target unit, if found, on the ground plane.
        if (property.LOOK_TARGET != 0)
        {
            if (property.CAST_TARGET_TYPE != 5)
            {
                if (target != null)
                {
                    // lookAtPosition is a shared static reused across calls, with y forced to 0 so
                    // the unit does not tilt.
                    lookAtPosition.x = target.transform.position.x;
                    lookAtPosition.y = 0;
                    lookAtPosition.z = target.transform.position.z;
                    unit.LookAt(lookAtPosition);
                }
            }
            else
            {
                unit.LookAt(unit.positionTarget);
            }
        }


        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode != null)
        {
            // Toggle, hold, charge and count skills start their cooldown UI, but only for the
            // player's leader, or any leader in replay or observer view.
            if (skillSubType == (int)SkillSubType.TOGGLE ||
                skillSubType == (int)SkillSubType.HOLD1 ||
                skillSubType == (int)SkillSubType.SKILL_CHARGE ||
                skillSubType == (int)SkillSubType.SKILL_COUNT)
            {
                if (unit.IsLeader)
                {
                    if (unit == GetPlayerUnit() || mode is Replay || MainSystem.IsObserver)
                    {
                        if (mode.GetSkillControlSystem(unit.EntityID) != null && unit.skillInfos.ContainsKey(skillId))
                        {
                            mode.GetSkillControlSystem(unit.EntityID).CheckSettingInfo(property);
                            // The cancel time is passed only for a leader's toggle skill; every
                            // other case passes 0.
                            mode.GetSkillControlSystem(unit.EntityID).StartCoolTime(unit.skillInfos[skillId], 0f
                                    , (unit.UnitType == GameEntityMajorType.Entity_Leader && skillSubType == (int)SkillSubType.TOGGLE) ? property.CANCEL_TIME : 0f);
                        }
                    }
                }
            }
        }

        //death effect :: death when motion effect end
        if (skillSubType == (int)SkillSubType.DETECTOR)
        {
            // DETECTOR skills end in death once their motion effect finishes, so the death
            // sequence is flagged now.
            unit.deathSequence = true;
        }
    }

    /// <summary>
    /// Adds a status when statusFlag is non-zero and removes it when zero. A duplicate add is
    /// ignored, and removing an absent status does nothing.
    /// </summary>
    public static void UpdateGameEntityStatus(int entityId, int statusType, int statusFlag)
    {
        Unit unit = GetUnit(entityId);

        if (unit == null)
            return;

        if (statusFlag != 0)
        {
            // The early return skips the side effects below, so they run only on the first add.
            if (unit.statusList.Contains(statusType))
                return;
            unit.statusList.Add(statusType);

            switch (statusType)
            {
                // A hacked unit stops its lightning effect.
                case (int)EntityStatusType.EntityStatus_Hacked:
                    {
                        Unit target = GetUnit(entityId);
                        if (target != null)
                        {
                            target.actor.effectCtrl.StopLightning();
                        }
                    }
                    break;
                // A shielded unit links itself to the shield ability stored under key 139 on its
                // parent, if the parent has one.
                case (int)EntityStatusType.EntityStatus_Shield:
                    {
                        Unit parent = GetUnit(unit.parentEntityId);
                        if (parent != null && parent.abilityContainer.ContainsKey(139))
                        {
                            CreateShieldAbility shield = parent.abilityContainer.Get(139) as CreateShieldAbility;
                            if (shield != null)
                            {
                                shield.SetShield(unit);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Removing a status from the player's hero notifies the game that a leader status
            // ended.
            if (unit.statusList.Contains(statusType))
            {
                unit.statusList.Remove(statusType);
                if(entityId == playerEntityID)
                {
                    var mode = MainSystem.ui.Get<SingleModeGame>();
                    if(mode != null)
                    {
                        mode.OnLeaderStatusEnded();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the ability's expiry as current server time plus remainSec truncated to a long:
    /// 1000.7 plus 5 gives 1005. A zero flag leaves the entry unchanged.
    /// </summary>
    private static void showPlayerAblity(Unit unit, int abilityId, int abilityFlag, float remainSec)
    {
        if (unit == null)
            return;

        if (abilityFlag != 0)
        {
            if (!unit.abilityTimes.ContainsKey(abilityId))
            {
                unit.abilityTimes.Add(abilityId, (long)(TimerManager.currServerTime + remainSec));
            }
            else
            {
                unit.abilityTimes[abilityId] = (long)(TimerManager.currServerTime + remainSec);
            }
        }
    }

    /// <summary>
    /// Updates leadership effect UI for a caster. An even abilityFlag means active here, the
    /// opposite of UpdateGameEntityAbility, and the reconnect replay passes 0, 2 or 4 so that it
    /// shows as active.
    /// </summary>
    public static void UpdateLeadershipAbility(int casterEntityID, int abilityType, int abilityGroupID, int abilityFlag, float abilityDuration)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null || mode.isGameOver)
            return;

        // entityId 1 -> summon to change leader
        Unit unit = GetUnit(casterEntityID);
        // A caster missing from the registry is accepted only if it is the player, resolved
        // through GetPlayerUnit, which can return a dead leader.
        if (unit == null)
        {
            if (playerEntityID != casterEntityID)
                return;

            unit = GetPlayerUnit(true);
            if (unit == null)
                return;
        }

        // The unit's own property pack is preferred and the global ability table is the fallback.
        AbilityProperty property = unit.property.propertyPack.abilityProperty.ContainsKey(abilityGroupID) ? unit.property.propertyPack.abilityProperty[abilityGroupID] : GameBridge.GetAbility(abilityGroupID);
        if (property == null)
            return;

        // abilityFlag 4 gives state true and abilityFlag 1 gives state false.
        bool state = (abilityFlag % 2) == 0;

        // 리더쉽 지속 상태값 텍스트 표현 
        if (state && unit.UnitType == GameEntityMajorType.Entity_Leader)
        {
            switch (property.TEXT_DISPLAY_TYPE)
            {
                case LeaderShipAbilityTextType.Mound: unit.HUD_Ability.SetAbilityText(property.TEXT_DISPLAY_KEY); break;
                case LeaderShipAbilityTextType.Half_Mound: unit.HUD_Ability.SetAbilityText(property.TEXT_DISPLAY_KEY, false); break;
                default: break;
            }
        }

        // Text is shown on any leader, but the leadership UI below is driven only for the player's
        // leader, or any leader in replay or observer view.
        if (unit.UnitType != GameEntityMajorType.Entity_Leader || (unit.EntityID != playerEntityID && !(mode is Replay) && !MainSystem.IsObserver))
        {
            return;
        }

        // CONDITION_COOLTIME is passed as the remaining cooldown for every UI type.
        float remainCoolTime = property.CONDITION_COOLTIME;
        switch ((LeaderShipUIType)(int)property.LEADERSHIP_UI_TYPE)
        {
            case LeaderShipUIType.Instant:
                // 즉발 스탯 자속시간 표현. 이펙트 off로 표현. (현재 스크린 이펙트용)
                if (state)
                {
                    // Instant effects only show when activated; deactivation has no UI work.
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_Instant(remainCoolTime);
                }
                break;
            case LeaderShipUIType.InfiniteBuff:
                // 듀레이션 타입 한정 무한 지속
                mode.GetLeadershipSystem(unit.EntityID).SetEffect_InfiniteBuff(state, remainCoolTime);
                break;
            case LeaderShipUIType.LimitTimeBuff:
                // 듀레이션 타입 한정 제한 지속 스탯. (보스등장, 적자원확보, 적결사대파탄, 능력치확장등등)
                if (state)
                {
                    // Time-limited buffs use abilityDuration as given, unlike
                    // UpdateGameEntityAbility, which subtracts elapsed game time.
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_LimitTimeBuff(abilityDuration, remainCoolTime);
                }
                break;
            case LeaderShipUIType.Cooltime:
                // 듀레이터 타입 한정 제한지속 효과 && 활성화시만
                if (state)
                {
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_Cooltime(remainCoolTime);
                }
                break;
            case LeaderShipUIType.InfiniteBuffWithInstant:
                // 무한지속 리더쉽이 이펙트도 즉발로 처리할 때. 연구. 
                mode.GetLeadershipSystem(unit.EntityID).SetEffect_InfiniteBuffWithInstant(state, remainCoolTime);
                break;
            case LeaderShipUIType.DurationLimitTimeBuff:
                // 듀레이션 이외 제한 지속 스탯
                if (state)
                {
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_DurationLimitTimeBuff(abilityDuration, remainCoolTime);
                }
                break;
            case LeaderShipUIType.Accumulate:
                break;
            default:
                break;
        }
    }

    // ability event or remove, 이펙트 처리
    public static void UpdateGameEntityAbility(int targetEntityId, int casterEntityId, int abilityId, int abilityGroupId, int abilityFlag, float remainSec)
    {
        // Adds or removes one ability instance on a target unit. Additions create the matching
        // ability class, run it and hide effects under a UI-hiding TargetOff. Removals kill the
        // instance. Both then drive the player's leadership UI.
        Unit unit = GetUnit(targetEntityId);

        if (unit == null)
            return;

        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        // Any non-zero flag adds; zero removes.
        if (abilityFlag != 0)
        {
            // Only a new ability type creates an instance; a repeat of a type already present just
            // updates its group id below.
            if (!unit.abilityContainer.ContainsKey(abilityId))
            {
                //abilities;
                Ability ability = null;
                switch (abilityId)
                {
                    /* move */
                    case (int)AbilityType.Dash:
                        ability = new DashAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Stun:
                        ability = new StunAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Decoy:
                        ability = new DecoyAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.AirBorne:
                        ability = new AirBorneAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.CreateShield:
                        ability = new CreateShieldAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Oribit:
                        ability = new OribitAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Teleport:
                        ability = new TeleportAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Fly:
                        ability = new FlyAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case ((int)AbilityType.MindConrtrol):
                        ability = new MindControlAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Freeze:
                        ability = new FreezeAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Stealth:
                        ability = new StealthAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.TargetOff:
                    case (int)AbilityType.TargetOff2:
                        ability = new TargetOffAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Silence:
                        ability = new SilenceAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.Silence2:
                        ability = new SilenceAbility2(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.TeleportEx:
                        ability = new TeleportExAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.SkillCharge:
                        ability = new SkillChargeAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.DoHeal:
                        ability = new DoHealAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId, Mathf.Max(0.0f, remainSec));
                        break;
                    case (int)AbilityType.DoHack:
                        ability = new DoHackAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId, Mathf.Max(0.0f, remainSec));
                        break;
                    case (int)AbilityType.FixedPosParent:
                        ability = new FixedPosParentAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.DamageLinkParent:
                        ability = new DamageLinkParent(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    case (int)AbilityType.BlindSight:
                        // Squads whose Mass exceeds the ability's ABIL_PARAM3 are immune to
                        // BlindSight, and the method returns without any UI update.
                        if(unit.property.UnitType == GameEntityMajorType.Entity_Squad || unit.property.UnitType == GameEntityMajorType.Entity_UniqueSquad)
                        {
                            AbilityProperty property = GameBridge.GetAbility(abilityGroupId);
                            if(unit.property.Mass > property.ABIL_PARAM3)
                            {
                                return;
                            }
                        }

                        ability = new BlindSightAbility(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                    default:
                        // Move abilities without a dedicated class are not created from here.
                        if (Ability.IsMoveAbility((AbilityType)abilityId))
                            return;

                        ability = new Ability(unit.EntityID, casterEntityId, abilityId, abilityGroupId);
                        break;
                }
                // The instance is stored before Run, so code run by Run can already find it in the
                // container.
                unit.abilityContainer.Add(abilityId, ability);
                unit.abilityContainer[abilityId].Run();

                // TargetOff2 is checked after TargetOff, so it wins when both are present.
                TargetOffAbility targetOffAbilityToPlayer = null;
                if (unit.abilityContainer.ContainsKey((int)AbilityType.TargetOff))
                    targetOffAbilityToPlayer = unit.abilityContainer.Get((int)AbilityType.TargetOff) as TargetOffAbility;
                if (unit.abilityContainer.ContainsKey((int)AbilityType.TargetOff2))
                    targetOffAbilityToPlayer = unit.abilityContainer.Get((int)AbilityType.TargetOff2) as TargetOffAbility;

                // 타겟에게 유닛오프 능력이 걸리면, 해당 타겟의 모든 어빌리티 이펙트 숨김
                if (targetOffAbilityToPlayer != null && targetOffAbilityToPlayer.IsHideUI())
                {
                    // Every Ability on the unit has its effect turned off, including the one just
                    // added.
                    for (int i = 0, len = unit.abilityContainer.Count; i < len; i++)
                    {
                        Ability ab = unit.abilityContainer.GetAt(i) as Ability;
                        if (ab != null)
                            ab.OnEffect(false);
                    }
                }
            }
            // Runs for new and repeated additions, so a repeat can move an existing ability to a
            // new group.
            unit.abilityContainer[abilityId].GROUP_ID = abilityGroupId;

            // 리더 정보창 텍스트표시 // 엄폐
            if (unit.UnitType == GameEntityMajorType.Entity_Leader && abilityGroupId != 30301)
            {
                // Leaders show the ability's display text, except for group 30301, using the same
                // pack-then-global lookup as UpdateLeadershipAbility.
                AbilityProperty property = unit.property.propertyPack.abilityProperty.ContainsKey(abilityGroupId) ? unit.property.propertyPack.abilityProperty[abilityGroupId] : GameBridge.GetAbility(abilityGroupId);

                if (property != null)
                {
                    switch (property.TEXT_DISPLAY_TYPE)
                    {
                        case LeaderShipAbilityTextType.Mound: unit.HUD_Ability.SetAbilityText(property.TEXT_DISPLAY_KEY); break;
                        case LeaderShipAbilityTextType.Half_Mound: unit.HUD_Ability.SetAbilityText(property.TEXT_DISPLAY_KEY, false); break;
                        default: break;
                    }
                }
            }
        }
        else
        {
            // The instance is taken out of the container before Kill, so anything Kill triggers no
            // longer sees it.
            if (unit.abilityContainer.ContainsKey(abilityId))
            {
                IAbility abilityToRemove = unit.abilityContainer[abilityId];
                unit.abilityContainer.Remove(abilityId);
                abilityToRemove.Kill();
            }
        }

        // 리더 스킬바 능력 상태 구분용
        if (unit.UnitType != GameEntityMajorType.Entity_Leader || (unit.EntityID != playerEntityID && !(mode is Replay) && !MainSystem.IsObserver))
            return;

        // Here an odd abilityFlag means active, so flag 1 turns effects on and flag 0 off.
        AbilityProperty abilityProperty = GameBridge.GetAbility(abilityGroupId);
        if (abilityProperty != null && mode != null)
        {
            // 활성 / 종료 체크
            bool state = (abilityFlag % 2) == 0 ? false : true;

            // 리더쉽 종류 분류
            float remainCoolTime = abilityProperty.CONDITION_COOLTIME;            
            switch ((LeaderShipUIType)(int)abilityProperty.LEADERSHIP_UI_TYPE)
            {
                case LeaderShipUIType.InfiniteBuff:
                    // 일반 이펙트
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_InfiniteBuff(state, remainCoolTime);
                    break;
                case LeaderShipUIType.LimitTimeBuff:
                    // 제한시간
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_LimitTimeBuff(remainSec - mode.ingameInfo.GetElapsedTime(), remainCoolTime);
                    break;
                case LeaderShipUIType.Cooltime:
                    // 제한시간이 있지만 제한생명 처럼 능력상태 이펙트가 유지되는, 제한사용량 스탯
                    if (state)
                    {
                        mode.GetLeadershipSystem(unit.EntityID).SetEffect_Cooltime(remainCoolTime);
                    }
                    break;
                case LeaderShipUIType.InfiniteBuffWithInstant:
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_InfiniteBuffWithInstant(state, remainCoolTime);
                    break;
                case LeaderShipUIType.DurationLimitTimeBuff:
                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_DurationLimitTimeBuff(remainSec - mode.ingameInfo.GetElapsedTime(), remainCoolTime);
                    break;
                case LeaderShipUIType.Instant:
                case LeaderShipUIType.Accumulate:
                    break;
            }
        }
    }

    /// <summary>
    /// Walks up the parent chain to the root owner: a unit with no parent (0) or a leader is its
    /// own owner. For example, unit 40 with parent leader 12 yields 12, and a chain that reaches a
    /// missing unit yields -1.
    /// </summary>
    public static int OwnerId(Unit unit)
    {
        if (unit == null)
            return -1;

        if (unit.parentEntityId == 0 || unit.UnitType == GameEntityMajorType.Entity_Leader)
            return unit.EntityID;

        Unit unit_owner = GetUnit(unit.parentEntityId);
        // Dead leaders still own their summons, so the parked hero is used when the live lookup
        // fails.
        if (unit_owner == null && deadedHeroDict.ContainsKey(unit.parentEntityId))
        {
            unit_owner = deadedHeroDict[unit.parentEntityId];
        }

        return OwnerId(unit_owner);
    }

	/// <summary>
	/// Creates, names and registers a unit, then wakes it as its type requires. For the focused
	/// player it sets up the hero, camera and indicators. Any player unit gets its card, skill and
	/// leadership UI; then come the minimap entry, default leadership effects and the create sound.
	/// </summary>
	public static Unit CreateGameEntity(int parentId, int entityId, int unitId, int teamType, Vector3 pos, float skillCoolTime, PktEntityCreateData createData, bool isHead = true)
	{
        bool muteEntrySound = false; // 생성 사운드 뮤트
        // The entry sound is muted when the extra setting carries MUTE_ENTRY_SOUND.
        if (UnitExtraSetting.CheckFlag(createData.extraSetting, UnitExtraSetting.flag.MUTE_ENTRY_SOUND))
        {
            muteEntrySound = true;
        }

        // If the factory returns null, nothing is registered and null is returned.
        Unit unit = Unit.CreateObject(entityId, parentId, unitId, (TeamType)teamType, pos, createData.hp, createData.maxHP, createData.secondHP, createData.maxSecondHP, skillCoolTime, muteEntrySound);
        if (unit == null) return null;

		// Entity 5 on Dark with object name Knight gets the name "[Dark_05] Knight".
		unit.name = string.Format("[{1}_{0:00}] {2}", entityId, unit.team, unit.actor.realObjectName);

		// Registration happens before wake-up and player setup, which look units up by id.
		Add(entityId, unit);

		// Units that need a wake-up play their entry motion live. While packets are buffered they
		// are instead shown idle and marked woken at once, so replays do not wait on entry
		// animations.
		if (unit.property.UnitType.IsNeedWakeUp())
        {
            if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose)
            {
                unit.PlayAction(Parameter.entry, 0, false);	//wake-up모션, 애니메이션이 없는 경우 start로 대체
            }
            else
            {
                unit.PlayAction(Parameter.wait, 0, false);
				unit.wasWakeUp = true;
				unit.liveTime = 0f;
            }
		}
		else if (unit.property.UnitType.IsStructure())
		{
			// Structures never play an entry motion; they are woken immediately.
			unit.PlayAction(Parameter.wait, 0, false);
			unit.wasWakeUp = true;
			unit.liveTime = 0f;
		}

        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        if (unit.playerData != null)
        {
            // The focused usn decides which unit becomes the local hero; in observer mode it is
            // the watched player.
            if(unit.playerData.usn == MainSystem.FocusUsn)
            {
                InitPlayerHero(unit);

                // 게임이 끝남 카메라 염려 마소!
                if (!mode.isGameOver)
                {
                    // PlayerUnit일 때 main camera target, audioListener 자식 변경
                    if (MainSystem.IsObserver)
                    {
                        // Observers move the follow camera and audio only when the observer's
                        // follow-camera option is on.
                        var game = mode as Game;
                        if (game != null && game.GetObserver().UseFollowCamera)
                        {
                            FollowCamera.Active.SetTarget(unit.transform);
                            AudioManager.SetFollowTransform(unit.transform);
                        }
                    }                    
                    else if ((mode as Game) && !BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
                    {
                        FollowCamera.Active.SetTarget(unit.transform);
                        AudioManager.SetFollowTransform(unit.transform);
                    }
                    else
                    {
                        Replay replayScene = mode as Replay;
                        if (replayScene == null || replayScene.UseFollowCamera)
                        {
                            FollowCamera.Active.SetTarget(unit.transform);
                            AudioManager.SetFollowTransform(unit.transform);
                        }
                    }
                }

                // Only a real local player gets the skill range indicator and a skill cast mode
                // reset; replays and observers skip them.
                if (!(mode is Replay) && !MainSystem.IsObserver)
                {
                    // indicator prefab
                    GameObject obj = ResourceManager.Instantiate(ResourceManager.Load("FX/SkillRange", false), unit.transform);
                    obj.transform.localPosition = new Vector3(0f, 0.05f, 0f);
                    LeaderUiIndicator indicator = obj.GetComponent<LeaderUiIndicator>();
                    // The indicator uses the skill keyed CardId * 100 + 10, for example 123410 for
                    // card 1234, or null if the pack lacks it.
                    indicator.InitSkillProperty(unit.property.propertyPack.skillProperty.ContainsKey(unit.property.CardId * 100 + 10) ? unit.property.propertyPack.skillProperty[unit.property.CardId * 100 + 10] : null);
                    unit.LeaderIndicator = indicator;

                    SkillCastMode();
                }

                // Tracers queued while this hero did not exist are attached now.
                CheckTracerList();

                //게임 오버 후 부활시 HUD에 블러입히는 기능
                unit.UpdateHpHUD(true);

                //죽어 있을 때 유닛 생성이면 블러 적용
                if (unit.property.Hp <= 0)
                    unit.SetCameraEffect();

                //타워 사정거리 초기화
                SetTowerAttackRange();
            }

            // Every player-owned unit is added to the entry portraits, not just the focused one.
            mode.entryUserState.AddedPlayer(unit);

            //리쿠루트 센서 추가
            if(!(mode is Replay) && !MainSystem.IsObserver && unit.EntityID != playerEntityID)
            {
                // Each other player's unit gets a tracer from the local player's hero.
                // AttachTracer queues it if that hero does not exist yet.
                AttachTracer(playerEntityID, unit.EntityID);
            }

            //리플레이 중이라면 리플레이 전용 처리
            if (mode is Replay)
            {
                Replay.AddEntityIdMap(unit.EntityID);
            }
            if (MainSystem.IsObserver)
            {
                Game observerCastedGame = mode as Game;
                if (observerCastedGame != null)
                {
                    observerCastedGame.GetObserver().AddEntityIdMap(unit.EntityID);
                }
            }

			// Per-slot systems are looked up by entity id, and each is skipped when the scene has
			// none for this unit.
			SelectCardSystem cardSystem = mode.GetSelectCardSystem(unit.EntityID);
            if (cardSystem)
			{
                cardSystem.SetOwnerEntityId(unit.EntityID);
			}

            LeadershipSystem leadershipSystem = mode.GetLeadershipSystem(unit.EntityID);
            if (leadershipSystem)
            {
                leadershipSystem.Initialize(unit);
            }
                
            SkillControlSystem skillControlSystem = mode.GetSkillControlSystem(unit.EntityID);
            if (skillControlSystem)
            {
                foreach (var item in unit.skillInfos.Values)
                {
                    if (item.SubType == (int)SkillSubType.TOGGLE)
                    {
                        skillControlSystem.AddIcon(item);
                    }

                    if (item.SubType == (int)SkillSubType.HOLD1 ||
                        item.SubType == (int)SkillSubType.SKILL_CHARGE ||
                        item.SubType == (int)SkillSubType.SKILL_COUNT)
                    {
                        if(unit.HUD != null && unit.HUD.abilityStamina != null)
                        {
                            unit.HUD.abilityStamina.updateColor((SkillSubType)item.SubType);
                        }                       
                    }
                }
            }

            EnergyBoostIcon energyBoostIcon = mode.GetEnergyBoostIcon(unit.EntityID);
            if(energyBoostIcon)
            {
                energyBoostIcon.UpdateUI();
            }
        }

        //미니맵 스와르 표시
        if (mode && !(mode is UnitPreviewGame) && mode.minimapHandler != null)
        {
            // Every unit gets a minimap entry, except in the unit preview scene.
            mode.minimapHandler.CreateMinimapEntity(unit);
        }

        //리더카드 기본 이펙트 동작 체크
        if (unit.property.UnitType == GameEntityMajorType.Entity_Leader)
        {
            // Leaders have their default leadership UI states set from their skills' abilities.
            checkDefaultAbility(unit);
        }

        // Only the head of a squad plays the create sound, so a formation spawn does not play it
        // once per member.
        if (isHead && unit.actor != null)
        {
            if (unit.actor.createSound != null && unit.actor.createSound.clip != null)
            {
                if (unit.actor.soundCtrl != null)
                {
                    unit.actor.soundCtrl.OnSignal(unit.actor.createSound);
                }
            }
        }

        //AT 스테이지용
        if (MainSystem.level.mode == BattleEnum.Off_Rune_AT && AT_AT_Unit == null && MainSystem.level.stageConfig.ATAT_Id == unit.property.UnitLevelId)
        {
            // In the AT stage, the first unit matching the stage's ATAT_Id is remembered for
            // ForceDestroyATAction and IsAT_Unit callers.
            AT_AT_Unit = unit;
        }
        return unit;
    }

    /// <summary>
    /// Sets each leader skill ability's initial leadership UI, up to three per skill: empty
    /// duration, zero cooldown or an empty accumulate counter. It applies only to the player's
    /// leader, or any leader in replay or observer view.
    /// </summary>
    static void checkDefaultAbility(Unit unit)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        foreach (var keyValue in unit.skillInfos)
        {
            var proper = keyValue.Value.property;
            if (proper != null)
            {
                // Ability ids of 0 or below are treated as empty slots.
                List<int> abilList = new List<int>();
                if (proper.ABIL_ID_1 > 0)
                {
                    abilList.Add(proper.ABIL_ID_1);
                }
                if (proper.ABIL_ID_2 > 0)
                {
                    abilList.Add(proper.ABIL_ID_2);
                }
                if (proper.ABIL_ID_3 > 0)
                {
                    abilList.Add(proper.ABIL_ID_3);
                }

                for (int i = 0, len = abilList.Count; i < len; ++i)
                {
                    AbilityProperty ability = GameBridge.GetAbility(abilList[i]);
                    if (ability != null)
                    {
                        // The continue statements move on to the next ability; Instant and
                        // InfiniteBuffWithInstant need no initial UI.
                        switch ((LeaderShipUIType)(int)ability.LEADERSHIP_UI_TYPE)
                        {
                            // 리더쉽 이펙트 즉발
                            case LeaderShipUIType.Instant:
                                continue;
                                // 능력 지속시간 제한, 무한 표시
                            case LeaderShipUIType.LimitTimeBuff:
                                if (unit.EntityID != playerEntityID && !(mode is Replay) && !MainSystem.IsObserver)
                                    continue;

                                if (mode.GetLeadershipSystem(unit.EntityID))
                                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_Duration(true); // 재업뎃 시 덮어쓰로록
                                break;
                                // 재사용 타입 표시
                            case LeaderShipUIType.Cooltime:
                                if (unit.EntityID != playerEntityID && !(mode is Replay) && !MainSystem.IsObserver)
                                    continue;

                                if (mode.GetLeadershipSystem(unit.EntityID))
                                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_Cooltime(0f);
                                break;
                                // 축적타입 표시
                            case LeaderShipUIType.Accumulate:
                                if (unit.EntityID != playerEntityID && !(mode is Replay) && !MainSystem.IsObserver)
                                    continue;

                                if (mode.GetLeadershipSystem(unit.EntityID))
                                    mode.GetLeadershipSystem(unit.EntityID).SetEffect_Accumulate(0, ability.MAX_ACCUMULATE_COUNT);
                                break;

                            // 무한지속
                            case LeaderShipUIType.InfiniteBuff:
                                if (unit.EntityID == playerEntityID || mode is Replay || MainSystem.IsObserver)
                                {
                                    if (mode.GetLeadershipSystem(unit.EntityID))
                                        mode.GetLeadershipSystem(unit.EntityID).SetEffect_Duration(true);
                                }
                                break;

                                // context : 이펙트를 삭제하지 않기 때문에 처리 안함. 상태 변화 값 처리에 의해서 이펙트가 사라짐
                            case LeaderShipUIType.InfiniteBuffWithInstant:
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the attack range on every registered tower that is a StaticUnit. UpdateTowerAttackRange
    /// resets instead, and covers all structures.
    /// </summary>
    public static void SetTowerAttackRange()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            if (objectDict.GetAt(i).UnitType == GameEntityMajorType.Entity_Tower)
            {                
                StaticUnit tower = objectDict.GetAt(i) as StaticUnit;

                if (tower == null)
                    continue;

                tower.SetAttackRange();
            }
        }
    }

    /// <summary>
    /// Applies a velocity from the simulation. Units with a fixed forward keep their facing.
    /// </summary>
    public static void UpdateGameEntityCurrentSpeed(int EntityId, Vector3 currentSpeed)
	{
        Unit unit = GetUnit(EntityId);
        if (unit == null)
        {
            return;
        }
        unit.SetMoveDirection(currentSpeed, !unit.fixedForward);
    }

    /// <summary>
    /// Single-HP form: no second-HP damage, and needCalcSecondHP is passed as true.
    /// </summary>
    public static void UpdateGameEntityHp(int InstanceId, int EntityId, float Damage, int SkillId, int AttackEntityId,
        bool Critical = false)
    {
        UpdateGameEntityHp(InstanceId, EntityId, Damage, 0, SkillId, AttackEntityId, Critical, true);
    }

	// method to calc attacker, defender

    public static void UpdateGameEntityHp(int InstanceId, int EntityId, float Damage, float SecondHpDamage, int SkillId, int AttackEntityId,
        bool Critical = false,
        bool needCalcSecondHP = false)
	{
        // Applies damage from the simulation. Damage is applied at once during replay, for invalid
        // instances and for completed skills. Otherwise it is split into queued hits that the
        // skill's hit timing releases.
        Unit attacker = GetUnit(AttackEntityId);
        Unit target = GetUnit(EntityId);

        // Any fresh HP update clears the cached lifetime damage.
        if (target != null)
            target.cachedLifeTimeDamage = 0f;

        // During packet-buffer replay, damage is applied immediately with no per-hit timing.
        if(PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
        {
            if(target != null)
            {
                target.OnDamage(-1, SkillId, -1, 
                    Damage, 
                    SecondHpDamage, 
                    needCalcSecondHP, 
                    attacker != target, true);
            }
            return;
        }

        // check instance
        if (attacker == null ||
            ((attacker.isDead && GameEntityMajorTypeExtension.IsSupport(attacker.UnitType) == false) ||
            target == null || target.isDead ||
            InstanceId == -1))
        {
            // A missing or dead attacker (dead supports excepted), a missing or dead target, or
            // instance -1 falls back to immediate damage when a target exists. Otherwise a warning
            // is logged.
            if(target != null)
            {
                target.OnDamage(-1, SkillId, -1, 
                    Damage, 
                    SecondHpDamage, 
                    needCalcSecondHP, 
                    attacker != target, true);
            }
            else
            {
                Debug.LogWarning("Attacker: " + AttackEntityId + " / " + EntityId);
            }

            return;
        }

        // 반사 구분 filter 처리
        bool isReflection = (SkillId / 1000000) == 1;
        // A millions digit of 1 marks reflected damage and is stripped: 1230405 becomes reflected
        // skill 230405.
        SkillId = SkillId % 1000000;

        // The attacker's pack is preferred and the global skill table is the fallback.
        SkillProperty skillProperty = attacker.property.propertyPack.skillProperty.ContainsKey(SkillId) ? attacker.property.propertyPack.skillProperty[SkillId] : GameBridge.GetSkillProperty(SkillId);
        bool checkState = false;

        // Damage is immediate when the instance already finished, see UpdatePlayAnimation, or when
        // the skill id is below 100000.
        if (attacker.completedSkillList.Contains(InstanceId) || SkillId / 100000 <= 0)
        {
            checkState = true;
        }

        // reflection is not performed when stop action after death of bullet
        if (isReflection)
        {
            // Reflected damage is also immediate when the reflecting attacker is gone, has
            // finished the instance, or no longer tracks the projectile instance.
            ReflectData reflectInfo = attacker.GetReflect(attacker.GetReflectOriginInstanceID(InstanceId));
            if (reflectInfo != null)
            {
                Unit reflectAttacker = GetUnit(reflectInfo.attacker_id);
                if (reflectAttacker == null || 
                    reflectAttacker.completedSkillList.Contains(InstanceId) ||
                    (!reflectAttacker.completedSkillList.Contains(InstanceId) && reflectAttacker.attackContainer.ContainsKey(reflectInfo.projectile_skill_instance_id) == false))
                {
                    checkState = true;
                }
            }
        }

        // there was no skill instance
        if (checkState == false)
        {
            //refresh
            int hitCount = Mathf.FloorToInt(Damage / (skillProperty.HIT_COUNT));
            // Damage is split evenly over HIT_COUNT hits with the remainder on the first: 10
            // damage over 3 hits gives 4, 3 and 3.
            int secondHitCount = Mathf.FloorToInt(SecondHpDamage / (skillProperty.HIT_COUNT));

            for (int i = 0; i < skillProperty.HIT_COUNT; i++)
            {
                // Each queued hit is also recorded in the attacker's attack container under the
                // instance id.
                DamageData data = new DamageData(InstanceId, AttackEntityId, EntityId, SkillId, hitCount + (i > 0 ? 0 : Damage % skillProperty.HIT_COUNT), secondHitCount + (i > 0 ? 0 : SecondHpDamage % skillProperty.HIT_COUNT),
                    needCalcSecondHP,
                    i);

                target.PushDamageData(InstanceId, data);
                attacker.attackContainer.Add(InstanceId, EntityId);
            }

            // 리더 크리티컬 처리
            if (Critical && attacker.IsLeader)
            {
                // A leader's critical shows text on the attacker, and an instant leadership effect
                // for the player or in replay.
                attacker.HUD_Ability.SetAbilityText("LEADER_VFX_CRITICAL", true);

                SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
                if (playerEntityID == AttackEntityId || mode is Replay)
                    mode.GetLeadershipSystem(AttackEntityId).SetEffect_Instant();
            }
        }
        else
        {
            // 어그로 타겟 지정
            if(target.UnitType == GameEntityMajorType.Entity_Leader || 
                target.UnitType == GameEntityMajorType.Entity_Tower || 
                target.UnitType == GameEntityMajorType.Entity_Nexus)
            {
                // Leaders, towers and nexuses remember who hit them and when, for aggro.
                target.SetRevengeTarget(AttackEntityId, Time.realtimeSinceStartup);
            }

            target.OnDamage(-1, SkillId, -1, 
                Damage, 
                SecondHpDamage, 
                needCalcSecondHP, 
                attacker != target, true);
        }

        // With the in-game status debug option set to 1, defended damage is shown on the target's
        // HUD.
        if (MainSystem.config.Ai.IngameStatus == 1)
        {
            if (target.HUD.debuggingGameInfo != null)
                target.HUD.debuggingGameInfo.UpdateDefend(Damage);
        }
    }

    /// <summary>
    /// Brings a parked or dying leader back. It cancels revive and death coroutines, re-registers
    /// the leader, reactivates it facing its team direction, then resets portraits, regen, camera
    /// and indicators. The revive-queue entry itself is left to the caller.
    /// </summary>
    public static void ProcessRevive(Unit unit, int EntityId)
	{
        unit.ClearWaitReviveCoroutine();
        unit.EndReserveDeathCoroutine();

		// Re-registering puts the unit back in objectDict and its team list and restores its team
		// layer.
		Add(EntityId, unit);

		// make unit visible and clear effects when unit revived.
		unit.actionState = EntityActionStateType.Action_Revive;
		unit.gameObject.SetActive(true);
        unit.ProcessRevive();
		unit.Visible = true;
		unit.PlayAction(Parameter.entry, 0, true);
        // Revived units face +x for non-Dark teams and -x for Dark.
        unit.transform.rotation = Quaternion.LookRotation(unit.team != TeamType.Dark ? Vector3.right : Vector3.left);

        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

		// 엔트리 도착시 보이는 현재 정보를 바로 업데이트 함

        mode.entryUserState.SetPortraitsRevive(EntityId);
        
		// Camera, regen gauge and black-and-white effect are handled for the player's own leader;
		// replays only reset the regen gauge.
		if (EntityId == playerEntityID)
		{
            if (!mode.isGameOver)
            {
                // change camera target to revived one
                Replay replayScene = mode as Replay;
                if (replayScene == null || replayScene.UseFollowCamera)
                {
                    FollowCamera.Active.SetTarget(unit.transform);
                }
            }
            // The regen gauge restarts from the stage's battle point regen period.
            mode.GetRegenGauageSystem(EntityId).SetRegenValue((float)MainSystem.level.stageConfig.BattlePoint.RegenBattlePointPeriod);

			// remove b&w effect
            FollowCamera.Active.SetBWEffect(false);

            // 돌격 모드 행군 대기 스킬 초기화
            if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
            {
                // In the tutorial, every Light leader is given AI mode 6.
                int skillID = 6;

                // 슬라이드 이동 대기
                UnitManager.SetAllEntityAi(TeamType.Light, GameEntityMajorType.Entity_Leader, skillID);
            }
			
            // A successful revive cancels the pending revive-confirm check started by
            // RegisterReviveConfirmCoroutine.
            if (LeaderReviveConfirm != null)
            {
                MainSystem.KillSceneCoroutine(LeaderReviveConfirm);
                LeaderReviveConfirm = null;
            }
		}
        else if (mode is Replay)
        {
            mode.GetRegenGauageSystem(EntityId).SetRegenValue((float)MainSystem.level.stageConfig.BattlePoint.RegenBattlePointPeriod);
        }

        // Afterwards, unit parameters are reset, the reserved revive cleared, HUD visibility
        // restored and the stack indicator returned to the pool.
        unit.ShowCreateCoolTime();

		unit.ResetUnitParameter(0f, 0f);

        unit.reserveRevive = false;

		if (unit.HUD != null)
			unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Revive);

        //인게이지한것 처럼 보이는 표시 리셋
        if (unit.abilityStackIndicator != null)
        {
            unit.abilityStackIndicator.ClearStack();
            Unit.abilityStackIndicatorPool.Add(Math.Max(0, unit.property.Mass - 1), unit.abilityStackIndicator);
        }
        unit.abilityStackIndicator = null;

        if (unit.LeaderIndicator != null)
        {
            unit.LeaderIndicator.DeactiveSkill();
        }
	}

    /// <summary>
    /// Attaches every queued tracer target to the current player and empties the queue. If the
    /// player still has no unit, AttachTracer re-queues each target, and the Clear then drops them.
    /// </summary>
    public static void CheckTracerList()
    {
        for(int i = 0; i < TraceTargets.Count; ++i)
        {
            AttachTracer(playerEntityID, TraceTargets[i]);
        }
        TraceTargets.Clear();
    }
    /// <summary>
    /// Gives every player a tracer to every other player. Two players get two tracers, and three
    /// get six.
    /// </summary>
    public static void MakeAllTraceList()
    {
        for (int i = 0; i < PlayerDatas.Count; ++i)
        {
            PlayerData data = PlayerDatas[i];
            for (int j = 0; j < PlayerDatas.Count; ++j) 
            {
                if(i == j)
                    continue;

                PlayerData target = PlayerDatas[j];
                AttachTracer(data.unit.EntityID, target.unit.EntityID);
            }
        }
    }
    /// <summary>
    /// Parents a tracer prefab to the owner's leader, which may be dead but parked. If the owner
    /// has no unit, the target is queued once for CheckTracerList. Modes without leaders get no
    /// tracers.
    /// </summary>
    public static void AttachTracer(int ownEntityId, int targetEntitiyID)
    {
        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
            return;

        Unit player = GetPlayerUnit(ownEntityId ,true);

        if (player != null)
        {
            // 타겟찾아주는화살표
            GameObject tracerPref = ResourceManager.Load("UI/LeaderTrace.prefab", false) as GameObject;
            if (tracerPref == null)
                return;
            GameObject go = ResourceManager.Instantiate(tracerPref);
            go.transform.parent = player.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            LeaderTracer tracer = go.GetComponent<LeaderTracer>();

            tracer.Initialze(ownEntityId, targetEntitiyID);

            player.tracers.Add(tracer);
            
        }
        else
        {
            // Duplicate targets are queued only once.
            if(!TraceTargets.Contains(targetEntitiyID))
                TraceTargets.Add(targetEntitiyID);
        }
    }

    /// <summary>
    /// Tracers are shown only on the unit of the player whose usn matches; every other player's are
    /// hidden.
    /// </summary>
    public static void SetActiveTracer(long activeUsn)
    {
        for(int i = 0; i < PlayerDatas.Count; ++i)
        {
            var data = PlayerDatas[i];
            if(data != null && data.unit != null)
                data.unit.SetActiveTracers(data.usn == activeUsn);
        }
    }

    /// <summary>
    /// Restarts the 3-second revive check, replacing any check already running.
    /// </summary>
    public static void RegisterReviveConfirmCoroutine()
    {
        UnRegisterReviveConfirmCoroutine();
        LeaderReviveConfirm = MainSystem.RunSceneCoroutine(CheckLeaderRevive(3.0f));
    }

    /// <summary>
    /// Safe to call with nothing registered; the field is always null afterwards.
    /// </summary>
    public static void UnRegisterReviveConfirmCoroutine()
    {
        if (LeaderReviveConfirm != null)
            MainSystem.KillSceneCoroutine(LeaderReviveConfirm);

        LeaderReviveConfirm = null;
    }

    /// <summary>
    /// Applies an action state from the simulation. Revive goes through the revive queue and may be
    /// delayed by a pending death. Other actions need a registered unit, and a Die for an unknown
    /// id is remembered for WakeupEntity.
    /// </summary>
    public static void UpdateGameEntityAction(int EntityId, EntityActionStateType action)
	{
        // 원맨팀에 리엔트리 해야할 유닛이 리커넥트 프로세스 전에 프로세싱 될 경우
        Unit unit = null;

        // Revive looks in the revive queue without removing the entry.
        if (action == EntityActionStateType.Action_Revive)
        {
            // 레퍼런스에서 유닛을 찾는다
            unit = FindReviveHeroUnit(EntityId);
            if (unit == null)
            {
                // 리커넥션 프로세싱 중이라면
                if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing && GetUnit(EntityId) != null)
                {
                    // During reconnect replay a leader that is already registered is left to the
                    // snapshot.
                    return;
                }

                // else 지연예정. send action는 서버에 요청 있기 때문에 revive될때까지 기다림.
                unit = GetUnit(EntityId);

                if(unit == null)
                {
                    Debug.LogError("Failed to revive hero [ " + EntityId + " ] ");
                }
                else
                {
                    // A leader that is registered but not parked is marked to revive later, and
                    // for the player a 3-second check is started.
                    unit.reserveRevive = true;
                }

                if (EntityId == playerEntityID)
                {
                    Debug.LogWarning("Revive Leader When Entity is null.");
                    RegisterReviveConfirmCoroutine();
                }
                return;
            }

            // 지연 리엔트리 한다. 해당문구 처리는 GameBridge.CreateEntity에서 처리중
            if (unit.reserveDeath == true)
            {
                // A leader still in its death sequence only reserves the revive; the death
                // handling is expected to finish it.
                unit.reserveRevive = true;

                if(EntityId == playerEntityID)
                {
                    Debug.LogWarning("Revive Leader When reserveDeath is true.");
                    RegisterReviveConfirmCoroutine();
                }
            }
            else
            {
                // 정상 리엔트리
                ProcessRevive(unit, EntityId);
            }

            return;
        }
        else
        {
            // Non-revive actions need a registered unit.
            unit = GetUnit(EntityId);
            if (unit == null)
            {
                if (action == EntityActionStateType.Action_Die)
                {
                    // A Die for a unit not yet created is remembered so WakeupEntity can kill it
                    // when it appears.
                    alreadyDeadList.Add(EntityId);
                }
                return;
            }
        }

        // The raw state is stored before the switch, even for actions with no handling below.
        unit.actionState = action;
		switch(action)
		{
            // Idle stops movement, but keeps the current action while the unit is stunned,
            // airborne, frozen or in a move ability.
            case EntityActionStateType.Action_Idle:
                unit.SetMoveDirection(Vector3.zero, false);
                if (unit.abilityContainer.ContainsKey((int)AbilityType.Stun) || 
                    unit.abilityContainer.ContainsKey((int)AbilityType.AirBorne) ||
                    unit.abilityContainer.ContainsKey((int)AbilityType.Freeze) ||
                    unit.IsMoveAbilityState())
                {
                    break;
                }

                unit.PlayAction(Parameter.wait, 0, false);
                break;                
            // Death cancels any skill in progress. During replay the unit is also hit for
            // float.MaxValue so the death plays without waiting for server damage.
            case EntityActionStateType.Action_Die:
                unit.reserveDeath = true;
                // cancel skill                
                if (unit.actor != null && unit.actor.curFSM is SkillState)
                    (unit.actor.curFSM as SkillState).IsCanceled = true;

                // when execute it by tick
                if(PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
                {   
                    // Projectile.cs에서 예외처리
                    // 폭발계열 스킬은 죽어도 발사체 살아남아 effect 관련 처리
					unit.OnDamage(-1, -1, -1, 
                        float.MaxValue, 
                        0f, 
                        false, 
                        true, true);
                }
                break;
			// Both path and user moves start the walk action.
			case EntityActionStateType.Action_MoveFollowPath:
			case EntityActionStateType.Action_MoveUser:
                // 이동을 시작할 때 walk다.
                unit.PlayAction(Parameter.walk, 0, false);
				break;
		}
	}
    /// <summary>
    /// Only the action state is stored; skill code and target are not applied here.
    /// </summary>
    public static void UpdateGameEntityAction3U(int EntityId, int action, int skillCode, int TargetId)
    {
        Unit unit = GetUnit(EntityId);

        if (unit == null)
            return;

        unit.actionState = (EntityActionStateType)action;
    }

    /// <summary>
    /// Converts position and direction to navigation space and always goes to the local bridge,
    /// whatever the mode.
    /// </summary>
    public static void CreateEntityFixed(int MapInstanceId, int parentId, int entity_flag, Vector3 pos, Vector3 dir, int extraSetting, long usn)
    {
        Vector3 naviPos = Vector3Extension.ToNav(pos);
        var naviDir = Vector3Extension.ToNav(dir);

        GameBridge.CreateEntity_Fixed(MapInstanceId, parentId, entity_flag, naviPos.x, naviPos.y, naviPos.z, naviDir.x, naviDir.y, naviDir.z, extraSetting, usn);
    }
    // 리더 보급기 생성
    public static void CreateEntity(int MapInstanceId, int parentId, int entity_flag, Vector3 pos, Vector3 dir, long usn)
    {
        // Single mode creates locally, and network mode sends the same navigation-space values to
        // the server.
        Vector3 naviPos = Vector3Extension.ToNav(pos);
        var naviDir = Vector3Extension.ToNav(dir);

        if (MainSystem.config.isSingleMode)
        {
            GameBridge.CreateEntity(MapInstanceId, parentId, entity_flag, naviPos.x, naviPos.y, naviPos.z, naviDir.x, naviDir.y, naviDir.z, usn);
        }
        else
        {
            MainSystem.GetTCPClient().SendRequestCreateEntity(parentId, entity_flag, naviPos.x, naviPos.y, naviPos.z, naviDir.x, naviDir.y, naviDir.z, (ulong)usn);
        }
    }

    /// <summary>
    /// Position changes are applied only in single mode.
    /// </summary>
    public static void SetPostionEntity(int MapInstanceId, int entityId, Vector3 pos)
    {
        Vector3 naviPos = Vector3Extension.ToNav(pos);

        if (MainSystem.config.isSingleMode)
        {
            GameBridge.SetPositionEntity(MapInstanceId, entityId, naviPos.x, naviPos.y, naviPos.z);
        }
    }

	/// <summary>
	/// Routes the AI card toggle to the local bridge in single mode and to the server otherwise;
	/// ActivateAutoControl and ActivateAutoCard below follow the same split.
	/// </summary>
	public static void ActivateAiCard(int MapInstanceId, long usn, bool onoff)
	{
		if (MainSystem.config.isSingleMode)
        {
			GameBridge.ActivateAiCard(MapInstanceId, usn, onoff);
        }
        else
        {
            MainSystem.GetTCPClient().SendRequestActivateAiCard((ulong)usn, onoff);
        }
	}
    public static void ActivateAutoControl(int worldID, long usn, bool activated)
    {
		if (MainSystem.config.isSingleMode)
        {
            GameBridge.ActivatePlayerAiControl(worldID, usn, activated);
        }
        else
        {
            MainSystem.GetTCPClient().SendRequestActivatePlayerAiControl((ulong)usn, activated);
        }
    }

    public static void ActivateAutoCard(int worldID, long usn, bool activated)
    {
		if (MainSystem.config.isSingleMode)
        {
            GameBridge.ActivatePlayerAiCard(worldID, usn, activated);
        }
        else
        {
			MainSystem.GetTCPClient().SendRequestActivatePlayerAiCard((ulong)usn, activated);
        }
    }

    /// <summary>
    /// Resumes PC controls for the entity and clears the attack duplicate filter before moving it.
    /// </summary>
    public static void PathFindGoPositionEntity(int entityId, Vector3 pos, int SmartArea = 0)
    {
        PcControlsDriver.ResumeStopForOrder(entityId);

        ClearEntityTarget();

        Unit attacker = GetUnit(entityId);

        if (attacker == null)
            return;

        // A living unit path-finds to the position. A unit with reserved death that is waiting,
        // walking or dashing is walked straight toward it instead.
        if (attacker.reserveDeath == false)
        {
            attacker.PathFindGoPosition(pos, SmartArea);
        }
        else if(attacker.actor.curFSM is WaitState || attacker.actor.curFSM is WalkState || attacker.actor.curFSM is DashState)
        {
            // 죽는 상황 상황에서 방향키 조다추요.
            Vector3 searchDir = (pos - attacker.position).normalized;
            // The walk vector has length equal to the unit's MoveSpeed, in the direction of the
            // position.
            searchDir *= attacker.property.MoveSpeed;
            attacker.PlayAction(Parameter.walk, 0, false);
            attacker.SetMoveDirection(searchDir, !attacker.fixedForward);
        }
    }

    /// <summary>
    /// Clears the attack duplicate filter, then applies a relative move to the unit if it is
    /// registered.
    /// </summary>
    public static void DeltaMoveEntity(int entityId, Vector3 pos)
    {
        ClearEntityTarget();

        Unit unit = GetUnit(entityId);
        if(unit != null)
        {
            unit.DeltaMove(pos);
        }
    }

    /// <summary>
    /// Safe when the UI or the game scene is missing.
    /// </summary>
    public static void DropBlockedTap()
    {
        var core = MainSystem.ui == null ? null : MainSystem.ui.Get<SingleModeGame>();
        if (core != null)
        {
            core.DropBlockedTap();
        }
    }

    /// <summary>
    /// Sends an attack order unless it repeats the previous defender or targets the player itself.
    /// A dying unit walks toward the defender instead. The defender is then remembered to filter
    /// the next repeat.
    /// </summary>
    public static void AttackToTarget(int worldID, int attackerId, int defenderId)
    {
        PcControlsDriver.ResumeStopForOrder(attackerId);

        if(attackerId == playerEntityID)
        {
            DropBlockedTap();
        }

        // The duplicate check runs before any lookup, so a repeat does not even refresh
        // previousTargetTime.
        if (UnitManager.previousTargetId == defenderId || defenderId == playerEntityID)
            return;

        Unit attacker = GetUnit(attackerId);

        if (attacker == null)
            return;

        if (attacker.reserveDeath == false)
        {
            if (MainSystem.config.isSingleMode)
            {
                GameBridge.AttackToTarget(0, attackerId, defenderId, -1);
            }
            else
            {
                MainSystem.GetTCPClient().SendRequestAttackToTarget(attackerId, defenderId, -1);
            }
        }
        else if (attacker.actor.curFSM is WaitState || attacker.actor.curFSM is WalkState || attacker.actor.curFSM is DashState)
        {
            // 죽는 상황 상황에서 방향키 조다추요.
            var defender = GetUnit(defenderId);
            if (defender != null)
            {
                Vector3 searchDir = (defender.position - attacker.position).normalized;
                searchDir *= attacker.property.MoveSpeed;
                attacker.PlayAction(Parameter.walk, 0, false);
                attacker.SetMoveDirection(searchDir, !attacker.fixedForward);
            }
        }

        // The filter is updated even when the attacker's order could not be sent or walked.
        UnitManager.previousTargetId = defenderId;
        previousTargetTime = Time.time;
    }

    public static void AddCostUp(int entityId, int addBattlePoint)
    {
        if (MainSystem.config.isSingleMode)
		{
            GameBridge.AddCostUp(0, playerEntityID, addBattlePoint);
		}
    }

    // set current cost
    public static void SetCost(int entityId, int battlePoint)
    {
        if (MainSystem.config.isSingleMode)
		{
            GameBridge.SetCost(0, playerEntityID, battlePoint);
		}
    }

    /// <summary>
    /// Resets the portrait and regen gauge for a revived entity and, if formation mode is on, turns
    /// the formation back to 0.
    /// </summary>
    public static void ReviveEntity(int entityId, float reviveTime)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        mode.entryUserState.SetPortraitsRevive(entityId);
        mode.GetRegenGauageSystem(entityId).SetRegenValue((float)MainSystem.level.stageConfig.BattlePoint.RegenBattlePointPeriod);

        if (FormationMode)
            SetFormation(0);
    }
    /// <summary>
    /// Marks a unit as woken and tells the simulation or server when required. It then resets the
    /// death timer and HUD, enables cards and the first toggle cooldown for the local view, and
    /// settles the camera. Deaths that arrived early are applied, abilities refreshed and the stack
    /// indicator returned.
    /// </summary>
    public static void WakeupEntity(Unit unit)
    {
        unit.wasWakeUp = true;

        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        // The wake-up is sent in modes with leaders, when no game scene exists, or in time mode 3.
        if (!BattleEnumExtension.IsNoLeader(MainSystem.level.mode) || !mode || mode.ingameInfo.TimeMode == 3)
        {
            if (MainSystem.config.isSingleMode)
            {
                GameBridge.WakeupEntity(0, unit.EntityID);
            }
            else
            {
                if(Util.IsNetworkGame() && Util.UseLocalPathFinding())
                {
                    GameBridge.WakeupEntity(0, unit.EntityID);
                }

                // In network mode only the owner of the unit or its parent sends the wake-up
                // request, and observers never send.
                if (playerEntityID == unit.parentEntityId || playerEntityID == unit.EntityID)
                {
                    if (!MainSystem.IsObserver)
                    {
                        MainSystem.GetTCPClient().SendRequestWakeupEntity(unit.EntityID);
                    }
                }
            }
        }

        //캐릭터의 사망 타이머 초기화
        unit.liveTime = 0f;

        // The HUD warning reflects whether the current HP value is at or below the warning level.
        unit.HUD.SetWarning(unit.HUD.Value <= unit.HUD.warnningValue);
        unit.HUD.Sensored = false;

        if (unit.EntityID == playerEntityID || (mode is Replay) || MainSystem.IsObserver)
        {
            Unit myUnit = GetPlayerUnit(false);

            mode.GetSelectCardSystem(unit.EntityID).EnableCardButton(MainSystem.IsObserver || myUnit != null);

            // 리더 등장시 쿨타임을 0으로 대기시간을 넣어준다
            if (unit.LastAttackerID < 0 && unit.LastAttackTime == 0.0f && !mode.GetSkillControlSystem(unit.EntityID).IsInitCoolTime() && !MainSystem.ReconnectedGame)
            {
                // On a leader's first appearance, with no attacker and no cooldown started outside
                // a reconnected game, the toggle skill starts its cooldown at the stage's initial
                // ratio. If several toggle skills exist, the last one listed is used.
                int toggleSkillId = -1;
                foreach (var item in unit.skillInfos.Values)
                {
                    if (item.SubType == (int)SkillSubType.TOGGLE)
                    {
                        toggleSkillId = item.SkillId;
                    }
                }
                // -1 means no toggle skill was found, and it is never a key in skillInfos.
                if (unit.skillInfos.ContainsKey(toggleSkillId))
                {
                    mode.GetSkillControlSystem(unit.EntityID).StartCoolTime(unit.skillInfos[toggleSkillId], MainSystem.level.stageConfig.PlayerSkillCooltimeInitRatio, 0f);
                }
            }
        }

        // The camera snaps to its target if it is not already following, for the player or an
        // observer-watched entity.
        if (unit.EntityID == playerEntityID || Observer.IsCheckEntity(unit.EntityID))
        {
            if (!FollowCamera.Active.IsFollowTarget())
            {
                FollowCamera.Active.SetForceTargetPos();
            }
        }

        // 리커넥트시. 사망이후 잔여 유닛이 리스트에 등장함. entry로 살아난 유형에 대해 대처.
        if (alreadyDeadList.Contains(unit.EntityID))
        {
            // LeaderNpc는 죽인다.
            if (unit.UnitType != GameEntityMajorType.Entity_Leader)
            {
                // Non-leaders that died before being created are killed now with max-HP damage;
                // leaders are only removed from the list.
                if (unit.property != null)
                {
                    unit.reserveDeath = true;
                    unit.OnDamage(-1, -1, -1, 
                        unit.property.MaxHp, 
                        0f, 
                        false, 
                        true, true);
                }
            }                
            alreadyDeadList.Remove(unit.EntityID);
		}

        // Update Ability - 재 링크 (원맨 지연 리 엔트리 처리 중에 능력상태이펙트가 쌓이기 때문에 해제시킴)
        for (int i = 0, len = unit.abilityContainer.Count; i < len; i++)
        {
            // Every ability is refreshed so effects built up during a delayed entry are re-linked.
            IAbility abilityToUpdate = unit.abilityContainer.GetAt(i);
            if (abilityToUpdate != null)
            {
                abilityToUpdate.Refresh();
            }
        }

        // 엔트리 NPC HUD 인게이지 이펙트 회수
        if (unit.abilityStackIndicator != null)
        {
            unit.abilityStackIndicator.ClearStack();
            Unit.abilityStackIndicatorPool.Add(Math.Max(0, unit.property.Mass - 1), unit.abilityStackIndicator);
        }
        unit.abilityStackIndicator = null;
    }

    /// <summary>
    /// Single mode finishes the skill directly in the bridge; network mode sends it only for units
    /// on the player's team.
    /// </summary>
    public static void OnFinishSkillEntity(Unit unit, int skillId)
    {
        if (MainSystem.config.isSingleMode)
        {
            // 대상이 ai card로 생산되서, 직접 조작이 안되기 때문에 강제로 풀어줌.
            GameBridge.FinishSkillEntity(0, unit.EntityID, skillId);
        }
        else
        {
            if (IsSameTeam(unit))
            {
                MainSystem.GetTCPClient().SendRequestFinishSkillEntity(unit.EntityID, skillId);
            }
        }
    }
    //필팩로 강제 적용
    public static void CancelAbilityEntity(int cardId, int abilityId)
	{
        // Single mode only: cancels the ability on the first registered unit whose card matches,
        // and no others.
        if (!MainSystem.config.isSingleMode)
        {
            return;
        }

        for (int i = 0; i < objectDict.Count; ++i)
        {
            Unit unit = objectDict.GetAt(i);

            if (unit == null)
                continue;

            var cardProperty = unit.cardProperty;
            if (cardProperty == null) continue;
            if (cardProperty.CARD_ID == cardId)
            {
                GameBridge.CancelAbilityEntity(0, unit.EntityID, abilityId);
                break;
            }
        }
	}

	/// <summary>
	/// Any non-zero value turns formation mode on, and 0 turns it off, before the request is sent.
	/// </summary>
	public static void SetFormation(int value)
	{
        if (value != 0) 
        {
            FormationMode = true;
        } 
        else 
        {
            FormationMode = false;
        }


        if (MainSystem.config.isSingleMode)
        {
            GameBridge.SquadFormation(0, playerEntityID, value);
        }
        else
        {
            MainSystem.GetTCPClient().SendRequestSquadFormation(playerEntityID, value);
        }
	}

    /// <summary>
    /// Resets the player's skill cast mode to 0 locally or through the server.
    /// </summary>
    public static void SkillCastMode()
    {
        if (MainSystem.config.isSingleMode)
        {
            GameBridge.SkillCastMode(0, playerEntityID, 0);
        }
        else
        {
            MainSystem.GetTCPClient().SendRequestSkillCastMode(playerEntityID, 0);
        }
    }

    /// <summary>
    /// Casts a targeted skill as the player. In a network game with local path finding, the cast
    /// runs locally and is also sent to the server.
    /// </summary>
    public static void UseSkill(int _skillId, int _targetId = -1)
    {
        PcControlsDriver.ResumeStopForOrder(playerEntityID);

        DropBlockedTap();

        if (MainSystem.config.isSingleMode)
        {
            GameBridge.UseSkill(0, _skillId, playerEntityID, _targetId);
        }
        else
        {
			if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
			{
				GameBridge.UseSkill(0, _skillId, playerEntityID, _targetId);
			}

			MainSystem.GetTCPClient().SendRequestCastSkill(_skillId, playerEntityID, _targetId);
        }
    }

    /// <summary>
    /// Position skills send navigation-space coordinates, and the auto-position flag is sent as 1
    /// or 0.
    /// </summary>
    public static void UseSkill(int _skillId, Vector3 pos, bool isAutoPosition = false)
    {
        PcControlsDriver.ResumeStopForOrder(playerEntityID);

        DropBlockedTap();

        Vector3 naviPos = Vector3Extension.ToNav(pos);

        if (MainSystem.config.isSingleMode)
        {
            GameBridge.UsePositionSkill(0, _skillId, playerEntityID, naviPos.x, naviPos.y, naviPos.z, isAutoPosition ? 1 : 0);
        }
        else
        {
			if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
			{
				GameBridge.UsePositionSkill(0, _skillId, playerEntityID, naviPos.x, naviPos.y, naviPos.z, isAutoPosition ? 1 : 0);
			}

			MainSystem.GetTCPClient().SendRequestCastSkill(_skillId, playerEntityID, naviPos.x, naviPos.y, naviPos.z, isAutoPosition ? 1 : 0);
        }
    }

    /// <summary>
    /// Sets the AI mode flag on every registered unit of the given team and type.
    /// </summary>
    public static void SetAllEntityAi(TeamType team, GameEntityMajorType entityType, int aiMode)
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);

            if (unit.team == team && unit.UnitType == entityType)
            {

                GameBridge.SetAimodeFlag(0, unit.EntityID, aiMode, false);
            }
        }
    }

    public static void DestroyAllEntity(TeamType team, GameEntityMajorType entityType)
    {
        GameBridge.ForceRemoveEntity(0, team, entityType);
    }

    /// <summary>
    /// Unknown ids are not the player's responsibility.
    /// </summary>
    public static bool IsMyResposiblity(int entityId)
    {        
        Unit unit = GetUnit(entityId);
        if (unit == null)
            return false;

        return IsMyResposiblity(unit);
    }

    /// <summary>
    /// A unit is the player's if it is the player's unit, dead leader included, or if it is owned
    /// by the player's entity.
    /// </summary>
    public static bool IsMyResposiblity(Unit unit)
    {        
        if (unit == GetPlayerUnit())
            return true;

        if (unit.ownerEntityId == playerEntityID)
            return true;

        return false;
    }

    // reservaion revive unit and wait.
    static public IEnumerator WaitForReviveEntity(float reviveTime, Unit _unit)
    {
        // Negative times are clamped to 0, so the wait still runs and the portrait shows no
        // countdown.
        if (reviveTime < 0.0f)
            reviveTime = 0.0f;

        MainSystem.ui.Get<SingleModeGame>().entryUserState.SetPortraitsCoolTime(_unit.EntityID, reviveTime);
        yield return MainSystem.WaitSceneCoroutine(reviveTime);

        // Only the player's leader triggers ReviveEntity after the wait; the coroutine record is
        // cleared for any unit.
        if (_unit.EntityID == playerEntityID)
		{
		    UnitManager.ReviveEntity(_unit.EntityID, reviveTime);
		}

        _unit.ClearWaitReviveCoroutine();
	}

    /// <summary>
    /// Fetches one entity id per deck slot for the usn from the simulation and stores them as that
    /// user's deck data.
    /// </summary>
    public static void SyncBotUnitList(int WorldId, long usn, int[] decks)
    {
        int[] entityArray = new int[decks.Length];
        GameBridge.GetUnitEntityList(WorldId, usn, entityArray);

        List<int> tempList = new List<int>();
        for (int i = 0; i < entityArray.Length; ++i)
            tempList.Add(entityArray[i]);

        MainSystem.ChangeUserDeckData(usn, tempList);
    }

    /// <summary>
    /// After the wait, sends the scene a pause followed by a resume, running its pause handling in
    /// order. No Game scene means nothing happens.
    /// </summary>
    public static IEnumerator CheckLeaderRevive(float checkTime)
    {
        Game gameScene = MainSystem.ui.Get<Game>();
        if (gameScene == null)
            yield break;

        yield return MainSystem.WaitSceneCoroutine(checkTime);

        gameScene.OnApplicationPause(true);
        gameScene.OnApplicationPause(false);
    }

    /// <summary>
    /// Uses the player unit even if it is dead, and returns zero when there is none.
    /// </summary>
    public static Vector3 getPositionMyEntity()
    {
        Unit u = UnitManager.GetPlayerUnit(true);
        if (u == null)
        {
            return Vector3.zero;
        }
        return u.position;
    }

    /// <summary>
    /// Null when no player has this entity as its unit.
    /// </summary>
    public static InGameScoreData GetIngameHeroResult(int EntityId)
    {
        PlayerData data = GetPlayerDataByEntityID(EntityId);

        if (data != null)
            return data.score;

        return null;
    }

    //Utility Functions
    public static bool CustomOverlapSphere(Vector3 center, float radius, List<int> res_list, bool onlyCheckBuilding = false)
    {
        // Fills res_list with registered units whose footprint overlaps the sphere, testing
        // squared distance against the squared sum of radius and UnitSize. For radius 2 and size
        // 1, a unit 2.9 away is included because 8.41 < 9. A null list returns false.
        if (res_list == null) return false;

        res_list.Clear();

        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit u = objectDict.GetAt(i);

            // Units being dragged are not treated as placed, so they never count as overlaps.
            if (u == null || u.isCurDrag == true)  //여기서 isCurDrag를 체크하여 등록된 유닛이 아니도록 함.
                continue;
            if (onlyCheckBuilding && !u.UnitType.IsBuilding())
            {
                continue;
            }

            // In building-only mode, buildings already dying or dead are ignored too.
            if (onlyCheckBuilding && u.UnitType.IsBuilding() && (u.deathSequence == true || u.IsDeath == true))
            {
                continue;
            }

            float distance = (u.position - center).sqrMagnitude;
            float totalRadius = (radius + u.property.UnitSize) * (radius + u.property.UnitSize);

            if (distance < totalRadius)
            {
                res_list.Add(u.EntityID);
            }
        }
        return true;
    }

    /// <summary>
    /// Plays the destroy skill on the first unit of the team matching the stage's ATAT_Id that has
    /// an animation. The skill id is the ATAT id with its last two digits replaced by 18, so 4567
    /// gives 4518.
    /// </summary>
    public static void ForceDestroyATAction(TeamType teamType)
    {
        List<Unit> tempList = TeamUnitList(teamType);
        if (tempList == null)
        {
            return;
        }

        for(int i = 0; i < tempList.Count; i++)
        {
            if(tempList[i].property.UnitLevelId == MainSystem.level.stageConfig.ATAT_Id && tempList[i].actor.animation != null)
            {
                int skillId = ((MainSystem.level.stageConfig.ATAT_Id / 100) * 100) + 18;

                tempList[i].PlayAction(Parameter.skill, skillId, false);
                return;
            }
        }
    }

    /// <summary>
    /// Plays a destruction skill on the first living nexus of the team that has an animation and is
    /// not already in a skill. The DETECTOR skill is used if the nexus has one, with 370118 as the
    /// default.
    /// </summary>
    public static void ForceDestroyNexusWithAction(TeamType teamType)
    {
        List<Unit> tempList = TeamUnitList(teamType);
        if (tempList == null)
            return;

        for(int i = 0; i < tempList.Count; i++)
        {
            if(tempList[i].UnitType == GameEntityMajorType.Entity_Nexus && tempList[i].property.Hp > 0)
            {
                int skillId = 370118; 
                foreach (var item in tempList[i].skillInfos)
                {
                    SkillProperty proper = item.Value.property;                    
                    if (proper.SKILL_SUBTYPE == (int)SkillSubType.DETECTOR)
                    {
                        skillId = proper.SKILL_ID;
                        break;
                    }
                }

                if (tempList[i].actor.animation != null && !(tempList[i].actor.curFSM is SkillState))
                {
                    tempList[i].PlayAction(Parameter.skill, skillId, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// First nexus in the team's list, alive or not; null if the team has none.
    /// </summary>
    public static Unit FindNexus(TeamType teamType)
    {
        List<Unit> tempList = TeamUnitList(teamType);
        if (tempList != null)
        {
            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i].UnitType == GameEntityMajorType.Entity_Nexus)
                    return tempList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Applies a time-mode change from the server. The buffer holds an int mode at 0, a long second
    /// value at 4 and a long server time in milliseconds at 12. An unchanged mode is ignored. Mode
    /// 0 sets the finish time, 1 starts the cost boost and 2 starts sudden death.
    /// </summary>
    public static void UpdateGameTimeMode(byte[] buf)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        if (mode == null || mode.isGameOver)
            return;

        IngameInfo info = mode.ingameInfo;

        int oldTimeMode = info.TimeMode;
        int timeMode = BitConverter.ToInt32(buf, 0);

        // Repeats of the current mode do nothing, so the server time in the packet is not applied
        // either.
        if (timeMode == oldTimeMode)
            return;

        info.TimeMode = timeMode;

        long sec = BitConverter.ToInt64(buf, 4);
        TimerManager.updateLastServerTimeByMS(BitConverter.ToInt64(buf, 12));

        switch (info.TimeMode)
        {
            //일반 화면
            case 0:
                info.SetFinishTime(sec);
                break;

            //코스트 충전
            case 1:
                {
                    info.SetFinishTime(sec);

                    // Replays and observers boost every slot's regen gauge, with a boost icon of 4
                    // in Arcade_EnergyBoost and 2 otherwise. Players boost only their own gauge.
                    if (mode is Replay || MainSystem.IsObserver)
                    {
                        Replay replayScene = mode as Replay;
                        ListMap<int, int> slotIndexInfo = null;
                        BattleEnum replayMode = BattleEnum.Off_None;
                        if (replayScene != null)
                        {
                            slotIndexInfo = replayScene.GetSlotIndexToEntityId();
                            replayMode = ReplaySystem.BattleEnum;
                        }
                        else if (MainSystem.IsObserver)
                        {
                            var game = MainSystem.ui.Get<Game>();
                            if (game != null)
                            {
                                slotIndexInfo = game.GetObserver().GetSlotIndexToEntityId();
                                replayMode = (BattleEnum)(MainSystem.observerInfo.targetGameInfo.mode);
                            }
                        }

                        for (int i = 0; i < slotIndexInfo.Count; ++i)
                        {
                            RegenGauageSystem regen = mode.GetRegenGauageSystem(slotIndexInfo[i]);
                            if (regen)
                            {
                                regen.SetBoostBattlePoint();
                            }
                            
                            EnergyBoostIcon boost = mode.GetEnergyBoostIcon(slotIndexInfo[i]);
                            if(boost)
                            {
                                boost.SetBoostValue(replayMode == BattleEnum.Arcade_EnergyBoost ? 4 : 2);
                            }
                        }
                    }
                    else
                    {
                        RegenGauageSystem regen = mode.GetRegenGauageSystem(playerEntityID);
                        if (regen)
                        {
                            regen.SetBoostBattlePoint();
                        }

                        EnergyBoostIcon boost = mode.GetEnergyBoostIcon(playerEntityID);
                        if (boost)
                        {
                            switch(MainSystem.level.mode)
                            {
                                case BattleEnum.Arcade_EnergyBoost: boost.SetBoostValue(4); break;
                                // The tutorial hides the boost icon instead of showing a value.
                                case BattleEnum.Off_Tutorial: boost.gameObject.SetActive(false); break;
                                default: boost.SetBoostValue(2); break;
                            }
                        }
                    }

                    info.PlayBgm(GameTimeMode.Boost_BattlePoint);

                    // An old mode of -1 means the mode is being set for the first time, so no
                    // alert message is shown.
                    if (oldTimeMode != -1)
                    {
                        info.alert.AddMessage(StringTable.Get("INGAME_MSG_06"), new Color(1f, 0.8f, 0f));
                    }
                }
                break;

            //돌연사 효과
            case 2:
                {
                    info.SetSuddenDeath(sec);

                    info.PlayBgm(GameTimeMode.SuddenDeath);

                    if (oldTimeMode != -1)
                    {
                        // The message is formatted with the game duration minus the sudden death
                        // time from the stage config.
                        string msg = string.Format(StringTable.Get("INGAME_MSG_07"), MainSystem.level.stageConfig.GameTime.GameDurationTime - MainSystem.level.stageConfig.GameTime.GameSuddenDeathTime);
                        info.alert.AddMessage(msg, Color.white, 1);
                        info.alert.AddMessage(StringTable.Get("INGAME_MSG_23"), Color.white, 1);
                    }


                    // Only observers boost every slot in sudden death; players get no regen change
                    // here.
                    if (MainSystem.IsObserver)
                    {
                        var game = MainSystem.ui.Get<Game>();
                        if (game != null)
                        {
                            ListMap<int, int> slotIndexInfo = game.GetObserver().GetSlotIndexToEntityId();
                            for (int i = 0; i < slotIndexInfo.Count; ++i)
                            {
                                RegenGauageSystem regen = mode.GetRegenGauageSystem(slotIndexInfo[i]);
                                if (regen)
                                {
                                    regen.SetBoostBattlePoint();
                                }

                                EnergyBoostIcon boost = mode.GetEnergyBoostIcon(slotIndexInfo[i]);
                                if (boost)
                                {
                                    boost.SetBoostValue((BattleEnum)MainSystem.observerInfo.targetGameInfo.mode == BattleEnum.Arcade_EnergyBoost ? 4 : 2);
                                }
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Total-war version of the time-mode update, using the same buffer layout and repeat check.
    /// The finish time is set for every mode before the mode-specific handling. Mode 1 opens card
    /// deployment, 2 starts combat and hides cards, and 3 waits for the next deployment and shows
    /// cards.
    /// </summary>
    public static void UpdateGameTimeMode_TotalWar(byte[] buf)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

        if (mode == null || mode.isGameOver)
            return;

        IngameInfo info = mode.ingameInfo;

        int oldTimeMode = info.TimeMode;
        int timeMode = BitConverter.ToInt32(buf, 0);

        if (timeMode == oldTimeMode)
            return;

        info.TimeMode = timeMode;

        long sec = BitConverter.ToInt64(buf, 4);
        TimerManager.updateLastServerTimeByMS(BitConverter.ToInt64(buf, 12));

        info.SetFinishTime(sec);

        switch (info.TimeMode)
        {
            //카드 배치 시간
            case 1:
                {
                    mode.arcadeInfoState.StartTimer((float)MainSystem.level.stageConfig.Etc.UnitDepployTime);
                    //알림 메시지 : 사령관님 명령을 기다리는 중입니다.
                    info.alert.AddMessage(StringTable.Get("ARCADE_207_TIP_01"), false, true);
                }
                break;

            //전투 개시
            case 2:
                {
                    // Combat start stops the deployment timer and deselects card slots, for every
                    // slot in observer view or only the player's otherwise.
                    mode.arcadeInfoState.ActionFadeoutTimer();
                    mode.arcadeInfoState.StopTimer();

                    if (mode is Game)
                    {
                        if (MainSystem.IsObserver)
                        {
                            Game game = mode as Game;
                            ListMap<int, int> slotIndexInfo = game.GetObserver().GetSlotIndexToEntityId();
                            for (int i = 0; i < slotIndexInfo.Count; ++i)
                            {
                                game.GetSelectCardSystem(slotIndexInfo[i]).ForceDeselectSlot();
                            }
                            ResetFollowExhibit();
                            game.GetObserver().cardGroupRoot.SetActive(false);
                        }
                        else
                        {
                            mode.GetSelectCardSystem(playerEntityID).ForceDeselectSlot();
                            ResetFollowExhibit();
                            if (mode.cardGroupRoot)
                            {
                                mode.cardGroupRoot.SetActive(false);
                            }
                        }
                    }

                    info.alert.AddMessageTerm("INGAME_MSG_03", 10, NoticePosition.Start, 1);
                }
                break;

            //카드 배치 대기
            case 3:
                {
                    // The card inventory flags are cleared so each new deployment round starts
                    // fresh.
                    mode.arcadeInfoState.UpdateUI();
                    isInitializedCardInventory.Clear();

                    //알림 메시지 : 적 부대의 출현이 예측됨으로...
                    info.alert.AddMessage(StringTable.Get("ARCADE_207_TIP_02"), false, true);

                    if (MainSystem.IsObserver)
                    {
                        Game game = mode as Game;
                        if (game != null)
                        {
                            game.GetObserver().cardGroupRoot.SetActive(true);
                        }
                    }
                    else if (mode.cardGroupRoot)
                    {
                        mode.cardGroupRoot.SetActive(true);
                    }
                }
                break;

        }

        // Every change refreshes the boost icons, for all slots in replay and observer views or
        // only the player's otherwise.
        if (mode is Game)
        {
            if (MainSystem.IsObserver)
            {
                ListMap<int, int> slotIndexInfo = (mode as Game).GetObserver().GetSlotIndexToEntityId();
                for (int i = 0; i < slotIndexInfo.Count; ++i)
                {
                    EnergyBoostIcon boost = mode.GetEnergyBoostIcon(slotIndexInfo[i]);
                    if (boost)
                    {
                        boost.UpdateUI();
                    }
                }
            }
            else
            {
                EnergyBoostIcon boost = mode.GetEnergyBoostIcon(playerEntityID);
                if (boost)
                {
                    boost.UpdateUI();
                }
            }
        }
        else if (mode is Replay)
        {
            ListMap<int, int> slotIndexInfo = (mode as Replay).GetSlotIndexToEntityId();
            for (int i = 0; i < slotIndexInfo.Count; ++i)
            {
                EnergyBoostIcon boost = mode.GetEnergyBoostIcon(slotIndexInfo[i]);
                if (boost)
                {
                    boost.UpdateUI();
                }
            }
        }
    }

    //arcade exhibit functions
    public static void ClearAllExhibit()
    {
        // This and the exhibit helpers below do nothing when there is no SingleModeGame or no
        // exhibitRoot.
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.Clear();
    }

    /// <summary>
    /// Takes the oldest pooled hidden exhibit for the prefab name and removes it from the pool;
    /// null when none is pooled.
    /// </summary>
    public static Exhibit PopHideExhibit(string prefabName)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return null;
        }
        if (mode.exhibitRoot == null)
        {
            return null;
        }
        if (!mode.exhibitRoot.hideExhibitDict.ContainsKey(prefabName))
        {
            return null;
        }

        List<Exhibit> list = mode.exhibitRoot.hideExhibitDict[prefabName];
        if (list.Count <= 0)
        {
            return null;
        }

        Exhibit ex = list[0];
        list.RemoveAt(0);
        return ex;
    }

    public static bool IsExistHideExhibit(string prefabName)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return false;
        }
        if (mode.exhibitRoot == null)
        {
            return false;
        }
        if (!mode.exhibitRoot.hideExhibitDict.ContainsKey(prefabName))
        {
            return false;
        }
        if (mode.exhibitRoot.hideExhibitDict[prefabName].Count <= 0)
        {
            return false;
        }

        return true;
    }

    public static void SetExhibit(Vector3 center, CardUnit cardUnit, int ownerEntityId)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.AddExhibit(center, cardUnit, ownerEntityId);
    }

    public static void SetExhibitPos(Vector3 center)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.SetPositon(center);
    }

    public static void ShowExhibit(int flag)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.Show(flag);
    }


    /// <summary>
    /// Unlinking the exhibit from the touch position also unlinks the arrow exhibit; linking leaves
    /// the arrow alone.
    /// </summary>
    public static void LinkExhibitToTouchPos(bool active)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.LinkExhibitToTouchPos(active);

        if(active == false)
        {
            LinkArrowExhibitToTouchPos(false);
        }
    }

    public static void LinkArrowExhibitToTouchPos(bool active)
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.LinkArrowExhibitToTouchPos(active);
    }
    public static void ResetFollowExhibit()
    {
        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }
        if (mode.exhibitRoot == null)
        {
            return;
        }

        mode.exhibitRoot.ResetFollowExhibit();
    }

    /// <summary>
    /// In PVE mode the mission is told about the spend first. If the PVE scene is missing, the
    /// method returns before the exhibit update.
    /// </summary>
    public static void ConsumeCost(Vector3 pos, int cardID, int cost)
    {
        SingleModeGame mode;

        if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
        {
            PVEBaseGame pve = MainSystem.ui.Get<PVEBaseGame>();
            if (pve == null)
                return;

            pve.MissionState.OnConsumeCoset(cardID, cost);
        }

        mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null) return;
        if (mode.exhibitRoot == null) return;

        mode.exhibitRoot.SetPositon(pos);
        mode.exhibitRoot.ConsumeCost(cardID, cost);
    }

    /// <summary>
    /// Returns an exhibit to the hidden pool under its prefab name, creating the list on first use;
    /// PopHideExhibit hands them out oldest first.
    /// </summary>
    public static void PushHideExhibit(Exhibit exhibut)
    {
        if (exhibut == null)
        {
            return;
        }

        SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();
        if (mode == null)
        {
            return;
        }

        if (mode.exhibitRoot == null)
        {
            return;
        }

        if (!mode.exhibitRoot.hideExhibitDict.ContainsKey(exhibut.PREFAB_NAME))
        {
            mode.exhibitRoot.hideExhibitDict.Add(exhibut.PREFAB_NAME, new List<Exhibit>());
        }
        
        mode.exhibitRoot.hideExhibitDict[exhibut.PREFAB_NAME].Add(exhibut);
    }

    /// <summary>
    /// Reapplies the death camera effect when the player's leader, live or parked, is dead.
    /// </summary>
    public static void ForceDeathEffect()
    {
        Unit unit = GetPlayerUnit(true);
        if (unit && unit.isDead)
        {
            unit.ForceCameraEffect();
        }
    }

    //넥서스나 타워로 플레이어를 밀어내기 위해 사용
    public static void CheckCollision(Unit unit, ref Vector3 testPos)
    {
        // Only leaders are pushed, and only away from opposing towers and nexuses.
        if (unit.UnitType != GameEntityMajorType.Entity_Leader)
            return;

        List<Unit> unitList = null;
        if (unit.team == TeamType.Dark)
        {
            unitList = TeamUnitList(TeamType.Light);
        }
        else if (unit.team == TeamType.Light)
        {
            unitList = TeamUnitList(TeamType.Dark);
        }

        // The push happens when the centres are closer than the sum of the sizes: sizes 1 and 2 at
        // distance 2.5 overlap.
        float uSize = unit.property.UnitSize;
        for (int i = 0, len = unitList.Count; i < len; ++i)
        {
            if (unitList[i].UnitType == GameEntityMajorType.Entity_Tower || unitList[i].UnitType == GameEntityMajorType.Entity_Nexus)
            {
                Vector3 addVel = (testPos - unitList[i].position).normalized;
                float _distance = (testPos - unitList[i].position).magnitude;

                if (uSize + unitList[i].property.UnitSize > _distance)
                {
                    // testPos moves one unit per second away from the structure's centre, scaled
                    // by this frame's deltaTime, and only the first overlapping structure is
                    // handled.
                    testPos += addVel * Time.deltaTime;
                    return;
                }
            }
        }
    }
	
	/// <summary>
	/// Picks the update decoder for a protocol version. Versions 6 and 7 share one implementation,
	/// and an unknown version logs an error and leaves the updator null, which makes
	/// ListenUpdateEntityImpl drop all updates.
	/// </summary>
	public static void SetUnitStateUpdator(int version)
    {
        unitStateUpdator = null;

        switch(version)
        {
            case 1: unitStateUpdator = new UnitStateUpdator_V1(); break;
            case 2: unitStateUpdator = new UnitStateUpdator_V2(); break;
            case 3: unitStateUpdator = new UnitStateUpdator_V3(); break;
            case 4: unitStateUpdator = new UnitStateUpdator_V4(); break;
            case 5: unitStateUpdator = new UnitStateUpdator_V5(); break;
			case 6: case 7: unitStateUpdator = new UnitStateUpdator_V6(); break;
			
			case 8: unitStateUpdator = new UnitStateUpdator_V8(); break;
			
			case 9: unitStateUpdator = new UnitStateUpdator_V9(); break;
			
			case 10: unitStateUpdator = new UnitStateUpdator_V10(); break;
			
			case 11: unitStateUpdator = new UnitStateUpdator_V11(); break;
	        case 20: unitStateUpdator = new UnitStateUpdator_V20(); break;
	        case 21: unitStateUpdator = new UnitStateUpdator_V21(); break;
			case 22: unitStateUpdator = new UnitStateUpdator_V22(); break;
			case 23: unitStateUpdator = new UnitStateUpdator_V23(); break;

			default:
                Debug.LogError(string.Format("Invalid Unit State Updator : {0}", version));
                break;
        }
    }

    /// <summary>
    /// Re-applies team colour on every live unit's HUD.
    /// </summary>
    public static void CorrectTeamColor()
    {
        for (int i = 0, len = objectDict.Count; i < len; ++i)
        {
            Unit unit = objectDict.GetAt(i);
            if (unit && unit.HUD)
            {
                unit.HUD.SetTeamColor(unit);
            }
        }
    }

    /// <summary>
    /// True only in Off_Rune_AT mode, when both the stage's ATAT_Id and unitId are non-zero and
    /// equal.
    /// </summary>
    public static bool IsAT_Unit(int unitId)
    {
        if (MainSystem.level.mode != BattleEnum.Off_Rune_AT)
            return false;

        if (MainSystem.level.stageConfig.ATAT_Id == 0 || unitId == 0)
            return false;

        if (MainSystem.level.stageConfig.ATAT_Id != unitId)
            return false;

        return true;
    }


    //private members
    static Vector3 lookAtPosition;
}
