/*
 * Holds one shared-replay chat entry. The constructor records only the replay id and the message
 * type. SetData later fills the sender, decoded nickname and message, play type, tier, timestamp
 * and battle log, and then picks a 1vs1 or 2vs2 prefab from that log. Call SetData before reading
 * log, type or prefabType.
 */
using static Replay;
using WWWResponse;

namespace ClanUI
{
    public class ClanReplayInfo : ClanChatInfo
    {
        public string replay_id { get; private set; }
        public PlayType type { get; private set; }
        public int tier { get; private set; }
        public BattleLog log { get; private set; }

        public ClanReplayInfo(PktSharingReplay _packet)
        {
            replay_id = _packet.replay_id;
            messageType = MessageType.Chat_SharingReplay;
        }

        public void SetData(PktSharingReplay _packet, BattleLog _log)
        {
            usn = _packet.usn;
            nickName = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(_packet.nick));
            type = (PlayType)_packet.type;
            tier = _packet.tier;
            log = _log;
            message = WWWHelper.UrlDecode(_packet.sharingMsg);
            date = _packet.timestamp;

            // log must be non-null here; its Is1vs1 flag alone decides the prefab.
            if (log.Is1vs1)
            {
                prefabType = ChatPrefabType.SharingReplay_1vs1;
            }
            else
            {
                prefabType = ChatPrefabType.SharingReplay_2vs2;
            }
        }
    }
}
