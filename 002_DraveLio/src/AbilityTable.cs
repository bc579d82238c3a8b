/*
 * Defines two data carriers for abilities. AbilityEventData is a serializable event payload with
 * ability, group and curve ids. AbilityProperty is a table row of numeric and string ability
 * settings keyed by ABIL_GROUP_ID. Both implement ICloneable by building a fresh instance field by
 * field, so a clone's numeric wrappers are separate objects from the source's.
 */
using UnityEngine;
using System;

[Serializable]
public class AbilityEventData : EventData, ICloneable
{
    public int abilityID;
    public int abilityGroupID;
    public int curveID;

    /// <summary>
    /// Only the three ids declared in this class are copied into the new instance.
    /// </summary>
    public object Clone()
    {
        AbilityEventData result = new AbilityEventData();
        result.abilityID = this.abilityID;
        result.abilityGroupID = this.abilityGroupID;
        result.curveID = this.curveID;

        return result;
    }
}

/// <summary>
/// Values are held in NmIntImpl and NmFloatImpl wrappers, and ABIL_GROUP_ID doubles as the row key.
/// </summary>
public class AbilityProperty : IProperty<int>, ICloneable
{
    public NmIntImpl ABIL_GROUP_ID;
    public NmIntImpl ABIL_ID;
    public NmIntImpl TARGET_UPDATE_TYPE;
    public NmIntImpl CONDITION_TYPE;
    public NmIntImpl CONDITION_CREATOR_TYPE;
    public NmIntImpl CONDITION_CREATOR_UNIT;
    public NmFloatImpl CONDITION_PARAM1;
    public NmFloatImpl CONDITION_PARAM2;
    public NmFloatImpl CONDITION_PARAM3;
    public NmFloatImpl CONDITION_COOLTIME;
    public NmFloatImpl ABIL_DEALY_TIME;
    public NmFloatImpl ABIL_TIME;
    public NmFloatImpl LEVEL_TIME;
    public NmFloatImpl ABIL_TICK;
    public NmFloatImpl ABIL_PARAM1;
    public NmFloatImpl LEVEL_PARAM1;
    public NmFloatImpl ABIL_PARAM2;
    public NmFloatImpl LEVEL_PARAM2;
    public NmFloatImpl ABIL_PARAM3;
    public NmFloatImpl LEVEL_PARAM3;
    public NmFloatImpl ABIL_PARAM4;
    public NmFloatImpl LEVEL_PARAM4;
    public NmFloatImpl ABIL_PARAM5;
    public NmFloatImpl LEVEL_PARAM5;
    public NmIntImpl ADDIBLE;
    public NmIntImpl MAX_ACCUMULATE_COUNT;
    public NmFloatImpl COMMON_EFF;
    public NmIntImpl REMOVE_ABILITY_1;
    public NmIntImpl REMOVE_ABILITY_2;
    public NmIntImpl REMOVE_ABILITY_3;
    public NmIntImpl REMOVE_ABILITY_4;
    public NmIntImpl REMOVE_ABILITY_5;
    public NmIntImpl ABILITY_VISIBLE;
    public NmIntImpl SKILL_CANCEL;
    public string ABILITY_ICON;
    public NmIntImpl LEADERSHIP_UI_TYPE;
    
    public NmIntImpl TEXT_DISPLAY_TYPE;
    public string TEXT_DISPLAY_KEY;

    /// <summary>
    /// The key is the group id, not ABIL_ID, so rows with the same group id but different ability
    /// ids share a key.
    /// </summary>
    public int GetKey()
    {
        return (int)this.ABIL_GROUP_ID;
    }

