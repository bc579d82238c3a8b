/*
 * Handles the battle-point gauge update and passes every other state type to the base updater. The
 * packed gauge value sets the regen gauge for the viewing player. When the second id names an
 * existing unit and the new level is above the current one, the HUD's kill-bonus effects and sound
 * play before the gauge is set.
 */
using System;
using UnityEngine;

public class UnitStateUpdator_V10 : UnitStateUpdator_V9
{
  public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
  {
    SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
    if ((UnityEngine.Object) ui == (UnityEngine.Object) null || ui.isGameOver)
      return;
    if (updatState == (int)EntityUpdateStateType.Update_BattlePoint_1U)
    {
      // The first int packs two values: the remainder by 100 is the gauge level, and a hundreds
      // digit of 1 requests animation. For example, 157 gives level 57 animated and 42 gives level
      // 42 without animation.
      int num1 = BitConverter.ToInt32(buf, 0);
      int num2 = BitConverter.ToInt32(buf, 4);
      // Other entities' gauges are ignored unless this is a replay or the client is observing.
      if (entityId != UnitManager.playerEntityID && !(ui is Replay) && !MainSystem.IsObserver)
        return;
      Unit unit1 = num2 == 0 ? (Unit) null : UnitManager.GetUnit(num2);
      Unit playerUnit = UnitManager.GetPlayerUnit(true);
      if ((UnityEngine.Object) playerUnit != (UnityEngine.Object) null && playerUnit.EntityID == entityId && ((UnityEngine.Object) unit1 != (UnityEngine.Object) null && (UnityEngine.Object) playerUnit.HUD != (UnityEngine.Object) null))
      {
        // The new level is compared with the gauge before SetGarge updates it, so effects play
        // only on a rise.
        if (num1 % 100 - ui.GetRegenGauageSystem(entityId).Value > 0 && (UnityEngine.Object) UnitManager.GetUnit(entityId) != (UnityEngine.Object) null)
        {
          int index = 0;
          for (int count = playerUnit.HUD.killBonusEff.Count; index < count; ++index)
            playerUnit.actor.effectCtrl.OnSignal(playerUnit.HUD.killBonusEff[index], true, false);
          playerUnit.actor.soundCtrl.OnSignal(playerUnit.HUD.killBonusSound);
        }
        ui.GetRegenGauageSystem(entityId).KillBonus();
      }
      bool IsGaugeAnim = num1 / 100 == 1;
      ui.GetRegenGauageSystem(entityId).SetGarge(num1 % 100, IsGaugeAnim);
    }
    else
      base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
  }
}
