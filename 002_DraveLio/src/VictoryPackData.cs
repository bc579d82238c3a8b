/*
 * Holds one pack mission slot's pack id and open and expire times; construction sets only the
 * slot.
 */
using TORRALOR;

/// <summary>
/// Pack mission 데이타 
/// </summary>
public class VictoryPackData
{
    public NmInt PackId = new NmInt(0);
    public NmInt SlotId = new NmInt(0);
    public NmInt64 OpenTime = new NmInt64(0);
    public NmInt64 ExpireTime = new NmInt64(0);
    public VictoryPackData(int _slotId)
    {
        SlotId.Value = _slotId;
    }
}
