/*
 * Groups the string-table keys for card decomposition messages; DECOMPOSE_COMPLETE matches the key
 * the popup uses for its toast.
 */
namespace LeaderTraining
{
    public class CardDecomposeStringTable
    {
        public const string SELECTED_CARD_COUNT = "CARD_DECOMPOSE_SELECT";
        public const string REMAIN_DECOMPOSE_CARD_COUNT = "CARD_DECOMPOSE_CAN_COUNT";
        public const string DECOMPOSE_LIMIT = "CARD_DECOMPOSE_LIMIT";
        public const string DECOMPOSE_COMPLETE = "LEADER_TRAINING_MSG_2";
    }
}
