/*
 * Decodes binary entity-state updates for a running single-player game and applies them to units,
 * their HUD widgets and shared UnitManager containers. UpdateEntityState reads fields at fixed
 * byte offsets in buf for each update type, finds the target Unit through UnitManager, and changes
 * its abilities, animation speeds, properties or skill UI. Update types it does not handle are
 * passed to the base class's UpdateEntityState. Several cases write static state that lives across
 * calls: UnitManager.leaderEquipContainer, leaderTrainingContainer, the player data list and
 * Unit.abilityStackIndicatorPool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One layer of a chain of updaters: this override handles its own update types and hands every
/// other type to UnitStateUpdator_V21 through base.
/// </summary>
public class UnitStateUpdator_V22 : UnitStateUpdator_V21
{
	/// <summary>
	/// buf is read from offset 0. dataSize is consulted only by the training case, to detect its
	/// optional trailing fields. bFromServer is only passed through to the base.
	/// </summary>
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		// With no game screen, or once the game is over, every update is dropped, including the
		// types the base class would handle.
		if (!(singleModeGame == null) && !singleModeGame.isGameOver)
		{
			switch ((EntityUpdateStateType)updatState)
			{
			// The payload is 40 bytes: strength, a position converted with FromNav, radius, skill
			// id, area-effect type and a second FromNav position. Each PullParameter built below
			// gets areaEffectType == 0 as its boolean flag.
			case EntityUpdateStateType.Update_Pull_6F:
			{
				float strength = BitConverter.ToSingle(buf, 0);
				Vector3 position = Vector3Extension.FromNav(BitConverter.ToSingle(buf, 4), BitConverter.ToSingle(buf, 8), BitConverter.ToSingle(buf, 12));
				float radius = BitConverter.ToSingle(buf, 16);
				int skillId = BitConverter.ToInt32(buf, 20);
				int areaEffectType = BitConverter.ToInt32(buf, 24);
				Vector3 areaPosition = Vector3Extension.FromNav(BitConverter.ToSingle(buf, 28), BitConverter.ToSingle(buf, 32), BitConverter.ToSingle(buf, 36));
				// The unit must be live and the skill must resolve in GameBridge; otherwise the
				// update is ignored.
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit != null))
				{
					break;
				}
				SkillProperty skillProperty = GameBridge.GetSkillProperty(skillId);
				if (skillProperty == null)
				{
					break;
				}
				// If the skill's ability list yields a move ability, the pull runs as a
				// MoveAbility stored under its group key. Otherwise it is played on the actor as a
				// hit reaction.
				int moveAbilityId = Ability.GetMoveAbilityId(skillProperty.abilityList);
				if (moveAbilityId != Const.InvalidID)
				{
					// The group key is the ability id divided by 100 with integer division, e.g.
					// 12345 gives 123.
					int abilityGroup = moveAbilityId / 100;
					// A new MoveAbility is created and run only when the group is empty, after
					// CancelPullPush. An ability already in that group is not restarted.
					if (!unit.abilityContainer.ContainsKey(abilityGroup))
					{
						unit.CancelPullPush();
						MoveAbility item = new MoveAbility(unit.EntityID, -1, abilityGroup, moveAbilityId, new PullParameter(strength, position, radius, areaEffectType == 0, areaPosition));
						unit.abilityContainer.Add(abilityGroup, item);
						unit.abilityContainer[abilityGroup].Run();
					}
					// This runs for both new and existing entries, so GROUP_ID holds the full move
					// ability id rather than the divided group key.
					unit.abilityContainer[abilityGroup].GROUP_ID = moveAbilityId;
				}
				else if (unit.actor != null)
				{
					unit.CancelPullPush();
					// If the actor is already in HitState, the new parameters are set on the
					// running state instead of starting another hit action.
					if (!(unit.actor.curFSM is HitState))
					{
						unit.PlayAction(Parameter.hit, 0, new PullParameter(strength, position, radius, areaEffectType == 0, areaPosition));
					}
					else
					{
						(unit.actor.curFSM as HitState).SetParameter(new PullParameter(strength, position, radius, areaEffectType == 0, areaPosition));
					}
				}
				break;
			}
			case EntityUpdateStateType.Update_AbilityStack:
			{
				// The first int is read and discarded; the stack count is the second int.
				BitConverter.ToInt32(buf, 0);
				int stackCount = BitConverter.ToInt32(buf, 4);
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit == null)
				{
					// A unit missing from GetUnit is looked up again through FindReviveHeroUnit
					// before the update is dropped.
					unit = UnitManager.FindReviveHeroUnit(entityId, false);
				}
				if (unit == null)
				{
					break;
				}
				// The size bucket is Mass minus one, clamped at zero. Mass 1 gives 0, Mass 3 gives
				// 2, and Mass 5 gives 4, which loads the same prefab as 2 through the default
				// branch but keeps its own pool key.
				int mass = Math.Max(0, unit.property.Mass - 1);
				// With no indicator and a count of zero or less there is nothing to show, so
				// nothing is created.
				if (unit.abilityStackIndicator == null && stackCount <= 0)
				{
					break;
				}
				if (unit.abilityStackIndicator == null)
				{
					AbilityStackIndicator abilityStackIndicator = null;
					// A pooled indicator from the same bucket is reused when one is available.
					// Otherwise the bucket's prefab is loaded and instantiated under the unit.
					if (Unit.abilityStackIndicatorPool.ContainsKey(mass) && Unit.abilityStackIndicatorPool[mass].size > 0)
					{
						abilityStackIndicator = Unit.abilityStackIndicatorPool[mass][0];
						Unit.abilityStackIndicatorPool[mass].Remove(abilityStackIndicator);
					}
					else
					{
						GameObject original = null;
						switch (mass)
						{
						case 0:
							original = ResourceManager.Load("FX/FxPrefabs/UIFx/MIKE/MIKE_Test.prefab");
							break;
						case 1:
							original = ResourceManager.Load("FX/FxPrefabs/UIFx/MIKE/MIKE_Test_middle.prefab");
							break;
						case 2:
							original = ResourceManager.Load("FX/FxPrefabs/UIFx/MIKE/MIKE_Test_high.prefab");
							break;
						default:
							original = ResourceManager.Load("FX/FxPrefabs/UIFx/MIKE/MIKE_Test_high.prefab");
							break;
						}
						abilityStackIndicator = ResourceManager.Instantiate(original, unit.transform).GetComponent<AbilityStackIndicator>();
					}
					// Indicators returned to the pool are inactive and detached. For that reason
					// both reused and new instances are activated, parented to the unit and placed
					// slightly above its origin.
					abilityStackIndicator.gameObject.SetActive(true);
					abilityStackIndicator.transform.SetParent(unit.transform);
					abilityStackIndicator.transform.localPosition = new Vector3(0f, 0.05f, 0f);
					abilityStackIndicator.UpdateLookAt();
					unit.abilityStackIndicator = abilityStackIndicator;
				}
				// The callback deactivates the indicator, detaches it, returns it to the pool
				// under the captured bucket and clears the unit's reference. After that, a later
				// positive count takes the creation path again.
				unit.abilityStackIndicator.SetStack(stackCount, delegate
				{
					unit.abilityStackIndicator.gameObject.SetActive(false);
					unit.abilityStackIndicator.transform.SetParent(null);
					Unit.abilityStackIndicatorPool.Add(mass, unit.abilityStackIndicator);
					unit.abilityStackIndicator = null;
				});
				break;
			}
			case EntityUpdateStateType.Update_MultiTarget:
			{
				Unit unit = UnitManager.GetUnit(entityId);
				if (unit == null)
				{
					break;
				}
				// The payload is a key int followed by up to five target ids. The first id of zero
				// or less ends the list, e.g. ids 7, 9, 0 add two entries under the key. Nothing
				// is removed from multiTargetContainer here.
				int key = BitConverter.ToInt32(buf, 0);
				for (int i = 0; i < 5; i++)
				{
					int targetId = BitConverter.ToInt32(buf, 4 + 4 * i);
					if (targetId <= 0)
					{
						break;
					}
					unit.multiTargetContainer.Add(key, targetId);
				}
				break;
			}
			case EntityUpdateStateType.Update_Equip:
			{
				// Equipment lists are kept per 64-bit leader key and created on first use. Mode 0
				// clears the list before adding; any other mode appends.
				long leaderKey = BitConverter.ToInt64(buf, 0);
				int equipMode = BitConverter.ToInt32(buf, 8);
				if (!UnitManager.leaderEquipContainer.ContainsKey(leaderKey))
				{
					UnitManager.leaderEquipContainer.Add(leaderKey, new List<int>());
				}
				if (equipMode == 0)
				{
					UnitManager.leaderEquipContainer[leaderKey].Clear();
				}
				// Up to five ids are read from offsets 12 to 28, stopping at the first id of zero
				// or less. Ids that GameBridge has no equip skill for are skipped without ending
				// the loop.
				for (int i = 0; i < 5; i++)
				{
					int equipId = BitConverter.ToInt32(buf, 12 + 4 * i);
					if (equipId <= 0)
					{
						break;
					}
					if (GameBridge.GetEquipSkill(equipId) != null)
					{
						UnitManager.leaderEquipContainer[leaderKey].Add(equipId);
					}
				}
				break;
			}
			case EntityUpdateStateType.Update_Training:
			{
				int trainingId = BitConverter.ToInt32(buf, 0);
				int extraTrainingId = BitConverter.ToInt32(buf, 4);
				// If at least 16 bytes arrived and the int64 at offset 8 is non-zero, the update
				// goes to SetLeaderTraining with that value. FriendlyBattleRules is also read from
				// offset 16 when 20 bytes are present, and the per-entity list below is left
				// untouched.
				if (dataSize >= 16 && BitConverter.ToInt64(buf, 8) != 0L)
				{
					UnitManager.SetLeaderTraining(BitConverter.ToInt64(buf, 8), entityId, trainingId, extraTrainingId);
					if (dataSize >= 20)
					{
						UnitManager.FriendlyBattleRules = BitConverter.ToInt32(buf, 16);
					}
					break;
				}
				// Otherwise the entity's training list is created or cleared, then rebuilt from
				// GameBridge's list for that entity.
				if (!UnitManager.leaderTrainingContainer.ContainsKey(entityId))
				{
					UnitManager.leaderTrainingContainer.Add(entityId, new List<LeaderTraining.TrainingProperty>());
				}
				else
				{
					UnitManager.leaderTrainingContainer[entityId].Clear();
				}
				List<LeaderTraining.TrainingProperty> trainingPropertyList = GameBridge.GetTrainingPropertyList(entityId);
				int j = 0;
				for (int count = trainingPropertyList.Count; j < count; j++)
				{
					// Entries are compared by their last two decimal digits. An entry is taken
					// when its id mod 100 is at most trainingId mod 100. The first taken entry
					// whose id mod 100 is 10 or more stops the loop instead. Example: trainingId
					// 1205 takes entries ending 01 to 05 in list order and skips one ending 12,
					// because 5 < 12.
					if (trainingId % 100 >= (int)trainingPropertyList[j].TRAINING_ID % 100)
					{
						if ((int)trainingPropertyList[j].TRAINING_ID % 100 >= 10)
						{
							break;
						}
						UnitManager.leaderTrainingContainer[entityId].Add(trainingPropertyList[j]);
					}
				}
				// A positive extra id appends one more property fetched directly by id, after the
				// ranked entries.
				if (extraTrainingId > 0)
				{
					UnitManager.leaderTrainingContainer[entityId].Add(GameBridge.GetTrainingProperty(extraTrainingId));
				}
				break;
			}
			case EntityUpdateStateType.Update_PropertyScale_1U1F:
			{
				enumGameEntityProperty propertyType = (enumGameEntityProperty)BitConverter.ToInt32(buf, 0);
				// The value is a delta on a base multiplier of 1, clamped at zero: 0.2 gives 1.2,
				// and -1.5 gives 0.
				float value = BitConverter.ToSingle(buf, 4);
				switch (propertyType)
				{
				case enumGameEntityProperty.enumGP_MoveSpeedUp:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit != null))
					{
						break;
					}
					// Walk and dash share the same rate.
					unit.actor.SetActionSpeed(Parameter.walk, Mathf.Max(0f, 1f + value));
					unit.actor.SetActionSpeed(Parameter.dash, Mathf.Max(0f, 1f + value));
					// Besides SetActionSpeed, the animation state now playing is given the rate
					// directly when the actor is walking or dashing.
					if (unit.actor.curFSM is WalkState || unit.actor.curFSM is DashState)
					{
						unit.actor.currentAnimationState.speed = Mathf.Max(0f, 1f + value);
					}
					break;
				}
				case enumGameEntityProperty.enumGP_BaseAtkSpeedUp:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit != null))
					{
						break;
					}
					unit.actor.SetActionSpeed(Parameter.attack, Mathf.Max(0f, 1f + value));
					// As with movement, the animation now playing is changed as well if the actor
					// is attacking.
					if (unit.actor.curFSM is AttackState)
					{
						unit.actor.currentAnimationState.speed = Mathf.Max(0f, 1f + value);
					}
					break;
				}
				case enumGameEntityProperty.enumGP_BaseAtkSpeedUp_Melee:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit != null))
					{
						break;
					}
					// SetAttackSpeed takes a melee rate and a ranged rate. This case passes 0 as
					// the ranged rate, and the Range case passes 0 as the melee rate.
					unit.actor.SetAttackSpeed(Mathf.Max(0f, 1f + value), 0f);
					break;
				}
				case enumGameEntityProperty.enumGP_BaseAtkSpeedUp_Range:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit != null))
					{
						break;
					}
					unit.actor.SetAttackSpeed(0f, Mathf.Max(0f, 1f + value));
					break;
				}
				}
				break;
			}
			case EntityUpdateStateType.Update_PropertyValue_1U1F:
			{
				enumGameEntityProperty propertyType = (enumGameEntityProperty)BitConverter.ToInt32(buf, 0);
				float value = BitConverter.ToSingle(buf, 4);
				switch (propertyType)
				{
				case enumGameEntityProperty.enumGP_EntityMaxHp:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit == null))
					{
						// Setting the maximum also refills current HP to it before the HUD
						// refresh. The second-HP case below follows the same order.
						unit.property.MaxHp = value;
						unit.property.Hp = unit.property.MaxHp;
						unit.UpdateHpHUD();
					}
					break;
				}
				case enumGameEntityProperty.enumGP_EntityLifeTime:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit == null))
					{
						unit.property.LifeTime = value;
					}
					break;
				}
				case enumGameEntityProperty.enumGP_EntityMaxSecondHp:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit == null))
					{
						unit.property.MaxSecondHp = value;
						unit.property.SecondHp = unit.property.MaxSecondHp;
						unit.UpdateHpHUD();
					}
					break;
				}
				case enumGameEntityProperty.enumGP_DetectRange:
				{
					Unit unit = UnitManager.GetUnit(entityId);
					// Applies only to playable entities. The minimap's blind-sight range is
					// switched on when the unit's ability container has key 219, and off
					// otherwise.
					if (!(unit == null) && unit.isPlayableEntity())
					{
						unit.property.DetectRange = value;
						if (unit.abilityContainer.ContainsKey(219))
						{
							singleModeGame.minimapHandler.SetBlindSightRange(_active: true);
						}
						else
						{
							singleModeGame.minimapHandler.SetBlindSightRange(_active: false);
						}
					}
					break;
				}
				case enumGameEntityProperty.enumGP_EntityCreateTimeRatio:
				{
					// Create-time ratios are applied to the unit from GetPlayerUnit with always:
					// true, not GetUnit.
					Unit playerUnit = UnitManager.GetPlayerUnit(entityId, always: true);
					if (!(playerUnit == null))
					{
						playerUnit.property.UnitCreateTimeRatio = value;
					}
					break;
				}
				case enumGameEntityProperty.enumGP_EntityCreateTimeRatio2:
				{
					Unit playerUnit = UnitManager.GetPlayerUnit(entityId, always: true);
					if (!(playerUnit == null))
					{
						playerUnit.property.UnitCreateTimeRatio2 = value;
					}
					break;
				}
				case enumGameEntityProperty.enumGP_AttackDamageUnit:
				{
					// Attack damage values feed only the HUD debug info, only when Ai.IngameStatus
					// is 1, and only if that debug widget exists. Both damage types update the
					// same base-attack field.
					if (MainSystem.config.Ai.IngameStatus != 1)
					{
						break;
					}
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit == null) && !(unit.HUD.debuggingGameInfo == null))
					{
						unit.HUD.debuggingGameInfo.UpdateBaseAttack(value);
					}
					break;
				}
				case enumGameEntityProperty.enumGP_AttackDamageStructure:
				{
					if (MainSystem.config.Ai.IngameStatus != 1)
					{
						break;
					}
					Unit unit = UnitManager.GetUnit(entityId);
					if (!(unit == null) && !(unit.HUD.debuggingGameInfo == null))
					{
						unit.HUD.debuggingGameInfo.UpdateBaseAttack(value);
					}
					break;
				}
				}
				break;
			}
			case EntityUpdateStateType.Update_AiPlayerData:
			{
				// The payload is team, usn, then eight hero slots at offsets 8 to 36. Zero slots
				// are skipped. The first non-zero hero becomes the player's hero, and all non-zero
				// heroes feed GetEraSkillId.
				int team = BitConverter.ToInt32(buf, 0);
				int usn = BitConverter.ToInt32(buf, 4);
				List<int> heroIds = new List<int>();
				for (int i = 0; i < 8; i++)
				{
					int heroId = BitConverter.ToInt32(buf, 4 * (i + 2));
					if (heroId != 0)
					{
						heroIds.Add(heroId);
					}
				}
				PlayerData playerData = new PlayerData
				{
					usn = usn,
					team = (TeamType)team,
					isEscaped = false
				};
				playerData.SetHeroID(heroIds[0], refresh: false);
				playerData.eraSkillId = Util.GetEraSkillId(heroIds.ToArray());
				UnitManager.AddPlayerData(playerData);
				break;
			}
			case EntityUpdateStateType.Update_NewSummonSpawnUnit_Alarm:
			{
				// The first int is discarded. The summon id sets the summon alarm on the death
				// alert of the current game screen.
				BitConverter.ToInt32(buf, 0);
				int summonId = BitConverter.ToInt32(buf, 4);
				SingleModeGame currentGame = MainSystem.ui.Get<SingleModeGame>();
				if (currentGame != null)
				{
					currentGame.ingameInfo.alert.death.SetSummonAlarmData(summonId);
				}
				break;
			}
			case EntityUpdateStateType.Update_AbilityStamina:
			{
				// The payload is ability id, enabled flag (1 = true), ratio, an int64 time at
				// offset 12 and a team flag at offset 20. An ability id of -1 selects the first
				// skill of subtype 11 or 12 instead of matching by ability.
				int abilityId = BitConverter.ToInt32(buf, 0);
				bool isEnabled = BitConverter.ToInt32(buf, 4) == 1;
				float ratio = BitConverter.ToSingle(buf, 8);
				long enableSkillTime = BitConverter.ToInt64(buf, 12);
				bool isTeam = BitConverter.ToInt32(buf, 20) == 1;
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit != null) || !(unit.HUD != null) || !(unit.HUD.abilityStamina != null))
				{
					break;
				}
				// Skills are scanned in dictionary order. Every matching path returns right after
				// its call, so one message makes at most one stamina-bar update.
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
							if (property.SKILL_SUBTYPE.Value == 11 || property.SKILL_SUBTYPE.Value == 12)
							{
								// For subtypes 11 and 12 the bar uses the configured default
								// duration. It is full when enabled and otherwise ratio times the
								// default, e.g. ratio 0.5 with a default of 10 gives 5. The
								// skill's cooltime minus that default is also passed.
								unit.HUD.abilityStamina.update(isEnabled, isEnabled ? MainSystem.config.Ai.AbilityStaminaDefaultDuration : (ratio * MainSystem.config.Ai.AbilityStaminaDefaultDuration), enableSkillTime, MainSystem.config.Ai.AbilityStaminaDefaultDuration, property.COOLTIME - MainSystem.config.Ai.AbilityStaminaDefaultDuration, 0f, true, isTeam, true);
								return;
							}
							// Ability data comes from the unit's own property pack when the id is
							// there, otherwise from GameBridge. A null result moves on to the next
							// ability.
							AbilityProperty abilityProperty = ((!unit.property.propertyPack.abilityProperty.ContainsKey((int)abilityList[i])) ? GameBridge.GetAbility((int)abilityList[i]) : unit.property.propertyPack.abilityProperty[(int)abilityList[i]]);
							if (abilityProperty == null)
							{
								continue;
							}
							// Only ABIL_ID 140 and 107 update the bar, both with the same
							// parameter mapping. Any other id still returns without an update.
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
			case EntityUpdateStateType.Update_SkillCooltime_1U1F:
			{
				int skillId = BitConverter.ToInt32(buf, 0);
				float coolTime = BitConverter.ToSingle(buf, 4);
				int chargeCount = BitConverter.ToInt32(buf, 8);
				float newValue = BitConverter.ToSingle(buf, 12);
				// Cooldowns are applied only to the local player's entity, unless the game is a
				// Replay or the client is an observer.
				if (UnitManager.playerEntityID != entityId && !(singleModeGame is Replay) && !MainSystem.IsObserver)
				{
					break;
				}
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit == null) && unit.skillInfos.ContainsKey(skillId))
				{
					// For charge-type active skills, charge count and value are synced before the
					// cooldown starts.
					if (singleModeGame.GetSkillControlSystem(entityId).IsChargeActiveSkill(skillId))
					{
						singleModeGame.GetSkillControlSystem(entityId).SyncChargingData(chargeCount, newValue);
					}
					singleModeGame.GetSkillControlSystem(entityId).StartCoolTime(unit.skillInfos[skillId], coolTime);
				}
				break;
			}
			case EntityUpdateStateType.Update_BindSkill_1U_1F:
			{
				int skillId = BitConverter.ToInt32(buf, 0);
				float coolTime = BitConverter.ToSingle(buf, 4);
				int chargeCount = BitConverter.ToInt32(buf, 8);
				float chargeValue = BitConverter.ToSingle(buf, 12);
				Unit unit = UnitManager.GetUnit(entityId);
				if (!(unit != null) || !unit.skillInfos.ContainsKey(skillId))
				{
					break;
				}
				// The skill control system is looked up by the unit's own EntityID.
				SkillControlSystem skillControlSystem = singleModeGame.GetSkillControlSystem(unit.EntityID);
				GameSkillProperty gameSkillProperty = unit.skillInfos[skillId];
				// Binding needs a control system, a skill entry, a Leader unit, and the same
				// local-player, replay or observer rule used for cooldowns.
				if (!(skillControlSystem != null) || gameSkillProperty == null || unit.UnitType != GameEntityMajorType.Entity_Leader || (unit.EntityID != UnitManager.playerEntityID && !(singleModeGame is Replay) && !MainSystem.IsObserver))
				{
					break;
				}
				// Subtype 2 adds a skill icon, syncs charges if needed and starts the cooldown.
				if (gameSkillProperty.SubType == 2)
				{
					skillControlSystem.AddIcon(gameSkillProperty);
					if (skillControlSystem.IsChargeActiveSkill(skillId))
					{
						skillControlSystem.SyncChargingData(chargeCount, chargeValue);
					}
					skillControlSystem.StartCoolTime(gameSkillProperty, coolTime);
				}
				else if (gameSkillProperty.SubType == 3 || gameSkillProperty.SubType == 11 || gameSkillProperty.SubType == 12)
				{
					// Subtypes 3, 11 and 12 become the game's double-tap skill. The stamina bar is
					// cleared and recoloured for that subtype.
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
				// Every other update type is handled by UnitStateUpdator_V21.
				base.UpdateEntityState(entityId, updatState, buf, dataSize, bFromServer);
				break;
			}
		}
	}
}
