/*
 * Holds one leader training row and applies it to game values. Each adjustable stat is a field X
 * paired with an operator field OP_X, where the operator chooses to add, subtract, add or subtract
 * a multiple of the current value, or replace it. The ApplyTraining_* methods first check that the
 * row targets the given unit, skill or ability, then adjust a single float by field name through
 * reflection. The ApplyProperty overloads instead rewrite the matching fields of an entity, skill
 * or ability property in place, using the typed ApplyOP overloads.
 */
using System.Reflection;
using UnityEngine;

namespace LeaderTraining
{
    /// <summary>
    /// The fields have to stay public because ApplyTraining finds them with Type.GetField(string),
    /// which searches public members only.
    /// </summary>
    public class TrainingProperty : IProperty<int>
    {
        // PM가 Key로 사용하기 위해 Int타입으로 설정
        public NmIntImpl TRAINING_ID;

        // 이펙트에 의한 설명 수정은 한줄로, 어빌리티에 의한 설명 수정은 여러줄로
        public NmIntImpl UPDATE_DESC_TYPE;
        public string UPDATE_DESC_STRING;
        public string UPDATE_DESC_REP;
        public string UPDATE_DESC_F;

        // 특훈에 의해 교체하는 효과 VFX 지정 - 불꽃 대신 눈송이 이펙트가 나오거나 할 때 개별적으로 등록
        public string REPLACE_ABIL_VFX;

        // LG0011('카드'에 대한 특훈)인 경우 사용되는 데이터
        public NmIntImpl UNIT_ID; // 유닛의 번들명이 있어서 숫자칸에 넣어 둠
        /// <summary>
        /// These unit stat values are each paired by name with an OP_ field below.
        /// ApplyProperty(ref EntityProperty) applies them only when UNIT_ID equals the entity's
        /// CARD_ID.
        /// </summary>
        public NmFloatImpl HP;
        public NmFloatImpl UNIT_ATK;
        public NmFloatImpl STRUCTURE_ATK;
        public NmFloatImpl MOVE_SPEED;

        // 스킬 특훈 대상에 대한 패턴
        public NmIntImpl SKILL_SELECT_TYPE; // 0 : 선택안함 / 1: 특정 스킬 선택 / 2 : 같은 타입 선택 / 3 : 유닛 대상

        // LG0012('스킬'에 대한 특훈)인 경우 사용되는 데이터
        public NmIntImpl SKILL_ID;
        /// <summary>
        /// ApplyProperty(ref SkillProperty) applies these skill values. ABIL_ID_1 to ABIL_ID_3 go
        /// into the first three slots of the skill's abilityList.
        /// </summary>
        public NmFloatImpl SKILL_RANGE;
        public NmFloatImpl LENGTH;
        public NmFloatImpl DAMAGE;
        public NmFloatImpl COOLTIME;
        public NmFloatImpl SKILL_PARAM1;
        public NmFloatImpl SKILL_PARAM2;
        public NmIntImpl ABIL_ID_1;
        public NmIntImpl ABIL_ID_2;
        public NmIntImpl ABIL_ID_3;

        // LG0013('효과'에 대한 특훈)인 경우 사용되는 데이터
        public NmIntImpl ABIL_ID;
        /// <summary>
        /// ApplyProperty(ref AbilityProperty) applies all seventeen ability values, from
        /// CONDITION_PARAM1 through LEVEL_PARAM5, once ABIL_ID matches the ability's ABIL_GROUP_ID.
        /// </summary>
        public NmFloatImpl ABIL_DEALY_TIME;     // 지연 시간
        public NmFloatImpl CONDITION_PARAM1;     // 효과 적용 조건 수치
        public NmFloatImpl CONDITION_PARAM2;     // 효과 적용 조건 수치2
        public NmFloatImpl CONDITION_PARAM3;     // 효과 적용 조건 수치3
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

        /// <summary>
        /// This key replaces the ability's TEXT_DISPLAY_KEY only when it is non-empty.
        /// ApplyProperty reads its Length once an ability matches, so it must not be null then.
        /// </summary>
        public string TEXT_DISPLAY_KEY;

