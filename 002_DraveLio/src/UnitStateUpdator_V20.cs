/*
 * Handles ability stamina, leadership accumulation, defence records, target selection, logic ping
 * and single property updates, and passes other state types to the V11 updater. Each case decodes
 * its fixed payload from buf and finds units through UnitManager; when a needed unit is missing,
 * the case does nothing. The stamina and leadership cases resolve ability data to choose HUD
 * parameters. The target case draws or clears target lines and refreshes a waiting leader's
 * motion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitStateUpdator_V20 : UnitStateUpdator_V11
{
  public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
  {
    SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
    if ((UnityEngine.Object) ui == (UnityEngine.Object) null || ui.isGameOver)
      return;
    UnitStateUpdator_V1.EntityUpdateStateType entityUpdateStateType = (UnitStateUpdator_V1.EntityUpdateStateType) updatState;
    switch (entityUpdateStateType)
    {
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_AbilityStamina:
        // Payload: ability id at 0, a flag int at 4 where 1 means true, a float at 8, a long
        // duration at 12 and a reverse flag at 20, 24 bytes in all.
        int num1 = BitConverter.ToInt32(buf, 0);
        bool val = BitConverter.ToInt32(buf, 4) == 1;
        float num2 = BitConverter.ToSingle(buf, 8);
        long rightDuration = BitConverter.ToInt64(buf, 12);
        bool bReverse = BitConverter.ToInt32(buf, 20) == 1;
        Unit unit = UnitManager.GetUnit(entityId);
        if ((UnityEngine.Object) unit != (UnityEngine.Object) null && (UnityEngine.Object) unit.HUD != (UnityEngine.Object) null && (UnityEngine.Object) unit.HUD.abilityStamina != (UnityEngine.Object) null)
        {
          // Every skill whose ability list holds the id is checked, so several matching skills
          // each update the HUD. The inner break only ends the search within one skill.
          foreach (KeyValuePair<int, GameSkillProperty> skillInfo in unit.skillInfos)
          {
            SkillProperty property = skillInfo.Value.property;
            NmInt[] abilityList = property.abilityList;
            int index = 0;
            for (int length = abilityList.Length; index < length; ++index)
            {
              if (abilityList[index] > 0 && num1 == abilityList[index])
              {
                // The unit's own ability pack is preferred, and GameBridge is the fallback when
                // the pack has no entry.
                AbilityProperty ability = !unit.property.propertyPack.abilityProperty.ContainsKey(abilityList[index]) ? GameBridge.GetAbility(abilityList[index]) : unit.property.propertyPack.abilityProperty[abilityList[index]];
                if (ability != null)
                {
                  switch (ability.ABIL_ID.Value)
                  {
                    // IDs 107 and 140 take their timing from ABIL_PARAM3, ABIL_PARAM2 and
                    // ABIL_PARAM4. IDs 115 and 125 take it from ABIL_TIME and the skill's
                    // COOLTIME, with the seventh argument true. Any other id leaves the HUD
                    // unchanged.
                    case 107:
                    case 140:
                      unit.HUD.abilityStamina.update(val, num2, rightDuration, (float) ability.ABIL_PARAM3, (float) ability.ABIL_PARAM2, (float) ability.ABIL_PARAM4, false, bReverse, false);
                      break;
                    case 115:
                    case 125:
                      unit.HUD.abilityStamina.update(val, num2, rightDuration, (float) ability.ABIL_TIME, (float) property.COOLTIME, 0.0f, true, bReverse, false);
                      break;
                  }
                  break;
                }
              }
            }
          }
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_LeadershipAbility_Accumulate:
        int id = BitConverter.ToInt32(buf, 0);
        int num4 = BitConverter.ToInt32(buf, 4);
        // Only the local player's leader is updated unless this is a replay or observer view, and
        // only for abilities whose LEADERSHIP_UI_TYPE is 7.
        if (entityId == UnitManager.playerEntityID || ui is Replay || MainSystem.IsObserver)
        {
          Unit playerUnit = UnitManager.GetPlayerUnit(entityId, true);
          AbilityProperty ability = GameBridge.GetAbility(id);
          if ((UnityEngine.Object) playerUnit != (UnityEngine.Object) null && playerUnit.UnitType == GameEntityMajorType.Entity_Leader && (ability != null && (UnityEngine.Object) ui != (UnityEngine.Object) null) && ability.LEADERSHIP_UI_TYPE.Value == 7)
          {
            ui.GetLeadershipSystem(playerUnit.EntityID).SetEffect_Accumulate(num4, ability.MAX_ACCUMULATE_COUNT);
            break;
          }
          break;
        }
        else
          break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_Defence:
        // Payload: attacker id, defender id, an unused int, then the originating skill instance
        // id.
        int num5 = BitConverter.ToInt32(buf, 0);
        int num6 = BitConverter.ToInt32(buf, 4);
        int num7 = BitConverter.ToInt32(buf, 8);
        int num8 = BitConverter.ToInt32(buf, 12);
        Unit unit1 = UnitManager.GetUnit(num6);
        if (!((UnityEngine.Object) unit1 == (UnityEngine.Object) null))
        {
          DefenceData data = new DefenceData();
          data.attacker_id = num5;
          data.defender_id = num6;
          data.org_skill_instance_id = num8;
          // The defence is recorded on the defender first. The attacker's attackContainer entry,
          // keyed by skill instance id, is added only when both units exist.
          unit1.AddDefence(ref data);
          Unit unit2 = UnitManager.GetUnit(num5);
          if (!((UnityEngine.Object) unit2 == (UnityEngine.Object) null))
          {
            unit2.attackContainer.Add(num8, num6);
            break;
          }
          break;
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_Player_TargetId_1U:
        Unit unit3 = UnitManager.GetUnit(entityId);
        if (!((UnityEngine.Object) unit3 == (UnityEngine.Object) null))
        {
          if (unit3.UnitType == GameEntityMajorType.Entity_Leader)
          {
            // The raw id passes through DamageLinkParent.Process. A negative result is linked even
            // for other players' leaders, and it also clears UnitManager's entity target.
            int target = DamageLinkParent.Process(BitConverter.ToInt32(buf, 0));
            unit3.selectTarget = target;
            if (entityId == UnitManager.playerEntityID || target < 0)
              unit3.LinkTargetLine(target, "UI/Lazer_Hero.prefab");
            if (target < 0)
              UnitManager.ClearEntityTarget();
          }
          else if (GameEntityMajorTypeExtension.IsStructure(unit3.UnitType))
          {
            int target = DamageLinkParent.Process(BitConverter.ToInt32(buf, 0));
            unit3.selectTarget = target;
            // Structures always store the target, but draw a line only when their type is flagged
            // to render one.
            if (GameEntityMajorTypeExtension.IsRenderTargetLine(unit3.UnitType))
              unit3.LinkTargetLine(target, "UI/Lazer.prefab");
          }
          if (unit3.IsLeader)
          {
            // A leader currently in WaitState gets UpdateMotion(0) after the target change; other
            // states are left alone.
            WaitState waitState = unit3.actor.curFSM as WaitState;
            if (waitState != null)
            {
              waitState.UpdateMotion(0);
              break;
            }
            break;
          }
          break;
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_LogicPing:
        if (entityId == UnitManager.playerEntityID)
        {
          // This gives the elapsed time in milliseconds since the recorded ping start. For
          // example, a start of 10.000 s and a current time of 10.085 s gives 85.
          float num3 = (Time.realtimeSinceStartup - UnitManager.startLogicPing) * 1000f;
          NMLogSender.LatencyCheck(MainSystem.pvpClient);
          NMLogSender.LatencyCheck(MainSystem.pvpClient, (int) num3);
          break;
        }
        else
          break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_PropertyValue_1U1F:
        // Payload: property enum int at 0 and its new float value at 4. Properties not listed
        // below are ignored.
        enumGameEntityProperty gameEntityProperty = (enumGameEntityProperty) BitConverter.ToInt32(buf, 0);
        float num9 = BitConverter.ToSingle(buf, 4);
        switch (gameEntityProperty)
        {
          case enumGameEntityProperty.enumGP_EntityMaxHp:
            Unit unit4 = UnitManager.GetUnit(entityId);
            if ((UnityEngine.Object) unit4 == (UnityEngine.Object) null)
              break;
            unit4.property.MaxHp = num9;
            // Raising the maximum also refills current HP to it before the HUD redraws; the
            // second-HP case does the same.
            unit4.property.Hp = unit4.property.MaxHp;
            unit4.UpdateHpHUD(true);
            return;
          case enumGameEntityProperty.enumGP_EntityMaxSecondHp:
            Unit unit5 = UnitManager.GetUnit(entityId);
            if ((UnityEngine.Object) unit5 == (UnityEngine.Object) null)
              break;
            unit5.property.MaxSecondHp = num9;
            unit5.property.SecondHp = unit5.property.MaxSecondHp;
            unit5.UpdateHpHUD(true);
            return;
          case enumGameEntityProperty.enumGP_DetectRange:
            Unit unit6 = UnitManager.GetUnit(entityId);
            if ((UnityEngine.Object) unit6 == (UnityEngine.Object) null || !unit6.isPlayableEntity())
              break;
            unit6.property.DetectRange = num9;
            // Detect range applies only to playable entities. The minimap blind-sight mode is on
            // when the ability container holds key 219 and off otherwise.
            if (unit6.abilityContainer.ContainsKey(219))
            {
              ui.minimapHandler.SetBlindSightRange(true);
              return;
            }
            ui.minimapHandler.SetBlindSightRange(false);
            return;
          default:
            return;
        }
        break;
      default:
        base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
        break;
    }
  }
}
