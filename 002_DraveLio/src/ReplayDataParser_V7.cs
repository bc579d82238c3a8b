/*
 * Version-7 reading. Load-level records carry only level id and mode, and AI entity creation
 * records gain a second HP pair after maxHP. Level resources keep the V6 layout.
 */
using UnityEngine;

public class ReplayDataParser_V7 : ReplayDataParser_V6
{
    public override bool Parse_LoadLevel(int occurTime)
    {
        // Two values, the layout written by Record_LoadLevel in ReplayDataRecorder_V1. No stage id
        // exists in this version.
        int levelId = loader.ReadData_Integer();
        int mode = loader.ReadData_Integer();

        eMatchMode matchMode = (eMatchMode)mode;
        // MentalManagement and MatchingDelayAi are replayed as On_1vs1 in both the packet and the
        // level state.
        if (matchMode == eMatchMode.MentalManagement || matchMode == eMatchMode.MatchingDelayAi)
		{
            mode = (int)BattleEnum.On_1vs1;
		}

        packetData.Begin(IngamePacketData.DataType.LoadLevel, occurTime);
        packetData.AddData(levelId);
        packetData.AddData(mode);
        packetData.End();

        // Only the mode is applied here; the level id goes into the packet alone.
        MainSystem.level.SetMode((BattleEnum)mode);
        return true;
    }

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
        float secondHP = loader.ReadData_Float();//버전 7에 추가되었음
        float maxSecondHP = loader.ReadData_Float();//버전 7에 추가되었음

        // Fifteen values per record, four ints and eleven floats, the same count
        // ReplayDataRecorder_V7 writes.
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
        packetData.AddData(secondHP);
        packetData.AddData(maxSecondHP);
        packetData.End();

        return true;
    }
}
