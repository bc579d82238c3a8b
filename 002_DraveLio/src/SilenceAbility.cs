/*
 * Silence effects that mark the owner unit's abilities unusable on entry and usable again on exit.
 * The ability group's parameters choose which UI gets told. SilenceAbility2 differs only in
 * passing silence type 1 instead of 0 to the skill control system.
 */
using UnityEngine;

public class SilenceAbility : Ability
{
    protected int silenceType;

    public SilenceAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
        : base(targetID, casterID, abilityID, abilityGroupID)
    {
        silenceType = 0;
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        // Disabling follows base entry; OnExit mirrors this by re-enabling before base exit.
        UpdateCanUse(false);
    }

    protected override void OnExit()
    {
        UpdateCanUse(true);
        base.OnExit();
    }

    private void UpdateCanUse(bool canUse)
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        AbilityProperty abilityProp = GameBridge.GetAbility(GROUP_ID);
        if (unit == null || abilityProp == null)
            return;

        // Param1 equal to 1 sends the change to the skill control system, but only for the local
        // player's unit or, during a replay, for any unit.
        if (abilityProp.ABIL_PARAM1.Value == 1f)
        {
            SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
            if (game != null && (unit == UnitManager.GetPlayerUnit(true) || game is Replay))
            {
                var skillControl = game.GetSkillControlSystem(unit.EntityID);
                if (skillControl != null)
                    skillControl.UpdateCanUse(canUse, silenceType);
            }
        }

        // Param2 equal to 1 also updates the HUD stamina widget; both params can be set at once.
        if (abilityProp.ABIL_PARAM2.Value == 1f && unit.HUD != null && unit.HUD.abilityStamina != null)
            unit.HUD.abilityStamina.updateCanUse(canUse);
    }
}

public class SilenceAbility2 : SilenceAbility
{
    public SilenceAbility2(int targetID, int casterID, int abilityID, int abilityGroupID)
        : base(targetID, casterID, abilityID, abilityGroupID)
    {
        silenceType = 1;
    }
}
