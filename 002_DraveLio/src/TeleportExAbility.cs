/*
 * On exit, snaps the caster unit to its naviPosition before the base exit runs; a missing caster
 * is skipped.
 */
using UnityEngine;

public class TeleportExAbility : Ability
{
    public TeleportExAbility(int targetID, int casterID, int abilityID, int abilityGroupID) 
	: base(targetID, casterID, abilityID, abilityGroupID)
	{

	}

	protected override void OnExit()
	{
        Unit _unit = UnitManager.GetUnit(this.CasterID);
        if (_unit != null)
        {
            _unit.SetPosition(_unit.naviPosition, true);
        }

        base.OnExit();
	}
}
