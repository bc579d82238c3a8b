/*
 * Holds one card's skill description row, keyed by CARD_ID, with slash-separated reference and
 * calc id lists.
 */
using UnityEngine;


public class SkillInfoProperty : IProperty<int>
{
    public NmIntImpl CARD_ID;
    public string LEADERSHIP;
    public string LEADERSHIP_F;
    public string SKILL_1;
    public string SKILL_1_F;
    public string ERA_SKILL;
    public string ERA_SKILL_F;

    #region IProperty<int> 멤버

    public int GetKey()
    {
        return CARD_ID;
    }

    #endregion
}
