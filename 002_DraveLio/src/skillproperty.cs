/*
 * Holds one skill table row: trigger and type codes, targeting rules, damage shape, timing and up
 * to three ability ids. Clone gives an independent copy, which the description and training code
 * modifies without touching the table entry.
 */
using UnityEngine;

public class SkillProperty : IProperty<int>, System.ICloneable
{
    public NmIntImpl SKILL_ID;
    public NmIntImpl SKILLTRIGGER_ID;
    public string ACTOR_NAME;
    public NmIntImpl SKILL_TYPE;
    public NmIntImpl SKILL_SUBTYPE;
    public NmIntImpl MAXIMUM_CHARGE_COUNT;

    #region Active Skill Properties

    public NmIntImpl SKILLRANGE_TYPE;
    public NmIntImpl CAST_TARGET_TYPE;
    public NmIntImpl CAST_TARGET_UNIT;
    public NmIntImpl CAST_TARGET_DEFENSE;
    public NmIntImpl CAST_TARGET_SUB_DEFENSE;
    public NmIntImpl APPLY_TARGET_TYPE;
    public NmIntImpl APPLY_TARGET_UNIT;
    public NmIntImpl APPLY_TARGET_DEFENSE;
    public NmIntImpl APPLY_TARGET_SUB_DEFENSE;
    public NmIntImpl ATK_TYPE;
    public NmIntImpl ENABLE_REFLECTION;
    public NmIntImpl EVENT_MOVE;

    public NmFloatImpl SKILL_RANGE;
    public NmFloatImpl LENGTH;
    public NmFloatImpl PROJ_RADIUS;
    public NmFloatImpl DELAY_TIME;
    public NmIntImpl HIT_COUNT;
    public NmFloatImpl DAMAGE;
    public NmFloatImpl COOLTIME;
    public NmFloatImpl ATK_SPEED;
    public NmFloatImpl DAMAGE_RADIUS;
    public NmFloatImpl DAMAGE_WIDTH;
    public NmFloatImpl DAMAGE_OFFSETX;
    public NmFloatImpl DAMAGE_OFFSETZ;
    [System.NonSerialized]
    public readonly NmInt[] abilityList;
    public int ABIL_ID_1 { get { return abilityList[0].Value; } set { abilityList[0].Value = value; } }
    public int ABIL_ID_2 { get { return abilityList[1].Value; } set { abilityList[1].Value = value; } }
    public int ABIL_ID_3 { get { return abilityList[2].Value; } set { abilityList[2].Value = value; } }
    /// <summary>
    /// Matches the three slots of abilityList.
    /// </summary>
    public static int ABILITY_MAX { get { return 3; } }

    // 아이콘 이름
    public string ICON_NAME;

    #endregion

    public NmIntImpl LOOK_TARGET;
    public NmIntImpl CLAMP_FOREVER;

    public NmFloatImpl CANCEL_TIME;

    public NmFloatImpl ANGLE;

    public NmFloatImpl SKILL_PARAM1;
    public NmFloatImpl SKILL_PARAM2;

    #region IProperty<int> 멤버

    public int GetKey()
    {
        return SKILL_ID;
    }

    public SkillProperty()
    {
        abilityList = new NmInt[] {
            new NmInt(0), new NmInt(0), new NmInt(0)
        };
    }
    public bool IsType(ProjectileType checkType)
    {
        // Compares the last two decimal digits of the trigger id, e.g. 3405 gives 5.
        return SKILLTRIGGER_ID % 100 == (int)checkType;
    }
    public bool IsRequirePositionTarget()
    {
        // True for the two cast target types that aim at a position rather than a unit.
        var type = (SkillCastTargetType)(int)CAST_TARGET_TYPE;
        return type == SkillCastTargetType.Position ||
            type == SkillCastTargetType.PositionCount;
    }
    #endregion

