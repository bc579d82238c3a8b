/*
 * Inbox page. message_list holds Message entries, each with an item attachment (type, value,
 * count), an expire_time and a free-form parameter string. A now timestamp comes in the same
 * payload, beside two message counts and the is_exist_wealth int.
 */
using System;

namespace WWWResponse
{

    public class GetMessageList : Empty
    {
        #region LOAD_PARAM
        [Serializable]
        public struct Message
        {
            public long   message_no;
            public int    category;
            public int    type;
            public int    item_type;
            public int    item_value;
            public int    item_count;
            public long   expire_time;
            public string parameter;
        }

        public long    now;
        public Message[] message_list;
        public int total_message_count;
        public int     message_count;
        public int     is_exist_wealth;
        #endregion LOAD_PARAM
    }
}
