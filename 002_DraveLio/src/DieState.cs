/*
 * Death state of an actor, built on the knock-back state. The constructor resolves override names
 * for the two death animations. OnEnter plays the "die02" one when IsKnockBackDie holds for the
 * killing skill, and "die01" otherwise. It then runs the base enter, stops movement, fires a Death
 * signal, and hides structure actors other than Entity_Object.
 */
using UnityEngine;

public class DieState : KnockBackState
{
    private RuntimeSignalData deathEvent;
    string dieAmimName1;
    string dieAmimName2;

    public DieState(Actor _actor, StateManager[] _curStateManager, int actionCode)
        : base(_actor, _curStateManager, actionCode)
    {
        deathEvent = new RuntimeSignalData(eSignalType.Death);
        dieAmimName1 = "die01";
        dieAmimName1 = SetOverrideAnim(this.actor.animationCtrl, dieAmimName1);

        dieAmimName2 = "die02";
        dieAmimName2 = SetOverrideAnim(this.actor.animationCtrl, dieAmimName2);
    }

    public override void OnEnter(int _atkCode)
    {
        bool isKnockBackDie = IsKnockBackDie(actor.parent, _atkCode);
        // Passes the resolved override name together with the plain animation name.
        _OnEnter(_atkCode, isKnockBackDie ? dieAmimName2 : dieAmimName1, isKnockBackDie ? "die02" : "die01", 0);
        base.OnEnter(_atkCode);
        actor.parent.SetMoveDirection(Vector3.zero, false, true);
        actor.DoSignal(deathEvent);

        // 구조물은 죽을 때 액터를 숨김
        if (actor.parent.UnitType.IsStructure() && actor.parent.UnitType != GameEntityMajorType.Entity_Object)
        {
            actor.Visible = false;
        }
    }

    public override void OnUpdate()
    {
        _OnUpdate();
        base.OnUpdate();
    }

    /// <summary>
    /// Returns false for units whose Mass is 2 or more. Otherwise it returns true when the skill's
    /// ATK_TYPE is 3 or 4, or when any ability id above zero is a knock-back ability. An unknown
    /// skill gives false.
    /// </summary>
    public static bool IsKnockBackDie(Unit unit, int skillID)
    {
        if (unit != null && unit.property != null && unit.property.Mass >= 2)
        {
            return false;
        }

        bool isKnockBackDie = false;
        SkillProperty skillProperty = GameBridge.GetSkillProperty(skillID);
        if (skillProperty != null)
        {
            int skillAtkType = skillProperty.ATK_TYPE.Value;
            if (skillAtkType == 3 || skillAtkType == 4)
            {
                isKnockBackDie = true;
            }

            NmInt[] skillAbilityIdList = skillProperty.abilityList;
            for (int j = 0, jMax = skillAbilityIdList.Length; j < jMax; j++)
            {
                if (skillAbilityIdList[j] > 0 && Ability.GetAbilityType(skillAbilityIdList[j]) == AbilityType.KnockBack)
                {
                    isKnockBackDie = true;
                    break;
                }
            }
        }

        return isKnockBackDie;
    }
}
