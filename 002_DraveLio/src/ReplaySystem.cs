/*
 * Rebuilds a recorded match from replay data. One static loader, recorder and packet buffer are
 * created once. The Load methods reset per-replay state and hand the bytes to the loader, then
 * FlushPacket decodes each buffered packet through ProcessPacket into calls on UnitManager,
 * MainSystem and the UI. Packet fields are read strictly in order, and their layout depends on
 * loader.DataVersion, so a replay must be loaded before any packet is flushed. The only decoding
 * state kept between packets is the one-shot trace-list flag, which ResetData clears.
 */
using System;
using System.IO;
using Nettention.Proud;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static entry point for replay playback and recording: owns the single loader, recorder and packet
/// buffer and turns each recorded packet back into game state.
/// </summary>
public class ReplaySystem
{
	/// <summary>
	/// Current replay format number; ProcessPacket picks field layouts by comparing
	/// loader.DataVersion with thresholds 3, 6, 7, 8 and 9.
	/// </summary>
	public const int VERSION_CURRENT = 8;
	private static ReplayDataLoader loader = null;
	private static ReplayDataRecorderImpl recorder = null;
	private static IngamePacketData packetData = null;
	private static TeamType mainTeamType = TeamType.Unknown;
	private static BattleEnum battleEnum = BattleEnum.Off_None;
	public static ReplayDataLoader Loader{get {return loader;}}
	public static ReplayDataRecorderImpl Recorder {get {return recorder;}}
	public static IngamePacketData PacketData {get {return packetData;}}
	public static TeamType MainTeamType { get { return mainTeamType; } }
	public static BattleEnum BattleEnum { get { return battleEnum; } }

	private static bool makeAllTraceList = false;
    public static bool skipFrame = false;
    public static List<int> skilEntityList = new List<int>();

    /// <summary>
    /// Runs once before first use. The loader is given the same IngamePacketData instance that
    /// PacketData exposes, so both refer to one shared buffer.
    /// </summary>
    static ReplaySystem()
	{
		packetData = new IngamePacketData();
		loader = new ReplayDataLoader(packetData);
		recorder = new ReplayDataRecorder_V7();
	}

	/// <summary>
	/// Clears state tied to one replay; if the trace-list flag stayed true, the next replay would
	/// never build its trace list.
	/// </summary>
	public static void ResetData()
    {
        Replay.fromEditorGUI = false;
		makeAllTraceList = false;
	}

	/// <summary>
	/// Each load entry point resets per-replay state first, then returns what the loader reports
	/// for the file, the stream or the prevalidated bytes.
	/// </summary>
	public static bool LoadReplayFromFile(string fileName, bool zipEncoded, bool encrypted, byte[] encryptKey = null, byte[] encryptIV = null)
	{
		ResetData();
		return loader.LoadDataFromFile(fileName, zipEncoded, encrypted, encryptKey, encryptIV);
	}

	public static bool LoadReplayFromStream(byte[] byteDatas, bool zipEncoded, bool encrypted, byte[] encryptKey = null, byte[] encryptIV = null)
	{
		ResetData();
		return loader.LoadDataFromStream(new MemoryStream(byteDatas), zipEncoded, encrypted, encryptKey, encryptIV);
	}

	public static bool LoadValidatedLocalReplay(byte[] raw) {
		ResetData();
		return loader.LoadValidatedLocalData(raw);
	}

