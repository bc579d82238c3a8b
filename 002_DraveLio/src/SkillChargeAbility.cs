/*
 * An ability that plays the skill button's charge tweens when it starts and rewinds and disables
 * them when it ends. Both steps need four things: the owner unit exists, a SingleModeGame UI is
 * open, the owner is the player unit or the game is a Replay, and the group's AbilityProperty has
 * ABIL_PARAM1 equal to 1. OnEnter calls the base first, while OnExit cleans up before calling the
 * base.
 */
using UnityEngine;

public class SkillChargeAbility : Ability
{
  public SkillChargeAbility(
    int targetID,
    int casterID,
    int abilityID,
    int abilityGroupID)
    : base(targetID, casterID, abilityID, abilityGroupID)
  {
  }

  protected override void OnEnter()
  {
    base.OnEnter();
    Unit unit = UnitManager.GetUnit(this.OwnerID);
    if ((Object) unit == (Object) null)
      return;
    SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
    // Returns when no SingleModeGame exists, or when the unit is not the player's and the game is
    // not a Replay. In a Replay, tweens play for any unit.
    if (!((Object) singleModeGame != (Object) null) || !((Object) unit == (Object) UnitManager.GetPlayerUnit(true)) && !(singleModeGame is Replay))
      return;
    AbilityProperty ability = GameBridge.GetAbility(this.GROUP_ID);
    if (ability == null)
      return;
    int Value = (int) ability.ABIL_PARAM1.Value;
    if (Value != 1)
      return;
    // Each tween is enabled and rewound before PlayForward, so re-entering restarts the charge
    // animation from its first frame.
    for (int index = 0; index < singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList.Count; ++index)
    {
      ((Behaviour) singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList[index]).enabled = true;
      singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList[index].ResetToBeginning();
      singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList[index].PlayForward();
    }
  }

  protected override void OnExit()
  {
    Unit unit = UnitManager.GetUnit(this.OwnerID);
    if ((Object) unit != (Object) null)
    {
      SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
      // The same conditions as OnEnter, packed into one test, so tweens are only reset for
      // abilities that could have started them.
      if ((Object) singleModeGame != (Object) null && ((Object) unit == (Object) UnitManager.GetPlayerUnit(true) || singleModeGame is Replay) && GameBridge.GetAbility(this.GROUP_ID) != null && (int) GameBridge.GetAbility(this.GROUP_ID).ABIL_PARAM1.Value == 1)
      {
        for (int index = 0; index < singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList.Count; ++index)
        {
          // Rewinding before disabling leaves each tween in its starting state for the next
          // OnEnter.
          singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList[index].ResetToBeginning();
          ((Behaviour) singleModeGame.GetSkillControlSystem(unit.EntityID).chargeTweenList[index]).enabled = false;
        }
      }
    }
    base.OnExit();
  }
}
