/*
 * Version-6 reading of AI entity creation and level resources. It follows ReplayDataParser_V3,
 * except that created entities get maxHP appended. Each level resource entry reads skill cool time
 * and max second HP where V3 read a single look value.
 */
using UnityEngine;

public class ReplayDataParser_V6 : ReplayDataParser_V3
{
    public override bool Parse_AiCreateEntity(int occurTime)
    {
        int hostNetId = loader.ReadData_Integer();
        int entityId = loader.ReadData_Integer();
        int prefabIndex = loader.ReadData_Integer();
        int team = loader.ReadData_Integer();
        float pos_x = loader.ReadData_Float();
        float pos_y = loader.ReadData_Float();
        float pos_z = loader.ReadData_Float();
        float vel_x = loader.ReadData_Float();
        float vel_y = loader.ReadData_Float();
        float vel_z = loader.ReadData_Float();
        float look_x = loader.ReadData_Float();
        float look_y = loader.ReadData_Float();
        float maxHP = loader.ReadData_Float();//버전 6에 추가되었음

        // The packet now holds thirteen values, matching what ReplayDataRecorder_V6 writes for
        // this record.
        packetData.Begin(IngamePacketData.DataType.AiCreateEntity, occurTime);
        packetData.AddData(hostNetId);
        packetData.AddData(entityId);
        packetData.AddData(prefabIndex);
        packetData.AddData(team);
        packetData.AddData(pos_x);
        packetData.AddData(pos_y);
        packetData.AddData(pos_z);
        packetData.AddData(vel_x);
        packetData.AddData(vel_y);
        packetData.AddData(vel_z);
        packetData.AddData(look_x);
        packetData.AddData(look_y);
        packetData.AddData(maxHP);
        packetData.End();

        return true;
    }

    public override bool Parse_LevelResourceData(int occurTime)
    {
        // As in V3, only the first level resource record is emitted. Later records are read
        // through and discarded so the following records start at the right place.
        if (!loadedLevelResPacket)
        {
            packetData.Begin(IngamePacketData.DataType.LevelResourceData, occurTime);
        }

        // Discards the usn that the recorder writes ahead of the count.
        loader.ReadData_BigInteger();
        int count = loader.ReadData_Integer();
        if (!loadedLevelResPacket)
        {
            packetData.AddData(count);
        }
        // Each entry is nine values here, the layout ReplayDataRecorder_V6 writes. Reading the
        // eight-value V3 layout would shift every later field.
        for (int i = 0; i < count; ++i)
        {
            int startEntityId = loader.ReadData_Integer();
            int team = loader.ReadData_Integer();
            int entityUnitId = loader.ReadData_Integer();
            float pos_x = loader.ReadData_Float();
            float pos_y = loader.ReadData_Float();
            float pos_z = loader.ReadData_Float();
            float maxHP = loader.ReadData_Float();
            float skillCoolTime = loader.ReadData_Float();//버전 6에 추가되었음
            float maxSecondHP = loader.ReadData_Float();//버전 6에 추가되었음
            if (!loadedLevelResPacket)
            {
                packetData.AddData(startEntityId);
                packetData.AddData(team);
                packetData.AddData(entityUnitId);
                packetData.AddData(pos_x);
                packetData.AddData(pos_y);
                packetData.AddData(pos_z);
                packetData.AddData(maxHP);
                packetData.AddData(skillCoolTime);
                packetData.AddData(maxSecondHP);
            }
        }

        if (!loadedLevelResPacket)
        {
            packetData.End();
        }
        // Marks the packet as emitted, so repeated records in the same replay add nothing.
        loadedLevelResPacket = true;
        return true;
    }
}
