/*
 * Adds merged-state unpacking and takes over stamina, reduce-cost, rotation, look-at and wait
 * updates, passing the rest to the V20 updater. ParseEntityState walks a packed stream of entity
 * records and feeds each one through the virtual UpdateEntityState. Every record, nested merge
 * records included, therefore goes through the whole override chain. The stamina case here
 * replaces V20's handling and adds a default-duration path for ability id -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitStateUpdator_V21 : UnitStateUpdator_V20
{
  /// <summary>
  /// Each record is an 8-byte header (entity id, then state type) followed by a payload sized by
  /// EntityUpdateSize.DataLength for that state. Parsing stops at the first out-of-range state,
  /// unusable length or payload that runs past the end.
  /// </summary>
  public void ParseEntityState(byte[] stream, bool bFromServer, int dataSize)
  {
    int index = 0;
    // One 1024-byte scratch buffer per call is reused for every record's payload; each nested call
    // gets its own buffer.
    byte[] buf = new byte[1024];
    int limit = Math.Min(dataSize, stream.Length);
    // Example: with a limit of 20 and a payload length of 8, the header takes bytes 0 to 7 and the
    // payload 8 to 15. Index then becomes 16, and the loop ends because fewer than 8 bytes remain.
    while (index <= limit - 8)
    {
      int entityId = BitConverter.ToInt32(stream, index);
      index += 4;
      int updateState = BitConverter.ToInt32(stream, index);
      index += 4;
      if (updateState < 0 || updateState >= EntityUpdateSize.DataLength.Length)
        break;
      int length = EntityUpdateSize.DataLength[updateState];
      if (length < 0 || length > buf.Length || length > limit - index)
        break;
      Array.Copy((Array) stream, index, (Array) buf, 0, length);
      // Calling through this reaches the most derived override, so MergeState payloads can nest.
      this.UpdateEntityState(entityId, updateState, buf, length, bFromServer);
      index += length;
    }
  }

  public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
  {
    SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
    if ((UnityEngine.Object) ui == (UnityEngine.Object) null || ui.isGameOver)
      return;
    switch ((UnitStateUpdator_V1.EntityUpdateStateType) updatState)
    {
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_AbilityStamina:
        int num1 = BitConverter.ToInt32(buf, 0);
        bool val = BitConverter.ToInt32(buf, 4) == 1;
        float num2 = BitConverter.ToSingle(buf, 8);
        long rightDuration = BitConverter.ToInt64(buf, 12);
        bool bReverse = BitConverter.ToInt32(buf, 20) == 1;
        Unit unit = UnitManager.GetUnit(entityId);
        if ((UnityEngine.Object) unit != (UnityEngine.Object) null && (UnityEngine.Object) unit.HUD != (UnityEngine.Object) null && (UnityEngine.Object) unit.HUD.abilityStamina != (UnityEngine.Object) null)
        {
          foreach (KeyValuePair<int, GameSkillProperty> skillInfo in unit.skillInfos)
          {
            SkillProperty property = skillInfo.Value.property;
            // An ability id of -1 switches from ability lookup to a default-duration path keyed on
            // skill subtype.
            if (num1 != -1)
            {
              NmInt[] abilityList = property.abilityList;
              int index = 0;
              for (int length = abilityList.Length; index < length; ++index)
              {
                if (abilityList[index] > 0 && num1 == abilityList[index])
                {
                  AbilityProperty ability = !unit.property.propertyPack.abilityProperty.ContainsKey(abilityList[index]) ? GameBridge.GetAbility(abilityList[index]) : unit.property.propertyPack.abilityProperty[abilityList[index]];
                  if (ability != null)
                  {
                    int abilityId = ability.ABIL_ID.Value;
                    // Only ABIL_ID 107 or 140 updates the HUD here; any other resolved ability
                    // just ends that skill's search.
                    if (abilityId == 107 || abilityId == 140)
                      unit.HUD.abilityStamina.update(val, num2, rightDuration, (float) ability.ABIL_PARAM3, (float) ability.ABIL_PARAM2, (float) ability.ABIL_PARAM4, false, bReverse, false);
                    break;
                  }
                }
              }
            }
            else if (property.SKILL_SUBTYPE.Value == 11 || property.SKILL_SUBTYPE.Value == 12)
            {
              // With the configured default duration D, a false flag scales D by the float, so D
              // of 3 and a float of 0.5 give 1.5. The cooldown argument is COOLTIME minus D. The
              // first skill of subtype 11 or 12 ends the handler.
              unit.HUD.abilityStamina.update(val, !val ? num2 * MainSystem.config.Ai.AbilityStaminaDefaultDuration : MainSystem.config.Ai.AbilityStaminaDefaultDuration, rightDuration, MainSystem.config.Ai.AbilityStaminaDefaultDuration, (float) property.COOLTIME - MainSystem.config.Ai.AbilityStaminaDefaultDuration, 0.0f, true, bReverse, true);
              return;
            }
          }
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_MergeState:
        this.ParseEntityState(buf, bFromServer, dataSize);
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_ReduceCostInfo:
        PlayerData playerData = UnitManager.GetPlayerDataByEntityID(entityId);
        if (playerData != null)
        {
          if (playerData.reduceCostList == null)
            playerData.reduceCostList = new Dictionary<int, int>();
          playerData.reduceCostList.Clear();
          int num3 = 0;
          // The first payload byte is a flag handed to UpdateReduceCost. Key/value int pairs
          // follow from offset 1, and non-positive keys are skipped.
          bool isNormal = BitConverter.ToBoolean(buf, num3);
          for (int index2 = num3 + 1; index2 < dataSize; index2 += 4 + 4)
          {
            int key1 = BitConverter.ToInt32(buf, index2);
            int num7 = BitConverter.ToInt32(buf, index2 + 4);
            if (key1 > 0)
              playerData.reduceCostList.Add(key1, num7);
          }
          // The card refresh happens only when the player's data exists.
          SelectCardSystem selectCardSystem = ui.GetSelectCardSystem(UnitManager.playerEntityID);
          if ((UnityEngine.Object) null == (UnityEngine.Object) selectCardSystem)
            break;
          selectCardSystem.UpdateReduceCost(isNormal);
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_Rotation:
        Unit unit1 = UnitManager.GetUnit(entityId);
        if (!((UnityEngine.Object) unit1 == (UnityEngine.Object) null))
        {
          // Three floats at offset 0 give a navigation-space direction, and the unit faces its own
          // position plus that direction.
          Vector3 dir = MathUtil.FromNav(MathUtil.ToVector3(buf, 0));
          unit1.LookAt(unit1.position + dir, true);
          break;
        }
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_LookAt:
        Unit unit2 = UnitManager.GetUnit(entityId);
        if ((UnityEngine.Object) unit2 == (UnityEngine.Object) null)
          return;
        Unit unit3 = UnitManager.GetUnit(unit2.selectTarget);
        if ((UnityEngine.Object) unit3 == (UnityEngine.Object) null)
          return;
        // The target's position with height set to zero, so the unit turns toward it on the ground
        // plane.
        Vector3 _position = new Vector3(unit3.transform.position.x, 0.0f, unit3.transform.position.z);
        unit2.LookAt(_position, false);
        break;
      case UnitStateUpdator_V1.EntityUpdateStateType.Update_Wait:
        // Missing units are skipped; otherwise forcePlayWait is set before the wait action plays.
        Unit unit4 = UnitManager.GetUnit(entityId);
        if ((UnityEngine.Object) unit4 == (UnityEngine.Object) null)
          break;
        unit4.actor.forcePlayWait = true;
        unit4.actor.PlayAction(Parameter.wait, 0, false);
        break;
      default:
        base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
        break;
    }
  }
}
