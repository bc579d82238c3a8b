/*
 * Wraps one clan chat record for display and, when it is built, looks up the extra record its
 * message type needs from the user data, so a chat row can read the chat, battle and donation data
 * from one object.
 */
namespace ClanUI
{
    public class ChatDisplayInfo
    {
        public ClanChatInfo info;

        public ClanBattleInfo battle;
        public ClanDonationInfo donation;
        public ChatPrefabType PrefabType { get { return info.prefabType; } }

        public ChatDisplayInfo(ClanChatInfo chat)
        {
            info = chat;
            // All six battle and arcade message types look up the battle by battleKey, and
            // donation messages look up by the requester's usn. Any other type leaves both battle
            // and donation null.
            if (chat.messageType == MessageType.Chat_Battle_1vs1 ||
                chat.messageType == MessageType.Chat_Battle_2vs2 ||
                chat.messageType == MessageType.Chat_Team_Battle ||
                chat.messageType == MessageType.Chat_Arcade_1vs1 ||
                chat.messageType == MessageType.Chat_Arcade_2vs2 ||
                chat.messageType == MessageType.Chat_Arcade_FreeMatch)
            {
                battle = MainSystem.user.GetClanBattleInfo(chat.battleKey);
            }
            if (chat.messageType == MessageType.Chat_Donation)
            {
                donation = MainSystem.user.GetClanDonationInfo(chat.usn);
            }
        }
    }
}
