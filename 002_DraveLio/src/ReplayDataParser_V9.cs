/*
 * Version-9 load-level reading adds a stage id after level id and mode. The stage id is written to
 * the packet and to MainSystem.level, along with the remapped mode.
 */
using UnityEngine;

public class ReplayDataParser_V9 : ReplayDataParser_V7
{
    public override bool Parse_LoadLevel(int occurTime)
    {
        int levelId = loader.ReadData_Integer();
        int mode = loader.ReadData_Integer();
        int stageId = loader.ReadData_Integer();

        eMatchMode matchMode = (eMatchMode)mode;
        if (matchMode == eMatchMode.MentalManagement || matchMode == eMatchMode.MatchingDelayAi)
		{
            mode = (int)BattleEnum.On_1vs1;
		}

        packetData.Begin(IngamePacketData.DataType.LoadLevel, occurTime);
        packetData.AddData(levelId);
        packetData.AddData(mode);
        packetData.AddData(stageId);
        packetData.End();

        MainSystem.level.SetMode((BattleEnum)mode);
        // Level id stays in the packet only; V11 also applies it with SetId.
        MainSystem.level.SetStageId(stageId);
        return true;
    }
}
