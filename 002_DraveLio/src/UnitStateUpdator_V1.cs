/*
 * Decodes per-entity state updates that arrive as an integer type code plus a raw byte buffer, and
 * applies each one to units, managers and the view's card, gauge and skill systems.
 * UpdateEntityState casts the code to EntityUpdateStateType and drops the update when no
 * SingleModeGame view is found or the game is over. Otherwise it reads fixed offsets with
 * BitConverter for the matching case and forwards the values to UnitManager, the unit itself or
 * the view's subsystems. Position updates go through SetEntityPostion, which either snaps the unit
 * or only sets its navigation position, and can echo the position back through GameBridge. Much of
 * the routing turns on three things: whether the entity is the local player, whether the view is a
 * Replay, and whether the client is an observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

// "Update_StateName" = internal
// "Entity_Update_[DATA_TYPE]_[DATA_VALUE]_[DATA_TYPE]_[DATA_VALUE]" = for server packet
public class UnitStateUpdator_V1 : UnitStateUpdatorImpl
{
	/// <summary>
	/// The numeric values are the wire codes that updatState is cast to, so changing a number
	/// changes which case a packet reaches. The suffix after each name lists the payload's field
	/// kinds, such as 1F_4U.
	/// </summary>
	public enum EntityUpdateStateType
	{
		Update_Hp_1F_4U = 0,
		Update_PositionVelocity_4F = 1,
		Update_Action_1U = 2,
		[Obsolete]
		Update_Action_3U = 3,
		Update_Position_3F = 4,     // [Entity Id] [Position]
		Update_Velocity_3F = 5,     // [Entity Id] [Velocity]
		Update_Anim_Event_1U = 6,   // [Entity Id] [Event name]
		Update_Anim_Event_2U = 7, // [Entity Id] [Event name] [Arg1] : [int, int]
		Update_Anim_Event_1U_3F = 8, // [Entity Id] [Event name] [Arg1] : [float, float, float]
		Update_MoveScale_1F = 9, // [Entity Id] [Scale value] : [int, float]
		Update_IngameBattle_Record = 10,
		Update_InitCardInventory = 11,  // [Entity Id] [Initialized card id set]
		Update_ShuffleCardInventory = 12,  //  [Entity Id] [Remasked card id set]
		Update_NextCardInventory = 13,  // [Entity Id] [Next card id] [Next wave level]
		Update_Force_Position_3F = 14,
		Update_GameTime_Mode = 15,
		Update_Jump_1U_4F = 16,
		Update_Pull_6F = 17,
		Update_Push_1U_2F_1U = 18,
		Update_PropertyScale_1U1F = 19,
		Update_BattlePoint_1U = 20, // [Entity Id] [Battle Point] : [int, int]
		Update_Player_TargetId_1U = 21, //[Entity Id] [target] 
		Update_ReflectProjectile_6U = 22, // [Reflector Id] [Attacker Id] [Victim Id] [Reflect Skill Instance Id] [Projectile Skill Instance Id]
		Update_Animation_4U = 23,	// [Entity Id] [Animation Status Hash code] [Block Mask] [Layer Index]
		Update_Status_3U = 24,	// [Entity Id] [Status] [Count]
		Update_Ability_4U_1F = 25, // [Entity Id] [Ability Effect Type] [Ability Id] [skill Id] [Grs]
		Update_ReconnectGameInfo_2U_3F = 26,
		Update_Hit_1F = 27,	// [Entity Id] [Hit Stun Time]
		Update_BattlePoint_PeriodScale_1F = 28, // [Entity Id] [Scale value] : [int, float]
		Update_SkillCooltime_1U1F = 29, // [Entity Id][Skill Id][Cooltime) 
		Update_LeadershipAbility_4U_1F = 30, // [TeamCaptain Entity Id] [Team Id]Team Id [Ability Effect Type] [Skill Group Id] [Variation Value]
		Update_PositionTarget_3F = 31, // [Entity Id] [Target Position]
		Update_SkillCoolTimeSpeed_1F = 32, // [Entity Id] [Skill Cooltime Speed]
		Update_StartReviveCoolTime_1F = 33, // [Entity Id] [Revive Cooltime] : [int, float]
		Update_PropertyValue_1U1F = 34, //[ Entity Id] [property] [value]
		Update_ChainProjectile_2U = 35, // [Entity Id] [SkillInstanceId]
		Update_BlockSkill_3U = 36,		// [EntityId] [SkillId] [BlockType] : [int, int, int]
		Update_KillDeathPoint_4U = 37, // [TeamId] [GroupId] [KillPoint] [DeathPoint] : [int, int, int, int]
		Update_Avoidance_2U = 38, // [Entity Id] [Reservation Count]
		Update_AnimationSet_1U = 39, // [Entity Id] [Animation Set ResourceId]
		Update_BindSkill_1U_1F = 40, // [Entity Id] [Skill Id] [Cast Radius] 
		Update_Oribit_1U_4F = 41, // [Entity Id] [Time] [Center position] [Speed]
		Update_RecomputePath = 42,
		Update_KillEntity = 43, // [Entity Id]
		Update_StopMove = 44, // [Entity Id]
		Update_TriggeredAbilityCooltime_3U1F = 45,
		Update_AbilityStamina = 46,
		Update_DestroyEntity = 47,
		Update_ReduceCostInfo = 48,
		Update_ChangeTeam = 49,
        Update_LeadershipAbility_Accumulate = 50,
		Update_Defence = 51,
		Update_GameTime_Mode_TotalWar = 52,
		Update_LogicPing = 53,
		Update_MergeState = 54,
		Update_Rotation = 55,
		Update_Avoidance2 = 56,
		Update_LookAt = 57,
		Update_Wait = 58,
		Update_Training = 59,
		Update_AiPlayerData = 60,
		Update_NewSummonSpawnUnit_Alarm = 61,
		Update_AbilityStack = 62,
		Update_Equip = 63,
		Update_MultiTarget = 64,
        /// <summary>
        /// Ends the defined codes. No case handles it, so it reaches the default branch and logs an
        /// error.
        /// </summary>
        Update_Max
	}


	/// <summary>
	/// bFromServer separates server updates from locally produced ones. Only the position and
	/// velocity cases use it, and it is also passed on to SetEntityPostion. dataSize is read only
	/// by the two card-inventory cases, which use it to count 4-byte ids; every other case reads
	/// fixed offsets.
	/// </summary>
	public override void UpdateEntityState(int entityId, int updatState, byte[] buf, int dataSize, bool bFromServer)
	{
		var ingame = MainSystem.ui.Get<SingleModeGame>();

		EntityUpdateStateType stateType = (EntityUpdateStateType)updatState;

		// The check runs for every type, so card, reconnect and revive updates that arrive after
		// game over, or before the view exists, are dropped without a log.
		if (ingame == null || ingame.isGameOver)
		{
			return;
		}

		switch (stateType)
		{
			case EntityUpdateStateType.Update_Hp_1F_4U:
				{
					// The payload is 20 bytes: a float HP at 0, then four ints for HP variation,
					// killer id, issuer id and a centered-text flag. Any nonzero flag value counts
					// as true.
					var dHp = BitConverter.ToSingle (buf, 0);
					var dHpVariation = BitConverter.ToInt32(buf, 4);
					var killerEntityId = BitConverter.ToInt32(buf, 8);
					var issuer_Id = BitConverter.ToInt32(buf, 12);
					var bCenteredText = (BitConverter.ToInt32(buf, 16) != 0) ? true : false;

					UnitManager.UpdateGameEntityHp(killerEntityId, entityId, dHp, dHpVariation, issuer_Id, bCenteredText);
					break;
				}
			// This type throws instead of being ignored, so the caller sees an exception if it is
			// ever sent.
			case EntityUpdateStateType.Update_MoveScale_1F:
				{
					throw new Exception("사용하지 않는 패킷입니다. 삭제해주세요.");
				}
			case EntityUpdateStateType.Update_Position_3F:
				{
					// The three floats at offsets 0, 4 and 8 are read as a vector and passed
					// through MathUtil.FromNav before any comparison or placement.
					Vector3 position = MathUtil.FromNav(MathUtil.ToVector3(buf, 0));
					// Only playable entities in a networked game with local path finding go
					// through the reconciliation below. Every other entity is placed through
					// SetEntityPostion without forcing.
					if (UnitManager.isPlayableEntity(entityId) && Util.UseLocalPathFinding() && Util.IsNetworkGame())
					{
						if (bFromServer)
						{
							float naviDist = UnitManager.GetDist(entityId, position);

							// NaviEndPos와 서버에서 올라온 위치에 차이가 발생.
							if (naviDist >= 1f)
							{
								// A server position 1 unit or more away from the unit is applied,
								// then Update_RecomputePath is fed back through GameBridge. A
								// smaller gap, e.g. 0.6, is ignored and the local position stays.
								SetEntityPostion(entityId, position, false, bFromServer);
								GameBridge.UpdateEntity(0, entityId, (int)UnitStateUpdator_V1.EntityUpdateStateType.Update_RecomputePath);
							}
						}

						else
						{
							// A locally produced position is discarded while the unit reports it
							// should sync to the server position, so in that state only server
							// positions apply.
							var unit = UnitManager.GetUnit(entityId);
							if (unit.ShouldSyncToServerPos())
							{
								break;
							}
							SetEntityPostion(entityId, position, false, bFromServer);
						}
					}
					else
					{
						SetEntityPostion(entityId, position, false, bFromServer);
					}
					break;
				}
			case EntityUpdateStateType.Update_Velocity_3F:
				{
					Vector3 velocity = MathUtil.FromNav(MathUtil.ToVector3(buf, 0));
					if (UnitManager.isPlayableEntity(entityId) && Util.UseLocalPathFinding() && Util.IsNetworkGame())
					{
						// ShouldSyncToServerPos picks one source of speed at a time. When it is
						// true only server velocities are applied; when it is false only local
						// ones are.
						var unit = UnitManager.GetUnit(entityId);
						if (bFromServer)
						{
							if (unit.ShouldSyncToServerPos())
							{
								UnitManager.UpdateGameEntityCurrentSpeed(entityId, velocity);
							}
						}
						else
						{
							if (!unit.ShouldSyncToServerPos())
							{
								UnitManager.UpdateGameEntityCurrentSpeed(entityId, velocity);
							}
						}
					}
					else
					{
						UnitManager.UpdateGameEntityCurrentSpeed(entityId, velocity);
					}
					break;
				}
			case EntityUpdateStateType.Update_Action_1U:
				{
					// The int at offset 0 is cast straight to EntityActionStateType.
					EntityActionStateType state = (EntityActionStateType)BitConverter.ToInt32(buf, 0);
					UnitManager.UpdateGameEntityAction(entityId, state);
					break;
				}
			case EntityUpdateStateType.Update_InitCardInventory:
				{
					// Any of the three reconnect indicators counts as a reconnect in progress,
					// which lets an already-initialized inventory be rebuilt.
					bool isReconnectProcess = (MainSystem.reconnect != null || MainSystem.reConnectGame || MainSystem.isCurrentProcessReconnect);

					// 처음 들어온 패킷이거나 리플레이 모드,, 현재 리커넥트 진행 중일 때 카드 인벤 초기화
					// 비정상적인 방법으로 여러번 들어오면 카드 인벤에 두번 초기화하므로 문제됨,
					// 다른 옵저버가 리커넥트 진행 중일 때
					if (!MainSystem.config.isSingleMode || ingame is Replay)
					{
						// A repeated InitCardInventory for an entity already in
						// isInitializedCardInventory is skipped only when all of these hold: the
						// game is networked or a replay, the client is not an observer, no
						// reconnect is running, and the mode is not Observer, not Off_PVE_Mode and
						// outside 401 to 403. Any other repeat clears and rebuilds the list.
						if (!MainSystem.IsObserver)
						{
							if (!isReconnectProcess)
							{
								if (UnitManager.isInitializedCardInventory.Contains(entityId))
								{
									// Example: a mode value of 402 lies inside 401..403, so the
									// repeat is processed again; a value of 400 or 404 leads to
									// the break.
									if (MainSystem.level.mode != BattleEnum.Observer
										&& MainSystem.level.mode != BattleEnum.Off_PVE_Mode
										&& ((int)MainSystem.level.mode < 401
											|| (int)MainSystem.level.mode > 403)
										)
									{
										break;
									}

								}
							}
						}
					}

					// The entity is recorded on every pass that reaches this point, including
					// repeats.
					UnitManager.isInitializedCardInventory.Add(entityId);

					// Integer division means a dataSize of 22 gives 5 ids and the last 2 bytes are
					// ignored. Ids of zero or below are skipped and never enter entityMaskList.
					int count = dataSize / 4;
					// An existing list is cleared rather than replaced, so any code holding that
					// list object sees the new contents.
					if (UnitManager.entityMaskList.ContainsKey(entityId))
						UnitManager.entityMaskList[entityId].Clear();
					else
						UnitManager.entityMaskList[entityId] = new List<int>();

					for (int i = 0; i < count; i++)
					{
						var cardId = BitConverter.ToInt32(buf, 4 * i);
						if (cardId <= 0)
							continue;

						UnitManager.entityMaskList[entityId].Add(cardId);
					}

					// Card UI setup runs only for the local player's entity, or for any entity in
					// a replay or when observing.
					if (entityId == UnitManager.playerEntityID || ingame is Replay || MainSystem.IsObserver)
					{
						// 관전자는 SelectCardSystem을 가진 대상을 옵저버 대상 유닛으로 변경하면서 인트.

						var selectSystem = ingame.GetSelectCardSystem(entityId);
						if (selectSystem)
						{
							// Observers initialize the private card part once, guarded by
							// IsInitialize_PrivateCard, before the general card init.
							if (MainSystem.IsObserver && !selectSystem.IsInitialize_PrivateCard)
							{
								selectSystem.InitPrivateCardSystem();
							}

							selectSystem.InitCardSystem();
						}

						var regenGauageSystem = ingame.GetRegenGauageSystem(entityId);
						if (regenGauageSystem)
						{
							// In the tutorial the gauge is initialized only after the tutorial
							// view reports isInitGauge. In every other mode it is initialized
							// right away.
							if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
							{
								TutorialGame tutorial = MainSystem.ui.Get<TutorialGame>();
								if (tutorial != null && tutorial.isInitGauge)
								{
									regenGauageSystem.InitGauge();
								}
							}
							else
							{
								regenGauageSystem.InitGauge();
							}
						}

						// The card display is refreshed last, after both the card system and the
						// gauge have been initialized.
						if (selectSystem)
							selectSystem.UpdateCard();
					}

					// The card group is shown on whichever view type is active. Observers use the
					// observer helper for this entity, and replays always activate the local
					// player's group.
					if (entityId == UnitManager.playerEntityID
						|| Observer.IsCheckEntity(entityId))
					{
						if (ingame is Game)
						{
							if (MainSystem.IsObserver)
							{
								(ingame as Game).GetObserver().ActiveCardGroup(entityId);
							}
							else
							{
								(ingame as Game).cardGroupRoot.SetActive(true);
							}
						}
						else if (ingame is Training)
						{
							(ingame as Training).cardGroupRoot.SetActive(true);
						}
						else if (ingame is Replay)
						{
							(ingame as Replay).ActiveCardGroup(UnitManager.playerEntityID);
						}
						else if (ingame is RuneGame)
						{
							(ingame as RuneGame).cardGroupRoot.SetActive(true);
						}
					}

					break;
				}
			case EntityUpdateStateType.Update_NextCardInventory:
				{
					// The update is ignored until a player unit exists. The next card id is read
					// at offset 0 and its wave level at offset 4.
					if (UnitManager.GetPlayerUnit(true) != null)
					{
						if (entityId == UnitManager.playerEntityID
							|| ingame is Replay
							|| MainSystem.IsObserver)
						{
							int nextCardId = BitConverter.ToInt32(buf, 0);
							int nextCardWave = BitConverter.ToInt32(buf, 4);

							var selectSystem = ingame.GetSelectCardSystem(entityId);
							selectSystem.ChangeCard(nextCardId, nextCardWave);

							ingame.GetRegenGauageSystem(entityId).UpdateGauage();
						}
					}
					break;
				}
			case EntityUpdateStateType.Update_ShuffleCardInventory:
				{
					// The mask list is rebuilt with the same parsing as InitCardInventory, but
					// without the repeat guard or the isInitializedCardInventory bookkeeping. Then
					// any card system found for the entity is refreshed.
					int count = dataSize / 4;
					if(UnitManager.GetPlayerUnit(true) != null)
					{
						if (UnitManager.entityMaskList.ContainsKey(entityId))
							UnitManager.entityMaskList[entityId].Clear();
						else
							UnitManager.entityMaskList[entityId] = new List<int>();

						for (int i = 0; i < count; i++)
						{
							var cardId = BitConverter.ToInt32(buf, 4 * i);
							if (cardId <= 0)
								continue;

							UnitManager.entityMaskList[entityId].Add(cardId);
						}

						var selectSystem = ingame.GetSelectCardSystem(entityId);
						if (selectSystem)
						{
							selectSystem.RefreshCardSystem();
							selectSystem.UpdateCard();
						}

						// Card group visibility changes only for the local player's entity, and
						// observers also resync private cards. RuneGame is not handled in this
						// case.
						if (entityId == UnitManager.playerEntityID)
						{
							if (ingame is Game)
							{
								if (MainSystem.IsObserver)
								{
									(ingame as Game).GetObserver().ActiveCardGroup(entityId);
									(ingame as Game).GetObserver().SyncPrivateCard(entityId);
								}
								else
								{
									(ingame as Game).cardGroupRoot.SetActive(true);
								}
							}
							else if (ingame is Training)
							{
								(ingame as Training).cardGroupRoot.SetActive(true);
							}
							else if (ingame is Replay)
							{
								(ingame as Replay).ActiveCardGroup(UnitManager.playerEntityID);
							}
						}
					}
					break;
				}
			case EntityUpdateStateType.Update_Force_Position_3F:
				{
					// Passing true as the force flag makes SetEntityPostion snap the unit whatever
					// its revive or reconnect state.
					Vector3 position;
					position.x = BitConverter.ToSingle(buf, 0);
					position.y = BitConverter.ToSingle(buf, 4);
					position.z = BitConverter.ToSingle(buf, 8);
					SetEntityPostion(entityId, new Vector3().FromNav(position.x, position.y, position.z), true, bFromServer);
					break;
				}
			case EntityUpdateStateType.Update_GameTime_Mode:
				{
					// The buffer is passed on unparsed, and UnitManager decodes it.
					UnitManager.UpdateGameTimeMode(buf);
					break;
				}
			case EntityUpdateStateType.Update_GameTime_Mode_TotalWar:
				{
					// The buffer is passed on unparsed, like the non-TotalWar time mode above.
					UnitManager.UpdateGameTimeMode_TotalWar(buf);
					break;
				}
			// The payload is a skill id int at 0, a time float at 4, then the target x, y and z at
			// 8, 12 and 16.
			case EntityUpdateStateType.Update_Jump_1U_4F:
				{
					int skillId = BitConverter.ToInt32(buf, 0);
					float time = BitConverter.ToSingle(buf, 4);
					float posX = BitConverter.ToSingle(buf, 8);
					float posY = BitConverter.ToSingle(buf, 12);
					float posZ = BitConverter.ToSingle(buf, 16);
					Vector3 pos = Vector3Extension.FromNav(posX, posY, posZ);

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit != null)
					{
						Vector3 originPos = pos;
						// The landing point is pushed further along the approach direction by the
						// unit's radius. Example: a unit at (0,0,0) with target (4,0,0) and radius
						// 1 gives dir (4,0,0), normalized (1,0,0), and a landing point of (5,0,0).
						// If the target equals the unit's position, the normalized vector is zero
						// and the point does not move.
						Vector3 dir = pos - unit.position;
						pos = originPos + dir.normalized * unit.radius;

						unit.PlayAction(Parameter.jump, skillId, new JumpParameter(time, pos));

						// The cooldown display starts only for the local player's unit, or for any
						// unit in a replay or when observing.
						if (unit == UnitManager.GetPlayerUnit() || ingame is Replay || MainSystem.IsObserver)
						{
							ingame.GetSkillControlSystem(unit.EntityID).StartCoolTime(unit.skillInfos[skillId]);
						}
					}
					break;
				}
			case EntityUpdateStateType.Update_Pull_6F:
				{
					// The payload is time, x, y, z and speed as floats at offsets 0 to 16, then
					// the source skill id as an int at 20.
					float time = BitConverter.ToSingle(buf, 0);
					float posX = BitConverter.ToSingle(buf, 4);
					float posY = BitConverter.ToSingle(buf, 8);
					float posZ = BitConverter.ToSingle(buf, 12);
					Vector3 pos = Vector3Extension.FromNav(posX, posY, posZ);
					float speed = BitConverter.ToSingle(buf, 16);
					int fromSkillId = BitConverter.ToInt32(buf, 20);

					Debug.LogWarning("PullAbility:" + "Time:" + time + "Position:" + pos + "Speed:" + speed + "SkillId:" + fromSkillId);

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit != null)
					{
						// If the source skill's ability list has a move ability, the pull runs as
						// a MoveAbility stored in abilityContainer under its ability type. An
						// existing entry of that type is not replaced; only its GROUP_ID is set to
						// the new move id.
						var moveId = Ability.GetMoveAbilityId(GameBridge.GetSkillProperty(fromSkillId).abilityList);
						if (moveId != Const.InvalidID)
						{
							var abilityType = (int)Ability.GetAbilityType(moveId);
							if (!unit.abilityContainer.ContainsKey(abilityType))
							{
								MoveAbility moveAbility = new MoveAbility(unit.EntityID, -1, abilityType, moveId, new PullParameter(time, pos, speed));
								unit.abilityContainer.Add(abilityType, moveAbility);
								unit.abilityContainer[abilityType].Run();
							}
							unit.abilityContainer[abilityType].GROUP_ID = moveId;
						}
						else
						{
							// Without a move ability the pull is delivered as a hit. An active
							// HitState takes the new parameter, otherwise a hit action starts. A
							// unit with no actor gets nothing.
							if (unit.actor)
							{
								if (unit.actor.curFSM is HitState)
								{
									var hitState = unit.actor.curFSM as HitState;
									hitState.SetParameter(new PullParameter(time, pos, speed));
								}
								else
								{
									unit.PlayAction(Parameter.hit, 0, new PullParameter(time, pos, speed));
								}
							}
						}
					}
					break;
				}
			case EntityUpdateStateType.Update_Push_1U_2F_1U:
				{
					// causeId at offset 0 is the pushing unit. The push needs both the pusher and
					// the victim to exist, and it takes the pusher's current position as its
					// origin.
					int causeId = BitConverter.ToInt32(buf, 0);
					float time = BitConverter.ToSingle(buf, 4);
					float speed = BitConverter.ToSingle(buf, 8);
					int groupId = BitConverter.ToInt32(buf, 12);

					Unit unit = UnitManager.GetUnit(causeId);
					Unit victim = UnitManager.GetUnit(entityId);

					if (victim && unit)
					{
						AnimationCurve curve = null;
						var gameView = MainSystem.ui.Get<SingleModeGame>();
						{
							curve = gameView.GetCommonCurveByAbilityGroupID(groupId);
							// When no curve is registered for the group id, the group id divided
							// by 100 is tried as an ability id. Example: group 3012 gives ability
							// 30.
							if (curve == null)
							{
								int abilityId = groupId / 100;//푸쉬어빌리티는 항상 3000~3099까지의 groupId를 가진다.
								curve = gameView.GetCommonCurveByAbilityID(abilityId);
							}
						}

						victim.PlayAction(Parameter.hit, 0, new PushParameter(causeId, time, speed, unit.position, curve));
					}
					break;
				}
			case EntityUpdateStateType.Update_Hit_1F:
				{
					float value = BitConverter.ToSingle(buf, 0);

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit)
					{
						// The float at offset 0 is passed to HitParameter, and a missing unit is
						// skipped.
						unit.PlayAction(Parameter.hit, 0, new HitParameter(value));
					}
					break;
				}
			case EntityUpdateStateType.Update_PropertyScale_1U1F:
				{
					// The float is a relative change, so the speed used is 1 + scale, clamped at
					// 0. Example: a scale of 0.25 gives 1.25, and a scale of -1.5 gives 0.
					// Properties other than the two listed are ignored.
					enumGameEntityProperty property = (enumGameEntityProperty)BitConverter.ToInt32(buf, 0);
					float scale = BitConverter.ToSingle(buf, 4);
					switch (property)
					{
						case enumGameEntityProperty.enumGP_BaseAtkSpeedUp:
							{
								var unit = UnitManager.GetUnit(entityId);
								if (unit)
								{
									unit.actor.SetActionSpeed(Parameter.attack, Mathf.Max(0, 1 + scale));

									// The action speed is stored for the action. The animation
									// state that is already playing is changed too, but only when
									// the unit is in the matching state.
									if (unit.actor.curFSM is AttackState)
									{
										unit.actor.currentAnimationState.speed = Mathf.Max(0, 1 + scale);
									}
								}
								break;
							}
						case enumGameEntityProperty.enumGP_MoveSpeedUp:
							{
								var unit = UnitManager.GetUnit(entityId);
								if (unit)
								{
									unit.actor.SetActionSpeed(Parameter.walk, Mathf.Max(0, 1 + scale));
									unit.actor.SetActionSpeed(Parameter.dash, Mathf.Max(0, 1 + scale));

									if (unit.actor.curFSM is WalkState || unit.actor.curFSM is DashState)
									{
										unit.actor.currentAnimationState.speed = Mathf.Max(0, 1 + scale);
									}
								}
								break;
							}
					}

					break;
				}
			case EntityUpdateStateType.Update_PropertyValue_1U1F:
				{
					enumGameEntityProperty property = (enumGameEntityProperty)BitConverter.ToInt32(buf, 0);
					float propertyValue = BitConverter.ToSingle(buf, 4);
					// Setting a max HP also refills current HP to that max and redraws the HP HUD,
					// and the second HP pair works the same way. Detect range changes only for
					// playable entities. Other properties are ignored.
					switch (property)
					{
						case enumGameEntityProperty.enumGP_EntityMaxHp:
							Unit unit = UnitManager.GetUnit(entityId);
							if (unit == null)
								break;

							unit.property.MaxHp = propertyValue;
							unit.property.Hp = unit.property.MaxHp;
							unit.UpdateHpHUD(true);

							break;
						case enumGameEntityProperty.enumGP_EntityMaxSecondHp:
							Unit unit2 = UnitManager.GetUnit(entityId);
							if (unit2 == null)
								break;

							unit2.property.MaxSecondHp = propertyValue;
							unit2.property.SecondHp = unit2.property.MaxSecondHp;
							unit2.UpdateHpHUD(true);
							break;
						case enumGameEntityProperty.enumGP_DetectRange:
							Unit unit1 = UnitManager.GetUnit(entityId);
							if (unit1 == null || !unit1.isPlayableEntity())
								break;

							unit1.property.DetectRange = propertyValue;

							break;
					}
					break;
				}
			case EntityUpdateStateType.Update_BattlePoint_1U:
				{
					if (UnitManager.playerEntityID == entityId
						|| ingame is Replay
						|| MainSystem.IsObserver)
					{
						int value = BitConverter.ToInt32(buf, 0);
						// The int holds a flag and a gauge value. A hundreds part equal to exactly
						// 1 turns on the timestamp option, and the remainder is the value.
						// Example: 107 gives true and 7; 7 gives false and 7; 207 gives false and
						// 7.
						bool bUseTimeStamp = (value / 100) == 1;
						ingame.GetRegenGauageSystem(entityId).SetGarge(value % 100, bUseTimeStamp);
					}
					break;
				}
			case EntityUpdateStateType.Update_BattlePoint_PeriodScale_1F:
				{
					if (UnitManager.playerEntityID == entityId
						|| ingame is Replay
						|| MainSystem.IsObserver)
					{
						float value = BitConverter.ToSingle(buf, 0);
						// The float at offset 0 becomes the gauge's period multiplier, and is
						// applied only for the same player, replay or observer cases as the battle
						// point.
						ingame.GetRegenGauageSystem(entityId).periodMultiplier = value;
					}
					break;
				}
			case EntityUpdateStateType.Update_Player_TargetId_1U:
				{
					Unit unit = UnitManager.GetUnit(entityId);

					if (unit == null)
						break;

					// A leader draws the hero target line when it is the local player or when the
					// target is negative, and a negative target also clears the entity target. A
					// structure stores the target but draws a line only if its type allows one.
					if (unit.UnitType == GameEntityMajorType.Entity_Leader)
					{
						int target = BitConverter.ToInt32(buf, 0);
						unit.selectTarget = target;
						if (entityId == UnitManager.playerEntityID || unit.selectTarget < 0)
							unit.LinkTargetLine(target, "UI/Lazer_Hero.prefab");

						if (target < 0)
							UnitManager.ClearEntityTarget();
					}
					else if (unit.UnitType.IsStructure())
					{
						int target = BitConverter.ToInt32(buf, 0);
						unit.selectTarget = target;
						if (unit.UnitType.IsRenderTargetLine())
							unit.LinkTargetLine(target, "UI/Lazer.prefab");
					}

					// A leader sitting in WaitState has UpdateMotion(0) called after the target
					// change.
					if (unit.IsLeader)
					{
						var wait = unit.actor.curFSM as WaitState;
						if (wait != null)
							wait.UpdateMotion(0);
					}
					break;
				}
			case EntityUpdateStateType.Update_ReflectProjectile_6U:
				{
					// The attacker id is read at 0 and the reflector id at 4. Bytes 12 to 15 are
					// skipped.
					var attacker_id = BitConverter.ToInt32(buf, 0);
					var reflector_id = BitConverter.ToInt32(buf, 4);
					var victim_id = BitConverter.ToInt32(buf, 8);
					var projectile_skill_instance_id = BitConverter.ToInt32(buf, 16);
					var reflect_skill_instance_id = BitConverter.ToInt32(buf, 20);
					Unit reflector = UnitManager.GetUnit(reflector_id);

					if (reflector != null)
					{
						ReflectData reflect_data = new ReflectData();
						reflect_data.attacker_id = attacker_id;
						reflect_data.reflector_id = reflector_id;
						reflect_data.victim_id = victim_id;
						reflect_data.projectile_skill_instance_id = projectile_skill_instance_id;
						reflect_data.reflect_skill_instance_id = reflect_skill_instance_id;
						// The data is passed by ref. Afterwards the attacker, if it still exists,
						// maps the projectile instance id to the reflector id.
						reflector.AddReflect(ref reflect_data);

						Unit attacker = UnitManager.GetUnit(attacker_id);
						if (attacker != null)
						{
							attacker.attackContainer.Add(projectile_skill_instance_id, reflector_id);
						}
						/*
						 * reflect_data : 어떤 스킬발사체의 discordantEffect스킬 
						 */
					}
				}
				break;
			case EntityUpdateStateType.Update_ChainProjectile_2U:
				{
					// The target unit maps the skill instance id at offset 0 to the reflect skill
					// instance id at offset 4. The update is dropped if the unit no longer exists.
					var dst = UnitManager.GetUnit(entityId);
					if (dst == null)
						break;

					var skillInstance_id = BitConverter.ToInt32(buf, 0);
					var reflectSkillInstance_id = BitConverter.ToInt32(buf, 4);

					dst.chainContainer.Add(skillInstance_id, reflectSkillInstance_id);
				}
				break;
			case EntityUpdateStateType.Update_Animation_4U:
				{
					// Four ints are read and passed on as given: the state hash, block mask, layer
					// index and start frame.
					var aniStatehash = BitConverter.ToInt32(buf, 0);
					var blockmask = BitConverter.ToInt32(buf, 4);
					var layerIdx = BitConverter.ToInt32(buf, 8);
					var animationStartFrame = BitConverter.ToInt32(buf, 12);

					UnitManager.UpdatePlayAnimation(entityId, aniStatehash, blockmask, layerIdx, animationStartFrame);
					break;
				}
			case EntityUpdateStateType.Update_Status_3U:
				{
					// The owner id comes from the payload at offset 0, not from entityId.
					var ownerEntityId = BitConverter.ToInt32(buf, 0);
					var status = BitConverter.ToInt32(buf, 4);
					var count = BitConverter.ToInt32(buf, 8);
					UnitManager.UpdateGameEntityStatus(ownerEntityId, status, count);
					break;
				}
			case EntityUpdateStateType.Update_Ability_4U_1F:
				{
					var issuerId = BitConverter.ToInt32(buf, 0);
					var affectType = BitConverter.ToInt32(buf, 4);
					var abilityGroupId = BitConverter.ToInt32(buf, 8);
					var skillId = BitConverter.ToInt32(buf, 12);
					var grs = BitConverter.ToSingle(buf, 16);
					// The ability id is the group id divided by 100 with truncation, e.g. 2517
					// gives 25. Both ids are passed on.
					var abilityId = (int)(abilityGroupId / 100);
					UnitManager.UpdateGameEntityAbility(issuerId, affectType, abilityId, abilityGroupId, skillId, grs);
					break;
				}
			case EntityUpdateStateType.Update_PositionTarget_3F:
				{
					Vector3 pos;
					pos.x = BitConverter.ToSingle(buf, 0);
					pos.y = BitConverter.ToSingle(buf, 4);
					pos.z = BitConverter.ToSingle(buf, 8);

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit == null)
						break;

					unit.positionTarget = new Vector3().FromNav(pos.x, pos.y, pos.z);
					break;
				}
			case EntityUpdateStateType.Update_SkillCoolTimeSpeed_1F:
				{
					float cooltimeSpeed = BitConverter.ToSingle(buf, 0);

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit == null)
						break;

					if (unit.EntityID != UnitManager.playerEntityID && !(ingame is Replay) && !MainSystem.IsObserver)
						break;

					ingame.GetSkillControlSystem(unit.EntityID).UpdateCoolTimeSpeed(cooltimeSpeed);
					break;
				}
			case EntityUpdateStateType.Update_LeadershipAbility_4U_1F:
				{
					// The owner comes from the payload at offset 0, not from entityId.
					var ownerEntityId = BitConverter.ToInt32(buf, 0);
					var teamId = BitConverter.ToInt32(buf, 4);
					var affectType = BitConverter.ToInt32(buf, 8);
					var abilityGroupId = BitConverter.ToInt32(buf, 12);
					var grs = BitConverter.ToSingle(buf, 16);
					UnitManager.UpdateLeadershipAbility(ownerEntityId, teamId, affectType, abilityGroupId, grs);
					break;
				}
			case EntityUpdateStateType.Update_ReconnectGameInfo_2U_3F:
				{
					// Reconnect info is used only while a reconnect is running or by an observer.
					// A non-observer accepts only its own player entity, while an observer accepts
					// whatever entity is given, so past this check tempId always equals entityId.
					if (!(MainSystem.isCurrentProcessReconnect || MainSystem.IsObserver))
						break;

					int tempId = (MainSystem.IsObserver) ? entityId : UnitManager.playerEntityID;
					if (tempId != entityId)
						break;

					// The reconnect flag is cleared before the replay check, so a replay ends the
					// reconnect state without applying any of the data.
					MainSystem.isCurrentProcessReconnect = false;

					if (ingame is Replay)
						break;

					// Offsets 0, 4, 8, 20 and 24 are read, and bytes 12 to 19 are not used here.
					int towerScore = BitConverter.ToInt32(buf, 0);
					int towerMaxScore = BitConverter.ToInt32(buf, 4);
					float hasc = BitConverter.ToSingle(buf, 8);
					int chargingSkillId = BitConverter.ToInt32(buf, 20);
					float chargingSkillSpeedUp = BitConverter.ToSingle(buf, 24);

					// Card buttons are disabled when the player is missing or dead, except for
					// observers. If the first lookup returns null, a second GetPlayerUnit call
					// without the false argument is tried.
					var player = UnitManager.GetPlayerUnit(tempId, false);
					SelectCardSystem selectSystem = ingame.GetSelectCardSystem(tempId);
					if ((player == null || player.isDead || player.IsDeath) && !MainSystem.IsObserver)
					{
						selectSystem.EnableCardButton(false);
					}
					else
					{
						selectSystem.EnableCardButton(true);
					}

					int basicSkillId = -1;

					if(player == null)
					{
						player = UnitManager.GetPlayerUnit(tempId);
					}

					if (player != null)
					{
						// The basic skill is the last skill with SubType 2 in enumeration order.
						// If there is none, basicSkillId stays -1 and no cooldown starts unless -1
						// is a key.
						foreach (var skill in player.skillInfos.Values)
						{
							if (skill.SubType == 2)
								basicSkillId = skill.SkillId;
						}

						if (player.skillInfos.ContainsKey(basicSkillId))
						{						
							// Charging data is synced before the cooldown starts, and only for a
							// charge-active basic skill. hasc is passed as the cooldown argument.
							if (ingame.GetSkillControlSystem(tempId).IsChargeActiveSkill(basicSkillId))
							{
								ingame.GetSkillControlSystem(tempId).SyncChargingData(chargingSkillId, chargingSkillSpeedUp);
							}
							ingame.GetSkillControlSystem(tempId).StartCoolTime(player.skillInfos[basicSkillId], hasc);
						}
					}

					if (ingame.towerState != null)
					{
						ingame.towerState.UpdateDestroyScore(towerScore, towerMaxScore, false);
					}
					selectSystem.UpdateCard();
					break;
				}
			case EntityUpdateStateType.Update_SkillCooltime_1U1F:
				{
					int skillId = BitConverter.ToInt32(buf, 0);
					float cooltime = BitConverter.ToSingle(buf, 4);

					// The player filter runs before the unit lookup, and skill ids the unit does
					// not have are ignored.
					if (UnitManager.playerEntityID != entityId && !(ingame is Replay) && !MainSystem.IsObserver)
						break;

					Unit unit = UnitManager.GetUnit(entityId);
					if (unit == null)
						break;

					if (!unit.skillInfos.ContainsKey(skillId))
						break;

					ingame.GetSkillControlSystem(entityId).StartCoolTime(unit.skillInfos[skillId], cooltime);
					break;
				}
			case EntityUpdateStateType.Update_StartReviveCoolTime_1F:
				{
					// The unit comes from player data, so for a non-player entity it stays null.
					// The revive end is stored in real time: realtimeSinceStartup 120 plus a
					// coolTime of 8 gives 128. The revive alarm is queued even when unit is null.
					var coolTime = BitConverter.ToSingle(buf, 0);

					var ownerData = UnitManager.GetPlayerDataByEntityID(entityId);
					Unit unit = null;

					if (ownerData != null)
						unit = ownerData.unit;

					if (unit != null)
					{
						unit.reviveEndRealTime = Time.realtimeSinceStartup + coolTime;
					}

					if (ingame.leaderReviveAlarm)
					{
						ingame.leaderReviveAlarm.AddLeaderReviveQueue(unit);
					}

					if (unit != null && ingame != null && !(ingame is Replay) && !MainSystem.IsObserver)
					{
						// Only the local player's own leader, outside replay and observer mode,
						// starts a revive countdown, and only when the tower state's countdown
						// mode is a ReviveCountDown. Duration 3 and offset 0.25 are fixed here.
						if (UnitManager.playerEntityID == unit.EntityID)
						{
							// 리더 사망했을 때 deadSkill Debut 리버트 카운트다운 설정
							float offsetTime = 0.25f;
							float duration = 3f;
							if (unit != null)
							{
								if (ingame.towerState != null)
								{
									if (ingame.towerState.countDownMode != null)
									{
										if (ingame.towerState.countDownMode is ReviveCountDown)
											(ingame.towerState.countDownMode as ReviveCountDown).StartCountDown(unit, duration,offsetTime);
									}

								}
							}
							break;

						}
					}
					break;
				}
			// This type is accepted with no effect, so it never reaches the error log.
			case EntityUpdateStateType.Update_Anim_Event_1U:
				break;
			// Any other value logs an error and is otherwise ignored. That includes defined codes
			// with no case here, such as Update_Anim_Event_2U.
			default:
				Debug.LogError(string.Format("Undefined entity update state type : {0}", updatState));
				break;
		}

	}

	/// <summary>
	/// When the unit is not found, a reviving hero with that id is snapped to the position instead,
	/// with no network echo. For a found unit, forceSync is also turned on while it is reviving,
	/// during a reconnect game, or while the packet buffer is processing. A forced update snaps the
	/// position; any other only sets naviPosition. Server positions in a networked game with local
	/// path finding are converted back with ToNav and sent to GameBridge.
	/// </summary>
	private static void SetEntityPostion(int EntityId, Vector3 pos, bool forceSync, bool bFromServer)
	{
		Unit unit = UnitManager.GetUnit(EntityId);
		if (unit == null)
		{
			Unit unit1 = UnitManager.FindReviveHeroUnit(EntityId);
			if (unit1 != null)
				unit1.SetPosition(pos);

			return;
		}
		else
		{
			if(unit.actionState == EntityActionStateType.Action_Revive)
			{
				forceSync = true;
			}

			if(MainSystem.reConnectGame
				|| PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
			{
				forceSync = true;
			}

			if (forceSync)
			{
				unit.SetPosition(pos);
			}
			else
			{
				unit.naviPosition = pos;
			}
			if (Util.IsNetworkGame() && Util.UseLocalPathFinding() && bFromServer)
			{
				Vector3 pos2 = pos.ToNav();
				GameBridge.SetPositionEntity(0, EntityId, pos2.x, pos2.y, pos2.z);
			}
		}
	}
}
