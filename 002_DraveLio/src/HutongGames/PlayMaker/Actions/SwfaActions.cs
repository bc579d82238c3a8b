/*
 * PlayMaker state actions that connect FSM graphs to battle and tutorial systems reached through
 * the global MainSystem and UnitManager. Polling actions (battle point gauge, leader and unit HP,
 * character movement) check state in OnUpdate each frame and send events or move objects. Listener
 * actions add handlers to UI events in OnEnter and remove the same handlers in OnExit, so entering
 * and exiting a state should stay paired. The remaining actions do a single call in OnEnter and
 * then Finish at once.
 */
namespace HutongGames.PlayMaker.Actions
{
	[TooltipAttribute("Check BP count")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class CheckBPCount : FsmStateAction
	{
		/// <summary>
		/// Target that receives the event; it need not be the FSM that runs this action.
		/// </summary>
		public global::PlayMakerFSM fsm;
		public int delaySec;
		/// <summary>
		/// Looked up only in OnEnter; if the UI or system is absent then, OnUpdate does nothing for
		/// the rest of the state.
		/// </summary>
		private global::RegenGauageSystem regenGauageSystem;
		/// <summary>
		/// Seconds the gauge has stayed full, counted with TimerManager time rather than Unity's
		/// Time.
		/// </summary>
		private float deltaTime;
		private global::Configuration.AiBattlePoint bp;
		public string sendEventName = string.Empty;
		public override void OnEnter()
		{
			global::SingleModeGame uI = global::MainSystem.ui.Get<global::SingleModeGame>();
			if (null != uI)
			{
				regenGauageSystem = uI.GetRegenGauageSystem(global::UnitManager.playerEntityID);
			}
			bp = global::MainSystem.level.stageConfig.BattlePoint;
			deltaTime = 0f;
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!(null != regenGauageSystem))
			{
				return;
			}
			// The timer only runs while the gauge is at capacity, and any drop below capacity
			// resets it to zero.
			if (regenGauageSystem.Value >= bp.MaxBattlePointCapacity)
			{
				// The check comes before the add, so with delaySec 2 and 0.5 per frame the time
				// reaches 2.0 on the fourth full frame and the event fires on the fifth; with
				// delaySec 0 it fires on the first full frame.
				if (delaySec <= deltaTime)
				{
					// Resetting here makes the event repeat every delaySec while the gauge stays
					// full, instead of firing once.
					deltaTime = 0f;
					fsm.SendEvent(sendEventName);
				}
				else
				{
					deltaTime += global::TimerManager.deltaTime;
				}
			}
			else
			{
				deltaTime = 0f;
			}
		}
	}
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	[TooltipAttribute("Check Card Drag Event")]
	public class CheckCardDragEvent : FsmStateAction
	{
		public string dragProgressEvent;
		public string dragSuccessEvent;
		public string dragFailEvent;
		/// <summary>
		/// When set, the matching handler removes itself after its first broadcast, so later drags
		/// of that kind are ignored in this state.
		/// </summary>
		public bool isOnlyOnceProgress;
		public bool isOnlyOnceSuccess;
		public bool isOnlyOnceFail;
		public override void Reset()
		{
			base.Reset();
		}
		public override void OnEnter()
		{
			global::TutorialGame uI = global::MainSystem.ui.Get<global::TutorialGame>();
			if (null != uI)
			{
				uI.CardDragProgress += OnProgress;
				uI.CardDragSuccess += OnSuccess;
				uI.CardDragFail += OnFail;
			}
		}
		public void OnProgress()
		{
			// Broadcast goes to every PlayMakerFSM, not just the owner.
			global::PlayMakerFSM.BroadcastEvent(dragProgressEvent);
			if (isOnlyOnceProgress)
			{
				global::TutorialGame uI = global::MainSystem.ui.Get<global::TutorialGame>();
				if (null != uI)
				{
					uI.CardDragProgress -= OnProgress;
				}
			}
		}
		public void OnSuccess()
		{
			global::PlayMakerFSM.BroadcastEvent(dragSuccessEvent);
			if (isOnlyOnceSuccess)
			{
				global::TutorialGame uI = global::MainSystem.ui.Get<global::TutorialGame>();
				if (null != uI)
				{
					uI.CardDragSuccess -= OnSuccess;
				}
			}
		}
		public void OnFail()
		{
			global::PlayMakerFSM.BroadcastEvent(dragFailEvent);
			if (isOnlyOnceFail)
			{
				global::TutorialGame uI = global::MainSystem.ui.Get<global::TutorialGame>();
				if (null != uI)
				{
					uI.CardDragFail -= OnFail;
				}
			}
		}
		/// <summary>
		/// Removes all three handlers even if a once-only handler already removed itself; removing
		/// a delegate that is not subscribed leaves the C# event unchanged.
		/// </summary>
		public override void OnExit()
		{
			global::TutorialGame uI = global::MainSystem.ui.Get<global::TutorialGame>();
			if (null != uI)
			{
				uI.CardDragProgress -= OnProgress;
				uI.CardDragSuccess -= OnSuccess;
				uI.CardDragFail -= OnFail;
			}
		}
	}
	[TooltipAttribute("Check Card Summon")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class CheckCardSummon : FsmStateAction
	{
		public bool isCheckCard = true;
		public override void Reset()
		{
			base.Reset();
		}
		public override void OnEnter()
		{
			global::SingleModeGame uI = global::MainSystem.ui.Get<global::SingleModeGame>();
			if (null != uI)
			{
				// Sets a flag on the player's card selection system and finishes in the same
				// frame, so the flag stays after this state ends.
				uI.GetSelectCardSystem(global::UnitManager.playerEntityID).isCardSummonCheck = isCheckCard;
			}
			Finish();
		}
		public override void OnExit()
		{
		}
	}
	[TooltipAttribute("Check Tower Range")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class CheckEnemyTowerRange : FsmStateAction
	{
		public int id;
		public string sendEvent;
		public global::StaticUnit.RangeColor rangeType;
		public override void Reset()
		{
			base.Reset();
		}
		public override void OnEnter()
		{
			// Subscribes only in tutorial and training modes; OnExit checks the same condition so
			// the add and remove stay matched while the mode is unchanged.
			if (global::MainSystem.level.mode == global::BattleEnum.Off_Tutorial || global::MainSystem.level.mode == global::BattleEnum.Off_Training)
			{
				global::SingleModeGame uI = global::MainSystem.ui.Get<global::SingleModeGame>();
				if (null != uI)
				{
					uI.TowerRangeEvent += OnTowerRangeEvent;
				}
			}
		}
		public void OnTowerRangeEvent(global::StaticUnit unit)
		{
			// Both must hold: the unit is in the chosen range state and its card id equals id.
			if (unit.IsRangeState(rangeType) && unit.property.CardId == id)
			{
				global::PlayMakerFSM.BroadcastEvent(sendEvent);
			}
		}
		public override void OnExit()
		{
			if (global::MainSystem.level.mode == global::BattleEnum.Off_Tutorial || global::MainSystem.level.mode == global::BattleEnum.Off_Training)
			{
				global::SingleModeGame uI = global::MainSystem.ui.Get<global::SingleModeGame>();
				if (null != uI)
				{
					uI.TowerRangeEvent -= OnTowerRangeEvent;
				}
			}
		}
	}
	[TooltipAttribute("Check Leader HP")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class CheckLeaderHP : FsmStateAction
	{
		private float percent = 1f;
		public float border = 0.4f;
		public global::PlayMakerFSM fsm;
		private global::Unit playerUnit;
		private float deltaTime;
		public override void Reset()
		{
			base.Reset();
		}
		public override void OnEnter()
		{
			playerUnit = global::UnitManager.GetPlayerUnit(true);
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			deltaTime += global::TimerManager.deltaTime;
			// The player unit is fetched again each frame; everything below is skipped on frames
			// where none exists.
			if (!(null == global::UnitManager.GetPlayerUnit(true)))
			{
				deltaTime = 0f;
				if (null == playerUnit)
				{
					playerUnit = global::UnitManager.GetPlayerUnit(true);
				}
				// Hp is clamped to the range 0 to MaxHp before dividing, so with MaxHp 100, Hp 150
				// gives 1.0, Hp -20 gives 0, and Hp 40 gives 0.4.
				percent = System.Math.Max(System.Math.Min(playerUnit.property.Hp, playerUnit.property.MaxHp), 0f) / playerUnit.property.MaxHp;
				// One of these two events is sent every frame; with border 0.4, the 0.4 ratio
				// above counts as at or below and sends EnemyDamageZero.
				if (percent <= border)
				{
					fsm.SendEvent("EnemyDamageZero");
				}
				else if (percent > border)
				{
					fsm.SendEvent("ResetEnemyDamage");
				}
				// Sent in the same frame after EnemyDamageZero, because Hp at or below zero always
				// gives a ratio of 0.
				if (playerUnit.property.Hp <= 0f)
				{
					fsm.SendEvent("LeaderDeath");
				}
			}
		}
	}
	[TooltipAttribute("Check Unit HP")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class CheckUnitHP : FsmStateAction
	{
		private float percent = 1f;
		public float border = 0.4f;
		public global::PlayMakerFSM fsm;
		public int cardID;
		public string hpEventName;
		private global::Unit unit;
		public override void Reset()
		{
			base.Reset();
		}
		public override void OnEnter()
		{
			FindUnit();
		}
		protected void FindUnit()
		{
			// Scans the whole list without breaking, so if several units share cardID the last one
			// in the list is kept.
			for (int i = 0; i < global::UnitManager.UnitList.Count; i++)
			{
				global::Unit unit = global::UnitManager.UnitList.GetAt(i);
				if (!(null == unit) && unit.property.CardId == cardID)
				{
					this.unit = unit;
				}
			}
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			// Retries the search each frame until a matching unit appears.
			if (null == unit)
			{
				FindUnit();
				if (null == unit)
				{
					return;
				}
			}
			percent = System.Math.Max(System.Math.Min(unit.property.Hp, unit.property.MaxHp), 0f) / unit.property.MaxHp;
			// Unlike CheckLeaderHP, nothing is sent above the border, but hpEventName is sent
			// every frame while the ratio stays at or below it.
			if (percent <= border)
			{
				fsm.SendEvent(hpEventName);
			}
		}
	}
	[TooltipAttribute("ZoomBtn Click")]
	[ActionCategoryAttribute("Starwars Spawn Entity")]
	public class ClickZoomBtn : FsmStateAction
	{
		public override void OnEnter()
		{
			global::SingleModeGame uI = global::MainSystem.ui.Get<global::SingleModeGame>();
			if (null != uI)
			{
				// Acts as if the minimap zoom button had been pressed, then finishes at once.
				uI.minimapHandler.OnZoomBtn();
			}
			Finish();
		}
	}
	[TooltipAttribute("Adds a text area to the action list. NOTE: Doesn't do anything, just for notes...")]
	[ActionCategoryAttribute(ActionCategory.Debug)]
	public class Comment : FsmStateAction
	{
		[UIHint(UIHint.Comment)]
		public string comment;
		public override void Reset()
		{
			comment = string.Empty;
		}
		public override void OnEnter()
		{
			// Finishes at once, so the note never delays the state.
			Finish();
		}
	}
	[ActionCategoryAttribute(ActionCategory.Character)]
	[TooltipAttribute("Moves a Game Object with a Character Controller. See also Controller Simple Move. NOTE: It is recommended that you make only one call to Move or SimpleMove per frame.")]
	public class ControllerMove : FsmStateAction
	{
		[TooltipAttribute("The GameObject to move.")]
		[RequiredField]
		[CheckForComponent(typeof(UnityEngine.CharacterController))]
		public FsmOwnerDefault gameObject;
		[TooltipAttribute("The movement vector.")]
		[RequiredField]
		public FsmVector3 moveVector;
		[TooltipAttribute("Move in local or word space.")]
		public UnityEngine.Space space;
		[TooltipAttribute("Movement vector is defined in units per second. Makes movement frame rate independent.")]
		public FsmBool perSecond;
		private UnityEngine.GameObject previousGo;
		private UnityEngine.CharacterController controller;
		public override void Reset()
		{
			gameObject = null;
			// UseVariable set to true means the vector is expected to come from an FSM variable by
			// default.
			moveVector = new FsmVector3
			{
				UseVariable = true
			};
			space = UnityEngine.Space.World;
			perSecond = true;
		}
		public override void OnUpdate()
		{
			UnityEngine.GameObject ownerDefaultTarget = Fsm.GetOwnerDefaultTarget(gameObject);
			if (null == ownerDefaultTarget)
			{
				return;
			}
			// The CharacterController is fetched only when the target GameObject changes, which
			// avoids a GetComponent call every frame.
			if (ownerDefaultTarget != previousGo)
			{
				controller = ownerDefaultTarget.GetComponent<UnityEngine.CharacterController>();
				previousGo = ownerDefaultTarget;
			}
			if (null != controller)
			{
				// In any space other than World, TransformDirection rotates the vector into the
				// object's facing, so (0,0,1) moves along the object's forward axis.
				UnityEngine.Vector3 motion = ((space != UnityEngine.Space.World) ? ownerDefaultTarget.transform.TransformDirection(moveVector.Value) : moveVector.Value);
				if (perSecond.Value)
				{
					// Scaling by Time.deltaTime makes the vector a speed: (0,0,5) moves about
					// 0.083 units per frame at 60 frames per second, or 5 units per second.
					controller.Move(motion * UnityEngine.Time.deltaTime);
				}
				else
				{
					controller.Move(motion);
				}
			}
		}
	}
}