    /// <summary>
    /// Each numeric field is copied by value into a new wrapper, and the ability ids go into the
    /// clone's own list, so later writes on the clone, such as setting ABIL_ID_2, leave this
    /// instance unchanged. Every field, both strings included, must be set, or a
    /// NullReferenceException is thrown.
    /// </summary>
    public object Clone()
    {
        SkillProperty other = new SkillProperty();
        other.SKILL_ID = new NmInt(SKILL_ID.Value);
        other.SKILLTRIGGER_ID = new NmInt(SKILLTRIGGER_ID.Value);
        other.ACTOR_NAME = ACTOR_NAME.Clone() as string;
        other.SKILL_TYPE = new NmInt(SKILL_TYPE.Value);
        other.SKILL_SUBTYPE = new NmInt(SKILL_SUBTYPE.Value);
        other.MAXIMUM_CHARGE_COUNT = new NmInt(MAXIMUM_CHARGE_COUNT.Value);


        other.SKILLRANGE_TYPE = new NmInt(SKILLRANGE_TYPE.Value);
        other.CAST_TARGET_TYPE = new NmInt(CAST_TARGET_TYPE.Value);
        other.CAST_TARGET_UNIT = new NmInt(CAST_TARGET_UNIT.Value);
        other.CAST_TARGET_DEFENSE = new NmInt(CAST_TARGET_DEFENSE.Value);
        other.CAST_TARGET_SUB_DEFENSE = new NmInt(CAST_TARGET_SUB_DEFENSE.Value);
        other.APPLY_TARGET_TYPE = new NmInt(APPLY_TARGET_TYPE.Value);
        other.APPLY_TARGET_UNIT = new NmInt(APPLY_TARGET_UNIT.Value);
        other.APPLY_TARGET_DEFENSE = new NmInt(APPLY_TARGET_DEFENSE.Value);
        other.APPLY_TARGET_SUB_DEFENSE = new NmInt(APPLY_TARGET_SUB_DEFENSE.Value);
        other.ATK_TYPE = new NmInt(ATK_TYPE.Value);
        other.ENABLE_REFLECTION = new NmInt(ENABLE_REFLECTION.Value);
        other.EVENT_MOVE = new NmInt(EVENT_MOVE.Value);
        other.SKILL_RANGE = new NmFloat(SKILL_RANGE.Value);
        other.LENGTH = new NmFloat(LENGTH.Value);
        other.PROJ_RADIUS = new NmFloat(PROJ_RADIUS.Value);
        other.DELAY_TIME = new NmFloat(DELAY_TIME.Value);
        other.HIT_COUNT = new NmInt(HIT_COUNT.Value);
        other.DAMAGE = new NmFloat(DAMAGE.Value);
        other.COOLTIME = new NmFloat(COOLTIME.Value);
        other.ATK_SPEED = new NmFloat(ATK_SPEED.Value);
        other.DAMAGE_RADIUS = new NmFloat(DAMAGE_RADIUS.Value);
        other.DAMAGE_WIDTH = new NmFloat(DAMAGE_WIDTH.Value);
        other.DAMAGE_OFFSETX = new NmFloat(DAMAGE_OFFSETX.Value);
        other.DAMAGE_OFFSETZ = new NmFloat(DAMAGE_OFFSETZ.Value);
        other.ABIL_ID_1 = ABIL_ID_1;
        other.ABIL_ID_2 = ABIL_ID_2;
        other.ABIL_ID_3 = ABIL_ID_3;
        other.ICON_NAME = ICON_NAME.Clone() as string;
        other.LOOK_TARGET = new NmInt(LOOK_TARGET.Value);
        other.CLAMP_FOREVER = new NmInt(CLAMP_FOREVER.Value);
        other.CANCEL_TIME = new NmFloat(CANCEL_TIME.Value);
        other.ANGLE = new NmFloat(ANGLE.Value);
        other.SKILL_PARAM1 = new NmFloat(SKILL_PARAM1.Value);
        other.SKILL_PARAM2 = new NmFloat(SKILL_PARAM2.Value);

        return other;
    }
}
