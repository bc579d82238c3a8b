/*
 * Turns on the owner's ability stamina bar while a heal ability is active and turns it off again
 * on exit. On exit it also puts the unit back into its walk or wait animation if it is still in a
 * skill state.
 */
using UnityEngine;

public class DoHealAbility : Ability
{
	private TordeVia.SWCoroutine stamina_coroutine;

	private float start_realtime;

	private float remain_sec;

	private bool stamina_shown;

	public DoHealAbility(int targetID, int casterID, int abilityID, int abilityGroupID, float remainSec)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
		remain_sec = remainSec;
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit != null && unit.HUD != null && !unit.HUD.AbilityStaminaVisible)
		{
			unit.HUD.AbilityStaminaVisible = true;
			// Set only when the bar was hidden before entry, so a bar that was already visible is
			// left untouched.
			stamina_shown = true;
		}
	}

	protected override void OnExit()
	{
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit != null && unit.actor.curFSM is SkillState)
		{
			if (unit.currSpeed > 0f)
			{
				unit.PlayAction(Parameter.walk);
			}
			else
			{
				unit.PlayAction(Parameter.wait);
			}
		}
		// Hidden only when OnEnter showed it, so a bar shown for the unit itself stays.
		if (stamina_shown && unit != null && unit.HUD != null)
		{
			unit.HUD.AbilityStaminaVisible = false;
		}
		// Cleared so a second OnExit cannot hide the bar again.
		stamina_shown = false;
		base.OnExit();
	}
}
