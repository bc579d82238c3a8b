/*
 * Drives a unit's stun animation from the lifetime of a stun ability. On entry it plays the stun
 * action, and on exit it returns the unit to wait. Both are skipped if the unit holds ability 217
 * or is moving in a knockback.
 */
using UnityEngine;

public class StunAbility : Ability
{
	public StunAbility(int targetID, int casterID, int abilityID, int abilityGroupID) 
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	protected override void OnEnter()
	{
		// Base entry runs before the animation change, and base exit runs last in OnExit, so the
		// ability's own setup wraps the visual change.
		base.OnEnter();

		Unit targetUnit = UnitManager.GetUnit(OwnerID);
		if (targetUnit != null && !targetUnit.abilityContainer.ContainsKey(217))
		{
			// An active knockback move keeps control of the animation; stun only plays if the unit
			// is not in KnockBackState or that state is not currently moving.
			if (!(targetUnit.actor.curFSM is KnockBackState) || !(targetUnit.actor.curFSM as KnockBackState).isCurrentMove())
			{
				targetUnit.PlayAction(Parameter.stun, 0, false);
			}
		}
	}

	protected override void OnExit()
	{
		Unit targetUnit = UnitManager.GetUnit(OwnerID);
		if (targetUnit != null && !targetUnit.abilityContainer.ContainsKey(217))
		{
			if (!(targetUnit.actor.curFSM is KnockBackState) || !(targetUnit.actor.curFSM as KnockBackState).isCurrentMove())
			{
				targetUnit.PlayAction(Parameter.wait, 0, false);
			}
		}

		base.OnExit();
	}


}
