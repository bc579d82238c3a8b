/*
 * Records version-1 replay packets. Each method unboxes its positional arguments by index, opens a
 * packet of the matching data type, adds the fields in a fixed order and closes the packet. The
 * casts unbox exactly, so an argument boxed as another type throws InvalidCastException. User info
 * is serialized whole through grmar into a Message, while ping alarms look up the sender's team
 * from the live player unit.
 */
using Nettention.Proud;
using System;
using System.Collections.Generic;

public class ReplayDataRecorder_V1 : ReplayDataRecorderImpl
{
    public override bool Record_LoadLevel(params object[] datas)
	{
		int levelId = (int)datas[0];
		int mode = (int)datas[1];

		packetCapture.BeginPacket(IngamePacketData.DataType.LoadLevel);
		packetCapture.AddData(levelId);
		packetCapture.AddData(mode);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_DemoStartGame(params object[] datas)
	{
		float gameStartTime = (float)datas[0];

		packetCapture.BeginPacket(IngamePacketData.DataType.DemoStartGame);
		packetCapture.AddData(gameStartTime);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_AiCreateEntity(params object[] datas)
	{
		// Eleven values: four ints, then position, velocity and a single look component. No look_y
		// is recorded in this version.
		int hostNetId = (int)datas[0];
		int entityId = (int)datas[1];
		int prefabIndex = (int)datas[2];
		int team = (int)datas[3];
		float pos_x = (float)datas[4];
		float pos_y = (float)datas[5];
		float pos_z = (float)datas[6];
		float vel_x = (float)datas[7];
		float vel_y = (float)datas[8];
		float vel_z = (float)datas[9];
		float look_x = (float)datas[10];

		packetCapture.BeginPacket(IngamePacketData.DataType.AiCreateEntity);
		packetCapture.AddData(hostNetId);
		packetCapture.AddData(entityId);
		packetCapture.AddData(prefabIndex);
		packetCapture.AddData(team);
		packetCapture.AddData(pos_x);
		packetCapture.AddData(pos_y);
		packetCapture.AddData(pos_z);
		packetCapture.AddData(vel_x);
		packetCapture.AddData(vel_y);
		packetCapture.AddData(vel_z);
		packetCapture.AddData(look_x);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_AiUpdateEntity(params object[] datas)
	{
		int entityId = (int)datas[0];
		int prefabIndex = (int)datas[1];
		ByteArray data = (ByteArray)datas[2];
		// The size is written before the bytes so the blob's length is known when reading; an
		// empty array records a size of 0.
		int size = data.Count;

		packetCapture.BeginPacket(IngamePacketData.DataType.AiUpdateEntity);
		packetCapture.AddData(entityId);
		packetCapture.AddData(prefabIndex);
		packetCapture.AddData(size);
		packetCapture.AddData(data);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_AiDestroyEntity(params object[] datas)
	{
		int entityId = (int)datas[0];

		packetCapture.BeginPacket(IngamePacketData.DataType.AiDestroyEntity);
		packetCapture.AddData(entityId);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_LevelResourceData(params object[] datas)
	{
		List<PktLevelResourceData> levelResData = (List<PktLevelResourceData>)datas[0];

		packetCapture.BeginPacket(IngamePacketData.DataType.LevelResourceData);
		// The recording user's usn leads the packet, ahead of the entry count. The parsers read it
		// and discard it, and seven values per entry follow the count.
		packetCapture.AddData(MainSystem.usn);
		packetCapture.AddData(levelResData.Count);
		foreach (PktLevelResourceData data in levelResData)
		{
			packetCapture.AddData(data.startEntityId);
			packetCapture.AddData(data.team);
			packetCapture.AddData(data.entityUnitId);
			packetCapture.AddData(data.pos_x);
			packetCapture.AddData(data.pos_y);
			packetCapture.AddData(data.pos_z);
			packetCapture.AddData(data.maxHP);
		}
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_PingAlarm(params object[] datas)
	{
		long usn = (long)datas[0];
		int hostNetId = (int)datas[1];
		float x = (float)datas[2];
		float y = (float)datas[3];
		float z = (float)datas[4];

		// Dark is the fallback when no player unit matches hostNetId, so the packet always carries
		// a team value.
		TeamType teamType = TeamType.Dark;

		Unit unit = UnitManager.GetPlayerUnit(hostNetId, true);
		if (unit)
		{
			teamType = unit.playerData.team;
		}

		packetCapture.BeginPacket(IngamePacketData.DataType.PingAlarm);
		// The packet stores the looked-up team rather than hostNetId.
		packetCapture.AddData(usn);
		packetCapture.AddData((int)teamType);
		packetCapture.AddData(x);
		packetCapture.AddData(y);
		packetCapture.AddData(z);
		packetCapture.EndPacket();

		return true;
	}

    public override bool Record_EmotionAlarm(params object[] datas)
    {
        long usn = (long)datas[0];
        int emotionCode = (int)datas[1];

        packetCapture.BeginPacket(IngamePacketData.DataType.EmotionAlarm);
        packetCapture.AddData(usn);
        packetCapture.AddData(emotionCode);
        packetCapture.EndPacket();

        return true;
    }

    public override bool Record_UserInfo_byClient(params object[] datas)
	{
		PktRoomUserInfo info = (PktRoomUserInfo)datas[0];

		// The user must already be in MainSystem's match data and have at least one deck entry.
		// userData.Value throws when nothing was found, and decks[0] is read unchecked.
		MatchUserData? userData = null;
		MainSystem.GetMatchUserData(info.uid, out userData);

		// The leader card is the first deck value divided by 100 after the uint cast, so 100523
		// records 1005. The remaining flags are fixed to zero or false.
		PktMatchUserInfo match_info = new PktMatchUserInfo()
		{
			usn = info.uid,
			elo = info.user_elo,
			level = info.account_level,
			ladder_rank = info.ladder_rank,
			leaderCard = (uint)userData.Value.decks[0] / 100,
			good_point = 0,
			send_good = false,
			ai_id = info.ai_id,
			nick = userData.Value.nickname,
			is_login = false,
			is_connected = false,
			is_loading = false,
			is_intro = false,
			is_leader_create = false,
			slot_idx = info.slot_id,
			clanName = userData.Value.clanName,
			clanNo = userData.Value.clanNo,
		};

		// Clearing first leaves deckinfo holding exactly the decks from userData, in their stored
		// order.
		match_info.deckinfo.Clear();
		for (int i = 0; i < userData.Value.decks.Length; ++i)
		{
			match_info.deckinfo.Add(userData.Value.decks[i]);
		}

		// The serialized bytes are stored as one blob; ReplayDataParser_V11.LoadUserInfo reads
		// them back with grmar.Read.
		Message msg = new Message();
		grmar.Write(msg, match_info);

		packetCapture.BeginPacket(IngamePacketData.DataType.UserInfo_byClient);
		packetCapture.AddData(msg.Data);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_GameOver_byClient(params object[] datas)
	{
		PktGameOverDetail info = (PktGameOverDetail)datas[0];
		List<PktLeaderBattleRecord> leaderBattleRecords = (List<PktLeaderBattleRecord>)datas[1];

		packetCapture.BeginPacket(IngamePacketData.DataType.GameOver_byClient);
		// Writes the winning faction, then the record count, then six values per leader record. An
		// empty list records just the faction and a zero count.
		packetCapture.AddData(info.winfaction);
		packetCapture.AddData(leaderBattleRecords.Count);
		for (int i = 0; i < leaderBattleRecords.Count; ++i)
		{
			var record = leaderBattleRecords[i];
			packetCapture.AddData(record.Usn);
			packetCapture.AddData(record.LeaderId);
			packetCapture.AddData(record.EnemyLeaderKillCount);
			packetCapture.AddData(record.EnemyTowerKillCount);
			packetCapture.AddData(record.LeaderDieCount);
			packetCapture.AddData(record.EnemyNexusKillCount);
		}
		packetCapture.EndPacket();

		return true;
	}
}
