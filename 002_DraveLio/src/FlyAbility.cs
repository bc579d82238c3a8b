/*
 * Ability subtype whose enter and exit add nothing beyond the base Ability behavior.
 */
using UnityEngine;

public class FlyAbility : Ability
{
	public FlyAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	protected override void OnEnter()
	{
		base.OnEnter();
	}

	protected override void OnExit()
	{
		base.OnExit();
	}
}
