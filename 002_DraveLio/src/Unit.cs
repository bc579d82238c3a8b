/*
 * Unit is the per-entity MonoBehaviour that holds a battle entity's team, stats, HUD, abilities
 * and hit bookkeeping. Movement runs in a coroutine that advances a logical navigation position
 * every frame and eases the visible transform toward it, while LateUpdate handles head tracking,
 * smooth turning, lifetime drain and same-team separation. Hits are resolved through containers
 * keyed by skill instance ID: the attacker's attackContainer lists the victims still pending, and
 * each victim's damageContainer queues their DamageData, which OnHit or OnHitImmediate consume
 * before calling OnDamage. Death is two-phase: reserveDeath arms it and starts a two-second
 * fallback, OnDamage commits it once HP reaches zero, and OnDeath cleans up before DeathTimeOver
 * deactivates the object and schedules a revive. The static CreateUnit and CreateObject factories
 * build or reuse the GameObject, and each must attach the actor, collider and HUD before
 * ResetUnitParameter, because that method writes to the HUD.
 */
using TordeVia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Unit : MonoBehaviour
{
	/// <summary>
	/// Values of the property's RangeType; only Far is read.
	/// </summary>
	public static class RangeType
	{
		public const int Far = 2;
	}

	/// <summary>
	/// Layer mask built from the "Light" and "Dark" layers in Start and used by the overlap query
	/// in LateUpdate. It is shared by all units and stays 0 until the first Start runs, and while
	/// it is 0 the overlap finds nothing.
	/// </summary>
	public static int physicsLayer = 0;

	/// <summary>
	/// Backing store for the name property. The getter returns this value rather than base.name, so
	/// it reads empty until something assigns name.
	/// </summary>
	private string mName = string.Empty;

	/// <summary>
	/// Key used with UnitManager.GetUnit throughout, and the ID that other units record in their
	/// target-owner lists.
	/// </summary>
	public int EntityID
	{
		get;
		set;
	}

	/// <summary>
	/// IsMyUnit compares this against UnitManager.playerEntityID, so units spawned under the local
	/// player count as the player's own.
	/// </summary>
	public int parentEntityId
	{
		get;
		set;
	}

	/// <summary>
	/// Filled from UnitManager.OwnerId when the unit is created. SetRevengeTarget uses it to credit
	/// a non-leader attacker's kill to its owning player unit.
	/// </summary>
	public int ownerEntityId
	{
		get;
		set;
	}

	/// <summary>
	/// Assigned by SetActor from the first Actor found among the children and cleared in OnDestroy.
	/// Most wrappers below return a default or do nothing while it is null.
	/// </summary>
	public Actor actor
	{
		get;
		protected set;
	}

	/// <summary>
	/// Non-null only for units set up through SetPlayerData. IsLeader, the portrait updates and the
	/// revive scheduling all depend on this being non-null.
	/// </summary>
	public PlayerData playerData
	{
		get;
		private set;
	}

	public GameEntityProperty property
	{
		get;
		private set;
	}

	public CardProperty cardProperty
	{
		get;
		private set;
	}

	/// <summary>
	/// Rebuilt as a new dictionary by SetEntityFlag and SetPlayerData, so a reused object never
	/// keeps the previous entity's skills. Keys are SKILL_ID.
	/// </summary>
	public Dictionary<int, GameSkillProperty> skillInfos
	{
		get;
		private set;
	}

	public HUDItem HUD
	{
		get;
		private set;
	}

	public HUDAbility HUD_Ability
	{
		get;
		private set;
	}

	public CreateCoolTimeItem CreateCoolTime
	{
		get;
		private set;
	}

	public LeaderUiIndicator LeaderIndicator
	{
		get;
		set;
	}

	public AbilityStackIndicator abilityStackIndicator
	{
		get;
		set;
	}

	public TeamType team
	{
		get;
		protected set;
	}

	/// <summary>
	/// Hides Component.transform with a version that caches base.transform on first access.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (mTrans == null)
				mTrans = base.transform;
			return mTrans;
		}
	}

	public float reviveEndRealTime
	{
		get;
		set;
	}

	/// <summary>
	/// Hides Object.name. The setter writes through to the GameObject's name only when the value
	/// changes.
	/// </summary>
	public string name
	{
		get
		{
			return mName;
		}
		set
		{
			if (mName != value)
			{
				mName = value;
				base.name = value;
			}
		}
	}

	public CapsuleCollider collider
	{
		get;
		private set;
	}

	/// <summary>
	/// LateUpdate returns immediately while this is false. OnDeathImpl clears it, which stops head
	/// tracking, lifetime drain and separation for a dead unit.
	/// </summary>
	public bool wasWakeUp
	{
		get
		{
			return _wasWakeUp;
		}
		set
		{
			_wasWakeUp = value;
		}
	}

	public float liveTime
	{
		get;
		set;
	}

	public virtual bool IsLeader => playerData != null;

	/// <summary>
	/// True only while the actor's current FSM state is a DieState, which is separate from the
	/// HP-based isDead below.
	/// </summary>
	public bool IsDeath => actor != null && actor.curFSM != null && actor.curFSM is DieState;

	public GameEntityMajorType UnitType
	{
		get
		{
			if (property != null)
			{
				return property.UnitType;
			}
			return GameEntityMajorType.Entity_Unknown;
		}
	}

	/// <summary>
	/// Only a false-to-true change has side effects: the HP bar is redrawn and the entity is
	/// removed from local pathfinding. UpdateHpHUD draws an empty bar while this is true. Setting
	/// true a second time does nothing, and setting false only stores the value.
	/// </summary>
	public bool deathSequence
	{
		get
		{
			return death_sequence;
		}
		set
		{
			if (death_sequence != value)
			{
				death_sequence = value;
				if (death_sequence)
				{
					UpdateHpHUD();
					LocalPathFinding.KillEntity(this);
				}
			}
		}
	}

	/// <summary>
	/// Setting false only stores the flag. Setting true arms the death: it applies the regen
	/// penalty for the local player, stamps death_time, starts the two-second fallback unless a
	/// SkillState with skillSubType 6 is running, and clears the footprint of a tower or nexus.
	/// Each true assignment restamps death_time.
	/// </summary>
	public bool reserveDeath
	{
		get
		{
			return reserve_death;
		}
		set
		{
			reserve_death = value;
			if (!reserve_death)
			{
				return;
			}
			// The unit is looked up by its own EntityID, so the player check below only matches
			// when this object is the one registered under that ID.
			Unit unit = UnitManager.GetUnit(EntityID);
			if (unit != null && unit == UnitManager.GetPlayerUnit())
			{
				SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
				if (singleModeGame != null && singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID) != null && MainSystem.level.stageConfig != null)
				{
					singleModeGame.GetRegenGauageSystem(UnitManager.playerEntityID).SetRegenValue((float)MainSystem.level.stageConfig.BattlePoint.PenaltyRegenBattlePointPeriod);
				}
			}
			// DeathTimeOver subtracts the time elapsed since this stamp from the revive cool time.
			death_time = Time.time;
			if (actor != null)
			{
				if (!(actor.curFSM is SkillState) || (actor.curFSM as SkillState).skillSubType != 6)
				{
					// StartReserveDeathCoroutine refuses a second start, so repeated true
					// assignments never stack fallbacks.
					StartReserveDeathCoroutine();
				}
			}
			if (unit != null && (unit.UnitType == GameEntityMajorType.Entity_Tower || unit.UnitType == GameEntityMajorType.Entity_Nexus))
			{
				// Passes false for the same UnitSize square that CreateObject marked with true
				// when the tower or nexus was placed.
				MainSystem.level.map.Bitmap.UpdateRect(position, property.UnitSize, property.UnitSize, false);
			}
		}
	}

	public bool reserveRevive
	{
		get
		{
			return reserve_Revive;
		}
		set
		{
			reserve_Revive = value;
		}
	}

	/// <summary>
	/// HP near zero is not enough on its own: while ability key 130 is in the container, the unit
	/// does not count as dead.
	/// </summary>
	public bool isDead => MathExtension.Approximately(property.Hp, 0f) && !abilityContainer.ContainsKey(130);

	public int targetID
	{
		get;
		set;
	}

	/// <summary>
	/// Changing targets releases the old target (its highlight when on the local team, and its
	/// owner entry) and then claims the new one. When the ID does not resolve to a live unit, both
	/// target fields fall back to Const.InvalidID. OnSelectTarget runs after every real change,
	/// including the fallback.
	/// </summary>
	public virtual int selectTarget
	{
		get
		{
			return mSelectTarget;
		}
		set
		{
			// Re-assigning the current target returns early, so no highlight flicker and no
			// pathfinding stop message result.
			if (mSelectTarget == value)
			{
				return;
			}
			Unit unit = UnitManager.GetUnit(mSelectTarget);
			if (unit != null)
			{
				// Highlights are visual only for the local team, but owner registration below
				// happens for every team, so ClearTargetOwner can still reset any unit that
				// targets this one.
				if (UnitManager.MyTeam == team)
				{
					unit.HideTargetEffect();
					unit.SetTargetOutLine(outline: false);
				}
				unit.RemoveTargetOwner(EntityID);
			}
			Unit unit2 = UnitManager.GetUnit(value);
			if (unit2 != null)
			{
				mSelectTarget = value;
				targetID = value;
				if (UnitManager.MyTeam == team)
				{
					// When the chosen target is linked, the link parent gets the highlight while
					// the selection itself stays on the chosen unit. For example, if target 12
					// maps to parent 7, unit 7 is outlined and mSelectTarget stays 12.
					int linkParentId = DamageLinkParent.Process(value);
					if (linkParentId != value)
					{
						Unit unit3 = UnitManager.GetUnit(linkParentId);
						if (unit3 != null)
						{
							unit3.ShowTargetEffect();
							unit3.SetTargetOutLine(outline: true);
						}
					}
					else
					{
						unit2.ShowTargetEffect();
						unit2.SetTargetOutLine(outline: true);
					}
				}
				unit2.AddTargetOwner(EntityID);
			}
			else
			{
				// The old target has already been released above, so an unknown ID clears the
				// selection entirely.
				mSelectTarget = Const.InvalidID;
				targetID = Const.InvalidID;
			}
			OnSelectTarget(mSelectTarget);
		}
	}

	public SkinnedMeshRenderer skinnedMeshRenderer
	{
		get;
		private set;
	}

	public Vector3 positionTarget
	{
		get;
		set;
	}

	public EntityActionStateType actionState
	{
		get;
		set;
	}

	public Vector3 forward => transform.forward;

	/// <summary>
	/// Works as a counter so that nested requests can overlap. Setting true twice and false once
	/// leaves it true. More false assignments than true ones push the count below zero, and the
	/// property then reads false until enough true assignments bring it back above zero.
	/// </summary>
	public bool fixedForward
	{
		get
		{
			return fixedForwardCount > 0;
		}
		set
		{
			if (value)
			{
				fixedForwardCount++;
			}
			else
			{
				fixedForwardCount--;
			}
		}
	}

	public Vector3 direction
	{
		get;
		protected set;
	}

	/// <summary>
	/// Mirrors the actor's speed. MoveProc keeps running while this is above zero, and
	/// SetMoveDirection starts or stops movement based on it.
	/// </summary>
	public float currSpeed
	{
		get
		{
			if (actor == null)
			{
				return 0f;
			}
			return actor.currSpeed;
		}
		set
		{
			if (!(actor == null))
			{
				actor.currSpeed = value;
			}
		}
	}

	public float speed
	{
		get
		{
			if (actor == null)
			{
				return 0f;
			}
			return actor.speed;
		}
	}

	public float height
	{
		get
		{
			if (collider == null)
			{
				return 0f;
			}
			return collider.height;
		}
		set
		{
			if (!(collider == null))
			{
				collider.height = value;
			}
		}
	}

	public float radius
	{
		get
		{
			if (collider == null)
			{
				return 0f;
			}
			return collider.radius;
		}
		set
		{
			if (!(collider == null))
			{
				collider.radius = value;
			}
		}
	}

	/// <summary>
	/// A box around the capsule with its centre half the height above the feet. With radius 0.5 and
	/// height 2 at the origin, the centre is (0,1,0) and the size is (1,2,1).
	/// </summary>
	public Bounds bounds
	{
		get
		{
			float num = radius * 2f;
			return new Bounds(new Vector3(position.x, position.y + height * 0.5f, position.z), new Vector3(num, height, num));
		}
	}

	public Vector3 moveDirection
	{
		get;
		set;
	}

	public Vector3 naviDirection
	{
		get;
		set;
	}

	/// <summary>
	/// The logical position that movement integrates and that the visible transform is eased
	/// toward. In network games with local pathfinding, the setter also pushes the converted nav
	/// coordinates to GameBridge, but for the playable entity only when ShouldSyncToServerPos
	/// allows it.
	/// </summary>
	public Vector3 naviPosition
	{
		get
		{
			return naviPosition_;
		}
		set
		{
			naviPosition_ = value;
			if (!Util.IsNetworkGame() || !Util.UseLocalPathFinding())
			{
				return;
			}
			Vector3 vector = naviPosition_.ToNav();
			if (isPlayableEntity())
			{
				if (ShouldSyncToServerPos())
				{
					GameBridge.SetPositionEntity(0, EntityID, vector.x, vector.y, vector.z);
				}
			}
			else
			{
				GameBridge.SetPositionEntity(0, EntityID, vector.x, vector.y, vector.z);
			}
		}
	}

	/// <summary>
	/// The private setter moves the transform only. SetPosition is the public path that also
	/// updates naviPosition.
	/// </summary>
	public Vector3 position
	{
		get
		{
			return transform.position;
		}
		private set
		{
			transform.position = value;
		}
	}

	/// <summary>
	/// Reads true when no actor is attached, and setting it is ignored in that case.
	/// </summary>
	public bool Visible
	{
		get
		{
			if (actor == null)
			{
				return true;
			}
			return actor.Visible;
		}
		set
		{
			if (!(actor == null))
			{
				actor.Visible = value;
			}
		}
	}

	/// <summary>
	/// Set at the end of InitHUD as the height of Top_Dummy above Bip001, or 0 when Top_Dummy is
	/// missing.
	/// </summary>
	public float hudFlyModeHeight
	{
		get;
		private set;
	}

	/// <summary>
	/// Checks the ability container first, then the running skill's moveAbilityID with the last two
	/// digits dropped by integer division. For example, a moveAbilityID of 11503 gives 115 and
	/// returns true.
	/// </summary>
	public bool isCurrentMoveAbility
	{
		get
		{
			if (abilityContainer.ContainsKey(115) || abilityContainer.ContainsKey(125))
			{
				return true;
			}
			if (actor.curFSM is SkillState)
			{
				int num = (actor.curFSM as SkillState).moveAbilityID / 100;
				if (num == 115 || num == 125)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Looks up the group of ability key 132 through GameBridge and returns true only when its
	/// ABIL_PARAM2 is exactly 1. When the ability is absent, hit effects stay on.
	/// </summary>
	public bool disableHitEffect
	{
		get
		{
			if (abilityContainer.ContainsKey(132))
			{
				AbilityProperty ability = GameBridge.GetAbility(abilityContainer.Get(132).GROUP_ID);
				if (ability != null)
				{
					return 1f == ability.ABIL_PARAM2;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// ABIL_PARAM3 of the same key-132 ability, or 0 when the ability or its record is missing.
	/// </summary>
	public float avoidProjectileOffset
	{
		get
		{
			if (abilityContainer.ContainsKey(132))
			{
				AbilityProperty ability = GameBridge.GetAbility(abilityContainer.Get(132).GROUP_ID);
				if (ability != null)
				{
					return ability.ABIL_PARAM3;
				}
			}
			return 0f;
		}
	}

	/// <summary>
	/// Lifetime drain accumulated by UpdateLifeTimeDamage. UpdateHpHUD subtracts it from Hp for the
	/// bar only, and property.Hp itself is not reduced by it.
	/// </summary>
	public float cachedLifeTimeDamage
	{
		get;
		set;
	}

	/// <summary>
	/// -1 means no recorded attacker. SetRevengeTarget writes this and GetRevengeTarget reads it.
	/// </summary>
	public int LastAttackerID = -1;

	/// <summary>
	/// Written from DamageData.time, but compared against Time.realtimeSinceStartup in the tower
	/// throttle.
	/// </summary>
	public float LastAttackTime;

	/// <summary>
	/// Static, so indicators are pooled across all units by key.
	/// </summary>
	public static MultiMap<int, AbilityStackIndicator> abilityStackIndicatorPool = new MultiMap<int, AbilityStackIndicator>();

	/// <summary>
	/// On the attacker: skill instance ID mapped to the victim entity IDs not yet hit. OnHit,
	/// OnHitImmediate and OnDeathImpl consume it.
	/// </summary>
	public readonly MultiMap<int, int> attackContainer = new MultiMap<int, int>();

	/// <summary>
	/// On the victim: skill instance ID mapped to a queue of DamageData. PopDamageData takes
	/// entries from the front.
	/// </summary>
	public readonly MultiMap<int, DamageData> damageContainer = new MultiMap<int, DamageData>();

	/// <summary>
	/// Keyed by the incoming projectile's skill instance ID. Each entry's remain_hit_count falls as
	/// reflections are used, and the entry is removed at zero.
	/// </summary>
	private readonly ListMap<int, ReflectData> reflectContainer = new ListMap<int, ReflectData>();

	/// <summary>
	/// Keyed by the originating skill instance ID. remain_hit_count counts the blocks still owed.
	/// </summary>
	private readonly ListMap<int, DefenceData> defenceContainer = new ListMap<int, DefenceData>();

	public readonly MultiMap<int, int> chainContainer = new MultiMap<int, int>();

	public readonly MultiMap<int, int> multiTargetContainer = new MultiMap<int, int>();

	/// <summary>
	/// Damage keys already applied. OnDamage ignores a repeated key, so one damage packet lands
	/// once, and OnDeathImpl clears the list.
	/// </summary>
	public readonly BetterList<int> receiveDamageList = new BetterList<int>();

	/// <summary>
	/// Skill instance IDs for which OnHit has run, recorded whether or not any victims were
	/// pending.
	/// </summary>
	public readonly BetterList<int> completedSkillList = new BetterList<int>();

	/// <summary>
	/// Ability key mapped to the live IAbility. Many members below test specific numeric keys in
	/// this container.
	/// </summary>
	public readonly ListMap<int, IAbility> abilityContainer = new ListMap<int, IAbility>();

	public readonly Dictionary<int, long> abilityTimes = new Dictionary<int, long>();

	/// <summary>
	/// Status codes. IsCanBeTarget tests 19 and IsTargetLink tests 20.
	/// </summary>
	public readonly BetterList<int> statusList = new BetterList<int>();

	/// <summary>
	/// Entity IDs of the units whose selectTarget is this unit, maintained by the selectTarget
	/// setter on those units.
	/// </summary>
	private BetterList<int> _targetOwners = new BetterList<int>();

	protected int mSelectTarget = -1;

	public List<LeaderTracer> tracers = new List<LeaderTracer>();

	/// <summary>
	/// SmoothDamp state for facing, position and speed, in that order. GoMove clears it so that a
	/// new movement does not inherit old velocity.
	/// </summary>
	private Vector3[] velocities = new Vector3[3]
	{
		Vector3.zero,
		Vector3.zero,
		Vector3.zero
	};

	private bool _wasWakeUp;

	public float death_time;

	private Transform mTrans;

	private GameObject targetFocusEffect;

	private GameObject targetFocusEffect2;

	public Lazer targetLineEffect;

	private bool death_sequence;

	private SWCoroutine reserve_death_coroutine;

	private bool reserve_death;

	public int reserveDeathBonus;

	private bool reserve_Revive;

	private SWCoroutine wait_revive_coroutine;

	private int fixedForwardCount;

	/// <summary>
	/// The smoothed facing that SetNextPosition eases toward moveDirection. Immediate LookAt calls
	/// reset it so movement turns from the new facing.
	/// </summary>
	protected Vector3 prevDirection;

	private Vector3 naviPosition_;

	private SWCoroutine moveRoutine;

	/// <summary>
	/// Head-tracking bones resolved from actor.lookAtItems in Start. The arrays below share their
	/// length and index.
	/// </summary>
	private Transform[] axisItems;

	private Vector3[] prevLookAt;

	private Vector3[] defaultLookAt;

	private bool isHeadTracking;

	public bool muteEntrySound;

	public bool isCurDrag;

	private float smoothLookAtElapsed;

	protected bool isSmoothLookAt;

	protected Vector3 smoothLookAt;

	protected Vector3 lastHeadTracking;

	protected int lastHeadTrackingTarget = -1;

	/// <summary>
	/// Time accumulator for LateUpdate's separation check, which runs at most once every 0.05
	/// seconds.
	/// </summary>
	private float massTime;

	/// <summary>
	/// Static scratch list shared by all units. MoveNextPosition clears it before and after use.
	/// </summary>
	private static List<int> temporaryUnit = new List<int>();

	public Transform hudOrgTarget;

	public float hudOrgHeight;

	public Transform hudOrgAbilTarget;

	public float hudOrgAbilHeight;

	/// <summary>
	/// Static scratch sets for OnHit and OnHitImmediate. Both methods clear them before returning.
	/// </summary>
	private static BetterList<int> alreadyHitUnits = new BetterList<int>();

	private static ListMap<int, int> hitCountTable = new ListMap<int, int>();

	/// <summary>
	/// Records whether the last click-move was started in local pathfinding. ShouldSyncToServerPos
	/// reads it for the playable entity.
	/// </summary>
	private bool bUseLocalPathFindingOnClick;

	/// <summary>
	/// Max HP captured by InitLifeTime. It fixes the drain rate even if MaxHp changes later.
	/// </summary>
	private float initialMaxHP;

	/// <summary>
	/// Stops the revive wait that DeathTimeOver started, if one is pending.
	/// </summary>
	public void ClearWaitReviveCoroutine()
	{
		if (wait_revive_coroutine != null)
		{
			MainSystem.KillSceneCoroutine(wait_revive_coroutine);
			wait_revive_coroutine = null;
		}
	}

	/// <summary>
	/// Returns false without starting anything when a fallback is already running.
	/// </summary>
	private bool StartReserveDeathCoroutine()
	{
		if (HasReserveDeathCoroutine())
		{
			return false;
		}
		reserve_death_coroutine = SWCoroutineManager.StartSWCoroutine(this, ReserveDeathCoroutineImpl());
		return true;
	}

	/// <summary>
	/// Returns whether a fallback was actually stopped. OnDisable calls this, and so does OnDamage
	/// once a death is committed.
	/// </summary>
	public bool EndReserveDeathCoroutine()
	{
		if (!HasReserveDeathCoroutine())
		{
			return false;
		}
		SWCoroutineManager.StopSWCoroutine(this, reserve_death_coroutine);
		reserve_death_coroutine = null;
		return true;
	}

	/// <summary>
	/// Fallback that forces the death if no lethal hit arrives within two seconds. The MaxHp damage
	/// uses key -1, which is never stored in receiveDamageList, and OnDamage's zero-HP guard lets
	/// it through because this coroutine's handle is still set while it runs.
	/// </summary>
	private IEnumerator ReserveDeathCoroutineImpl()
	{
		yield return SWCoroutineManager.WaitSWCoroutine(this, 2f);
		Debug.LogWarning(Debug.Append("Call ReserveDeathCoroutineImpl ( ").Append(name).Append(" )"), null, LogFilter.SYSTEM);
		if (!(actor.curFSM is SkillState) || (actor.curFSM as SkillState).skillSubType != 6)
		{
			OnDamage(-1, -1, -1, property.MaxHp, 0f, needCalcSecondHP: false, effect: false);
		}
	}

	public bool HasReserveDeathCoroutine()
	{
		if (reserve_death_coroutine == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// In network games with local pathfinding, stops the playable entity's local movement whenever
	/// its target changes and it is syncing to the server.
	/// </summary>
	private void OnSelectTarget(int targetId)
	{
		if (Util.IsNetworkGame() && Util.UseLocalPathFinding() && isPlayableEntity() && ShouldSyncToServerPos())
		{
			GameBridge.UpdateEntity(0, EntityID, (int)UnitStateUpdator_V1.EntityUpdateStateType.Update_StopMove, null);
		}
	}

	public bool IsSelectingTarget()
	{
		return selectTarget != Const.InvalidID;
	}

	/// <summary>
	/// Decision table: offline games never sync. Network games without local pathfinding always
	/// sync, and so do non-player entities. The playable entity syncs only when it has a target or
	/// when its last click-move did not use local pathfinding.
	/// </summary>
	public bool ShouldSyncToServerPos()
	{
		if (Util.IsNetworkGame())
		{
			if (Util.UseLocalPathFinding())
			{
				if (isPlayableEntity())
				{
					if (IsSelectingTarget() || !bUseLocalPathFindingOnClick)
					{
						return true;
					}
					return false;
				}
				return true;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when any ID in Ability.moveAbilityList is present as a key in the ability container.
	/// </summary>
	public bool IsMoveAbilityState()
	{
		for (int i = 0; i < Ability.moveAbilityList.Length; i++)
		{
			if (abilityContainer.ContainsKey((int)Ability.moveAbilityList[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs once per GameObject. Reused objects get Init called again from CreateObject instead.
	/// </summary>
	protected virtual void Start()
	{
		isHeadTracking = (actor.lookAtItems != null && actor.lookAtItems.Length > 0);
		if (isHeadTracking)
		{
			axisItems = new Transform[actor.lookAtItems.Length];
			prevLookAt = new Vector3[axisItems.Length];
			defaultLookAt = new Vector3[axisItems.Length];
			for (int i = 0; i < axisItems.Length; i++)
			{
				axisItems[i] = GetNode(actor.lookAtItems[i].Node);
			}
		}
		// Every unit recomputes the same shared value here.
		physicsLayer = (1 << LayerMask.NameToLayer("Light")) | (1 << LayerMask.NameToLayer("Dark"));
		Init();
	}

	/// <summary>
	/// Resets per-spawn state. Assigning -1 to selectTarget goes through the setter, so any
	/// previous target is released.
	/// </summary>
	protected virtual void Init()
	{
		LastAttackerID = -1;
		prevDirection = transform.forward;
		smoothLookAt = transform.forward;
		selectTarget = -1;
		if (isHeadTracking)
		{
			for (int i = 0; i < axisItems.Length; i++)
			{
				if (axisItems[i] != null)
				{
					// Resets each bone to its rest rotation before sampling its forward, so
					// defaultLookAt and prevLookAt start from the rest pose.
					axisItems[i].localRotation = Quaternion.identity;
					prevLookAt[i] = axisItems[i].forward;
					defaultLookAt[i] = axisItems[i].forward;
				}
				else
				{
					prevLookAt[i] = Vector3.zero;
					defaultLookAt[i] = Vector3.zero;
				}
			}
		}
		// The leader mark is only added in modes that have leaders.
		if (!MainSystem.level.mode.IsNoLeader() && property.UnitType == GameEntityMajorType.Entity_Leader)
		{
			createLeaderMark();
		}
		InitLifeTime();
	}

	/// <summary>
	/// Runs when DeathTimeOver deactivates the object. Dropping moveRoutine lets the next GoMove
	/// start a fresh movement coroutine.
	/// </summary>
	private void OnDisable()
	{
		if (HUD != null)
		{
			HUD.UpdateVisiblity(this, HUDItem.enumUpdateVisiblity.UV_Destroy);
		}
		ClearTargetOwner();
		EndReserveDeathCoroutine();
		moveRoutine = null;
	}

	/// <summary>
	/// Destroys the UI objects this unit spawned and releases every ability before dropping its
	/// references.
	/// </summary>
	private void OnDestroy()
	{
		if (HUD != null)
		{
			UnityEngine.Object.Destroy(HUD.gameObject);
			HUD = null;
		}
		if (HUD_Ability != null)
		{
			UnityEngine.Object.Destroy(HUD_Ability.gameObject);
			HUD_Ability = null;
		}
		if (CreateCoolTime != null)
		{
			UnityEngine.Object.Destroy(CreateCoolTime.gameObject);
			CreateCoolTime = null;
		}
		for (int i = 0; i < abilityContainer.Count; i++)
		{
			abilityContainer.GetAt(i).Release();
		}
		abilityContainer.Clear();
		property = null;
		cardProperty = null;
		actor = null;
	}

	/// <summary>
	/// The first call for an instance stores the passed object, and later calls only add to its
	/// counter. For example, adding data with remain_hit_count 0 twice for the same instance stores
	/// it once with a count of 2.
	/// </summary>
	public void AddDefence(ref DefenceData defenceData)
	{
		if (!HasDefence(defenceData.org_skill_instance_id))
		{
			defenceContainer[defenceData.org_skill_instance_id] = defenceData;
		}
		defenceContainer[defenceData.org_skill_instance_id].remain_hit_count++;
	}

	public bool HasDefence(int skillInstanceID)
	{
		if (defenceContainer != null && defenceContainer.ContainsKey(skillInstanceID) && defenceContainer[skillInstanceID] != null)
		{
			return true;
		}
		return false;
	}

	public DefenceData GetDefence(int skillInstanceID)
	{
		if (HasDefence(skillInstanceID))
		{
			return defenceContainer[skillInstanceID];
		}
		return null;
	}

	/// <summary>
	/// Consumes one block: the unit faces the attacker, plays the defence action, tags the
	/// DefenceState with the instance ID and drops the entry once its count reaches zero.
	/// </summary>
	public void OnDefence(int skillInstanceID)
	{
		if (!HasDefence(skillInstanceID))
		{
			return;
		}
		Unit unit = UnitManager.GetUnit(defenceContainer[skillInstanceID].attacker_id);
		if (unit != null)
		{
			LookAt(unit.transform.position);
		}
		if (actor != null)
		{
			PlayAction(Parameter.defence, 0);
			if (actor.curFSM is DefenceState)
			{
				(actor.curFSM as DefenceState).skillInstanceID = skillInstanceID;
			}
		}
		defenceContainer[skillInstanceID].remain_hit_count--;
		if (defenceContainer[skillInstanceID].remain_hit_count <= 0)
		{
			defenceContainer.Remove(skillInstanceID);
		}
	}

	/// <summary>
	/// Same counting scheme as AddDefence, keyed by the projectile's skill instance ID.
	/// </summary>
	public void AddReflect(ref ReflectData reflectData)
	{
		if (!HasReflect(reflectData.projectile_skill_instance_id))
		{
			reflectContainer[reflectData.projectile_skill_instance_id] = reflectData;
		}
		reflectContainer[reflectData.projectile_skill_instance_id].remain_hit_count++;
	}

	public bool HasReflect(int skillInstanceID)
	{
		if (reflectContainer != null && reflectContainer.ContainsKey(skillInstanceID) && reflectContainer[skillInstanceID] != null)
		{
			return true;
		}
		return false;
	}

	public ReflectData GetReflect(int skillInstanceID)
	{
		if (HasReflect(skillInstanceID))
		{
			return reflectContainer[skillInstanceID];
		}
		return null;
	}

	/// <summary>
	/// Reverse lookup by linear scan from a reflect instance ID to the projectile instance it
	/// answers. Returns -1 when nothing matches.
	/// </summary>
	public int GetReflectOriginInstanceID(int reflectInstanceID)
	{
		int i = 0;
		for (int count = reflectContainer.Count; i < count; i++)
		{
			if (reflectContainer.GetAt(i).reflect_skill_instance_id == reflectInstanceID)
			{
				return reflectContainer.GetAt(i).projectile_skill_instance_id;
			}
		}
		return -1;
	}

	/// <summary>
	/// Fires up to hitCount reflected hits at once by resolving this unit's own pending attacks for
	/// the reflect instance. A hitCount of 0, or one above the stored count, uses the full count.
	/// For example, with 3 stored and hitCount 1, one hit fires and 2 remain.
	/// </summary>
	public void OnReflectImmediate(int skillInstanceID, int hitCount = 0)
	{
		if (HasReflect(skillInstanceID))
		{
			int hit_count = reflectContainer[skillInstanceID].remain_hit_count;
			if (hitCount > 0 && hitCount < hit_count)
			{
				hit_count = hitCount;
			}
			OnHitImmediate(reflectContainer[skillInstanceID].reflect_skill_instance_id, hit_count);
			// The entry is looked up again after OnHitImmediate rather than reusing the earlier
			// value, so a removal during that call leaves nothing to decrement.
			if (HasReflect(skillInstanceID))
			{
				reflectContainer[skillInstanceID].remain_hit_count -= hit_count;
				if (reflectContainer[skillInstanceID].remain_hit_count <= 0)
				{
					reflectContainer.Remove(skillInstanceID);
				}
			}
		}
	}

	/// <summary>
	/// Turns toward the attacker and starts the reflect action, unless a ReflectState for the same
	/// instance is already running, which avoids restarting the animation.
	/// </summary>
	public void OnReadyReflect(int skillInstanceID)
	{
		if (HasReflect(skillInstanceID))
		{
			Unit unit = UnitManager.GetUnit(reflectContainer[skillInstanceID].attacker_id);
			if (unit != null)
			{
				LookAt(unit.transform.position);
			}
		}
		if (!(actor != null) || !(actor.curFSM is ReflectState) || (actor.curFSM as ReflectState).skillInstanceID != skillInstanceID)
		{
			PlayAction(Parameter.reflect, 0);
			if (actor != null && actor.curFSM is ReflectState)
			{
				(actor.curFSM as ReflectState).skillInstanceID = skillInstanceID;
			}
		}
	}

	/// <summary>
	/// reflectData is read before the entry can be removed, so the chain call below still has the
	/// reflect instance and victim IDs.
	/// </summary>
	public void OnReflect(int skillInstanceID, ProjectileData projectileData, Transform projectileTransform)
	{
		if (HasReflect(skillInstanceID))
		{
			ReflectData reflectData = reflectContainer[skillInstanceID];
			reflectContainer[skillInstanceID].remain_hit_count--;
			if (reflectContainer[skillInstanceID].remain_hit_count <= 0)
			{
				reflectContainer.Remove(skillInstanceID);
			}
			actor.ChainProjectile(projectileData, projectileTransform, reflectData.reflect_skill_instance_id, reflectData.victim_id, projectileTransform);
		}
	}

	/// <summary>
	/// Collects the card's skills from keys CardId*100 + 00 through 99. For CardId 1234, the keys
	/// run from 123400 to 123499. Dictionary.Add throws if two of these records share a SKILL_ID.
	/// </summary>
	private void SetSkillProperty()
	{
		for (int i = 0; i <= 9; i++)
		{
			for (int j = 0; j <= 9; j++)
			{
				int key = property.CardId * 100 + i * 10 + j;
				if (property.propertyPack.skillProperty.ContainsKey(key))
				{
					SkillProperty skillProperty = property.propertyPack.skillProperty[key];
					if (skillProperty != null)
					{
						skillInfos.Add((int)skillProperty.SKILL_ID, new GameSkillProperty(skillProperty));
					}
				}
			}
		}
	}

	/// <summary>
	/// The maxima are written first, so the two-argument overload's "0 means full" fallback uses
	/// the new values.
	/// </summary>
	public void ResetUnitParameter(float hp, float maxHP, float secondHP, float maxSecondHP, float skillCoolTime)
	{
		property.MaxHp = maxHP;
		property.MaxSecondHp = maxSecondHP;
		property.SkillCoolTime = skillCoolTime;
		ResetUnitParameter(hp, secondHP);
	}

	/// <summary>
	/// A zero argument means full. For example, hp 0 with MaxHp 500 sets Hp to 500. HUD must
	/// already exist, because InitValue is called on it without a check.
	/// </summary>
	public void ResetUnitParameter(float hp = 0f, float secondHP = 0f)
	{
		property.Hp = ((hp != 0f) ? hp : property.MaxHp);
		property.SecondHp = ((secondHP != 0f) ? secondHP : property.MaxSecondHp);
		HUD.InitValue();
		if (playerData == null)
		{
			return;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame)
		{
			singleModeGame.entryUserState.SetPortraitsHP(EntityID, HUD.Value);
			if (EntityID == UnitManager.playerEntityID)
			{
				singleModeGame.SetScreenAlert(HUD.Value);
			}
		}
	}

	/// <summary>
	/// UnitManager picks and returns the new team, and the minimap entry is then recoloured.
	/// </summary>
	public void ChangeTeam()
	{
		team = UnitManager.ChangeTeam(this);
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame.minimapHandler != null)
		{
			singleModeGame.minimapHandler.ChangeTeamMinimapEntity(this);
		}
	}

	/// <summary>
	/// Path for entities without player data. It runs again when a removed object is reused.
	/// </summary>
	public void SetEntityFlag(TeamType _teamType, GameEntityProperty _property)
	{
		team = _teamType;
		property = _property;
		cardProperty = GameBridge.GetCardProperty(property.CardId);
		skillInfos = new Dictionary<int, GameSkillProperty>();
		SetSkillProperty();
	}

	/// <summary>
	/// Also links the PlayerData back to this unit, which CreateObject later reads to reuse
	/// leaders.
	/// </summary>
	public void SetPlayerData(PlayerData data)
	{
		team = data.team;
		property = data.property;
		cardProperty = GameBridge.GetCardProperty(property.CardId);
		skillInfos = new Dictionary<int, GameSkillProperty>();
		playerData = data;
		data.unit = this;
		SetSkillProperty();
	}

	/// <summary>
	/// In network games with local pathfinding, the playable entity is revived in GameBridge and
	/// has AI mode flag 4 set. The custom effects hidden at death, such as the leader mark, are
	/// shown again.
	/// </summary>
	public void ProcessRevive()
	{
		if (Util.IsNetworkGame() && Util.UseLocalPathFinding() && isPlayableEntity())
		{
			GameBridge.ReviveEntity(0, EntityID);
			GameBridge.SetAimodeFlag(0, EntityID, 4, true);
		}
		if ((bool)actor && (bool)actor.effectCtrl)
		{
			actor.effectCtrl.ShowCustomEffectData(show: true);
		}
		if (LeaderIndicator != null)
		{
			LeaderIndicator.DeactiveSkill();
		}
	}

	/// <summary>
	/// Must run after the model prefab is parented under this unit. Resetting the outline restores
	/// the preset's original shaders.
	/// </summary>
	public void SetActor()
	{
		actor = GetComponentInChildren<Actor>();
		actor.Init(this);
		SetTargetOutLine(outline: false);
	}

	public void PlayAction(int actionCode, int atkCode = 0, bool forceFsm = false)
	{
		if (!(actor == null))
		{
			actor.PlayAction(actionCode, atkCode, forceFsm);
		}
	}

	public void PlayAction(int actionCode, int atkCode, IFSMParameter param)
	{
		if (!(actor == null))
		{
			actor.PlayAction(actionCode, atkCode, param);
		}
	}

	/// <summary>
	/// An immediate turn also resets prevDirection and cancels any smooth turn. Otherwise a smooth
	/// turn toward the target is queued and advanced by UpdateSmoothLookAt.
	/// </summary>
	public virtual void LookAt(Transform t, bool immediately = true)
	{
		if (!(t == null))
		{
			if (immediately || actor == null || actor.smoothLookAtTime <= 0f)
			{
				transform.LookAt(t);
				prevDirection = transform.forward;
				ClearSmoothLookAt();
			}
			else
			{
				SetSmoothLookAt((t.position - transform.position).normalized);
			}
		}
	}

	public virtual void LookAt(Vector3 p, bool immediately = true)
	{
		// Skipped when the point equals the unit's position, since there is no direction to face.
		if (!(p == position))
		{
			if (immediately || actor == null || actor.smoothLookAtTime <= 0f)
			{
				transform.LookAt(p);
				prevDirection = transform.forward;
				ClearSmoothLookAt();
			}
			else
			{
				SetSmoothLookAt((p - transform.position).normalized);
			}
		}
	}

	/// <summary>
	/// The vector's length becomes the speed and its direction the heading. For example, (3,0,4)
	/// gives speed 5 and direction (0.6,0,0.8). A zero vector stops the movement coroutine and
	/// leaves moveDirection unchanged.
	/// </summary>
	public virtual void SetMoveDirection(Vector3 value, bool look, bool navi = true)
	{
		if (navi)
		{
			naviDirection = value;
		}
		currSpeed = value.magnitude;
		if (currSpeed > 0f)
		{
			GoMove();
			moveDirection = value;
			direction = moveDirection.normalized;
		}
		else
		{
			StopMove();
		}
		ClearSmoothLookAt();
	}

	public void SetPosition(Vector3 pos, bool navi = true)
	{
		position = pos;
		if (navi)
		{
			naviPosition = pos;
		}
	}

	/// <summary>
	/// Unlike the naviPosition setter, this pushes the position to GameBridge regardless of
	/// ShouldSyncToServerPos.
	/// </summary>
	public void SetPositionByClient(Vector3 pos)
	{
		SetPosition(pos, navi: true);
		if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
		{
			Vector3 vector = pos.ToNav();
			GameBridge.SetPositionEntity(0, EntityID, vector.x, vector.y, vector.z);
		}
	}

	/// <summary>
	/// Called each frame by MoveProc. Normally it steps the logical position forward and eases
	/// toward the new point. While reserveDeath is set, the unit only moves if the target cell is
	/// passable and no other unit overlaps it; otherwise it switches to the wait action.
	/// </summary>
	public virtual void MoveNextPosition()
	{
		if (actor.curFSM is JumpState)
		{
			return;
		}
		CalcRealNextPosition();
		// In Arcade_TotalWar the frame time is scaled. For example, a deltaTime of 0.02 with a
		// weight of 1.5 gives 0.03.
		float num = (MainSystem.level.mode != BattleEnum.Arcade_TotalWar) ? TimerManager.deltaTime : (TimerManager.deltaTime * TimerManager.timeScaleWeight);
		Vector3 vector = position + direction * currSpeed * num;
		if (!reserveDeath)
		{
			SetNextPosition(vector);
			return;
		}
		temporaryUnit.Clear();
		// The overlap result includes this unit, so its own ID is removed before counting the
		// others.
		UnitManager.CustomOverlapSphere(position, property.UnitSize, temporaryUnit);
		int i = 0;
		for (int count = temporaryUnit.Count; i < count; i++)
		{
			if (temporaryUnit[i] == EntityID)
			{
				temporaryUnit.RemoveAt(i);
				break;
			}
		}
		if (MainSystem.level.map.Bitmap.GetValue(vector) && temporaryUnit.Count <= 0)
		{
			// The logical position snaps to the current one, so the easing in SetNextPosition does
			// not pull the unit back along its old path.
			naviPosition = position;
			naviDirection = direction;
			SetNextPosition(vector);
		}
		else
		{
			PlayAction(Parameter.wait, 0);
		}
		temporaryUnit.Clear();
	}

	/// <summary>
	/// Collision adjusts the target point first. While not dragged, facing eases toward
	/// moveDirection over 0.4/currSpeed seconds, so at speed 4 that is 0.1 s. The position eases
	/// from the new point toward naviPosition over 0.5 s, and both are applied in one transform
	/// call.
	/// </summary>
	private void SetNextPosition(Vector3 newPos)
	{
		UnitManager.CheckCollision(this, ref newPos);
		if (!isCurDrag)
		{
			prevDirection = Vector3.SmoothDamp(prevDirection, moveDirection, ref velocities[0], 0.4f / currSpeed);
			Vector3 pos = Vector3.SmoothDamp(newPos, naviPosition, ref velocities[1], 0.5f);
			currSpeed = Vector3.SmoothDamp(prevDirection, naviDirection, ref velocities[2], 0.5f).magnitude;
			transform.SetPositionAndRotation(pos, Quaternion.LookRotation(prevDirection.normalized, Vector3.up));
		}
		// Leader tracers follow only the unit whose player the camera is focused on.
		if (playerData != null && MainSystem.FocusUsn == playerData.usn)
		{
			for (int i = 0; i < tracers.Count; i++)
			{
				tracers[i].OnUpdate();
			}
		}
	}

	/// <summary>
	/// Integrates the logical position. For example, a naviDirection of (0,0,5) at dt 0.02 moves it
	/// 0.1 along z.
	/// </summary>
	public void CalcRealNextPosition()
	{
		float num = (MainSystem.level.mode != BattleEnum.Arcade_TotalWar) ? TimerManager.deltaTime : (TimerManager.deltaTime * TimerManager.timeScaleWeight);
		naviPosition += naviDirection * num;
	}

	/// <summary>
	/// Runs one step per frame, after yielding first. It switches a WaitState into walking, or
	/// dashing when ability key 107 is present, and ends once speed drops to zero. Clearing
	/// moveRoutine lets GoMove start a new loop.
	/// </summary>
	private IEnumerator MoveProc()
	{
		do
		{
			yield return null;
			MoveNextPosition();
			if (actor.curFSM is WaitState && currSpeed > 0f)
			{
				PlayAction((!abilityContainer.ContainsKey(107)) ? Parameter.walk : Parameter.dash, 0);
			}
		}
		while (currSpeed > 0f);
		moveRoutine = null;
	}

	/// <summary>
	/// Keeps at most one movement coroutine. Facing and smoothing velocities are reset only when a
	/// new one starts.
	/// </summary>
	public virtual void GoMove()
	{
		if (moveRoutine == null)
		{
			prevDirection = transform.forward;
			Array.Clear(velocities, 0, 3);
			moveRoutine = SWCoroutineManager.StartSWCoroutine(this, MoveProc());
		}
	}

	public virtual void StopMove()
	{
		if (moveRoutine != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, moveRoutine);
		}
		moveRoutine = null;
	}

	/// <summary>
	/// Aims each head-tracking bone at p, or along the unit's forward when p is null. Axes masked
	/// off in lookAtItems are zeroed, and the result is blended from the bone's previous direction
	/// at 3×deltaTime per frame.
	/// </summary>
	private void LookAt2(Vector3? p)
	{
		for (int i = 0; i < actor.lookAtItems.Length; i++)
		{
			if (!(axisItems[i] == null))
			{
				Vector3 vector = (!p.HasValue) ? forward : Vector3.Normalize(p.Value - axisItems[i].position);
				if (!actor.lookAtItems[i].activeX)
				{
					vector.x = 0f;
				}
				if (!actor.lookAtItems[i].activeY)
				{
					vector.y = 0f;
				}
				if (!actor.lookAtItems[i].activeZ)
				{
					vector.z = 0f;
				}
				if (vector != Vector3.zero)
				{
					vector = vector.normalized;
					if (vector != Vector3.zero)
					{
						vector = vector.normalized;
						// The second bone may lead the first by at most 45°. For example, at a 60°
						// difference the direction becomes the first bone's previous direction
						// rotated 45° toward the target about their cross product.
						if (i == 1)
						{
							float num = Vector3.Angle(prevLookAt[i - 1], vector);
							float num2 = 45f;
							if (num > num2)
							{
								num = num2;
							}
							else if (num < 0f - num2)
							{
								num = 0f - num2;
							}
							if (num == num2 || num == 0f - num2)
							{
								Vector3 axis = Vector3.Cross(prevLookAt[i - 1], vector);
								vector = Quaternion.AngleAxis(num, axis) * prevLookAt[i - 1];
							}
						}
					}
					vector = Vector3.Slerp(prevLookAt[i], vector, TimerManager.deltaTime * 3f).normalized;
					axisItems[i].LookAt(axisItems[i].position + vector);
					prevLookAt[i] = vector;
				}
			}
		}
	}

	/// <summary>
	/// Restarts the elapsed timer, so a new target begins a fresh blend.
	/// </summary>
	protected void SetSmoothLookAt(Vector3 lookAt)
	{
		isSmoothLookAt = true;
		smoothLookAtElapsed = 0f;
		smoothLookAt = lookAt;
	}

	protected void ClearSmoothLookAt()
	{
		isSmoothLookAt = false;
	}

	/// <summary>
	/// Each frame blends from the current forward toward the goal with t = elapsed /
	/// smoothLookAtTime, so the turn compounds. With a time of 0.5 and 0.25 s elapsed, t is 0.5.
	/// Within 5°, or without a usable time, it snaps and stops.
	/// </summary>
	protected void UpdateSmoothLookAt()
	{
		if (isSmoothLookAt)
		{
			if (Mathf.Abs(Vector3.Angle(transform.forward, smoothLookAt)) <= 5f || actor == null || actor.smoothLookAtTime <= 0f)
			{
				transform.LookAt(transform.position + smoothLookAt);
				ClearSmoothLookAt();
			}
			else
			{
				smoothLookAtElapsed += TimerManager.deltaTime;
				transform.LookAt(transform.position + Vector3.Slerp(transform.forward, smoothLookAt, Mathf.Clamp01(smoothLookAtElapsed / actor.smoothLookAtTime)).normalized);
			}
		}
	}

	/// <summary>
	/// Prefers the selected target, then the running skill's main target, aiming at that unit's
	/// chest height. When the target is lost during a skill, the last point is held. Outside a
	/// skill, tracking returns to forward.
	/// </summary>
	protected void UpdateHeadTracking()
	{
		int num = selectTarget;
		Unit unit = UnitManager.GetUnit(num);
		if (unit == null && actor != null && actor.curFSM != null && actor.curFSM is SkillState)
		{
			num = (actor.curFSM as SkillState).MainTargetID;
			unit = UnitManager.GetUnit(num);
		}
		if (unit != null)
		{
			Transform node = unit.GetNode("Chest_Dummy", unit.transform);
			lastHeadTracking = unit.position;
			lastHeadTracking.y = node.position.y;
			lastHeadTrackingTarget = num;
			LookAt2(lastHeadTracking);
		}
		else if (actor != null && actor.curFSM != null && !(actor.curFSM is SkillState))
		{
			lastHeadTrackingTarget = -1;
			LookAt2(null);
		}
		else if (lastHeadTrackingTarget != -1)
		{
			LookAt2(lastHeadTracking);
		}
		else
		{
			LookAt2(null);
		}
	}

	/// <summary>
	/// Order each frame: head tracking, smooth turn, tracers, lifetime, then a same-team separation
	/// pass no more than every 0.05 s. Separation moves only the lighter or equal-mass unit of a
	/// pair, and moves it along the line between them.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (!wasWakeUp)
		{
			return;
		}
		if (isHeadTracking)
		{
			UpdateHeadTracking();
		}
		UpdateSmoothLookAt();
		if (playerData != null && MainSystem.FocusUsn == playerData.usn)
		{
			int i = 0;
			for (int count = tracers.Count; i < count; i++)
			{
				tracers[i].OnUpdate();
			}
		}
		UpdateLifeTime();
		if (actor == null || cardProperty == null || !cardProperty.IsCollision)
		{
			return;
		}
		massTime += TimerManager.deltaTime;
		// The timer is not reset while the unit is dragged, so the check runs on the first frame
		// after dragging stops.
		if (!(massTime >= 0.05f) || isCurDrag)
		{
			return;
		}
		float num = radius;
		Collider[] array = Physics.OverlapSphere(position, num, physicsLayer);
		foreach (Collider collider in array)
		{
			Unit component = collider.gameObject.GetComponent<Unit>();
			if (component != null && component != this && component.cardProperty != null && component.cardProperty.IsCollision && !(component.actor == null) && team == component.team)
			{
				float num2 = component.radius;
				if (property.Mass <= component.property.Mass)
				{
					Vector3 lhs = position - component.position;
					float magnitude = lhs.magnitude;
					// Pushes only when the capsules overlap. With radii 0.5 and 0.5 at distance
					// 0.8, the overlap is 0.2 and the unit steps deltaTime units away.
					if (!(num2 + num - magnitude < 0f))
					{
						Vector3 normalized = lhs.normalized;
						Vector3 vector = position + normalized * TimerManager.deltaTime;
						if (MainSystem.level.map.Bitmap.GetValue(vector))
						{
							// navi false moves only the visible position. Easing in
							// SetNextPosition still tends back toward naviPosition.
							SetPosition(vector, navi: false);
						}
					}
				}
			}
		}
		massTime = 0f;
	}

	/// <summary>
	/// Queues the damage. Leaders, towers and nexuses also record the attacker for revenge and kill
	/// credit.
	/// </summary>
	public void PushDamageData(int InstanceId, DamageData data)
	{
		damageContainer.Add(InstanceId, data);
		if (UnitType == GameEntityMajorType.Entity_Leader || UnitType == GameEntityMajorType.Entity_Tower || UnitType == GameEntityMajorType.Entity_Nexus)
		{
			SetRevengeTarget(data);
		}
	}

	/// <summary>
	/// Tower hits are ignored within 5.5 s of the last recorded attack. Other non-leader attackers
	/// are credited to their owner's player unit, or ignored when that unit is missing, and a unit
	/// never records itself.
	/// </summary>
	public void SetRevengeTarget(int attackID, float attackTime)
	{
		Unit unit = UnitManager.GetUnit(attackID);
		if (!(unit == null))
		{
			if (unit.UnitType == GameEntityMajorType.Entity_Tower)
			{
				if (Time.realtimeSinceStartup - LastAttackTime < 5.5f)
				{
					return;
				}
			}
			else if (unit.UnitType != GameEntityMajorType.Entity_Leader)
			{
				unit = UnitManager.GetPlayerUnit(unit.ownerEntityId);
				if (unit == null)
				{
					return;
				}
			}
			if (unit.EntityID != EntityID)
			{
				LastAttackerID = unit.EntityID;
				LastAttackTime = attackTime;
			}
		}
	}

	public void SetRevengeTarget(DamageData data)
	{
		SetRevengeTarget(data.attackID, data.time);
	}

	/// <summary>
	/// A stored attacker that is neither a leader nor a tower is replaced by the unit of the first
	/// player data on the same team. If the attacker is gone, the method falls back to
	/// UnitManager.GetPlayerUnit for the stored ID.
	/// </summary>
	public Unit GetRevengeTarget()
	{
		if (LastAttackerID < 0)
		{
			return null;
		}
		Unit unit = UnitManager.GetUnit(LastAttackerID);
		if (unit != null)
		{
			if (unit.UnitType != GameEntityMajorType.Entity_Leader && unit.UnitType != GameEntityMajorType.Entity_Tower)
			{
				for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
				{
					if (unit.team == UnitManager.PlayerDatas[i].team)
					{
						unit = UnitManager.PlayerDatas[i].unit;
						break;
					}
				}
			}
			return unit;
		}
		return UnitManager.GetPlayerUnit(LastAttackerID);
	}

	/// <summary>
	/// Removes the key once its queue empties, so ContainsKey reflects whether damage is still
	/// pending.
	/// </summary>
	public DamageData PopDamageData(int InstanceId)
	{
		if (!damageContainer.ContainsKey(InstanceId))
		{
			return null;
		}
		BetterList<DamageData> betterList = damageContainer[InstanceId];
		if (betterList == null || betterList.size == 0)
		{
			return null;
		}
		DamageData result = betterList[0];
		betterList.RemoveAt(0);
		if (betterList.size == 0)
		{
			damageContainer.Remove(InstanceId);
		}
		return result;
	}

	public void OnEffect(EffectData data, bool play)
	{
		if (!(actor == null))
		{
			actor.effectCtrl.OnSignal(data, play);
		}
	}

	public void OnEffect(EffectData data, Vector3 pos, Quaternion rot, bool play)
	{
		if (!(actor == null))
		{
			actor.effectCtrl.OnSignal(data, pos, rot, play);
		}
	}

	public void OnSound(SoundData data)
	{
		if (!(actor == null))
		{
			actor.soundCtrl.OnSignal(data);
		}
	}

	/// <summary>
	/// Skipped entirely while disableHitEffect is true. Each part is optional.
	/// </summary>
	public void OnEffectAndSound(EffectData effectData, SoundData soundData, Vector3 pos, Quaternion rot, bool play)
	{
		if (!disableHitEffect)
		{
			if (effectData != null)
			{
				OnEffect(effectData, pos, rot, play);
			}
			if (soundData != null)
			{
				OnSound(soundData);
			}
		}
	}

	/// <summary>
	/// Plays a hit reaction on the shield object of ability key 139 when that ability exposes one.
	/// </summary>
	public virtual void OnDamageShield()
	{
		if (abilityContainer.ContainsKey(139))
		{
			CreateShieldAbility createShieldAbility = abilityContainer.Get(139) as CreateShieldAbility;
			if (createShieldAbility != null && !(createShieldAbility.GetShield() == null))
			{
				createShieldAbility.GetShield().PlayAction(Parameter.hit, 0, new HitParameter(0f, true));
			}
		}
	}

	/// <summary>
	/// SecondHpType 1 always absorbs into second HP. Type 2 absorbs only with ability key 139
	/// present and a skill whose ENABLE_REFLECTION is 1 or 2. Any other type never absorbs.
	/// </summary>
	public bool IsUseSecondHP(int skillID)
	{
		bool result = false;
		int secondHpType = property.SecondHpType;
		if (secondHpType == 1)
		{
			result = true;
			return result;
		}
		if (secondHpType != 2)
		{
			return result;
		}
		SkillProperty skillProperty = GameBridge.GetSkillProperty(skillID);
		if (abilityContainer.ContainsKey(139) && skillProperty != null && (skillProperty.ENABLE_REFLECTION == 1 || skillProperty.ENABLE_REFLECTION == 2))
		{
			result = true;
		}
		return result;
	}

	public virtual void OnDamage(int key, int skillID, int attacker, float damage, float secondHpDamage, bool needCalcSecondHP, bool effect = true, bool shader = true)
	{
		if (actor != null && !actor.hitShader)
		{
			shader = false;
		}
		// Drops a repeated damage key. It also drops hits on a unit already at zero HP with
		// reserveDeath set once the fallback has ended, which stops a committed death from being
		// processed twice.
		if (receiveDamageList.Contains(key) || (MathExtension.Approximately(property.Hp, 0f) && reserveDeath && !HasReserveDeathCoroutine()))
		{
			return;
		}
		if (HUD == null || HUD.gameObject == null)
		{
			Debug.LogError(Debug.Append("HUD:OnDamage:").Append(name));
		}
		// All of the damage is moved to second HP and any passed secondHpDamage is replaced. For
		// example, damage 100 against SecondHp 30 sets SecondHp to 0 and leaves Hp unchanged.
		if (needCalcSecondHP && IsUseSecondHP(skillID) && property.SecondHp > 0f)
		{
			secondHpDamage = damage;
			damage = 0f;
		}
		if (effect && damage > 0f)
		{
			if (HUD != null)
			{
				HUD.BurnGauge();
			}
			if (shader && !disableHitEffect)
			{
				actor.OnDamageEffect();
			}
			Unit unit = UnitManager.GetUnit(attacker);
			if (unit != null)
			{
				unit.actor.PlayHitCamera(skillID);
			}
		}
		property.Hp = Math.Max(property.Hp - damage, 0f);
		property.SecondHp = Math.Max(property.SecondHp - secondHpDamage, 0f);
		if (secondHpDamage > 0f)
		{
			OnDamageShield();
		}
		// The fallback call passes effect false, which selects the reserved-die HUD state instead
		// of the damage flash.
		if (!effect && MathExtension.Approximately(property.Hp, 0f) && reserveDeath)
		{
			HUD.UpdateVisiblity(this, HUDItem.enumUpdateVisiblity.UV_ReserverDie);
		}
		else
		{
			HUD.UpdateVisiblity(this, HUDItem.enumUpdateVisiblity.UV_Damage);
		}
		// Negative keys are not recorded, so they can be applied repeatedly.
		if (key >= 0)
		{
			receiveDamageList.Add(key);
		}
		// Hits that dealt no HP damage only refresh the minimap and return, skipping death and
		// tower bookkeeping.
		if (damage <= 0f)
		{
			SingleModeGame singleModeGame3 = MainSystem.ui.Get<SingleModeGame>();
			if (singleModeGame3 != null && singleModeGame3.minimapHandler != null)
			{
				singleModeGame3.minimapHandler.OnUpdateHP(EntityID);
			}
			return;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame != null)
		{
			if (singleModeGame.minimapHandler != null)
			{
				singleModeGame.minimapHandler.OnAttack(EntityID);
			}
			singleModeGame.ingameInfo.alert.AttackTowerNotify(EntityID);
			singleModeGame.ingameInfo.OnAttack(EntityID);
			if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
			{
				PVEBaseGame pVEBaseGame = MainSystem.ui.Get<PVEBaseGame>();
				if (pVEBaseGame != null)
				{
					pVEBaseGame.MissionState.OnDamagedEvent(this);
				}
			}
		}
		// Death is committed only when reserveDeath was set beforehand. Reaching zero HP without
		// it does not kill the unit here.
		if (MathExtension.Approximately(property.Hp, 0f) && reserveDeath)
		{
			property.Hp = 0f;
			property.SecondHp = 0f;
			UpdateScore(attacker);
			SetMoveDirection(Vector3.zero, look: false, navi: true);
			// While ability key 217 is present, the die action is not played here. The skill ID is
			// stored on that ability instead.
			if (abilityContainer.ContainsKey(217))
			{
				AirBorneAbility airBorneAbility = abilityContainer.Get(217) as AirBorneAbility;
				if (airBorneAbility != null)
				{
					airBorneAbility.keepDeathSkillID = skillID;
				}
			}
			else
			{
				OnPlayDieAction(skillID, attacker);
			}
			EndReserveDeathCoroutine();
		}
		if (UnitType == GameEntityMajorType.Entity_Tower || UnitType == GameEntityMajorType.Entity_Nexus)
		{
			// Slot 1 holds the Dark team and slot 0 every other team. A missing attacker (-1)
			// falls back to LastAttackerID.
			int num = (team == TeamType.Dark) ? 1 : 0;
			if (attacker != -1)
			{
				singleModeGame.towerAttacker[num] = attacker;
			}
			else if (LastAttackerID != -1)
			{
				singleModeGame.towerAttacker[num] = LastAttackerID;
			}
			singleModeGame.damagedTower[num] = EntityID;
			singleModeGame.destroyTime[num] = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// No HUD when HP_BAR is 0 or the unit is an object.
	/// </summary>
	public bool HasHUD()
	{
		if (cardProperty.HP_BAR == 0)
		{
			return false;
		}
		if (UnitType == GameEntityMajorType.Entity_Object)
		{
			return false;
		}
		return true;
	}

	public void UpdateVisibleHUD()
	{
		if (HUD != null && HasHUD())
		{
			TargetOffAbility targetOffAbility = null;
			if (abilityContainer.ContainsKey(111))
			{
				targetOffAbility = (abilityContainer.Get(111) as TargetOffAbility);
			}
			// Key 171 overrides key 111 when both are present.
			if (abilityContainer.ContainsKey(171))
			{
				targetOffAbility = (abilityContainer.Get(171) as TargetOffAbility);
			}
			if (targetOffAbility != null)
			{
				targetOffAbility.IsHideUI();
			}
		}
	}

	/// <summary>
	/// Increments the leader's death count unless the game is already over. A missing game UI also
	/// counts the death.
	/// </summary>
	private void UpdateScore(int attacker)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!singleModeGame || !singleModeGame.isGameOver)
		{
			if (playerData != null)
			{
				playerData.score.DeathCount++;
			}
		}
	}

	/// <summary>
	/// With a known attacker, a movable unit and a loaded config, the die action carries a push to
	/// a point 1 unit directly away from the attacker, with time and speed drawn from config
	/// ranges. The normal ranges are used unless the death is a knockback death, and leaders and
	/// unique squads always use the normal ranges.
	/// </summary>
	public virtual void OnPlayDieAction(int skillID, int attacker)
	{
		Transform transform = null;
		Unit unit = UnitManager.GetUnit(attacker);
		if (unit != null)
		{
			transform = unit.transform;
		}
		if (transform != null && UnitType.IsMovableUnit() && MainSystem.config != null)
		{
			if (!DieState.IsKnockBackDie(this, skillID) || UnitType == GameEntityMajorType.Entity_Leader || UnitType == GameEntityMajorType.Entity_UniqueSquad)
			{
				PlayAction(Parameter.die, skillID, new PushParameter(attacker, UnityEngine.Random.Range(MainSystem.config.Ai.NormalDiePush.TimeMin, MainSystem.config.Ai.NormalDiePush.TimeMax), UnityEngine.Random.Range(MainSystem.config.Ai.NormalDiePush.SpeedMin, MainSystem.config.Ai.NormalDiePush.SpeedMax), position + (position - unit.position).normalized * 1f, MainSystem.config.Ai.NormalDiePush.curve, true));
			}
			else
			{
				PlayAction(Parameter.die, skillID, new PushParameter(attacker, UnityEngine.Random.Range(MainSystem.config.Ai.KnockBackDiePush.TimeMin, MainSystem.config.Ai.KnockBackDiePush.TimeMax), UnityEngine.Random.Range(MainSystem.config.Ai.KnockBackDiePush.SpeedMin, MainSystem.config.Ai.KnockBackDiePush.SpeedMax), position + (position - unit.position).normalized * 1f, MainSystem.config.Ai.KnockBackDiePush.curve, true));
			}
			LookAt(transform);
		}
		else
		{
			PlayAction(Parameter.die, 0);
		}
	}

	/// <summary>
	/// Resolves the running skill's pending victims for this attacker. Each victim is hit at most
	/// once per call, victims whose damage has not arrived stay queued, and missing victims are
	/// dropped.
	/// </summary>
	public void OnHit(SkillData data)
	{
		SkillState skillState = actor.curFSM as SkillState;
		if (skillState == null)
		{
			Debug.LogWarning("state is not skill state!!!");
			return;
		}
		int instanceID = skillState.InstanceID;
		if (!attackContainer.ContainsKey(instanceID))
		{
			if (!completedSkillList.Contains(instanceID))
			{
				completedSkillList.Add(instanceID);
			}
			return;
		}
		BetterList<int> betterList = attackContainer[instanceID];
		int num = 0;
		// The index advances only when an entry is kept. For example, [5,5,9] with damage queued
		// for both entries of 5 hits 5 once and 9 once, leaving [5] for a later call.
		while (num < betterList.size)
		{
			if (alreadyHitUnits.Contains(betterList[num]))
			{
				num++;
				continue;
			}
			Unit unit = UnitManager.GetUnit(betterList[num]);
			if (unit == null)
			{
				alreadyHitUnits.Add(betterList[num]);
				betterList.RemoveAt(num);
			}
			else
			{
				unit.OnDefence(instanceID);
				DamageData damageData = unit.PopDamageData(instanceID);
				if (damageData != null)
				{
					unit.OnDamage(damageData.damageID, data.skillId, EntityID, damageData.damage, damageData.secondHpDamage, damageData.needCalcSecondHP, data.hitShader);
					Transform node = unit.GetNode(data.hitEffectNode, unit.transform);
					unit.OnEffectAndSound(data.Effect, data.Sound, node.position, transform.rotation, true);
					alreadyHitUnits.Add(unit.EntityID);
					betterList.RemoveAt(num);
				}
				else
				{
					num++;
				}
			}
		}
		alreadyHitUnits.Clear();
		if (betterList.size == 0)
		{
			attackContainer.Remove(instanceID);
		}
		if (!completedSkillList.Contains(instanceID))
		{
			completedSkillList.Add(instanceID);
		}
	}

	/// <summary>
	/// Depends on OnHitImmediate removing the key. With HitCount 0, every entry is removed, so each
	/// pass empties one instance.
	/// </summary>
	public void OnHitImmediateAll()
	{
		while (attackContainer.Count > 0)
		{
			OnHitImmediate(attackContainer.GetKeyAt(0));
		}
	}

	/// <summary>
	/// Applies pending damage for one instance now, limited to HitCount hits per victim per call,
	/// where 0 means unlimited. With [5,5,9] and HitCount 1, the first 5 and the 9 are hit, leaving
	/// [5]. Each hit also fires one reflected hit from the victim.
	/// </summary>
	public bool OnHitImmediate(int InstanceId, int HitCount = 0)
	{
		if (!attackContainer.ContainsKey(InstanceId))
		{
			return false;
		}
		BetterList<int> betterList = attackContainer[InstanceId];
		int index = 0;
		int i = 0;
		// The loop runs once per original entry. Removals keep the index in place, so the next
		// entry shifts into it.
		for (int size = betterList.size; i < size; i++)
		{
			Unit unit = UnitManager.GetUnit(betterList[index]);
			if (unit == null)
			{
				betterList.RemoveAt(index);
				continue;
			}
			if (!hitCountTable.ContainsKey(unit.EntityID))
			{
				hitCountTable.Add(unit.EntityID, 0);
			}
			int value = hitCountTable[unit.EntityID];
			if (HitCount <= 0 || value < HitCount)
			{
				unit.OnDefence(InstanceId);
				DamageData damageData = unit.PopDamageData(InstanceId);
				if (damageData != null)
				{
					unit.OnDamage(damageData.damageID, damageData.skillID, EntityID, damageData.damage, damageData.secondHpDamage, damageData.needCalcSecondHP);
				}
				unit.OnReflectImmediate(InstanceId, 1);
				value++;
				hitCountTable[unit.EntityID] = value;
				betterList.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
		if (betterList.size <= 0)
		{
			attackContainer.Remove(InstanceId);
		}
		hitCountTable.Clear();
		return true;
	}

	/// <summary>
	/// Clears death state: camera, target links, abilities, status and the damage lists. Hits this
	/// unit still owed are applied with attacker -1, so victims take their queued damage without
	/// credit. A null list returns early, before the remaining containers are cleared.
	/// </summary>
	protected virtual void OnDeathImpl(bool reconnect)
	{
		LocalPathFinding.KillEntity(this);
		if (!reconnect)
		{
			SetDeathPortraitMessage();
		}
		SetCameraEffect();
		wasWakeUp = false;
		HideTargetEffect();
		selectTarget = -1;
		ClearTargetOwner();
		// Abilities are killed from the front until none remain.
		while (abilityContainer.Count > 0)
		{
			abilityContainer.GetAt(0).Kill();
			abilityContainer.RemoveAt(0);
		}
		abilityTimes.Clear();
		statusList.Clear();
		if (EntityID == UnitManager.playerEntityID)
		{
			UnitManager.DropBlockedTap();
		}
		receiveDamageList.Clear();
		completedSkillList.Clear();
		for (int i = 0; i < attackContainer.Count; i++)
		{
			BetterList<int> listAt = attackContainer.GetListAt(i);
			if (listAt == null)
			{
				return;
			}
			int j = 0;
			for (int size = listAt.size; j < size; j++)
			{
				Unit unit = UnitManager.GetUnit(listAt[j]);
				if (unit != null)
				{
					unit.OnDefence(attackContainer.GetKeyAt(i));
					DamageData damageData = unit.PopDamageData(attackContainer.GetKeyAt(i));
					if (damageData != null)
					{
						unit.OnDamage(damageData.damageID, damageData.skillID, -1, damageData.damage, damageData.secondHpDamage, damageData.needCalcSecondHP);
					}
				}
			}
		}
		attackContainer.Clear();
		damageContainer.Clear();
		reflectContainer.Clear();
		chainContainer.Clear();
		multiTargetContainer.Clear();
		LinkTargetLine(-1);
		if (playerData == null)
		{
			return;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame != null))
		{
			return;
		}
		if (singleModeGame is Replay || EntityID == UnitManager.playerEntityID)
		{
			if (!MainSystem.IsObserver)
			{
				singleModeGame.GetSelectCardSystem(EntityID).EnableCardButton(enable: false);
			}
			singleModeGame.GetSkillControlSystem(EntityID).DroppedPrimarySkill();
			singleModeGame.GetLeadershipSystem(EntityID).Stop_LimitTimeBuff();
		}
		if (EntityID == UnitManager.playerEntityID)
		{
			CardUnit.ClearReservedSummon();
		}
		singleModeGame.entryUserState.SetPortraitsDeath(EntityID);
	}

	/// <summary>
	/// Lines from units targeting this one are unlinked first, then cleanup and per-mode
	/// notifications run. Removal then happens through DeathTimeOver.
	/// </summary>
	public virtual void OnDeath(float _DeathTime = 0f, bool reconnect = false)
	{
		UnlinkTargetOwnerLine();
		OnDeathImpl(reconnect);
		if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
		{
			TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
			if (tutorialGame != null)
			{
				tutorialGame.SendEventUnitDeath(this);
			}
		}
		else if (MainSystem.level.mode == BattleEnum.Off_Training)
		{
			Training training = MainSystem.ui.Get<Training>();
			if (training != null)
			{
				if (MainSystem.user.MenuGuide.IsTier0())
				{
					training.SendEventUnitDeath(this);
				}
				else if (PVEManyLeaderAiElement.IsMode())
				{
					training.MissionState.OnDeathEvent(this);
				}
			}
		}
		else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
		{
			Game_PVEMode game_PVEMode = MainSystem.ui.Get<Game_PVEMode>();
			if (game_PVEMode != null)
			{
				game_PVEMode.OnDeathEvent(this);
				game_PVEMode.MissionState.OnDeathEvent(this);
			}
		}
		else if ((bool)TestSystem.instance)
		{
			TestSystem.instance.SendEventUnitDeath(this);
		}
		// DeathTimeOver yields only when the packet buffer is closed and time is positive, so in
		// other modes a single MoveNext runs its whole body immediately.
		if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose)
		{
			SWCoroutineManager.StartSWCoroutine(this, DeathTimeOver(_DeathTime));
		}
		else
		{
			DeathTimeOver(_DeathTime).MoveNext();
		}
		if (reserveDeathBonus > 0 && HUD != null)
		{
			HUD.KillBonus(reserveDeathBonus);
		}
		// The kill bonus is shown once and then cleared, so the next death starts from zero.
		reserveDeathBonus = 0;
	}

	/// <summary>
	/// Skips the line unlink, mode notifications and bonus. A time of 0 never yields, so the single
	/// MoveNext removes the unit and schedules its revive at once.
	/// </summary>
	public void ForcedDeath(bool reconnect)
	{
		OnDeathImpl(reconnect);
		DeathTimeOver(0f).MoveNext();
	}

	/// <summary>
	/// Runs the cleanup only. The object stays active and registered in UnitManager.
	/// </summary>
	public void ForcedDestory()
	{
		OnDeathImpl(reconnect: false);
	}

	/// <summary>
	/// Announces a leader's death with its revenge target, except in tutorial and PVE modes.
	/// </summary>
	public void SetDeathPortraitMessage()
	{
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Off_PVE_Mode && UnitType == GameEntityMajorType.Entity_Leader)
		{
			Unit revengeTarget = GetRevengeTarget();
			if (revengeTarget != null)
			{
				MainSystem.ui.Get<SingleModeGame>().ingameInfo.alert.OnDeathPlayer(revengeTarget, revengeTarget.property.CardId, revengeTarget.property.Name, this);
			}
		}
	}

	public void AddTargetOwner(int entityId)
	{
		if (!_targetOwners.Contains(entityId))
		{
			_targetOwners.Add(entityId);
		}
	}

	public void RemoveTargetOwner(int entityId)
	{
		if (_targetOwners.Contains(entityId))
		{
			_targetOwners.Remove(entityId);
		}
	}

	/// <summary>
	/// Resetting an owner's selectTarget makes that unit call RemoveTargetOwner on this one. The
	/// explicit removal still guarantees progress when the owner is gone or has switched to another
	/// target.
	/// </summary>
	public void ClearTargetOwner()
	{
		while (_targetOwners.size > 0)
		{
			int num = _targetOwners[0];
			Unit unit = UnitManager.GetUnit(num);
			if (unit != null && unit.selectTarget == EntityID)
			{
				unit.selectTarget = -1;
			}
			RemoveTargetOwner(num);
		}
		if (_targetOwners.size > 0)
		{
			Debug.LogWarning("타겟 오너가 비워지지 않았다.");
		}
	}

	public void UnlinkTargetOwnerLine()
	{
		int i = 0;
		for (int size = _targetOwners.size; i < size; i++)
		{
			Unit unit = UnitManager.GetUnit(_targetOwners[i]);
			if (!(unit == null))
			{
				unit.LinkTargetLine(-1);
			}
		}
	}

	/// <summary>
	/// For the local player only, and not for observers or replays: turns on the black-and-white
	/// camera effect and points the camera at the player unit.
	/// </summary>
	public void SetCameraEffect()
	{
		if (!MainSystem.IsObserver && EntityID == UnitManager.playerEntityID && !MainSystem.ui.Get<Replay>())
		{
			FollowCamera.Active.SetBWEffect(isActive: true, 1f);
			FollowCamera.Active.SetTarget(UnitManager.GetPlayerUnit().transform);
		}
	}

	public void ForceCameraEffect()
	{
		FollowCamera.Active.SetBWEffectEnable(_enable: true);
	}

	/// <summary>
	/// Leaders controlled here, or any leader in a replay, cancel their skill. After the optional
	/// wait, the unit leaves UnitManager and is deactivated, which triggers OnDisable. A leader
	/// then waits for a cool-time revive, and a reserveRevive revives immediately.
	/// </summary>
	protected IEnumerator DeathTimeOver(float time)
	{
		if (property.UnitType == GameEntityMajorType.Entity_Leader)
		{
			SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
			if (EntityID == UnitManager.playerEntityID || singleModeGame is Replay)
			{
				singleModeGame.GetSkillControlSystem(EntityID).CancelSkill();
			}
		}
		if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose && time > 0f)
		{
			yield return SWCoroutineManager.WaitSWCoroutine(this, time);
		}
		UnitManager.Remove(EntityID);
		base.gameObject.SetActive(value: false);
		Visible = false;
		// reserveDeath=false and deathSequence=false only reset the flags, since neither setter
		// acts on false.
		reserveDeath = false;
		deathSequence = false;
		ClearSmoothLookAt();
		if (playerData != null && !reserveRevive)
		{
			float num = (float)MainSystem.level.stageConfig.Revive.StartReviveCoolTime;
			if (playerData != null)
			{
				// Cool time grows with deaths and is capped. For example, a start of 10, an
				// increase of 5, 2 deaths and a max of 30 give min(10+10-1, 30) = 19.
				num = Math.Min((float)MainSystem.level.stageConfig.Revive.StartReviveCoolTime + (float)MainSystem.level.stageConfig.Revive.ReviveCoolTimeIncrease * playerData.score.DeathCount - 1f, (float)MainSystem.level.stageConfig.Revive.MaxReviveCoolTime);
			}
			// The time already spent since the death was reserved is subtracted, so the unit
			// revives at death_time plus the cool time. That elapsed time already includes
			// this coroutine's own wait.
			float delay = num - (Time.time - death_time);
			// The death wait `time` has already passed when this line runs, so it is already
			// counted in the elapsed time above.
			wait_revive_coroutine = MainSystem.RunSceneCoroutine(UnitManager.WaitForReviveEntity(delay, this));
		}
		else if (reserveRevive)
		{
			// A reserved revive skips the cool time and revives the unit through UnitManager at
			// once.
			UnitManager.FindReviveHeroUnit(EntityID, remove: true);
			UnitManager.ProcessRevive(this, EntityID);
		}
	}

	/// <summary>
	/// For a live target, the existing line is re-pointed, or a new one is taken from the pool when
	/// resName is given. Structures get red and leaders green, and the line is hidden when a
	/// target-off ability hides UI. Any other target ID returns the line to the pool.
	/// </summary>
	public void LinkTargetLine(int targetId, string resName = null)
	{
		if (MainSystem.ui.current is UnitPreviewGame)
		{
			return;
		}
		Unit unit = UnitManager.GetUnit(targetId);
		if (unit != null)
		{
			if (targetLineEffect != null)
			{
				targetLineEffect.Source = GetNode(targetLineEffect.SourceNode, transform);
				targetLineEffect.Destination = unit.GetNode(targetLineEffect.DestinationNode, unit.transform);
			}
			else if (resName != null)
			{
				GameObject gameObject = GameObjectPool.New(ResourceManager.Load(resName));
				if (gameObject != null)
				{
					Lazer component = gameObject.GetComponent<Lazer>();
					component.Source = GetNode(component.SourceNode, transform);
					component.Destination = unit.GetNode(component.DestinationNode, unit.transform);
					targetLineEffect = component;
					if (property.UnitType.IsTargetStructure())
					{
						component.SetColor(Color.red);
					}
					else if (property.UnitType == GameEntityMajorType.Entity_Leader)
					{
						component.SetColor(Color.green);
					}
				}
			}
			if ((bool)targetLineEffect)
			{
				TargetOffAbility targetOffAbility = null;
				if (abilityContainer.ContainsKey(111))
				{
					targetOffAbility = (abilityContainer.Get(111) as TargetOffAbility);
				}
				if (abilityContainer.ContainsKey(171))
				{
					targetOffAbility = (abilityContainer.Get(171) as TargetOffAbility);
				}
				if (targetOffAbility != null && targetOffAbility.IsHideUI())
				{
					targetLineEffect.gameObject.SetActive(value: false);
				}
			}
		}
		else if (targetLineEffect != null)
		{
			GameObjectPool.Delete(targetLineEffect.gameObject);
			targetLineEffect = null;
		}
	}

	/// <summary>
	/// Swaps the outline or original shader from the preset onto each renderer's shared material.
	/// That affects every object using the same material. The loop stops at the first renderer with
	/// no material.
	/// </summary>
	public void SetTargetOutLine(bool outline)
	{
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame == null) && !(actor.materialCtrl == null) && actor.materialCtrl.meshRendererList.Count != 0)
		{
			for (int i = 0; i < actor.materialCtrl.meshRendererList.Count; i++)
			{
				Material sharedMaterial = actor.materialCtrl.meshRendererList[i].meshRenderer.sharedMaterial;
				if (sharedMaterial == null)
				{
					break;
				}
				Shader shader = (!outline) ? singleModeGame.preset.GetOriginalShader(sharedMaterial.shader) : singleModeGame.preset.GetOutlineShader(sharedMaterial.shader);
				if (shader != null)
				{
					sharedMaterial.shader = shader;
				}
			}
		}
	}

	/// <summary>
	/// Creates each effect once and keeps it until HideTargetEffect. In the unit preview screen it
	/// returns before either effect is created.
	/// </summary>
	public void ShowTargetEffect()
	{
		if (targetFocusEffect == null)
		{
			if (MainSystem.ui.current is UnitPreviewGame)
			{
				return;
			}
			GameObject gameObject = ResourceManager.Load("UI/TargetGuide.prefab");
			if (gameObject != null)
			{
				targetFocusEffect = ResourceManager.Instantiate(gameObject);
				targetFocusEffect.SetParent(transform);
				// The ring is sized to the collider plus a margin. For example, a radius of 0.5
				// gives a 1.5 × 1.5 ring.
				float num = radius * 2f + 0.5f;
				targetFocusEffect.transform.localScale = new Vector3(num, 1f, num);
			}
		}
		if (targetFocusEffect2 == null)
		{
			GameObject gameObject2 = ResourceManager.Load("UI/TargetUIFX.prefab");
			if (gameObject2 != null)
			{
				targetFocusEffect2 = ResourceManager.Instantiate(gameObject2);
				Transform node = GetNode("Top_Dummy", transform);
				targetFocusEffect2.SetParent(node);
			}
		}
	}

	public void HideTargetEffect()
	{
		if (targetFocusEffect != null)
		{
			UnityEngine.Object.Destroy(targetFocusEffect);
			targetFocusEffect = null;
		}
		if (targetFocusEffect2 != null)
		{
			UnityEngine.Object.Destroy(targetFocusEffect2);
			targetFocusEffect2 = null;
		}
	}

	public virtual bool IsCanBeTarget()
	{
		if (statusList.Contains(19))
		{
			return false;
		}
		return true;
	}

	public bool IsTargetLink()
	{
		if (statusList.Contains(20))
		{
			return true;
		}
		return false;
	}

	public bool IsSameTeam()
	{
		return UnitManager.IsSameTeam(this);
	}

	public bool IsMyUnit()
	{
		if (parentEntityId == UnitManager.playerEntityID)
		{
			return true;
		}
		return false;
	}

	public bool isPlayableEntity()
	{
		return EntityID == UnitManager.playerEntityID;
	}

	/// <summary>
	/// Copies a model's capsule into the unit's own collider in world scale and disables the
	/// model's copy. The radius is scaled by the mean of the x and z scales, so radius 0.5 with
	/// scale (2,1,4) becomes 1.5. Without a sample, the capsule is 1 tall with radius UnitSize.
	/// </summary>
	private void SetCollider(CapsuleCollider sample)
	{
		collider = gameObject.GetComponent<CapsuleCollider>();
		if (sample != null)
		{
			collider.radius = sample.radius * (sample.transform.lossyScale.x + sample.transform.lossyScale.z) * 0.5f;
			collider.height = sample.height * sample.transform.lossyScale.y;
			Vector3 vector = sample.transform.rotation * sample.center;
			collider.center = new Vector3(vector.x * sample.transform.lossyScale.x, vector.y * sample.transform.lossyScale.y, vector.z * sample.transform.lossyScale.z);
			sample.enabled = false;
		}
		else
		{
			collider.height = 1f;
			collider.radius = property.UnitSize;
			collider.center = new Vector3(0f, 0.5f, 0f);
		}
	}

	public void SetLayer(int layer)
	{
		gameObject.layer = layer;
	}

	/// <summary>
	/// Builds a leader from player data. It returns null when the data or its cardId is 0, and
	/// parks the unit 1000 units below the map until it is placed.
	/// </summary>
	public static Unit CreateUnit(PlayerData data)
	{
		if (data == null || data.cardId == 0)
		{
			return null;
		}
		data.SetHeroID(data.unitId, refresh: true);
		Unit unit = MakeUnit(data.team, data.property, data);
		if (unit == null)
		{
			return null;
		}
		string prefabPath = GetPrefabPath(unit.property.PrefabName);
		if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
		{
			SetTutorialRigidbody(unit.transform, unit.property.UnitType, data.team);
		}
		if (!string.IsNullOrEmpty(prefabPath))
		{
			GameObject gameObject = ResourceManager.Load(prefabPath);
			if (gameObject != null)
			{
				GameObject gameObject2 = ResourceManager.Instantiate(gameObject);
				gameObject2.SetParent(unit.transform);
				unit.SetActor();
				unit.SetCollider(gameObject2.GetComponentInChildren<CapsuleCollider>());
			}
		}
		unit.transform.position = Vector3.down * 1000f;
		return unit;
	}

	/// <summary>
	/// Player data takes priority, and the team and property arguments are then ignored.
	/// </summary>
	private static Unit MakeUnit(TeamType _teamType, GameEntityProperty _property, PlayerData playerData)
	{
		GameObject gameObject = ResourceManager.Load("unit_base.prefab");
		if (gameObject == null)
		{
			Debug.LogError("[RESOURCE] Not found prefab (unit_base)");
			return null;
		}
		Unit unit = ResourceManager.Instantiate(gameObject).GetComponent<Unit>();
		if (playerData != null)
		{
			unit.SetPlayerData(playerData);
			return unit;
		}
		unit.SetEntityFlag(_teamType, _property);
		return unit;
	}

	private static Unit MakeSpellUnit(TeamType _teamType, GameEntityProperty _property)
	{
		GameObject gameObject = ResourceManager.Load("unit_spell.prefab");
		if (gameObject == null)
		{
			Debug.LogError("[RESOURCE] Not found prefab (unit_spell)");
			return null;
		}
		SpellUnit component = ResourceManager.Instantiate(gameObject).GetComponent<SpellUnit>();
		component.SetEntityFlag(_teamType, _property);
		return component;
	}

	private static Unit MakeStaticUnit(TeamType _teamType, GameEntityProperty _property)
	{
		GameObject gameObject = ResourceManager.Load("unit_static.prefab");
		if (gameObject == null)
		{
			Debug.LogError("[RESOURCE] Not found prefab (unit_static)");
			return null;
		}
		StaticUnit component = ResourceManager.Instantiate(gameObject).GetComponent<StaticUnit>();
		component.SetEntityFlag(_teamType, _property);
		return component;
	}

	/// <summary>
	/// Spawns or reuses the unit for an entity. A removed object of the same card is re-initialised
	/// and returned early. Otherwise a leader reuses its player data's unit, or a new object is
	/// built by type, and the model, collider, HUD and stats are set up before it is placed.
	/// </summary>
	public static Unit CreateObject(int _entityId, int _parentId, int _unitId, TeamType _teamType, Vector3 pos, float hp, float maxHP, float secondHP, float maxSecondHP, float skillCoolTime, bool _muteEntrySound)
	{
		// Integer division strips the last two digits. For example, a unitId of 123405 gives 1234.
		PlayerData playerData = UnitManager.GetPlayerData(_teamType, _unitId / 100, _parentId);
		if (playerData != null)
		{
			playerData.SetHeroID(_unitId, refresh: true);
		}
		GameEntityProperty gameEntityProperty = (playerData != null) ? playerData.property : new GameEntityProperty(_unitId, _parentId, null);
		// The reused object keeps its existing HUD, so InitHUD is not called on this path.
		Unit unit = UnitManager.RestoreRemovedObject(_unitId / 100);
		if (unit != null)
		{
			unit.EntityID = _entityId;
			unit.parentEntityId = _parentId;
			unit.SetEntityFlag(_teamType, gameEntityProperty);
			unit.ownerEntityId = UnitManager.OwnerId(unit);
			unit.gameObject.SetActive(value: true);
			unit.Visible = true;
			unit.position = pos;
			unit.naviPosition = pos;
			unit.HUD.SetTeam(unit);
			unit.HUD.InitHpSegment(maxHP);
			unit.ShowCreateCoolTime();
			unit.muteEntrySound = _muteEntrySound;
			unit.ResetUnitParameter(hp, maxHP, secondHP, maxSecondHP, skillCoolTime);
			// Start does not run again on a reused object, so Init is called directly.
			unit.Init();
			if (unit.HUD != null)
			{
				unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Create);
			}
			return unit;
		}
		if (gameEntityProperty.UnitType == GameEntityMajorType.Entity_Leader)
		{
			Unit playerUnit = UnitManager.GetPlayerUnit();
			if (playerData != null)
			{
				unit = playerData.unit;
			}
			// In the tutorial, a leader unit that does not belong to the local player is
			// destroyed, and a new one is built below.
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial && playerData != null && (playerUnit == null || playerUnit.playerData.usn != playerData.usn) && unit != null && unit.IsLeader)
			{
				UnityEngine.Object.Destroy(unit);
				unit = null;
			}
			if (unit != null && playerData != null)
			{
				unit.SetPlayerData(playerData);
			}
		}
		if (unit == null)
		{
			string text = string.Empty;
			GameObject gameObject = null;
			switch (gameEntityProperty.UnitType)
			{
			case GameEntityMajorType.Entity_Spell:
			case GameEntityMajorType.Entity_SingleSpell:
				unit = MakeSpellUnit(_teamType, gameEntityProperty);
				break;
			case GameEntityMajorType.Entity_Structure:
			case GameEntityMajorType.Entity_Nexus:
			case GameEntityMajorType.Entity_Tower:
			case GameEntityMajorType.Entity_Object:
				unit = MakeStaticUnit(_teamType, gameEntityProperty);
				if (gameEntityProperty.UnitType == GameEntityMajorType.Entity_Nexus || gameEntityProperty.UnitType == GameEntityMajorType.Entity_Tower)
				{
					// Marks the tower or nexus footprint in the map bitmap. Setting reserveDeath
					// clears the same square.
					MainSystem.level.map.Bitmap.UpdateRect(pos, gameEntityProperty.UnitSize, gameEntityProperty.UnitSize, true);
				}
				break;
			default:
				unit = MakeUnit(_teamType, gameEntityProperty, playerData);
				break;
			}
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
			{
				SetTutorialRigidbody(unit.transform, gameEntityProperty.UnitType, _teamType);
			}
			// Faction 3 models are team-specific. A nexus in faction-free modes uses the team's
			// mapped faction, falling back to the team itself when that mapping is Unknown.
			if (gameEntityProperty.Faction == 3)
			{
				if (gameEntityProperty.UnitType == GameEntityMajorType.Entity_Nexus)
				{
					if (GameLevel.IsFactionFreeMode(MainSystem.level.mode))
					{
						TeamType factionByTeam = MainSystem.GetFactionByTeam(_teamType);
						if (factionByTeam == TeamType.Unknown)
						{
							factionByTeam = _teamType;
						}
						text = GetPrefabPath(unit.property.PrefabName, factionByTeam);
					}
					else
					{
						text = GetPrefabPath(unit.property.PrefabName, _teamType);
					}
				}
				else
				{
					text = GetPrefabPath(unit.property.PrefabName, _teamType);
				}
				gameObject = ResourceManager.Load(text);
			}
			// When no team-specific model is found, the shared path is tried.
			if (gameObject == null)
			{
				text = GetPrefabPath(unit.property.PrefabName);
				gameObject = ResourceManager.Load(text);
			}
			if (gameObject != null)
			{
				GameObject gameObject2 = ResourceManager.Instantiate(gameObject);
				gameObject2.SetParent(unit.transform);
				unit.SetActor();
				unit.SetCollider(gameObject2.GetComponentInChildren<CapsuleCollider>());
				unit.skinnedMeshRenderer = unit.actor.GetComponentInChildren<SkinnedMeshRenderer>();
				if (MainSystem.config.eventBigHead)
				{
					Transform transform = gameObject2.transform.FindDeepChild("Bip001 Head");
					if (null != transform)
					{
						float x = MainSystem.config.eventBigHeadFactor;
						transform.SetLocalScale(x, x, x);
					}
				}
			}
			else
			{
				Debug.LogError($"Prefab [{text}] does not exist. Check UnitList &Prefab Name.");
			}
		}
		unit.EntityID = _entityId;
		unit.parentEntityId = _parentId;
		unit.ownerEntityId = UnitManager.OwnerId(unit);
		// InitHUD must precede ResetUnitParameter and UpdateVisiblity, which both use HUD.
		unit.InitHUD(_teamType, gameEntityProperty.UnitType, gameEntityProperty.Mass, maxHP, maxSecondHP, _parentId);
		unit.ShowCreateCoolTime();
		unit.ResetUnitParameter(hp, maxHP, secondHP, maxSecondHP, skillCoolTime);
		unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Create);
		unit.position = pos;
		// Assigning naviPosition may also push the spawn point to local pathfinding.
		unit.naviPosition = pos;
		unit.muteEntrySound = _muteEntrySound;
		if (MainSystem.scene.IsValid())
		{
			SceneManager.MoveGameObjectToScene(unit.gameObject, MainSystem.scene);
		}
		return unit;
	}

	public static void DebugChild(Transform tm, int level)
	{
		string text = string.Empty;
		for (int i = 0; i < level; i++)
		{
			text += "\t";
		}
		level++;
		for (int j = 0; j < tm.childCount; j++)
		{
			DebugChild(tm.GetChild(j), level);
		}
	}

	/// <summary>
	/// Appends the lower-cased team name, plus the _Low suffix for low-quality assets. For example,
	/// prefab "Orc" with TeamType.Dark gives "monsters/Orc_dark.prefab".
	/// </summary>
	public static string GetPrefabPath(string prefab, TeamType team)
	{
		if (SWFA.Port.PortConfig.HighQualityAssets)
		{
			return $"monsters/{prefab}_{team.ToString().ToLower()}.prefab";
		}
		return $"monsters_low/{prefab}_{team.ToString().ToLower()}_Low.prefab";
	}

	public static string GetPrefabPath(string prefab)
	{
		if (SWFA.Port.PortConfig.HighQualityAssets)
		{
			return $"monsters/{prefab}.prefab";
		}
		return $"monsters_low/{prefab}_Low.prefab";
	}

	public static string GetLobbyPrefabPath(string prefab)
	{
		return $"monsters_lobby/{prefab}.prefab";
	}

	/// <summary>
	/// Builds the prefab name from the type plus suffixes. A tutorial ghost leader on the local
	/// team gives "UI/HUD Item_Leader_Ghost_Tutorial.prefab", and squads with mass 2 or more use
	/// the _Large variants.
	/// </summary>
	private GameObject GetHUDItem(TeamType team, GameEntityMajorType type, float mass, bool ghost = false)
	{
		switch (type)
		{
		case GameEntityMajorType.Entity_Leader:
			return ResourceManager.Load("UI/HUD Item_Leader" + ((!ghost) ? string.Empty : "_Ghost") + ((MainSystem.level.mode == BattleEnum.Off_Tutorial && UnitManager.MyTeam == team) ? "_Tutorial" : string.Empty) + ".prefab");
		case GameEntityMajorType.Entity_UniqueSquad:
			if (!(mass >= 2f))
			{
				return ResourceManager.Load("UI/HUD Item_Unique" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
			}
			return ResourceManager.Load("UI/HUD Item_Unique_Large" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
		case GameEntityMajorType.Entity_Squad:
			if (!(mass >= 2f))
			{
				return ResourceManager.Load("UI/HUD Item_Squad" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
			}
			return ResourceManager.Load("UI/HUD Item_Squad_Large" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
		case GameEntityMajorType.Entity_Structure:
		case GameEntityMajorType.Entity_Nexus:
		case GameEntityMajorType.Entity_Tower:
			return ResourceManager.Load("UI/HUD Item_Tower" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
		default:
			return ResourceManager.Load("UI/HUD Item_Default" + ((!ghost) ? string.Empty : "_Ghost") + ".prefab");
		}
	}

	/// <summary>
	/// Only leaders and unique squads get an ability HUD.
	/// </summary>
	private GameObject GetHUDAbility(GameEntityMajorType type)
	{
		GameObject result = null;
		if (type == GameEntityMajorType.Entity_Leader || type == GameEntityMajorType.Entity_UniqueSquad)
		{
			result = ResourceManager.Load("UI/HUD Ability.prefab");
		}
		return result;
	}

	/// <summary>
	/// Returns without changes when no HUD root exists. Otherwise any previous HUD is destroyed,
	/// and new items are created that follow the unit at the height of Top_Dummy above its feet, or
	/// the collider height when that node is missing. In the preview screen they are reparented to
	/// the preview camera instead.
	/// </summary>
	public void InitHUD(TeamType team, GameEntityMajorType type, float mass, float maxHP, float maxSecondHp, long parentID = 0L, bool ghost = false)
	{
		if (HUDRoot.go == null)
		{
			return;
		}
		ReleaseHUD();
		Transform node = GetNode("Bip001");
		Transform node2 = GetNode("Top_Dummy");
		GameObject hUDItem = GetHUDItem(team, type, mass, ghost);
		if (hUDItem != null)
		{
			GameObject gameObject = ResourceManager.Instantiate(hUDItem);
			gameObject.SetParent(HUDRoot.go);
			UIFollowTarget component = gameObject.GetComponent<UIFollowTarget>();
			component.target = transform;
			component.gameCamera = Camera.main;
			UnitPreviewGame unitPreviewGame = MainSystem.ui.current as UnitPreviewGame;
			if (unitPreviewGame != null)
			{
				gameObject.SetParent(unitPreviewGame.HUD_Parent_Item);
				gameObject.layer = LayerMask.NameToLayer("UI_Preview");
				component.uiCamera = unitPreviewGame.UiCamera;
			}
			else
			{
				component.uiCamera = MainSystem.ui.camera.cachedCamera;
			}
			float hudHeight = height;
			if (node2 != null)
			{
				hudHeight = node2.position.y - position.y;
			}
			component.height = hudHeight;
			HUD = gameObject.GetComponent<HUDItem>();
			HUD.noApplyTeamColor = ghost;
			HUD.SetTeam(this);
			HUD.SetHpData(maxHP, maxSecondHp);
			HUD.InitHpSegment(maxHP);
			if (unitPreviewGame != null)
			{
				HUD.ShowHp(unitPreviewGame.IsHpUI);
				HUD.ShowAbility(unitPreviewGame.IsOtherUI);
			}
			if (MainSystem.config.Ai.IngameStatus == 1 && HUD.debuggingGameInfo == null)
			{
				HUD.debuggingGameInfo = HUD.LoadDebuggingGameInfo(this);
				if (HUD.debuggingGameInfo != null)
				{
					HUD.debuggingGameInfo.Init(this);
				}
			}
			UIWidget[] componentsInChildren = gameObject.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget uIWidget in componentsInChildren)
			{
				// Pushes every widget 10 depth steps back.
				uIWidget.depth -= 10;
			}
		}
		GameObject hUDAbility = GetHUDAbility(type);
		if (hUDAbility != null)
		{
			GameObject gameObject2 = ResourceManager.Instantiate(hUDAbility);
			gameObject2.SetParent(HUDRoot.go);
			UIFollowTarget component2 = gameObject2.GetComponent<UIFollowTarget>();
			component2.target = transform;
			component2.gameCamera = Camera.main;
			UnitPreviewGame unitPreviewGame2 = MainSystem.ui.current as UnitPreviewGame;
			if (unitPreviewGame2 != null)
			{
				gameObject2.SetParent(unitPreviewGame2.HUD_Parent_Ability);
				gameObject2.layer = LayerMask.NameToLayer("UI_Preview");
				component2.uiCamera = unitPreviewGame2.UiCamera;
			}
			else
			{
				component2.uiCamera = MainSystem.ui.camera.cachedCamera;
			}
			component2.height = height;
			if (node2 != null)
			{
				component2.height = node2.position.y - position.y;
			}
			HUD_Ability = gameObject2.GetComponent<HUDAbility>();
			HUD_Ability.Init();
		}
		hudFlyModeHeight = (node2 == null) ? 0f : (node2.GetPositionY() - ((node == null) ? 0f : node.GetPositionY()));
	}

	public void ReleaseHUD()
	{
		if (HUD != null)
		{
			UnityEngine.Object.Destroy(HUD.gameObject);
			HUD = null;
		}
		if (HUD_Ability != null)
		{
			UnityEngine.Object.Destroy(HUD_Ability.gameObject);
			HUD_Ability = null;
		}
	}

	public void OnHideHpHUD()
	{
		if (!(HUD == null))
		{
			HUD.UpdateVisiblity(this, HUDItem.enumUpdateVisiblity.UV_User_Off);
		}
	}

	/// <summary>
	/// Draws second HP as its own slider when HP_BAR is 3, and otherwise as the main bar while any
	/// second HP remains. With ani false, the trailing damage bar jumps too. For example, Hp 300,
	/// lifetime drain 50 and MaxHp 500 show 0.5.
	/// </summary>
	public void UpdateHpHUD(bool ani = true)
	{
		if (HUD == null)
		{
			return;
		}
		if (deathSequence)
		{
			if (!ani)
			{
				HUD.DamageValue = 0f;
			}
			HUD.Value = 0f;
			HUD.ShieldVisible = false;
			HUD.ShieldSliderVisible = false;
		}
		else if (property.SecondHp > 0f)
		{
			if (cardProperty.HP_BAR == 3)
			{
				if (!ani)
				{
					HUD.ShieldDamageValue = Math.Max(Math.Min(property.SecondHp, property.MaxSecondHp), 0f) / property.MaxSecondHp;
				}
				HUD.ShieldValue = Math.Max(Math.Min(property.SecondHp, property.MaxSecondHp), 0f) / property.MaxSecondHp;
				if (!ani)
				{
					HUD.DamageValue = Math.Max(Math.Min(property.Hp - cachedLifeTimeDamage, property.MaxHp), 0f) / property.MaxHp;
				}
				HUD.Value = Math.Max(Math.Min(property.Hp - cachedLifeTimeDamage, property.MaxHp), 0f) / property.MaxHp;
				HUD.ShieldVisible = false;
				HUD.ShieldSliderVisible = true;
			}
			else
			{
				if (!ani)
				{
					HUD.DamageValue = Math.Max(Math.Min(property.SecondHp, property.MaxSecondHp), 0f) / property.MaxSecondHp;
				}
				HUD.Value = Math.Max(Math.Min(property.SecondHp, property.MaxSecondHp), 0f) / property.MaxSecondHp;
				HUD.ShieldVisible = true;
				HUD.ShieldSliderVisible = false;
			}
		}
		else
		{
			if (!ani)
			{
				HUD.DamageValue = Math.Max(Math.Min(property.Hp - cachedLifeTimeDamage, property.MaxHp), 0f) / property.MaxHp;
			}
			HUD.Value = Math.Max(Math.Min(property.Hp - cachedLifeTimeDamage, property.MaxHp), 0f) / property.MaxHp;
			HUD.ShieldVisible = false;
			HUD.ShieldSliderVisible = false;
		}
		if (EntityID == UnitManager.playerEntityID)
		{
			HUD.SetWarning(HUD.Value <= HUD.warnningValue);
		}
		if (UnitManager.IsAT_Unit(property.UnitLevelId))
		{
			RuneGame runeGame = MainSystem.ui.Get<RuneGame>();
			if (runeGame != null)
			{
				runeGame.Get<RuneGame_AT>().ATModeHpValue(HUD.Value);
			}
		}
		if (MainSystem.config != null && MainSystem.config.Ai.IngameStatus == 1 && HUD.debuggingGameInfo != null)
		{
			HUD.debuggingGameInfo.UpdateHp((int)property.Hp, (int)property.MaxHp);
		}
		if (playerData == null)
		{
			return;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if ((bool)singleModeGame)
		{
			singleModeGame.entryUserState.SetPortraitsHP(EntityID, HUD.Value);
			singleModeGame.entryUserState.SetPortraitsWarning(EntityID, HUD.Value <= HUD.warnningValue);
			if (EntityID == UnitManager.playerEntityID)
			{
				singleModeGame.SetScreenAlert(HUD.Value);
			}
		}
	}

	/// <summary>
	/// Only for unit types that need wake-up. An existing item is restarted rather than duplicated.
	/// </summary>
	public void ShowCreateCoolTime()
	{
		if (!UnitType.IsNeedWakeUp() || CreateCoolTimeRoot.go == null)
		{
			return;
		}
		if (CreateCoolTime != null)
		{
			CreateCoolTime.StartCoolTime(property.CreateCoolTime, actor.parent);
			return;
		}
		GameObject gameObject = ResourceManager.Load("UI/CreateCoolTimeItem.prefab");
		if (gameObject != null)
		{
			GameObject gameObject2 = ResourceManager.Instantiate(gameObject);
			gameObject2.SetParent(CreateCoolTimeRoot.go);
			CreateCoolTime = gameObject2.GetComponent<CreateCoolTimeItem>();
			CreateCoolTime.StartCoolTime(property.CreateCoolTime, actor.parent);
		}
	}

	/// <summary>
	/// Single-player mode moves only in local pathfinding. Network games with local pathfinding
	/// also move locally, but only from wait, walk or dash, and record that choice for
	/// ShouldSyncToServerPos. The server request is sent in every non-single mode.
	/// </summary>
	public void PathFindGoPosition(Vector3 pos, int SmartArea)
	{
		Vector3 vector = pos.ToNav();
		if (MainSystem.config.isSingleMode)
		{
			GameBridge.GoPositionEntity(0, EntityID, vector.x, vector.y, vector.z, SmartArea, -1);
			return;
		}
		if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
		{
			if (actor.curFSM is WaitState || actor.curFSM is WalkState || actor.curFSM is DashState)
			{
				GameBridge.GoPositionEntity(0, EntityID, vector.x, vector.y, vector.z, SmartArea, -1);
				bUseLocalPathFindingOnClick = true;
			}
			else
			{
				bUseLocalPathFindingOnClick = false;
			}
		}
		MainSystem.GetTCPClient().SendRequestPathfindEntity(EntityID, vector.x, vector.y, vector.z, SmartArea, -1);
	}

	public void DeltaMove(Vector3 pos)
	{
		Vector3 vector = pos.ToNav();
		if (MainSystem.config.isSingleMode)
		{
			GameBridge.DeltaMoveEntity(0, EntityID, vector.x, vector.y, vector.z);
		}
		else
		{
			MainSystem.GetTCPClient().SendRequestDeltaMove(EntityID, vector.x, vector.y, vector.z);
		}
	}

	/// <summary>
	/// Falls back to defaultTrans, which may be null, when no actor is attached.
	/// </summary>
	public Transform GetNode(string node, Transform defaultTrans = null)
	{
		if (actor == null)
		{
			return defaultTrans;
		}
		return actor.GetNode(node, defaultTrans);
	}

	/// <summary>
	/// Stops every active move ability and any running knockback. Each move-ability entry is cast
	/// to MoveAbility.
	/// </summary>
	public void CancelPullPush()
	{
		int i = 0;
		for (int num = Ability.moveAbilityList.Length; i < num; i++)
		{
			if (abilityContainer.ContainsKey((int)Ability.moveAbilityList[i]))
			{
				(abilityContainer.Get((int)Ability.moveAbilityList[i]) as MoveAbility).StopMove();
			}
		}
		if (actor.curFSM is KnockBackState)
		{
			(actor.curFSM as KnockBackState).StopMove();
		}
	}

	private void InitLifeTime()
	{
		initialMaxHP = property.MaxHp;
		cachedLifeTimeDamage = 0f;
	}

	/// <summary>
	/// In no-leader modes, time is counted only when the game's TimeMode is 3. HP-type lifetimes
	/// drain the bar. TIME-type lifetimes show the remaining fraction, so LifeTime 20 at liveTime 5
	/// shows 0.75.
	/// </summary>
	protected void UpdateLifeTime()
	{
		if (property == null)
		{
			return;
		}
		if (MainSystem.level.mode.IsNoLeader())
		{
			IngameInfo ingameInfo = MainSystem.ui.Get<SingleModeGame>().ingameInfo;
			if ((bool)ingameInfo && ingameInfo.TimeMode != 3)
			{
				return;
			}
		}
		liveTime += TimerManager.deltaTime;
		switch (property.LifeTimeType)
		{
		case EntityLifeTimeType.LifeTimeType_HP:
			UpdateLifeTimeDamage();
			break;
		case EntityLifeTimeType.LifeTimeType_TIME:
		{
			float value = (property.LifeTime - liveTime) / property.LifeTime;
			HUD.LifeTimeValue = value;
			break;
		}
		}
	}

	/// <summary>
	/// Drains at initialMaxHP / LifeTime per second. For example, 600 HP over 30 s drains 20 per
	/// second, or 0.4 per 0.02 s frame. Only the display value changes, not property.Hp.
	/// </summary>
	private void UpdateLifeTimeDamage()
	{
		if (property.Hp <= 0f)
		{
			return;
		}
		float num = initialMaxHP / property.LifeTime * TimerManager.deltaTime;
		cachedLifeTimeDamage += num;
		HUD.UpdateVisiblity(this, HUDItem.enumUpdateVisiblity.UV_Damage, false);
		if (EntityID == UnitManager.playerEntityID)
		{
			HUD.SetWarning(HUD.Value <= HUD.warnningValue);
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (!(singleModeGame != null))
		{
			return;
		}
		if (playerData != null)
		{
			singleModeGame.entryUserState.SetPortraitsHP(EntityID, HUD.Value);
			singleModeGame.entryUserState.SetPortraitsWarning(EntityID, HUD.Value <= HUD.warnningValue);
			if (EntityID == UnitManager.playerEntityID)
			{
				singleModeGame.SetScreenAlert(HUD.Value);
			}
		}
		if (singleModeGame.minimapHandler != null)
		{
			singleModeGame.minimapHandler.OnForceUpdateHP(EntityID, HUD.DamageValue);
		}
	}

	/// <summary>
	/// Only sets ally or enemy hero/unit tags, relative to the local team.
	/// </summary>
	private static void SetTutorialRigidbody(Transform targer, GameEntityMajorType unitType, TeamType team)
	{
		if (targer == null)
		{
			return;
		}
		if (unitType == GameEntityMajorType.Entity_Leader)
		{
			if (team == UnitManager.MyTeam)
			{
				targer.tag = "Alliance_Hero";
			}
			else
			{
				targer.tag = "Enemy_Hero";
			}
		}
		else if (team == UnitManager.MyTeam)
		{
			targer.tag = "Alliance_Unit";
		}
		else
		{
			targer.tag = "Enemy_Unit";
		}
	}

	private void OnDrawGizmos()
	{
		if (property != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(naviPosition, property.UnitSize);
			Gizmos.color = Color.white;
		}
	}

	/// <summary>
	/// Adds a team-coloured custom effect that follows the unit. ProcessRevive shows custom effects
	/// again after a death.
	/// </summary>
	public void createLeaderMark()
	{
		EffectData effectData = new EffectData();
		effectData.name = "LeaderMark";
		effectData.offset = default(OffsetData);
		effectData.offset.position = new Vector3(0f, 0f, 0f);
		effectData.offset.rotation = new Vector3(0f, 0f, 0f);
		effectData.randomPRS = new RandomOffsetPRS();
		effectData.target = eEffectTarget.Self;
		effectData.follow = eEffectFollow.Transform;
		effectData.followNode = string.Empty;
		effectData.targetFollow = eEffectFollow.None;
		effectData.targetFollowNode = string.Empty;
		effectData.worldRotation = false;
		effectData.afterTreatment = eAfterTreatmen.TeamColor;
		effectData.pathHitEffect = new FxPathObject();
		effectData.pathHitEffect.SetDirectCache("FX/Leader_Mark.prefab");
		effectData.fsmMessage = string.Empty;
		actor.effectCtrl.AddCustomEffectData(effectData);
	}

	public void SetActiveTracers(bool active)
	{
		for (int i = 0; i < tracers.Count; i++)
		{
			tracers[i].gameObject.SetActive(active);
		}
	}
}
