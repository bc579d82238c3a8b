/*
 * Puts the owner into the freeze action on enter. On exit, and only while the owner's current
 * state is still FreezeState, it resumes walking if the owner has speed and waiting otherwise, and
 * then the base exit runs.
 */
using UnityEngine;

public class FreezeAbility : Ability
{
	public FreezeAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID) { }

	protected override void OnEnter()
	{
		base.OnEnter();

		Unit owner = UnitManager.GetUnit(OwnerID);
		if (owner != null)
		{
			owner.PlayAction(Parameter.freeze);
		}
	}

	protected override void OnExit()
	{
		Unit owner = UnitManager.GetUnit(OwnerID);
		if (owner != null)
		{
			FreezeState state = owner.actor.curFSM as FreezeState;
			if (state != null)
			{
				if (owner.currSpeed > 0.0f)
				{
					owner.PlayAction(Parameter.walk);
				}
				else
				{
					owner.PlayAction(Parameter.wait);
				}
			}
		}

		base.OnExit();
	}
}
