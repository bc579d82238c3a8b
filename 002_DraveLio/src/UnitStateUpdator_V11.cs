/*
 * Handles reduce-cost and team-change updates and passes every other state type to the V10
 * updater. A reduce-cost update replaces the player's cost table and then refreshes the local
 * player's card selection. A team change reassigns owner and parent. If the side actually differs,
 * it also switches the team and rebuilds the HUD's team look and HP segments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitStateUpdator_V11 : UnitStateUpdator_V10
{
  public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
  {
    SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
    if ((UnityEngine.Object) ui == (UnityEngine.Object) null || ui.isGameOver)
      return;
    switch ((UnitStateUpdator_V1.EntityUpdateStateType) updatState)
    {
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_ReduceCostInfo:
        PlayerData playerData = UnitManager.GetPlayerDataByEntityID(entityId);
        if (playerData != null)
        {
          if (playerData.reduceCostList == null)
            playerData.reduceCostList = new Dictionary<int, int>();
          playerData.reduceCostList.Clear();
          // The payload is a run of 8-byte pairs, a key int then a value int. Keys of zero or
          // below are skipped, and a repeated key makes Dictionary.Add throw.
          for (int index = 0; index < dataSize; index += 4 + 4)
          {
            int key = BitConverter.ToInt32(buf, index);
            int num = BitConverter.ToInt32(buf, index + 4);
            if (key > 0)
              playerData.reduceCostList.Add(key, num);
          }
        }
        // This refresh runs even when no player data was found for the entity.
        SelectCardSystem selectCardSystem = ui.GetSelectCardSystem(UnitManager.playerEntityID);
        if (!((UnityEngine.Object) null != (UnityEngine.Object) selectCardSystem))
          break;
        selectCardSystem.UpdateReduceCost(true);
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_ChangeTeam:
        Unit unit = UnitManager.GetUnit(entityId);
        if ((UnityEngine.Object) unit != (UnityEngine.Object) null)
        {
          int num1 = BitConverter.ToInt32(buf, 0);
          int num2 = BitConverter.ToInt32(buf, 4);
          int num3 = BitConverter.ToInt32(buf, 8);
          int num4 = BitConverter.ToInt32(buf, 12);
          // Only the third and fourth ints are used. The third becomes both owner and parent id,
          // and the fourth is the team compared with the unit's current one.
          unit.parentEntityId = unit.ownerEntityId = num3;
          if ((TeamType) num4 != unit.team)
          {
            unit.ChangeTeam();
            unit.HUD.SetTeam(unit);
            unit.HUD.InitHpSegment(unit.property.MaxHp);
            break;
          }
          break;
        }
        break;
      default:
        base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
        break;
    }
  }
}
