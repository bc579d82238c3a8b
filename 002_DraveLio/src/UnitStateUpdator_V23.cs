/*
 * Overrides three update types for a running single-player game and sends all other types to
 * UnitStateUpdator_V22. It switches a unit's animation set, drives the HUD stamina bar from
 * ability updates, and binds skills using an extra remaining-time float at offset 16. The
 * game-screen and game-over check comes first, so dropped updates never reach any base class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitStateUpdator_V23 : UnitStateUpdator_V22
{
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			switch ((EntityUpdateStateType)updatState)
			{
			case EntityUpdateStateType.Update_AnimationSet_1U:
			{
				int animationSet = BitConverter.ToInt32(buf, 0);
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit != null)
				{
					// The new set is always stored. The FSM is asked to refresh its animations
					// only when the value actually changed and the actor is not in SkillState.
					int previousAnimationSet = unit.actor.currentAnimationSet;
					unit.actor.currentAnimationSet = animationSet;
					if (previousAnimationSet != unit.actor.currentAnimationSet && !(unit.actor.curFSM is SkillState))
					{
						unit.actor.curFSM.UpdateAnimationSet();
					}
				}
				break;
			}
			case EntityUpdateStateType.Update_AbilityStamina:
			{
				int abilityId = BitConverter.ToInt32(buf, 0);
				bool isEnabled = BitConverter.ToInt32(buf, 4) == 1;
				float ratio = BitConverter.ToSingle(buf, 8);
				long enableSkillTime = BitConverter.ToInt64(buf, 12);
				bool isTeam = BitConverter.ToInt32(buf, 20) == 1;
				// The payload and lookup match V22's Update_AbilityStamina. One message still
				// produces at most one stamina-bar update, because each path that updates the bar
				// returns.
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit != null) || !(unit.HUD != null) || !(unit.HUD.abilityStamina != null))
				{
					break;
				}
				foreach (KeyValuePair<int, GameSkillProperty> skillInfo in unit.skillInfos)
				{
					SkillProperty property = skillInfo.Value.property;
					if (abilityId != -1)
					{
						NmInt[] abilityList = property.abilityList;
						for (int i = 0; i < abilityList.Length; i++)
						{
							if ((int)abilityList[i] <= 0 || abilityId != (int)abilityList[i])
							{
								continue;
							}
							// For subtypes 11 and 12 the ability data is looked up first, and a
							// missing entry moves on to the next ability instead of updating.
							if (property.SKILL_SUBTYPE.Value == 11 || property.SKILL_SUBTYPE.Value == 12)
							{
								AbilityProperty buffAbility = ((!unit.property.propertyPack.abilityProperty.ContainsKey((int)abilityList[i])) ? GameBridge.GetAbility((int)abilityList[i]) : unit.property.propertyPack.abilityProperty[(int)abilityList[i]]);
								if (buffAbility == null)
								{
									continue;
								}
								// Ability 164 drives the bar from the raw ratio and its own PARAM1
								// and PARAM2. Other abilities use the configured default duration,
								// e.g. ratio 0.5 with a default of 10 gives 5.
								if ((int)buffAbility.ABIL_ID == 164)
								{
									unit.HUD.abilityStamina.update(isEnabled, ratio, enableSkillTime, buffAbility.ABIL_PARAM1, buffAbility.ABIL_PARAM2, 0f, true, isTeam, true);
								}
								else
								{
									unit.HUD.abilityStamina.update(isEnabled, isEnabled ? MainSystem.config.Ai.AbilityStaminaDefaultDuration : (ratio * MainSystem.config.Ai.AbilityStaminaDefaultDuration), enableSkillTime, MainSystem.config.Ai.AbilityStaminaDefaultDuration, property.COOLTIME - MainSystem.config.Ai.AbilityStaminaDefaultDuration, 0f, true, isTeam, true);
								}
								return;
							}
							AbilityProperty abilityProperty = ((!unit.property.propertyPack.abilityProperty.ContainsKey((int)abilityList[i])) ? GameBridge.GetAbility((int)abilityList[i]) : unit.property.propertyPack.abilityProperty[(int)abilityList[i]]);
							if (abilityProperty == null)
							{
								continue;
							}
							// Only ABIL_ID 140 and 107 update the bar here. Any other id returns
							// without an update.
							switch ((int)abilityProperty.ABIL_ID)
							{
							case 140:
								unit.HUD.abilityStamina.update(isEnabled, ratio, enableSkillTime, abilityProperty.ABIL_PARAM3, abilityProperty.ABIL_PARAM2, abilityProperty.ABIL_PARAM4, false, isTeam, false);
								break;
							case 107:
								unit.HUD.abilityStamina.update(isEnabled, ratio, enableSkillTime, abilityProperty.ABIL_PARAM3, abilityProperty.ABIL_PARAM2, abilityProperty.ABIL_PARAM4, false, isTeam, false);
								break;
							}
							return;
						}
					}
					else if (property.SKILL_SUBTYPE.Value == 11 || property.SKILL_SUBTYPE.Value == 12)
					{
						unit.HUD.abilityStamina.update(isEnabled, isEnabled ? MainSystem.config.Ai.AbilityStaminaDefaultDuration : (ratio * MainSystem.config.Ai.AbilityStaminaDefaultDuration), enableSkillTime, MainSystem.config.Ai.AbilityStaminaDefaultDuration, property.COOLTIME - MainSystem.config.Ai.AbilityStaminaDefaultDuration, 0f, true, isTeam, true);
						return;
					}
				}
				break;
			}
			case EntityUpdateStateType.Update_BindSkill_1U_1F:
			{
				int skillId = BitConverter.ToInt32(buf, 0);
				float coolTime = BitConverter.ToSingle(buf, 4);
				int chargeCount = BitConverter.ToInt32(buf, 8);
				float chargeValue = BitConverter.ToSingle(buf, 12);
				// The bind payload carries a fifth field: remaining time as a float at offset 16.
				float remainTime = BitConverter.ToSingle(buf, 16);
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit != null) || !unit.skillInfos.ContainsKey(skillId))
				{
					break;
				}
				SkillControlSystem skillControlSystem = singleModeGame.GetSkillControlSystem(unit.EntityID);
				GameSkillProperty gameSkillProperty = unit.skillInfos[skillId];
				// Same gate as V22: a control system, a skill entry, a Leader unit, and the local
				// player unless in a Replay or observing.
				if (!(skillControlSystem != null) || gameSkillProperty == null || unit.UnitType != GameEntityMajorType.Entity_Leader || (unit.EntityID != UnitManager.playerEntityID && !(singleModeGame is Replay) && !MainSystem.IsObserver))
				{
					break;
				}
				if (gameSkillProperty.SubType == 2)
				{
					skillControlSystem.AddIcon(gameSkillProperty);
					if (skillControlSystem.IsChargeActiveSkill(skillId))
					{
						skillControlSystem.SyncChargingData(chargeCount, chargeValue);
					}
					// A positive remaining time starts a remaining-time display instead of the
					// cooldown. Zero or a negative value starts the cooldown as before.
					if (remainTime > 0f)
					{
						skillControlSystem.StartRemainTime(gameSkillProperty, remainTime);
					}
					else
					{
						skillControlSystem.StartCoolTime(gameSkillProperty, coolTime);
					}
				}
				else if (gameSkillProperty.SubType == 3 || gameSkillProperty.SubType == 11 || gameSkillProperty.SubType == 12)
				{
					// Subtypes 3, 11 and 12 set the double-tap skill and reset the stamina bar's
					// colour.
					singleModeGame.DoubleTabSkillID = skillId;
					if (unit.HUD != null && unit.HUD.abilityStamina != null)
					{
						unit.HUD.abilityStamina.clear();
						unit.HUD.abilityStamina.updateColor((SkillSubType)gameSkillProperty.SubType);
					}
				}
				break;
			}
			default:
				// Pull, stack, training, cooldown and all other types fall through to
				// UnitStateUpdator_V22.
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
				break;
			}
		}
	}
}
