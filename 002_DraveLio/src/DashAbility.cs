/*
 * Ability that plays the dash action on its owner when entered, and on exit returns the owner to
 * walk or wait depending on its current speed.
 */
using UnityEngine;

public class DashAbility : Ability
{
	public DashAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID){ }
	
	
	protected override void OnEnter()
	{
		base.OnEnter();

		Unit unit = UnitManager.GetUnit(OwnerID);		
		if(unit != null) 
		{
			unit.PlayAction(Parameter.dash);
		}
	}

	protected override void OnExit()
	{
		Unit unit = UnitManager.GetUnit(OwnerID);
		// Restores the action only if the unit is still in DashState, so a state entered during
		// the dash is not overwritten.
		if(unit != null && unit.actor.curFSM is DashState)
		{
			if(unit.currSpeed > 0)
				unit.PlayAction(Parameter.walk);
			else
				unit.PlayAction(Parameter.wait);
		}

		base.OnExit();
	}
	
	public override void Kill()
	{
		base.Kill();
	}
}
