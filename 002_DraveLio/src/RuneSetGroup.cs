/// <summary>
/// Holds one rune set group table row, keyed by its group id, with nine slot values in which zero
/// marks an unused slot. Every helper reads the same nine fields. RequireCount counts the used
/// slots and RequireGrade takes the highest used value. The three RequireGrade_ text methods list
/// slots 1–3, 4–6 and 7–9 as comma-separated text, and RequireGradeSlot reads one slot by
/// zero-based index. None of them change state, so they can be called in any order.
/// </summary>
public class RuneSetGroup : IProperty<int> {
    public NmIntImpl RUNE_SET_GROUP_ID; // rune_set_group_id
    public NmIntImpl EQUIP_FACTION; // equip_faction
    public NmIntImpl EQUIP_ERA; // equip_era
    public NmIntImpl RUNE_SLOT_INDEX_1; // rune_slot_index_1
    public NmIntImpl RUNE_SLOT_INDEX_2; // rune_slot_index_2
    public NmIntImpl RUNE_SLOT_INDEX_3; // rune_slot_index_3
    public NmIntImpl RUNE_SLOT_INDEX_4; // rune_slot_index_4
    public NmIntImpl RUNE_SLOT_INDEX_5; // rune_slot_index_5
    public NmIntImpl RUNE_SLOT_INDEX_6; // rune_slot_index_6
    public NmIntImpl RUNE_SLOT_INDEX_7; // rune_slot_index_7
    public NmIntImpl RUNE_SLOT_INDEX_8; // rune_slot_index_8
    public NmIntImpl RUNE_SLOT_INDEX_9; // rune_slot_index_9
    public NmIntImpl RUNE_SET_SKILL_ID; // rune_set_skill_id

    public string RUNE_SET_TEXT_KEY;    // rune_set_text_key

    /// <summary>
    /// Rows are looked up by the group id alone, converted from NmIntImpl to int.
    /// </summary>
    public int GetKey() { return RUNE_SET_GROUP_ID; }

    /// <summary>
    /// Counts the slots whose value is not zero, so the result lies between 0 and 9; for slots 2,
    /// 2, 0, 3 with the rest zero the result is 3.
    /// </summary>
    public int RequireCount() {
        int _result = 0;
        if ((int) RUNE_SLOT_INDEX_1 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_2 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_3 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_4 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_5 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_6 != 0)
            _result++;
        if ((int) RUNE_SLOT_INDEX_7 != 0)
            _result++;
        if ((int)RUNE_SLOT_INDEX_8 != 0)
            _result++;
        if ((int)RUNE_SLOT_INDEX_9 != 0)
            _result++;
        return _result;
    }
    /// <summary>
    /// Returns the largest value among the non-zero slots, starting from 0, so an all-zero row
    /// gives 0 and a negative value never wins; for slots 2, 4, 0, 3 the result is 4.
    /// </summary>
    public int RequireGrade() {
        int _result = 0;
        if((int)RUNE_SLOT_INDEX_1 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_1.Value);
        if ((int) RUNE_SLOT_INDEX_2 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_2.Value);
        if ((int) RUNE_SLOT_INDEX_3 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_3.Value);
        if ((int) RUNE_SLOT_INDEX_4 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_4.Value);
        if ((int) RUNE_SLOT_INDEX_5 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_5.Value);
        if ((int) RUNE_SLOT_INDEX_6 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_6.Value);
        if ((int) RUNE_SLOT_INDEX_7 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_7.Value);
        if ((int)RUNE_SLOT_INDEX_8 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_8.Value);
        if ((int)RUNE_SLOT_INDEX_9 != 0)
            _result = UnityEngine.Mathf.Max(_result, RUNE_SLOT_INDEX_9.Value);
        return _result;
    }

    /// <summary>
    /// Joins the non-zero values of slots 1 to 3, putting ", " before each later slot; for 3, 4, 5
    /// the text is "3, 4, 5", and with all three zero it is empty.
    /// </summary>
    public string RequireGrade_Attack() {
        string _result = string.Empty;
        if ((int) RUNE_SLOT_INDEX_1 != 0)
            _result += RUNE_SLOT_INDEX_1?.ToString();
        if ((int) RUNE_SLOT_INDEX_2 != 0)
            _result += ", " + RUNE_SLOT_INDEX_2;
        if ((int)RUNE_SLOT_INDEX_3 != 0)
            _result += ", " + RUNE_SLOT_INDEX_3;
        return _result;
    }

    /// <summary>
    /// Same text rule as RequireGrade_Attack, applied to slots 4 to 6.
    /// </summary>
    public string RequireGrade_Defence() {
        string _result = string.Empty;
        if ((int) RUNE_SLOT_INDEX_4 != 0)
            _result += RUNE_SLOT_INDEX_4?.ToString();
        if ((int) RUNE_SLOT_INDEX_5 != 0)
            _result += ", " + RUNE_SLOT_INDEX_5;
        if ((int)RUNE_SLOT_INDEX_6 != 0)
            _result += ", " + RUNE_SLOT_INDEX_6;
        return _result;
    }

    /// <summary>
    /// Same text rule, applied to slots 7 to 9.
    /// </summary>
    public string RequireGrade_Support() {
        string _result = string.Empty;
        if ((int) RUNE_SLOT_INDEX_7 != 0)
            _result += RUNE_SLOT_INDEX_7?.ToString();
        if ((int) RUNE_SLOT_INDEX_8 != 0)
            _result += ", " + RUNE_SLOT_INDEX_8;
        if ((int)RUNE_SLOT_INDEX_9 != 0)
            _result += ", " + RUNE_SLOT_INDEX_9;
        return _result;
    }

    /// <summary>
    /// Maps a zero-based index onto slots 1 to 9, so index 0 reads slot 1 and index 8 reads slot 9.
    /// </summary>
    public int RequireGradeSlot(int _index) {
        switch (_index) {
            case 0 : return RUNE_SLOT_INDEX_1;
            case 1 : return RUNE_SLOT_INDEX_2;
            case 2 : return RUNE_SLOT_INDEX_3;
            case 3: return RUNE_SLOT_INDEX_4;
            case 4: return RUNE_SLOT_INDEX_5;
            case 5: return RUNE_SLOT_INDEX_6;
            case 6: return RUNE_SLOT_INDEX_7;
            case 7: return RUNE_SLOT_INDEX_8;
            case 8: return RUNE_SLOT_INDEX_9;
        }
        // Any other index is logged as an error and answered with int.MaxValue instead of
        // throwing, so callers must handle that value.
        UnityEngine.Debug.LogError("_index 값이 잘못됬습니다. ::RequireGradeSlot(_index)");
        return int.MaxValue;
    }
}
