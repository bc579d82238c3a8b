/*
 * Party snapshot: current PartyState, pending invites, people entries, a now timestamp and a
 * friend request count.
 */
namespace WWWResponse
{
    public class PartyInfo : Empty
    {
        public int friend_request_count;
        public PartyState party;
        public PartyInviteInfo[] invites;
        public PartyPerson[] people;
        public long now;
        public string reason;
    }
}
