/*
 * Room action result: a RoomStart that may be null, party id, now, RoomState and reason.
 */
namespace WWWResponse
{
    public class RoomCommand : Empty
    {
        public RoomStart start;
        public long party_id;
        public long now;
        public RoomState room;
        public string reason;
    }
}
