/*
 * A class-based enum of tutorial step groups. Each value times 100 is the group's default step:
 * Normal (1) gives 100, and UnlockSlot7 (4) gives 400.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class GroupEnum
    {
        public static readonly GroupEnum Normal = new GroupEnum(1);
        public static readonly GroupEnum UnlockSlot7 = new GroupEnum(4);
        public static readonly GroupEnum UnlockSlot8 = new GroupEnum(5);
        public static readonly GroupEnum NicknameChange = new GroupEnum(6);
        public static readonly GroupEnum MenuGuideQuest_1 = new GroupEnum(60101);
        public static readonly GroupEnum MenuGuideQuest_2 = new GroupEnum(60102);
        public static readonly GroupEnum MenuGuideQuest_3 = new GroupEnum(60103);
        public static readonly GroupEnum MenuGuideQuest_4 = new GroupEnum(60104);
        public static readonly GroupEnum MenuGuideQuest_5 = new GroupEnum(60105);
        public static readonly GroupEnum MenuGuideQuest_6 = new GroupEnum(60106);
        public static readonly GroupEnum MenuGuideQuest_7 = new GroupEnum(60107);
        public static readonly GroupEnum MenuGuideQuest_8 = new GroupEnum(60108);
        public static readonly GroupEnum MenuGuideQuest_END = new GroupEnum(60199);

        /// <summary>
        /// Group id: the step table keys on it, and a step id divided by 100 gives it back.
        /// </summary>
        private int value;
        public GroupEnum(int _value)
        {
            this.value = _value;
        }

        /// <summary>
        /// Lets a group serve directly as a stepTable key or in arithmetic. Converting a null
        /// group, which GetGroup1 and GetGroup2 can return, throws NullReferenceException.
        /// </summary>
        public static implicit operator int(GroupEnum _a)
        {
            return _a.value;
        }
    }
}
