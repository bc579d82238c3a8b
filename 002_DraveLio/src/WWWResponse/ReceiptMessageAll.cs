/*
 * Reward payload with last_message_no and three message count ints.
 */
namespace WWWResponse
{
    public class ReceiptMessageAll : Reward
    {
        #region LOAD_PARAM
        public long last_message_no;
        public int receipt_message_count;
        public int message_count;
        public int new_message_count;
        #endregion LOAD_PARAM
    }
}