	/// <summary>
	/// Reads the packet's fields from offset onward, advancing index once per item, and returns the
	/// number of items consumed. Unknown types and a UserInfo with no deck slots return 0. Values
	/// that are read and thrown away still advance index, so the later fields stay aligned.
	/// </summary>
	private static int ProcessPacket(IngamePacketData.DataType dataType, double time, BetterList<IngamePacketData.IData> stream, int offset = 0)
	{
		int index = offset;

		switch(dataType)
		{
		case IngamePacketData.DataType.Version:
			IngamePacketData.dataToInt(stream, index++);
			break;
		case IngamePacketData.DataType.UserInfo:
			// Item order is usn, an int, pvpUsn, foil id, deck count, the deck entries, slot
			// index, an int, nick, ladder point, account level, clan name, clan number, ladder
			// rank and faction; with three deck slots this consumes 17 items.
			long usn = IngamePacketData.dataToBigInt(stream, index++);
			IngamePacketData.dataToInt(stream, index++);
			IngamePacketData.dataToUnsignedInt(stream, index++); // pvpUsn
			uint leaderFoliId = IngamePacketData.dataToUnsignedInt(stream, index++); // leaderFoilID

			// deck
			int deckSlotCount = IngamePacketData.dataToInt(stream, index++);
			if (deckSlotCount < 1)
				return 0;
			List<int> deckList = new List<int>();
			for (int i = 0; i < deckSlotCount; i++)
			{
				// From version 7 deck entries are stored signed; older replays stored them
				// unsigned, and they are cast to int here.
				if (loader.DataVersion >= 7)
					deckList.Add(IngamePacketData.dataToInt(stream, index++));
				else
					deckList.Add((int)IngamePacketData.dataToUnsignedInt(stream, index++));
			}
			// The first deck entry is the leader; it sets the hero id and leaderCardId below.
			int[] deckinfo = deckList.ToArray();

			int slotIndex = IngamePacketData.dataToInt(stream, index++);
			IngamePacketData.dataToInt(stream, index++);

			string nick = IngamePacketData.dataToString(stream, index++);
			long ladder_point = IngamePacketData.dataToBigInt(stream, index++);
			int accountLv = IngamePacketData.dataToInt(stream, index++);
			string clanName = IngamePacketData.dataToString(stream, index++);
			Int64 clanNo = IngamePacketData.dataToBigInt(stream, index++);
			int ladder_rank = IngamePacketData.dataToInt(stream, index++);
			int faction = IngamePacketData.dataToInt(stream, index++);

			PlayerData playerData = new PlayerData();
			playerData.usn = usn;
			playerData.team = (TeamType)faction;
			playerData.SetHeroID(deckinfo[0], false);
			playerData.slotIndex = slotIndex;
			// The level is copied only when positive; otherwise PlayerData keeps its own default.
			if (accountLv > 0)
			{
				playerData.accountLevel = accountLv;
			}
			playerData.isEscaped = false;
			playerData.nickname = nick;
			playerData.eraSkillId = Util.GetEraSkillId(deckinfo);
			if(ladder_point > 0)
			{
				playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
				playerData.ai = true;
			}
			// The player is registered with UnitManager and, as MatchUserData, with MainSystem's
			// match users.
			UnitManager.AddPlayerData(playerData);

			PktMatchUserSimpleInfo info = new PktMatchUserSimpleInfo();
			info.usn = playerData.usn;
			info.leaderCardId = deckinfo[0];
			info.foilID = (int)leaderFoliId;
			info.nick = nick;
			info.faction = faction;
			info.clanNo = clanNo;
			info.clanMemberGrade = 0;
			info.ladder_rank = ladder_rank;
			for (int i = 0; i < deckinfo.Length; i++)
				info.deckinfo.Add(deckinfo[i]);
			info.clanName = clanName;
			MainSystem.AddMatchUser(new MatchUserData(info));

			break;
		case IngamePacketData.DataType.LoadLevel:
			{
				// A BattleEnum follows from version 8 and a stage id from version 9; older data
				// gets stage id -1.
				int levelId = IngamePacketData.dataToInt(stream, index++);
				MainSystem.level.SetId(levelId);
				if (loader.DataVersion >= 8)
					battleEnum = (BattleEnum)IngamePacketData.dataToInt(stream, index++);
				if (loader.DataVersion >= 9)
				{
					int stageID = IngamePacketData.dataToInt(stream, index++);
					MainSystem.level.SetStageId(stageID);
				} else
				{
					MainSystem.level.SetStageId(-1);
				}
			}
			break;

		case IngamePacketData.DataType.DemoStartGame:
			// The start time is read only to step past it before the Replay UI starts the demo.
			float gameTime = IngamePacketData.dataToFloat(stream, index++);
			(MainSystem.ui.current as Replay).OnDemoStartGame(MainSystem.pvpClient, "replay");
			break;
		case IngamePacketData.DataType.AiCreateEntity:
			{
				PktEntityCreateData createData = new PktEntityCreateData();

				int parentId = IngamePacketData.dataToInt(stream, index++);
				int entityId = IngamePacketData.dataToInt(stream, index++);
				int teamType = IngamePacketData.dataToInt(stream, index++);
				int unitId = IngamePacketData.dataToInt(stream, index++);

				float pos_x = IngamePacketData.dataToFloat(stream, index++);
				float pos_y = IngamePacketData.dataToFloat(stream, index++);
				float pos_z = IngamePacketData.dataToFloat(stream, index++);
				float dir_x = IngamePacketData.dataToFloat(stream, index++);
				float dir_y = IngamePacketData.dataToFloat(stream, index++);
				float dir_z = IngamePacketData.dataToFloat(stream, index++);

				// Health layout by version: below 7, only maxHP (plus maxSecondHP in version 6)
				// comes before the cooldown; from 7, all four HP values come after it. Version 5
				// consumes 12 items, version 6 consumes 13 and version 7 consumes 15. Before
				// version 3 the cooldown stays -1.
				if (loader.DataVersion < 7)
					createData.maxHP = IngamePacketData.dataToFloat(stream, index++);
				if (loader.DataVersion >= 6 && loader.DataVersion < 7)
					createData.maxSecondHP = IngamePacketData.dataToFloat(stream, index++); //aiCreateEntity.maxSecondHP
				float skillCoolTime = -1;
				if (loader.DataVersion >= 3)
					skillCoolTime = IngamePacketData.dataToFloat(stream, index++);

				if (loader.DataVersion >= 7)
				{
					createData.hp = IngamePacketData.dataToFloat(stream, index++);
					createData.maxHP = IngamePacketData.dataToFloat(stream, index++);
					createData.secondHP = IngamePacketData.dataToFloat(stream, index++);
					createData.maxSecondHP = IngamePacketData.dataToFloat(stream, index++);
				}

				UnitManager.ListenCreateEntity(EntityTypeEnum.Ai, parentId, entityId, teamType, unitId, pos_x, pos_y, pos_z, dir_x, dir_y, dir_z, skillCoolTime, createData);

				// Once every player has a unit, the trace list is built and the tracer is focused
				// on MainSystem.FocusUsn; the flag makes this happen once per replay. With no
				// player data registered, allLoaded stays true, so this fires on the first created
				// entity.
				if (!makeAllTraceList)
				{
					bool allLoaded = true;
					for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
					{
						if (UnitManager.PlayerDatas[i].unit == null)
							allLoaded = false;
					}
					if (allLoaded)
					{
						UnitManager.MakeAllTraceList();
						UnitManager.SetActiveTracer(MainSystem.FocusUsn);
						makeAllTraceList = true;
					}
				}
			}
			break;
		case IngamePacketData.DataType.AiUpdateEntity:
			{
				int entityId = IngamePacketData.dataToInt(stream, index++);
				int updateState = IngamePacketData.dataToInt(stream, index++);
				ByteArray byteArray = IngamePacketData.dataToByteArray(stream, index++);

				UnitManager.ListenUpdateEntity(EntityTypeEnum.Ai, entityId, updateState, byteArray);
			}
			break;
		case IngamePacketData.DataType.AiDestroyEntity:
			{
				int entityId = IngamePacketData.dataToInt(stream, index++);
				UnitManager.ListenDestroyEntity(EntityTypeEnum.Ai, entityId);
			}
			break;
		case IngamePacketData.DataType.LevelResourceData:
			{
				List<PktLevelResourceData> list = new List<PktLevelResourceData>();
				// A count of zero or less yields an empty list. Each entry is 7 items, plus a
				// cooldown from version 3 and maxSecondHP from version 6, so two entries in
				// version 6 use 1 + 2 × 9 = 19 items.
				int nLevelResource = IngamePacketData.dataToInt(stream, index++);

				for (int i = 0; i < nLevelResource; i++)
				{
					PktLevelResourceData levelResuouceData = new PktLevelResourceData();
					levelResuouceData.startEntityId = IngamePacketData.dataToInt(stream, index++);
					levelResuouceData.team = IngamePacketData.dataToInt(stream, index++);
					levelResuouceData.entityUnitId = IngamePacketData.dataToInt(stream, index++);
					levelResuouceData.pos_x = IngamePacketData.dataToFloat(stream, index++);
					levelResuouceData.pos_y = IngamePacketData.dataToFloat(stream, index++);
					levelResuouceData.pos_z = IngamePacketData.dataToFloat(stream, index++);
					levelResuouceData.maxHP = IngamePacketData.dataToFloat(stream, index++); //levelResourceData.maxHP
					levelResuouceData.skillCoolTime = -1;
					if (loader.DataVersion >= 3)
						levelResuouceData.skillCoolTime = IngamePacketData.dataToFloat(stream, index++); //levelResourceData.skillCoolTime
					levelResuouceData.maxSecondHP = 0;
					if (loader.DataVersion >= 6)
						levelResuouceData.maxSecondHP = IngamePacketData.dataToFloat(stream, index++); //levelResourceData.maxSecondHP
					list.Add(levelResuouceData);
				}

				UnitManager.CreateLevelResources(list);
			}
			break;
		case IngamePacketData.DataType.GameOver:
			{
				// The winning team and a record count come first, then six values per record, all
				// handed to the Replay UI.
				int winTeam = IngamePacketData.dataToInt(stream, index++); // winTeam
				List<PktLeaderBattleRecord> listBattleRecordPD = new List<PktLeaderBattleRecord>();
				int nBattleRecord = IngamePacketData.dataToInt(stream, index++);
				for (int i = 0; i < nBattleRecord; i++)
				{
					PktLeaderBattleRecord battleRecordPD = new PktLeaderBattleRecord();

					battleRecordPD.Usn = IngamePacketData.dataToBigInt(stream, index++);
					battleRecordPD.LeaderId = IngamePacketData.dataToInt(stream, index++);
					battleRecordPD.EnemyLeaderKillCount = IngamePacketData.dataToInt(stream, index++);
					battleRecordPD.EnemyTowerKillCount = IngamePacketData.dataToInt(stream, index++);
					battleRecordPD.LeaderDieCount = IngamePacketData.dataToInt(stream, index++);
					battleRecordPD.EnemyNexusKillCount = IngamePacketData.dataToInt(stream, index++);

					listBattleRecordPD.Add(battleRecordPD);
				}

				(MainSystem.ui.current as Replay).OnGameOverDetail(winTeam, listBattleRecordPD);
			}
			break;
		case IngamePacketData.DataType.PingAlarm:
		{
			Int64 senderUsn = IngamePacketData.dataToBigInt(stream, index++);
			TeamType senderTeam = (TeamType)IngamePacketData.dataToInt(stream, index++);
			int signalType = IngamePacketData.dataToInt(stream, index++);
			float posX = IngamePacketData.dataToFloat(stream, index++);
			float posY = IngamePacketData.dataToFloat(stream, index++);
			float posZ = IngamePacketData.dataToFloat(stream, index++);
			// All six fields are consumed before the check, so a dropped ping still returns the
			// right count. It reaches the minimap only when the sender is a known player on the
			// recorded team and a SingleModeGame screen exists.
			PlayerData senderData = UnitManager.GetPlayerData(senderUsn);

			if (senderData != null && senderData.team == senderTeam)
			{
				var battleScene = MainSystem.ui.Get<SingleModeGame>();
				if (battleScene)
				{
					battleScene.minimapHandler.onReceivePingSignal(signalType, posX, posY, posZ);
				}
			}
			break;
		}
		case IngamePacketData.DataType.EmotionAlarm:
		{
			Int64 senderUsn = IngamePacketData.dataToBigInt(stream, index++);
			int idx = IngamePacketData.dataToInt(stream, index++);
			MainSystem.ui.Get<SingleModeGame>().emotionController.OnSelectEmoticonOthers(senderUsn, idx);
			break;
		}
		default:
			return 0;
		}

		return index - offset;
	}