    /// <summary>
    /// Each numeric field is rewrapped from its Value in a new NmInt or NmFloat, so changing the
    /// clone's wrappers leaves the source's wrappers untouched. Every wrapper and both strings must
    /// be non-null, or the matching Value or Clone access throws NullReferenceException.
    /// </summary>
    public object Clone()
    {
        AbilityProperty result = new AbilityProperty();
        result.ABIL_GROUP_ID = new NmInt(this.ABIL_GROUP_ID.Value);
        result.ABIL_ID = new NmInt(this.ABIL_ID.Value);
        result.TARGET_UPDATE_TYPE = new NmInt(this.TARGET_UPDATE_TYPE.Value);
        result.CONDITION_TYPE = new NmInt(this.CONDITION_TYPE.Value);
        result.CONDITION_CREATOR_TYPE = new NmInt(this.CONDITION_CREATOR_TYPE.Value);
        result.CONDITION_CREATOR_UNIT = new NmInt(this.CONDITION_CREATOR_UNIT.Value);
        result.CONDITION_PARAM1 = new NmFloat(this.CONDITION_PARAM1.Value);
        result.CONDITION_PARAM2 = new NmFloat(this.CONDITION_PARAM2.Value);
        result.CONDITION_PARAM3 = new NmFloat(this.CONDITION_PARAM3.Value);
        result.CONDITION_COOLTIME = new NmFloat(this.CONDITION_COOLTIME.Value);
        result.ABIL_DEALY_TIME = new NmFloat(this.ABIL_DEALY_TIME.Value);
        result.ABIL_TIME = new NmFloat(this.ABIL_TIME.Value);
        result.LEVEL_TIME = new NmFloat(this.LEVEL_TIME.Value);
        result.ABIL_TICK = new NmFloat(this.ABIL_TICK.Value);
        result.ABIL_PARAM1 = new NmFloat(this.ABIL_PARAM1.Value);
        result.LEVEL_PARAM1 = new NmFloat(this.LEVEL_PARAM1.Value);
        result.ABIL_PARAM2 = new NmFloat(this.ABIL_PARAM2.Value);
        result.LEVEL_PARAM2 = new NmFloat(this.LEVEL_PARAM2.Value);
        result.ABIL_PARAM3 = new NmFloat(this.ABIL_PARAM3.Value);
        result.LEVEL_PARAM3 = new NmFloat(this.LEVEL_PARAM3.Value);
        result.ABIL_PARAM4 = new NmFloat(this.ABIL_PARAM4.Value);
        result.LEVEL_PARAM4 = new NmFloat(this.LEVEL_PARAM4.Value);
        result.ABIL_PARAM5 = new NmFloat(this.ABIL_PARAM5.Value);
        result.LEVEL_PARAM5 = new NmFloat(this.LEVEL_PARAM5.Value);
        result.ADDIBLE = new NmInt(this.ADDIBLE.Value);
        result.MAX_ACCUMULATE_COUNT = new NmInt(this.MAX_ACCUMULATE_COUNT.Value);
        result.COMMON_EFF = new NmFloat(this.COMMON_EFF.Value);
        result.REMOVE_ABILITY_1 = new NmInt(this.REMOVE_ABILITY_1.Value);
        result.REMOVE_ABILITY_2 = new NmInt(this.REMOVE_ABILITY_2.Value);
        result.REMOVE_ABILITY_3 = new NmInt(this.REMOVE_ABILITY_3.Value);
        result.REMOVE_ABILITY_4 = new NmInt(this.REMOVE_ABILITY_4.Value);
        result.REMOVE_ABILITY_5 = new NmInt(this.REMOVE_ABILITY_5.Value);
        result.ABILITY_VISIBLE = new NmInt(this.ABILITY_VISIBLE.Value);
        result.SKILL_CANCEL = new NmInt(this.SKILL_CANCEL.Value);
        // String.Clone returns the same reference rather than a copy; strings are immutable, so
        // the clone still cannot change the source's text.
        result.ABILITY_ICON = this.ABILITY_ICON.Clone() as string;

        // The remaining fields follow the same rules: numeric values are rewrapped and the string
        // goes through Clone.
        result.LEADERSHIP_UI_TYPE = new NmInt(this.LEADERSHIP_UI_TYPE.Value);
        result.TEXT_DISPLAY_TYPE = new NmInt(this.TEXT_DISPLAY_TYPE.Value);
        result.TEXT_DISPLAY_KEY = this.TEXT_DISPLAY_KEY.Clone() as string;
        return result;
    }
}
