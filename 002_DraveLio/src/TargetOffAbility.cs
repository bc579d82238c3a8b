/*
 * An ability that can hide its owner unit from view while it is active, controlled by ABIL_PARAM2
 * of its group. When that parameter is 1, OnEnter hides the unit's minimap entry, its default and
 * custom effects, the effects of every Ability in the unit's container, and its target line.
 * OnExit restores the same items before calling the base exit. When the parameter is not 1, only
 * the base enter and exit logic runs. IsHideUI exposes the flag to other code.
 */
using UnityEngine;

public class TargetOffAbility : Ability
{
    private bool org_hud_visible = false;
    private bool is_hide_ui = false;


    public TargetOffAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID,
        abilityID, abilityGroupID)
    {
        AbilityProperty property = GameBridge.GetAbility(GROUP_ID);
        if (property != null)
        {
            // Set at construction so IsHideUI answers correctly before the ability enters.
            is_hide_ui = (float) property.ABIL_PARAM2 == 1;
        }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        var unit = UnitManager.GetUnit(OwnerID);
        // With no unit, the flag keeps its constructor value and nothing is hidden.
        if (unit == null)
            return;

        // Read again on enter. OnExit restores only what the latest read decided to hide.
        var property = GameBridge.GetAbility(GROUP_ID);
        if (property != null)
        {
            is_hide_ui = (float) property.ABIL_PARAM2 == 1;
        }

        if (is_hide_ui == false)
            return;

        if (MainSystem.ui.Get<SingleModeGame>().minimapHandler != null)     
            MainSystem.ui.Get<SingleModeGame>().minimapHandler.VisibleMinimapEntity(unit, false);
        
        if (unit.actor != null && unit.actor.effectCtrl != null)
        {
            unit.actor.effectCtrl.ShowDefaultEffect(false);
            unit.actor.effectCtrl.ShowCustomEffectData(false);
        }

        // Each Ability in the owner's container has its effects turned off, not only this one.
        for (int i = 0; i < unit.abilityContainer.Count; i++)
        {
            var ability = unit.abilityContainer.GetAt(i) as Ability;
            if (ability != null)
                ability.OnEffect(false);
        }

        if (unit.targetLineEffect != null)
            unit.targetLineEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors OnEnter with true, and only when the flag is set. base.OnExit runs last, after
    /// everything is visible again.
    /// </summary>
    protected override void OnExit()
    {
        var unit = UnitManager.GetUnit(OwnerID);
        if (unit != null && is_hide_ui)
        {
            if (MainSystem.ui.Get<SingleModeGame>().minimapHandler != null)
                MainSystem.ui.Get<SingleModeGame>().minimapHandler.VisibleMinimapEntity(unit,  true);
            
            if (unit.actor != null && unit.actor.effectCtrl != null)
            {
                unit.actor.effectCtrl.ShowDefaultEffect(true);
                unit.actor.effectCtrl.ShowCustomEffectData(true);
            }

            for (int i = 0; i < unit.abilityContainer.Count; i++)
            {
                var ability = unit.abilityContainer.GetAt(i) as Ability;
                if (ability != null)
                    ability.OnEffect(true);
            }

            if (unit.targetLineEffect != null)
                unit.targetLineEffect.gameObject.SetActive(true);
        }

        base.OnExit();
    }

    public bool IsHideUI()
    {
        return this.is_hide_ui;
    }
}
