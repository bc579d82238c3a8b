/*
 * Keeps a free pack slot's id, open time and accumulated count from the login response;
 * SetPackData leaves MaxCount unchanged.
 */
using Fenreto;

public class FreePackData
{
    public NmInt SlotId = new NmInt(0);
    public NmInt64 OpenTime = new NmInt64(0L);
    public NmInt MaxCount = new NmInt(0);
    public NmInt PackAmount = new NmInt(0);

    public void SetPackData(WWWResponse.Login.MissionPack _response)
    {
        SlotId.Value = _response.slot_id;
        OpenTime.Value = _response.open_time;
        PackAmount.Value = _response.acc_Count;
    }
}
