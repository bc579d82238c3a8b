/*
 * Holds one equipment row's numeric and text fields, and exposes EQUIP_ID as its key and
 * DISPLAY_ITEM cast to SubType as its subtype. The name is looked up in StringTable on every read.
 * The rune info and skill property come from GameBridge on first access and are then cached.
 */
using UnityEngine;

namespace Equipment
{
    public class Property : IPropertySubType<SubType, int>
    {
        public int EQUIP_ID;
        public int GOODS_TYPE;
        public int DISPLAY_ITEM;
        public int EQUIP_FACTION;
        public int EQUIP_ERA;
        public int EQUIP_VALUE;
        public int EQUIP_GRADE;
        public int EQUIP_SKILL_ID;
        public int REFERENCE_KEY;

        public string EQUIP_RESOURCE_NAME;
        public string EQUIP_TEXT_KEY;

        private RuneInfoProperty _infoPopup;
        private EquipSkillProperty _skillProp;

        public string NAME { get { return StringTable.Get(EQUIP_TEXT_KEY); } }
        /// <summary>
        /// If GameBridge returns null, the field stays null and the lookup repeats on every read.
        /// </summary>
        public RuneInfoProperty InfoPopup { get { if (_infoPopup == null) { _infoPopup = GameBridge.GetRuneInfoProperty(REFERENCE_KEY); } return _infoPopup; } }
        public EquipSkillProperty SkillProp { get { if (_skillProp == null) { _skillProp = GameBridge.GetEquipSkill(EQUIP_SKILL_ID); } return _skillProp; } }

        public int GetKey()
        {
            return EQUIP_ID;
        }

        public SubType GetSubType()
        {
            return (SubType)DISPLAY_ITEM;
        }
    }
}
