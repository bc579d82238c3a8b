/*
 * Returns opened rune slots as an array of EraSkill.OpenRuneSlotData entries.
 */
namespace WWWResponse
{

    public class OpenRuneSlotList : Empty
    {
        #region LOAD_PARAM
        public EraSkill.OpenRuneSlotData[] opened_rune_slot_list;
        #endregion LOAD_PARAM
    }
}
