/*
 * Lifts a unit along an animation curve for the ability's duration and then puts it back down.
 * OnEnter records the starting height, the total time and the curve. OnUpdate raises the unit each
 * tick and returns false once time runs out, and OnExit restores the height and picks the
 * follow-up animation. Units with a Mass of 2 or more are skipped on enter and update.
 */
using UnityEngine;

public class AirBorneAbility : DynamicAbility
{
	public int keepDeathSkillID { get; set; }

	public AirBorneAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	protected override void OnEnter()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		// Heavy units return before any state is set up, so the later fields keep their reset
		// values.
		if (unit != null && unit.property.Mass >= 2f)
		{
			return;
		}
		Unit playerUnit = UnitManager.GetPlayerUnit(true);
		// As in the later uses, unit is null-checked from here on.
		if (unit != null && playerUnit != null && playerUnit.selectTarget == unit.EntityID)
		{
			unit.HideTargetEffect();
		}
		if (unit != null)
		{
			unit.PlayAction(Parameter.airborne, 0, false);
		}
		OnEffect(true);
		OnMaterial(true);
		OnSound();
		if (unit != null)
		{
			initialY = unit.position.y;
		}
		elapsedTime = 0f;
		keepDeathSkillID = -1;
		// The duration is read from the ability looked up by GROUP_ID, not by ID.
		AbilityProperty ability = GameBridge.GetAbility(GROUP_ID);
		totalTime = ability.ABIL_TIME;
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		AnimationCurve animationCurve = singleModeGame.GetCommonCurveByAbilityGroupID(GROUP_ID);
		// A curve found by group id takes priority over one found by ability id. If neither
		// exists, curve is left null and the unit never changes height.
		if (animationCurve == null)
		{
			animationCurve = singleModeGame.GetCommonCurveByAbilityID(ID);
		}
		if (animationCurve != null)
		{
			curve = animationCurve;
		}
	}

	protected override void OnExit()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null)
		{
			unit.SetPosition(new Vector3(unit.position.x, initialY, unit.position.z), false);
			// The order matters: a pending death at zero HP plays the death action with
			// keepDeathSkillID, which is -1 unless it is assigned after entry. A remaining stun
			// comes next. Walk or wait is chosen only if the actor is still in AirBorneState.
			if (MathExtension.Approximately(unit.property.Hp, 0f) && unit.reserveDeath)
			{
				unit.OnPlayDieAction(keepDeathSkillID, -1);
			}
			else if (unit.abilityContainer.ContainsKey((int)AbilityType.Stun))
			{
				unit.PlayAction(Parameter.stun, 0, false);
			}
			else if (unit.actor.curFSM is AirBorneState)
			{
				if (unit.currSpeed > 0f)
				{
					unit.PlayAction(Parameter.walk, 0, false);
				}
				else
				{
					unit.PlayAction(Parameter.wait, 0, false);
				}
			}
			Unit playerUnit = UnitManager.GetPlayerUnit(true);
			// Shows the target marker again that OnEnter hid.
			if (playerUnit != null && playerUnit.selectTarget == unit.EntityID)
			{
				unit.ShowTargetEffect();
			}
		}
		// Clears the per-use state so that a reused instance starts clean.
		elapsedTime = 0f;
		totalTime = 0f;
		curve = null;
		initialY = 0f;
		base.OnExit();
	}

	protected override bool OnUpdate()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		if (unit != null && unit.property.Mass >= 2f)
		{
			return false;
		}
		elapsedTime += TimerManager.deltaTime;
		// Once the time is reached, the unit is snapped back to its starting height and false is
		// returned.
		if (elapsedTime >= totalTime)
		{
			if (unit != null)
			{
				unit.SetPosition(new Vector3(unit.position.x, initialY, unit.position.z), false);
			}
			return false;
		}
		if (unit != null && curve != null)
		{
			Vector3 position = unit.position;
			// The height offset is read at the normalised time; with a totalTime of 2 and 0.5
			// elapsed, the curve is evaluated at 0.25.
			position.y = initialY + curve.Evaluate(elapsedTime / totalTime);
			unit.SetPosition(position, false);
		}
		return true;
	}

	private float elapsedTime;

	private float totalTime;

	private AnimationCurve curve;

	private float initialY;
}
