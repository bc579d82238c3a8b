/*
 * Version-7 AI entity creation recording takes its HP values from a PktEntityCreateData object
 * instead of loose floats, writing fifteen values per record.
 */
using Nettention.Proud;

public class ReplayDataRecorder_V7 : ReplayDataRecorder_V6
{
	public override bool Record_AiCreateEntity(params object[] datas)
	{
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
		// Index 11 now holds the create-data object rather than look_y, so no second look
		// component is recorded.
		PktEntityCreateData createData = (PktEntityCreateData)datas[11];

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
		// Four HP values from the create data follow look_x, bringing the total to the fifteen
		// that ReplayDataParser_V7 reads.
		packetCapture.AddData(createData.hp);
		packetCapture.AddData(createData.maxHP);
		packetCapture.AddData(createData.secondHP);
		packetCapture.AddData(createData.maxSecondHP);
		packetCapture.EndPacket();

		return true;
	}
}