        // OP : 특훈 연산에 대한 Operater
        // 0 : 수치 없음, 1 : 더하기, 2 : 빼기, 3 : 자신 기준 퍼센트 더하기, 4 : 교체, 5 : 자신 기준 퍼센트 빼기
        public NmIntImpl OP_HP;
        /// <summary>
        /// Each operator field must be named OP_ followed by the exact name of its value field.
        /// ApplyTraining builds that name as a string and returns the input unchanged when either
        /// field is missing, so renaming one of the pair quietly stops training for that stat.
        /// </summary>
        public NmIntImpl OP_UNIT_ATK;
        public NmIntImpl OP_STRUCTURE_ATK;
        public NmIntImpl OP_MOVE_SPEED;
        // 스킬 특훈 관련 - USKL0012
        public NmIntImpl OP_SKILL_RANGE;
        public NmIntImpl OP_LENGTH;
        public NmIntImpl OP_DAMAGE;
        public NmIntImpl OP_COOLTIME;
        public NmIntImpl OP_SKILL_PARAM1;
        public NmIntImpl OP_SKILL_PARAM2;
        public NmIntImpl OP_ABIL_ID_1;
        public NmIntImpl OP_ABIL_ID_2;
        public NmIntImpl OP_ABIL_ID_3;
        // 스킬 특훈 관련 - USKL0013
        public NmIntImpl OP_CONDITION_PARAM1;
        public NmIntImpl OP_CONDITION_PARAM2;
        public NmIntImpl OP_CONDITION_PARAM3;
        public NmIntImpl OP_ABIL_DEALY_TIME;
        public NmIntImpl OP_ABIL_TIME;
        public NmIntImpl OP_LEVEL_TIME;
        public NmIntImpl OP_ABIL_TICK;
        public NmIntImpl OP_ABIL_PARAM1;
        public NmIntImpl OP_LEVEL_PARAM1;
        public NmIntImpl OP_ABIL_PARAM2;
        public NmIntImpl OP_LEVEL_PARAM2;
        public NmIntImpl OP_ABIL_PARAM3;
        public NmIntImpl OP_LEVEL_PARAM3;
        public NmIntImpl OP_ABIL_PARAM4;
        public NmIntImpl OP_LEVEL_PARAM4;
        public NmIntImpl OP_ABIL_PARAM5;
        public NmIntImpl OP_LEVEL_PARAM5;

        // LG0001('어빌리티 - '소환 성장' 전용)
        public NmFloatImpl SUMMON_GROWTH_VALUE;

        /// <summary>
        /// The ID is returned through NmIntImpl's implicit conversion to int.
        /// </summary>
        public int GetKey()
        {
            return TRAINING_ID;
        }

        // 유닛의 스탯 특훈 사항을 값에 적용
        public float ApplyTraining_Unit(int cardID, float value, string add_type)
        {
            // Only the configured unit is trained, and any other card ID gets its value back as
            // given.
            if (UNIT_ID.Value != cardID)
            {
                return value;
            }

            return ApplyTraining(value, add_type);
        }

        // 스킬의 특훈 사항 적용
        public float ApplyTraining_Skill(int skillID, float value, string add_type)
        {
            // SKILL_SELECT_TYPE decides which skills match. A value of 0 never applies, and any
            // value outside 0 to 3 matches no case and falls through, so it applies to every
            // skill.
            switch (SKILL_SELECT_TYPE.Value)
            {
                case 0:
                    return value;
                case 1:
                    {
                        // 선택된 스킬만 특훈 적용
                        if (SKILL_ID.Value != skillID)
                        {
                            return value;
                        }
                    }
                    break;
                // Compares the tens digit of the last two digits. For SKILL_ID 1023, 23 / 10 gives
                // 2, so skill 5027 matches (27 / 10 = 2) and skill 5037 does not (3).
                case 2:
                    {
                        // 같은 타입의 스킬 특훈 적용
                        if (SKILL_ID.Value % 100 / 10 != skillID % 100 / 10)
                        {
                            return value;
                        }
                    }
                    break;
                case 3:
                    {
                        // The skill is looked up so its SKILL_SUBTYPE can be compared with
                        // SKILL_ID, and a skill that is not found (null) leaves the value
                        // unchanged.
                        SkillProperty sp = GameBridge.GetSkillProperty(skillID);
                        if (sp == null || SKILL_ID.Value != sp.SKILL_SUBTYPE.Value)
                        {
                            return value;
                        }
                    }
                    break;
            }

            return ApplyTraining(value, add_type);
        }

        // 어빌리티의 특훈 사항 적용
        public float ApplyTraining_Ability(int abilityID, float value, string add_type)
        {
            // The given ID is matched directly here, whereas ApplyProperty(ref AbilityProperty)
            // matches ABIL_ID against ABIL_GROUP_ID.
            if (ABIL_ID.Value != abilityID)
            {
                return value;
            }

            return ApplyTraining(value, add_type);
        }

