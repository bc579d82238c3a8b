/*
 * Moves a unit to its caster's side for the ability's lifetime, but only while a replay with data
 * version below 11 is playing. OnEnter saves the unit's parent ID, hands ownership to the caster's
 * side, and then changes team and refreshes the HUD. OnExit reverses the team change and restores
 * ownership from the saved ID. In any other case, both methods only run the base behaviour.
 */
using UnityEngine;

public class MindControlAbility : Ability
{
    /// <summary>
    /// Set in OnEnter and read in OnExit. It stays -1 if the unit was missing on enter.
    /// </summary>
    private int prevParentID = -1;
    private int casterEntityID = -1;

    public MindControlAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
        : base(targetID, casterID, abilityID, abilityGroupID)
    {
        casterEntityID = casterID;
    }
    protected override void OnEnter()
    {
        base.OnEnter();

        if (MainSystem.ui.Get<SingleModeGame>() is Replay && ReplaySystem.Loader != null && ReplaySystem.Loader.DataVersion < 11)// before DataVersion 11, changing team in replay was unsupported.
        {
            Unit unit = UnitManager.GetUnit(OwnerID);
            if (unit != null)
            {
                prevParentID = unit.parentEntityId;
                Unit caster = UnitManager.GetPlayerUnit(casterEntityID);
                if (caster != null)
                {
                    // A leader caster owns the unit directly. Otherwise the unit goes to the
                    // caster's parent, so a caster whose parent is 3 gives the unit owner and
                    // parent 3.
                    if (caster.IsLeader)
                    {
                        unit.ownerEntityId = unit.parentEntityId = casterEntityID;
                    }
                    else
                    {
                        unit.ownerEntityId = unit.parentEntityId = caster.parentEntityId;
                    }
                }
                unit.ChangeTeam();
                unit.HUD.SetTeam(unit);
                unit.HUD.InitHpSegment(unit.property.MaxHp);
            }



        }
    }
    protected override void OnExit()
    {
        if (MainSystem.ui.Get<SingleModeGame>() is Replay && ReplaySystem.Loader != null && ReplaySystem.Loader.DataVersion < 11)// before DataVersion 11, changing team in replay was unsupported.
        {
            Unit unit = UnitManager.GetUnit(OwnerID);
            if (unit != null && !unit.reserveDeath)
            {
                unit.ChangeTeam();
                unit.HUD.SetTeam(unit);
                unit.HUD.InitHpSegment(unit.property.MaxHp);

                // Ownership returns to the saved parent only if it resolves to a leader player
                // unit. Otherwise owner and parent keep the values set on enter.
                Unit team = UnitManager.GetPlayerUnit(prevParentID);
                if (team != null && team.IsLeader)
                {
                    unit.ownerEntityId = unit.parentEntityId = prevParentID;
                }
            }
        }
        base.OnExit();
    }
}
