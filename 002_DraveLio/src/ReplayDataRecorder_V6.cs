/*
 * Version-6 recording widens two packets: AI entity creation gains look_y and maxHP, and each
 * level resource entry gains skill cool time and max second HP. These are the layouts
 * ReplayDataParser_V6 reads.
 */
using Nettention.Proud;
using System;
using System.Collections.Generic;

public class ReplayDataRecorder_V6 : ReplayDataRecorder_V3
{
	public override bool Record_AiCreateEntity(params object[] datas)
	{
		// Expects thirteen arguments. Indexes 11 and 12 are new, so a call with the
		// eleven-argument V1 form throws IndexOutOfRangeException.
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
		float look_y = (float)datas[11];
		float maxHP = (float)datas[12];//버전6에 추가되었음

		// Thirteen values are written, in the order ReplayDataParser_V6.Parse_AiCreateEntity reads
		// them.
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
		packetCapture.AddData(look_y);
		packetCapture.AddData(maxHP);
		packetCapture.EndPacket();

		return true;
	}

	public override bool Record_LevelResourceData(params object[] datas)
	{
		List<PktLevelResourceData> levelResData = (List<PktLevelResourceData>)datas[0];

		packetCapture.BeginPacket(IngamePacketData.DataType.LevelResourceData);
		// The usn and count lead as in V1, and each entry is now nine values, which is what the
		// parser's version-6 loop consumes.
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
			packetCapture.AddData(data.skillCoolTime);//버전6에 추가되었음
			packetCapture.AddData(data.maxSecondHP);//버전6에 추가되었음
		}
		packetCapture.EndPacket();

		return true;
	}
}
