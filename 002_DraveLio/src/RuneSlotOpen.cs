/// <summary>
/// Table row with the card requirements for opening one rune slot, keyed as era * 100 + slot id, so
/// era 3 slot 5 is 305.
/// </summary>
public class RuneSlotOpen : IProperty<int> {
    public NmIntImpl RUNE_SLOT_ID; // rune_slot_id
    public NmIntImpl RUNE_SLOT_ERA; // rune_slot_era
    public NmIntImpl RUNE_SLOT_GROUP; // rune_slot_group
    public NmIntImpl NEED_CARD_GRADE; // need_card_grade
    public NmIntImpl NEED_CARD_LEVEL; // need_card_level
    public NmIntImpl NEED_CARD_AMOUNT; // need_card_amount

    public int GetKey() { return RUNE_SLOT_ERA * 100 + RUNE_SLOT_ID; }
}