        /// <summary>
        /// type is the name of a public value field such as "HP", and the paired field "OP_HP"
        /// supplies the operator.
        /// </summary>
        private float ApplyTraining(float value, string type)
        {
            FieldInfo fi = this.GetType().GetField(type);
            FieldInfo fiOP = this.GetType().GetField(string.Format("OP_{0}", type));

            if (fi == null || fiOP == null)
            {
                return value;
            }

            // The operator and the value are both read as text and parsed, and int.Parse or
            // float.Parse throws FormatException when that text is not a number.
            int opType = int.Parse(fiOP.GetValue(this).ToString());
            // Worked example with value 100 and field 0.2: op 1 gives 100.2, op 2 gives 99.8, op 3
            // gives 120, op 5 gives 80 and op 4 gives 0.2.
            switch (opType)
            {
                case 0:
                    return value;
                case 1:
                    return value + float.Parse(fi.GetValue(this).ToString());
                case 2:
                    return value - float.Parse(fi.GetValue(this).ToString());
                case 3:
                    return value + value * float.Parse(fi.GetValue(this).ToString());
                case 4:
                    return float.Parse(fi.GetValue(this).ToString());
                case 5:
                    return value - value * float.Parse(fi.GetValue(this).ToString());
                default:
                    return value;
            }
        }

        /// <summary>
        /// The unit's stats change only when UNIT_ID matches the entity's CARD_ID, and the property
        /// is untouched otherwise. The ApplyOP overload used for each stat is picked by the type of
        /// the target field.
        /// </summary>
        public void ApplyProperty(ref EntityProperty property)
        {
            if (this.UNIT_ID.Value == property.CARD_ID.Value)
            {
                ApplyOP(this.OP_HP, ref property.HP, this.HP);
                ApplyOP(this.OP_UNIT_ATK, ref property.UNIT_ATK, this.UNIT_ATK);
                ApplyOP(this.OP_STRUCTURE_ATK, ref property.STRUCTURE_ATK, this.STRUCTURE_ATK);
                ApplyOP(this.OP_MOVE_SPEED, ref property.MOVE_SPEED, this.MOVE_SPEED);
            }
        }

        public void ApplyProperty(ref SkillProperty property)
        {
            // Matching works as in ApplyTraining_Skill, except that case 3 reads SKILL_SUBTYPE
            // from the given property instead of looking the skill up.
            switch (SKILL_SELECT_TYPE.Value)
            {
                case 0:
                    return;
                case 1:
                    {
                        // 선택된 스킬만 특훈 적용
                        if (SKILL_ID.Value != property.SKILL_ID.Value)
                        {
                            return;
                        }
                    }
                    break;
                case 2:
                    {
                        // 같은 타입의 스킬 특훈 적용
                        if (SKILL_ID.Value % 100 / 10 != property.SKILL_ID.Value % 100 / 10)
                        {
                            return;
                        }
                    }
                    break;
                case 3:
                    {
                        if (SKILL_ID.Value != property.SKILL_SUBTYPE.Value)
                        {
                            return;
                        }
                    }
                    break;
            }

            // Reached for a matching skill or an unlisted SKILL_SELECT_TYPE; any field whose
            // operator is 0 keeps its value.
            ApplyOP(this.OP_SKILL_RANGE, ref property.SKILL_RANGE, this.SKILL_RANGE);
            ApplyOP(this.OP_LENGTH, ref property.LENGTH, this.LENGTH);
            ApplyOP(this.OP_DAMAGE, ref property.DAMAGE, this.DAMAGE);
            ApplyOP(this.OP_COOLTIME, ref property.COOLTIME, this.COOLTIME);
            ApplyOP(this.OP_SKILL_PARAM1, ref property.SKILL_PARAM1, this.SKILL_PARAM1);
            ApplyOP(this.OP_SKILL_PARAM2, ref property.SKILL_PARAM2, this.SKILL_PARAM2);
            // The three ability slots are written by index, so abilityList has to hold at least
            // three entries.
            ApplyOP(this.OP_ABIL_ID_1, ref property.abilityList[0], this.ABIL_ID_1);
            ApplyOP(this.OP_ABIL_ID_2, ref property.abilityList[1], this.ABIL_ID_2);
            ApplyOP(this.OP_ABIL_ID_3, ref property.abilityList[2], this.ABIL_ID_3);
        }

