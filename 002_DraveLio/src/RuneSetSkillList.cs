/// <summary>
/// Table row tying a rune set group and sort position to a skill, keyed as group id * 100 + sort.
/// </summary>
public class RuneSetSkillList : IProperty<int> {
    public NmIntImpl RUNE_SET_GROUP_ID; // rune_set_group_id
    public NmIntImpl RUNE_SET_GROUP_SORT; // rune_set_group_sort
    public NmIntImpl RUNE_SET_SKILL_ID; // rune_set_skill_id
    public int GetKey() { return RUNE_SET_GROUP_ID * 100 + RUNE_SET_GROUP_SORT; }
}
