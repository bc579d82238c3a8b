/*
 * Party and room data types used by PartyCommand, PartyInfo and RoomCommand. PartyState holds the
 * member ids and a RoomState, whose RoomSeat array gives per-seat ready, host and leader values.
 * PartyPerson turns a stored nick into a display name. Warning CS0649, which reports fields never
 * assigned in code, is turned off for this whole file and restored at its end.
 */
using System;
#pragma warning disable 0649
namespace WWWResponse
{
    [Serializable]
    public class PartyStart
    {
        public long by;
        public long at;
        public int mode;
    }

    [Serializable]
    public class RoomSeat
    {
        public long usn;
        public int deck_id;
        public int ready;
        public int host;
        public int leader;
        public int level;
        public int tier;
        public int foil;
    }

    [Serializable]
    public class RoomStart
    {
        public long battle_key;
        public long at;
        public int mode;
    }

    [Serializable]
    public class RoomState
    {
        public int equal;
        public int level_mode;
        /// <summary>
        /// host here is a long, the same type as RoomSeat.usn, while RoomSeat.host is an int.
        /// </summary>
        public long host;
        public RoomSeat[] seats;
        public RoomStart start;
    }

    [Serializable]
    public class PartyState
    {
        public long party_id;
        public long leader;
        public string kind;
        public string status;
        public int mode;
        /// <summary>
        /// members lists long ids, the same type as leader and PartyPerson.usn.
        /// </summary>
        public long[] members;
        public PartyStart start;
        public RoomState room;
    }

    [Serializable]
    public class PartyInviteInfo
    {
        public long invite_id;
        public long sender;
        public long recipient;
        public string kind;
        public long expires;
        public int mode;
    }

    [Serializable]
    public class PartyPerson
    {
        public long usn;
        public string nick;
        public int online;
        public int busy;

        /// <summary>
        /// Builds the name on every call from nick through WWWHelper.UrlDecode and then
        /// Util.NickName.WithoutGuestWord, the same chain LadderRankingList.Player.Name uses.
        /// </summary>
        public string GetUserName()
        {
            return Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick));
        }
    }
}
#pragma warning restore 0649