        public void ApplyProperty(ref AbilityProperty property)
        {
            // The match is on the ability's group ID, so any ability passed in with that
            // ABIL_GROUP_ID gets changed.
            if (this.ABIL_ID.Value == property.ABIL_GROUP_ID.Value)
            {
                ApplyOP(this.OP_CONDITION_PARAM1, ref property.CONDITION_PARAM1, this.CONDITION_PARAM1);
                ApplyOP(this.OP_CONDITION_PARAM2, ref property.CONDITION_PARAM2, this.CONDITION_PARAM2);
                ApplyOP(this.OP_CONDITION_PARAM3, ref property.CONDITION_PARAM3, this.CONDITION_PARAM3);
                ApplyOP(this.OP_ABIL_DEALY_TIME, ref property.ABIL_DEALY_TIME, this.ABIL_DEALY_TIME);
                ApplyOP(this.OP_ABIL_TIME, ref property.ABIL_TIME, this.ABIL_TIME);
                ApplyOP(this.OP_LEVEL_TIME, ref property.LEVEL_TIME, this.LEVEL_TIME);
                ApplyOP(this.OP_ABIL_TICK, ref property.ABIL_TICK, this.ABIL_TICK);
                ApplyOP(this.OP_ABIL_PARAM1, ref property.ABIL_PARAM1, this.ABIL_PARAM1);
                ApplyOP(this.OP_LEVEL_PARAM1, ref property.LEVEL_PARAM1, this.LEVEL_PARAM1);
                ApplyOP(this.OP_ABIL_PARAM2, ref property.ABIL_PARAM2, this.ABIL_PARAM2);
                ApplyOP(this.OP_LEVEL_PARAM2, ref property.LEVEL_PARAM2, this.LEVEL_PARAM2);
                ApplyOP(this.OP_ABIL_PARAM3, ref property.ABIL_PARAM3, this.ABIL_PARAM3);
                ApplyOP(this.OP_LEVEL_PARAM3, ref property.LEVEL_PARAM3, this.LEVEL_PARAM3);
                ApplyOP(this.OP_ABIL_PARAM4, ref property.ABIL_PARAM4, this.ABIL_PARAM4);
                ApplyOP(this.OP_LEVEL_PARAM4, ref property.LEVEL_PARAM4, this.LEVEL_PARAM4);
                ApplyOP(this.OP_ABIL_PARAM5, ref property.ABIL_PARAM5, this.ABIL_PARAM5);
                ApplyOP(this.OP_LEVEL_PARAM5, ref property.LEVEL_PARAM5, this.LEVEL_PARAM5);

                if (TEXT_DISPLAY_KEY.Length > 0)
                {
                    property.TEXT_DISPLAY_KEY = TEXT_DISPLAY_KEY;
                }
            }
        }

        /// <summary>
        /// Integer form of the operator table. org is read before the write because ops 3 and 5
        /// need the old value. With org 100 and val 2, op 3 gives 300 and op 5 gives -100, while op
        /// 0 or any unlisted op leaves the target unchanged.
        /// </summary>
        private void ApplyOP(int op, ref NmInt orgValue, NmIntImpl opValue)
        {
            int org = orgValue;
            int val = opValue;
            switch (op)
            {
                case 1:
                    {
                        orgValue.Value = org + val;
                    }
                    break;
                case 2:
                    {
                        orgValue.Value = org - val;
                    }
                    break;
                case 3:
                    {
                        orgValue.Value = org + (org * val);
                    }
                    break;
                case 4:
                    {
                        orgValue.Value = val;
                    }
                    break;
                case 5:
                    {
                        orgValue.Value = org - (org * val);
                    }
                    break;
            }
        }

        /// <summary>
        /// Works like the NmInt overload, for targets held as NmIntImpl.
        /// </summary>
        private void ApplyOP(int op, ref NmIntImpl orgValue, NmIntImpl opValue)
        {
            int org = orgValue;
            int val = opValue;
            switch (op)
            {
                case 1:
                    {
                        orgValue.Value = org + val;
                    }
                    break;
                case 2:
                    {
                        orgValue.Value = org - val;
                    }
                    break;
                case 3:
                    {
                        orgValue.Value = org + (org * val);
                    }
                    break;
                case 4:
                    {
                        orgValue.Value = val;
                    }
                    break;
                case 5:
                    {
                        orgValue.Value = org - (org * val);
                    }
                    break;
            }
        }

        /// <summary>
        /// Float form of the operator table. With org 10 and val 0.25, op 1 gives 10.25, op 3 gives
        /// 12.5, op 5 gives 7.5 and op 4 gives 0.25.
        /// </summary>
        private void ApplyOP(int op, ref NmFloatImpl orgValue, NmFloatImpl opValue)
        {
            float org = orgValue;
            float val = opValue;
            switch (op)
            {
                case 1:
                    {
                        orgValue.Value = org + val;
                    }
                    break;
                case 2:
                    {
                        orgValue.Value = org - val;
                    }
                    break;
                case 3:
                    {
                        orgValue.Value = org + (org * val);
                    }
                    break;
                case 4:
                    {
                        orgValue.Value = val;
                    }
                    break;
                case 5:
                    {
                        orgValue.Value = org - (org * val);
                    }
                    break;
            }
        }
    }
}
