/*
 * Builds localized skill descriptions by filling numbered placeholders in string-table texts with
 * values read from skill, ability, card and entity tables. Table entries are cloned and run
 * through the training list before any value is read. A description names its values with two
 * parallel slash-separated lists, reference ids and calc ids; FormatSkillDesc splits them and
 * passes each pair to GetSkillDescValue. That method picks a raw value, then converts it for
 * display. Leadership and era descriptions follow the same path with their own keys and some
 * per-card additions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LeaderTraining;


public class SkillDef
{
    /// <summary>
    /// Result is 0 when refId matches neither switch. A refId that needs an ability reads through
    /// property, so the skill must have an ability in the chosen slot or in slot 1.
    /// </summary>
    public static double GetSkillDescValue(SkillProperty _skillProp, int _refId, int _calcId, int _cardLevel, List<TrainingProperty> _trainingList = null)
    {
        AbilityProperty property = null;
        double value = 0f;

        switch ((eSkillRefID)_refId)
        {
            case eSkillRefID.DAMAGE:
                value = _skillProp.DAMAGE;
                break;

            case eSkillRefID.HIT_COUNT:
                value = _skillProp.HIT_COUNT;
                break;

            case eSkillRefID.SKILL_RANGE:
                value = _skillProp.SKILL_RANGE;
                break;

            case eSkillRefID.LENGTH:
                value = _skillProp.LENGTH;
                break;

            case eSkillRefID.TOTAL_DAMAGE:
                value = _skillProp.HIT_COUNT * _skillProp.DAMAGE;
                break;
        }

        // Ref ids 30 to 41 read the third ability, 18 to 29 the second, all others the first.
        // Example: refId 20 uses ABIL_ID_2.
        if (_refId >= 30 && _refId <= 41)
        {
            if (_skillProp.ABIL_ID_3 != 0)
            {
                property = GameBridge.GetAbility(_skillProp.ABIL_ID_3);
                if (property != null)
                {
                    // Training is applied to the result of Clone(), not to the object GameBridge
                    // returned.
                    property = property.Clone() as AbilityProperty;
                    ApplyTraining(ref property, _trainingList);
                }
            }
        }
        else if (_refId >= 18 && _refId <= 29)
        {
            if (_skillProp.ABIL_ID_2 != 0)
            {
                property = GameBridge.GetAbility(_skillProp.ABIL_ID_2);
                if (property != null)
                {
                    property = property.Clone() as AbilityProperty;
                    ApplyTraining(ref property, _trainingList);
                }
            }
        }
        else if (_skillProp.ABIL_ID_1 != 0)
        {
            property = GameBridge.GetAbility(_skillProp.ABIL_ID_1);
            if (property != null)
            {
                property = property.Clone() as AbilityProperty;
                ApplyTraining(ref property, _trainingList);
            }
        }

        // If the chosen slot was empty or its lookup failed, the first ability is used instead.
        if (property == null && _skillProp.ABIL_ID_1 != 0)
        {
            property = GameBridge.GetAbility(_skillProp.ABIL_ID_1);
            if (property != null)
            {
                property = property.Clone() as AbilityProperty;
                ApplyTraining(ref property, _trainingList);
            }
        }


        // The _0, _7 and _8 variants of each id are handled alike.
        switch ((eSkillRefID)_refId)
        {
        case eSkillRefID.TICK_0:
        case eSkillRefID.TICK_7:
        case eSkillRefID.TICK_8:
            value = property.ABIL_TICK;
            break;


        case eSkillRefID.TIME_0:
        case eSkillRefID.TIME_7:
        case eSkillRefID.TIME_8:
            // Level-scaled fields pass their base value, per-level value and the card level to
            // MathUtil.GetStat1.
            value = MathUtil.GetStat1(property.ABIL_TIME, property.LEVEL_TIME, _cardLevel);
            break;

        case eSkillRefID.PARAM1_0:
        case eSkillRefID.PARAM1_7:
        case eSkillRefID.PARAM1_8:
            value = MathUtil.GetStat1(property.ABIL_PARAM1, property.LEVEL_PARAM1, _cardLevel);
            break;

        case eSkillRefID.PARAM2_0:
        case eSkillRefID.PARAM2_7:
        case eSkillRefID.PARAM2_8:
            value = MathUtil.GetStat1(property.ABIL_PARAM2, property.LEVEL_PARAM2, _cardLevel);
            break;

        case eSkillRefID.PARAM3_0:
        case eSkillRefID.PARAM3_7:
        case eSkillRefID.PARAM3_8:
            value = MathUtil.GetStat1(property.ABIL_PARAM3, property.LEVEL_PARAM3, _cardLevel);
            break;

        case eSkillRefID.PARAM4_0:
        case eSkillRefID.PARAM4_7:
        case eSkillRefID.PARAM4_8:
            value = MathUtil.GetStat1(property.ABIL_PARAM4, property.LEVEL_PARAM4, _cardLevel);
            break;
        case eSkillRefID.PARAM1_UNIT_COUNT_0:
        case eSkillRefID.PARAM1_UNIT_COUNT_7:
        case eSkillRefID.PARAM1_UNIT_COUNT_8:
            {
                // ABIL_PARAM1 is rounded to a card id, and that card's UNIT_COUNT is shown.
                value = GameBridge.GetCardProperty(Mathf.RoundToInt(property.ABIL_PARAM1)).UNIT_COUNT;
            }
            break;
        case eSkillRefID.PARAM1_ATK_LV_0:
        case eSkillRefID.PARAM1_ATK_LV_7:
        case eSkillRefID.PARAM1_ATK_LV_8:
            {
                EntityProperty entity = GameBridge.GetEntity(Mathf.RoundToInt(property.ABIL_PARAM1));
                if (entity != null)
                {
                    entity = entity.Clone() as EntityProperty;
                    ApplyTraining(ref entity, _trainingList);
                }
                // ABIL_PARAM1 names an entity; its attack is computed at the card level plus the
                // rounded ABIL_PARAM2, using the trained clone when one was found.
                value = MathUtil.GetStat0(entity.UNIT_ATK, entity.LV_GROWTH, _cardLevel + Mathf.RoundToInt(property.ABIL_PARAM2));
            }
            break;
        case eSkillRefID.COND1_0:
        case eSkillRefID.COND1_7:
        case eSkillRefID.COND1_8:
            value = property.CONDITION_PARAM1;
            break;

        case eSkillRefID.COND2_0:
        case eSkillRefID.COND2_7:
        case eSkillRefID.COND2_8:
            value = property.CONDITION_PARAM2;
            break;

        case eSkillRefID.COND3_0:
        case eSkillRefID.COND3_7:
        case eSkillRefID.COND3_8:
            value = property.CONDITION_PARAM3;
            break;

        case eSkillRefID.PARAM5_0:
        case eSkillRefID.PARAM5_7:
        case eSkillRefID.PARAM5_8:
            value = MathUtil.GetStat1(property.ABIL_PARAM5, property.LEVEL_PARAM5, _cardLevel);
            break;
        }


        // Converts the raw value for display; calc ids not listed leave it unchanged.
        switch ((eSkillCalcID)_calcId)
        {
            case eSkillCalcID.VALUE_100:
                // Multiplying by 100 in double can overshoot, e.g. 0.15 * 100 gives
                // 15.000000000000002, which a bare ceiling turns into 16; Floor(value, 2) runs
                // before Ceil.
                value *= 100;
                value = MathUtil.Floor(value, 2);
                value = MathUtil.Ceil(value);
                break;

            case eSkillCalcID.VALUE_ADD_100:
                // Turns a multiplier into a percent bonus, e.g. 1.25 becomes 25.
                value = (value - 1f) * 100;
                value = MathUtil.Floor(value, 2);
                value = MathUtil.Ceil(value);
                break;

            case eSkillCalcID.TIME_DIV_TICK:
                // Ignores the value picked above and divides the ability's raw time by its tick,
                // e.g. 10 / 2 gives 5, with no level scaling.
                value = property.ABIL_TIME / property.ABIL_TICK;
                break;

            case eSkillCalcID.VALUE_100_DIV3:
                value *= 100;
                value = MathUtil.Floor(value, 3);
                value = MathUtil.Ceil(value, 2);
                break;
        }

        return value;
    }


    /// <summary>
    /// With no _desc the string key is SKILL_DESC_ plus the skill id.
    /// </summary>
    public static string GetSkillDesc(int _skillId, string _refId, string _calcId, int _cardLevel, string _desc = "", List<TrainingProperty> _trainingList = null)
    {
        string desc;
        if (string.IsNullOrEmpty(_desc) == false)
        {
            desc = _desc;
        }
        else
        {
            desc = string.Format("SKILL_DESC_{0}", _skillId);
        }

        // With no reference ids the skill is not loaded, and FormatSkillDesc then returns the
        // looked-up text unfilled.
        SkillProperty skillProp = string.IsNullOrEmpty(_refId) ? null : GetTrainedSkill(_skillId, _trainingList);

        string descriptionText = FormatSkillDesc(skillProp, _refId, _calcId, _cardLevel, desc, _trainingList);
        return descriptionText;
    }


    public static string GetLeadershipDesc(int cardId, SkillInfoProperty info, int level, List<TrainingProperty> training)
    {
        // The leadership skill id is derived from the card id with CardDef.codePos and
        // CardDef.leadershipCode.
        int skillId = cardId * CardDef.codePos + CardDef.leadershipCode;
        string desc = String.Format("SKILL_DESC_{0}", skillId);
        string _refId = info.LEADERSHIP;
        string _calcId = info.LEADERSHIP_F;

        var leadershipSkillProp = GetTrainedSkill(skillId, training);

        if (training != null)
        {
            // Every training entry with UPDATE_DESC_TYPE 2 replaces the key and both id lists, so
            // the last such entry in the list wins.
            foreach (var item in training)
            {
                if (item.UPDATE_DESC_TYPE.Value == 2)
                {
                    desc = item.UPDATE_DESC_STRING;
                    _refId = item.UPDATE_DESC_REP;
                    _calcId = item.UPDATE_DESC_F;
                }
            }
        }


        // For this key, when trained skill 210891 has a first ability, it is copied into the
        // leadership clone's second slot. The list "20/21/5" then reads refs 20 and 21 from that
        // ability, since both fall in 18 to 29.
        if (desc == "SKILL_DESC_210890_1")
        {
            if (leadershipSkillProp != null)
            {
                SkillProperty _skill = GetTrainedSkill(210891, training);
                if (_skill != null)
                {
                    if (_skill.ABIL_ID_1 != 0)
                    {
                        leadershipSkillProp.ABIL_ID_2 = _skill.ABIL_ID_1;
                        _refId = "20/21/5";
                    }
                }
            }
        }

        string descriptionText = FormatSkillDesc(leadershipSkillProp, _refId, _calcId, level, desc, training);

        // Cards 1115 and 2120 append a second paragraph after a blank line. It is built from
        // another trained skill, shown only when that skill has a first ability.
        if (cardId == 1115)
        {
            SkillProperty evolveSkill = GetTrainedSkill(111591, training);
            if (evolveSkill != null)
            {
                if (evolveSkill.ABIL_ID_1 != 0)
                {
                    string evolveDescription = FormatSkillDesc(evolveSkill, "8/17", "1/1", level, "TRAINING_DESC_111505", training);
                    descriptionText += "\n\n" + evolveDescription;
                }
            }
        }
        else if (cardId == 2120)
        {
            SkillProperty evolveSkill = GetTrainedSkill(212092, training);
            if (evolveSkill != null)
            {
                if (evolveSkill.ABIL_ID_1 != 0)
                {
                    string evolveDescription = FormatSkillDesc(evolveSkill, "5", "1", level, "TRAINING_DESC_212005", training);
                    descriptionText += "\n\n" + evolveDescription;
                }
            }
        }
        return descriptionText;
    }

    /// <summary>
    /// Returns 0 when the skill is missing, has no first ability, or that ability is not found;
    /// otherwise returns the trained ability's CONDITION_COOLTIME.
    /// </summary>
    public static float GetLeadershipCooldown(int skillId, List<TrainingProperty> training)
    {
        SkillProperty skillProp = GetTrainedSkill(skillId, training);
        AbilityProperty abilityProp = skillProp != null && skillProp.ABIL_ID_1 != 0
            ? GameBridge.GetAbility(skillProp.ABIL_ID_1)
            : null;
        if (abilityProp == null)
        {
            return 0;
        }
        abilityProp = (AbilityProperty)abilityProp.Clone();
        ApplyTraining(ref abilityProp, training);
        return abilityProp.CONDITION_COOLTIME;
    }

    /// <summary>
    /// Returns null for an unknown id; otherwise a clone, so training and later edits never reach
    /// the table entry.
    /// </summary>
    private static SkillProperty GetTrainedSkill(int skillId, List<TrainingProperty> training)
    {
        SkillProperty property = GameBridge.GetSkillProperty(skillId);
        if (property != null)
        {
            property = (SkillProperty) property.Clone();
            ApplyTraining(ref property, training);
        }

        return property;
    }

    /// <summary>
    /// With a null property or no reference ids the string-table text comes back unfilled.
    /// </summary>
    private static string FormatSkillDesc(SkillProperty property, string _refId, string _calcId, int _cardLevel, string descriptionKey, List<TrainingProperty> _trainingList)
    {
        string descriptionText = StringTable.Get(descriptionKey);

        string[][] itemArr = null;

        if (property != null)
        {
            if (string.IsNullOrEmpty(_refId) == false)
            {
                itemArr = new string[2][];
                itemArr[0] = _refId.Split(new char[] { '/' });
                // _calcId must list at least as many entries as _refId, and every piece must parse
                // as an int, or indexing and int.Parse throw here.
                itemArr[1] = _calcId.Split(new char[] { '/' });

                object[] arg = new object[itemArr[0].Length];


                for (int i = 0; i < itemArr[0].Length; i++)
                {
                    double num = (double)GetSkillDescValue(property, int.Parse(itemArr[0][i]), int.Parse(itemArr[1][i]), _cardLevel, _trainingList);
                    arg[i] = StringTable.GetNumber("G", num);
                }

                try
                {
                    // Each {n} token is wrapped in the balance text color, keeping the token
                    // through $0, before string.Format fills it.
                    descriptionText = Regex.Replace(descriptionText, "\\{\\d+\\}", NGUIText.EncodeColor("$0", MainSystem.config.balanceTextColor));
                    // If Format throws, for example on a placeholder index beyond the argument
                    // count, the exception is swallowed and the color-wrapped but unfilled text is
                    // returned.
                    descriptionText = string.Format(descriptionText, arg);
                }
                catch (Exception)
                {
                }
            }
        }

        return descriptionText;
    }


    public static string GetEraSkillDesc(int _skillId, int _era, string _refId, string _calcId, int _cardLevel, List<TrainingProperty> _trainingList = null)
    {
        string _descFormat = StringTable.Get(string.Format("ERA_SKILL_DESC_{0}", _era));

        string[][] itemArr = null;

        if (string.IsNullOrEmpty(_refId) == false)
        {
            itemArr = new string[2][];
            itemArr[0] = _refId.Split(new char[] { '/' });
            itemArr[1] = _calcId.Split(new char[] { '/' });

            // The skill itself is not trained here; the training list only reaches the abilities
            // and entities read inside GetSkillDescValue.
            SkillProperty property = GameBridge.GetSkillProperty(_skillId);
            object[] arg = new object[itemArr[0].Length];

            for (int i = 0; i < itemArr[0].Length; i++)
            {
                double num = GetSkillDescValue(property, int.Parse(itemArr[0][i]), int.Parse(itemArr[1][i]), _cardLevel, _trainingList);
                arg[i] = StringTable.GetNumber("G", num);
            }

            try
            {
                // The era text gets no color wrapping, and a failing Format leaves it unfilled.
                _descFormat = string.Format(_descFormat, arg);
            }
            catch (Exception)
            {
            }
        }

        return _descFormat;
    }

    public static string GetEraSkillTitle(int ERA, int SET_NUM)
    {
        string name = StringTable.Get(string.Format("ERA_SKILL_TITLE_{0}", ERA));
        // ERA_SKILL_SET_NUM is a format string that receives the set number.
        string set = string.Format(StringTable.Get("ERA_SKILL_SET_NUM"), SET_NUM);
        return string.Format("{0} {1}", name, set);
    }

    /// <summary>
    /// Each overload applies the training entries in list order, passing by ref so ApplyProperty
    /// may replace the object; a null list changes nothing.
    /// </summary>
    public static void ApplyTraining(ref EntityProperty property, List<TrainingProperty> trainingList)
    {
        if (trainingList != null)
        {
            for (int i = 0, count = trainingList.Count; i < count; i++)
            {
                trainingList[i].ApplyProperty(ref property);
            }
        }
    }

    public static void ApplyTraining(ref SkillProperty property, List<TrainingProperty> trainingList)
    {
        if (trainingList != null)
        {
            for (int i = 0, count = trainingList.Count; i < count; i++)
            {
                trainingList[i].ApplyProperty(ref property);
            }
        }
    }

    public static void ApplyTraining(ref AbilityProperty property, List<TrainingProperty> trainingList)
    {
        if (trainingList != null)
        {
            for (int i = 0, count = trainingList.Count; i < count; i++)
            {
                trainingList[i].ApplyProperty(ref property);
            }
        }
    }
}
