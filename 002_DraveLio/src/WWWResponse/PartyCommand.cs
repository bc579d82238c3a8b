/*
 * Party action result: invite and party ids, a PartyStart that may be null, and a reason.
 */
namespace WWWResponse
{
    public class PartyCommand : Empty
    {
        public long invite_id;
        public long party_id;
        public PartyStart start;
        public string reason;
    }
}
