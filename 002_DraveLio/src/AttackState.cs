/// <summary>
/// Attack version of SkillState. OnEnter clears the cancel flag and looks up the skill for the
/// attack code in the parent's property pack. It derives the move ability ID, which is InvalidID
/// when there is no skill, and starts the action through _OnEnter at the speed from CalcAniSpeed.
/// That speed is the base aniSpeedScale multiplied by the melee scale for range type 1 or the
/// ranged scale for type 2; for example, 1.2 × 0.5 = 0.6. Both scales default to 1. A nexus using a
/// subtype-6 skill also destroys its team's tower shield in a single-mode game.
/// </summary>
public class AttackState : SkillState
{
    public float meleeAniSpeedScale { get; set; }
    public float rangeAniSpeedScale { get; set; }

    public AttackState(Actor _actor, StateManager[] _curStateManager, int actionCode)
        : base(_actor, _curStateManager, actionCode)
    {
        meleeAniSpeedScale = 1.0f;
        rangeAniSpeedScale = 1.0f;
    }

    public override void OnEnter(int _atkCode)
    {
        IsCanceled = false;

        skill = actor.parent.property.propertyPack.skillProperty[_atkCode];

        moveAbilityID = (skill == null) ? Const.InvalidID : Ability.GetMoveAbilityId(skill.abilityList);

        _OnEnter(_atkCode, (skill == null) ? string.Empty : skill.ACTOR_NAME, string.Empty, CalcAniSpeed(skill));

        param.clear();

        if (actor.parent.UnitType == GameEntityMajorType.Entity_Nexus 
            && skill != null && skill.SKILL_SUBTYPE == 6)
        {
            var game = MainSystem.ui.Get<SingleModeGame>();
            if (game != null && game.towerState != null)
            {
                game.towerState.DestroyShield(actor.parent.team);
            }
        }
    }

    public float CalcAniSpeed(SkillProperty skill)
    {
        float speed = aniSpeedScale;
        if (skill != null) 
        {
            if (skill.SKILLRANGE_TYPE.Value == 1)
            {
                speed *= meleeAniSpeedScale;
            }
            else if (skill.SKILLRANGE_TYPE.Value == 2)
            {
                speed *= rangeAniSpeedScale;
            }
        }

        return speed;
    }
}
