/*
 * Room descriptor; the constructor creates an empty ByteArray for room_data so that it starts
 * non-null.
 */
using Nettention.Proud;

public class PktRoomInfo
{
    public uint room_number;
    public string password;
    public long owner_uid;
    public int stage_id;
    public short stage_lv;
    public ByteArray room_data;
    public ulong start_ms;
    public int max_member;

    public PktRoomInfo()
    {
        room_data = new ByteArray();
    }
}