	/// <summary>
	/// The payload starts DATAOFFSET_DATA items into the packet's data list. The result is the
	/// payload items consumed plus DATAOFFSET_TERM, so an unknown type yields DATAOFFSET_TERM
	/// alone.
	/// </summary>
	public static int FlushPacket(IngamePacketData.PacketData packetData)
	{
		int parsed_count = IngamePacketData.DATAOFFSET_DATA;
		int parsedSize = ReplaySystem.ProcessPacket(packetData.GetPacketType(), packetData.GetPacketTime(), packetData.datas, parsed_count);

		return parsedSize + IngamePacketData.DATAOFFSET_TERM;
	}

	public static void SetTeamType(TeamType teamType)
	{
		// Without a real side, one of Dark to Light is picked at random; Range's upper bound is
		// exclusive, hence the +1.
		if (teamType == TeamType.Unknown || teamType == TeamType.Neutral)
		{
			teamType = (TeamType)UnityEngine.Random.Range((int)TeamType.Dark, (int)TeamType.Light + 1);
		}

		mainTeamType = teamType;
	}

	/// <summary>
	/// Milliseconds since game start from Unity's Time.time, truncated; for example, 12.3456 s
	/// gives 12345.
	/// </summary>
	public static int GetTime()
	{
		return (int)(Time.time * 1000);
	}
}
