/*
 * Keys into the string table for leader training messages, kept as named constants so callers can
 * look up localized text without typing the key. The popup and info item in this namespace pass
 * some of the same key text straight to StringTable.Get, so changing a value here does not change
 * what those classes show.
 */
namespace LeaderTraining
{
    public class LeaderTrainingStringTable
    {
        public const string TRAINING_UNAVAILABLE = "LEADER_TRAINING_CANNOT";

        public const string TRAINING_UNAVAILABLE2 = "LEADER_TRAINING_CANNOT_1";

        public const string NOT_ENOUGH_LT_CORE = "LEADER_TRAINING_MATERIAL_ALERT";

        public const string NOT_ENOUGH_PASS_CARD = "LEADER_TRAINING_MSG_3";

        public const string CONFIRM_TRAINING_ITEM_GOLD = "LEADER_TRAINING_CONFIRM_CREDIT_1";

        public const string PASS_CARD_ALERT_TEXT = "LEADER_TRAINING_CONFIRM_PASS_1";

        public const string PASS_CARD_ALERT_COUNT = "LEADER_TRAINING_CONFIRM_PASS_2";

        public const string PASS_CARD_ALERT_TEXT2 = "LEADER_TRAINING_CONFIRM_PASS_3";

        public const string TRAINING_COMPLETE = "LEADER_TRAINING_MSG_1";

        public const string TRAINING_UNLOCK = "LEADER_TRAINING_MSG_4";

        public const string TRAINING_ADD_DESC = "LEADER_TRAINING_APPLY";

        public const string TRAINING_FOIL_EFFECT = "TRAINING_TITLE_FOIL";

        public const string TRAINING_TITLE = "TRAINING_TITLE";
    }
}
