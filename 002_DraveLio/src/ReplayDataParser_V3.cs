/*
 * Reads version-3 AI entity creation and level resource records from the loader and re-emits them
 * as packets, field for field, in stream order.
 */
using UnityEngine;

public class ReplayDataParser_V3 : ReplayDataParser_V2
{
    public override bool Parse_AiCreateEntity(int occurTime)
    {
        // Twelve values in fixed order: four ints (host net id, entity id, prefab index, team),
        // then position, velocity and two look components as floats.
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
        packetData.End();

        return true;
    }

    public override bool Parse_LevelResourceData(int occurTime)
    {
        // Only the first level resource record becomes a packet. loadedLevelResPacket stays false
        // until this method finishes once, and later calls still read every field so the loader
        // stays aligned with the next record.
        if (!loadedLevelResPacket)
        {
            packetData.Begin(IngamePacketData.DataType.LevelResourceData, occurTime);
        }

        // The leading value, which is the recording user's usn written by the recorder, is read
        // and discarded.
        loader.ReadData_BigInteger();
        int count = loader.ReadData_Integer();
        if (!loadedLevelResPacket)
        {
            packetData.AddData(count);
        }
        // Each entry is eight values. On the first record, a count of zero emits a packet holding
        // only the count.
        for (int i = 0; i < count; ++i)
        {
            int startEntityId = loader.ReadData_Integer();
            int team = loader.ReadData_Integer();
            int entityUnitId = loader.ReadData_Integer();
            float pos_x = loader.ReadData_Float();
            float pos_y = loader.ReadData_Float();
            float pos_z = loader.ReadData_Float();
            float maxHP = loader.ReadData_Float();
            float look_x = loader.ReadData_Float();
            if (!loadedLevelResPacket)
            {
                packetData.AddData(startEntityId);
                packetData.AddData(team);
                packetData.AddData(entityUnitId);
                packetData.AddData(pos_x);
                packetData.AddData(pos_y);
                packetData.AddData(pos_z);
                packetData.AddData(maxHP);
                packetData.AddData(look_x);
            }
        }

        if (!loadedLevelResPacket)
        {
            packetData.End();
        }
        // Set after the first pass, so any further record is consumed but dropped.
        loadedLevelResPacket = true;
        return true;
    }
}
