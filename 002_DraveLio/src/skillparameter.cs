/*
 * Carries one cast's instance, skill, target ids and angle into SkillState. The constructor
 * records the main target's position at creation, or NaN in every component when the unit is not
 * found.
 */
using UnityEngine;

public struct SkillParameter : IFSMParameter
{
    public int instanceId;
    public int skillId;
    public int mainTarget;
    public Vector3 targetPos;
    public int angleFromTarget;

    public SkillParameter(int instance, int id, int main, int angle)
    {
        instanceId = instance;
        skillId = id;
        mainTarget = main;
        angleFromTarget = angle;

        Unit tempUnit = UnitManager.GetUnit(main);

        if (tempUnit != null)
        {
            targetPos = tempUnit.position;
        }
        else
        {
            targetPos = new Vector3(float.NaN, float.NaN, float.NaN);
        }
    }

    /// <summary>
    /// targetPos is left unchanged.
    /// </summary>
    public void clear()
    {
        instanceId = -1;
        skillId = -1;
        mainTarget = -1;
        angleFromTarget = 0;
    }
}
