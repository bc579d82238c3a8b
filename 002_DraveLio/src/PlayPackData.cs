
/// <summary>
/// Holds one mission pack slot's state, copied from a login response by SetPackData.
/// </summary>
public class PlayPackData
{
    private NmInt64 openTime = new NmInt64(0);
    private NmInt packAmount = new NmInt(0);

    /// <summary>
    /// 응답받은 슬롯의 인덱스
    /// </summary>
    public NmInt SlotId = new NmInt(0);
    public NmInt Count = new NmInt(0);

    public int MaxCount { get {

            // Looks up the reward list for the current high tier divided by 100 and returns the
            // largest REWARD_ID % 100. Ids 30105 and 30112 give 12, and an empty list gives 0.
            var propertyList = GameBridge.GetPlayPackRewardList(MainSystem.user.CurrentHighTier / 100);

            int result = 0;

            foreach(var property in propertyList)
            {
                result = UnityEngine.Mathf.Max(result, property.REWARD_ID % 100);
            }

            return result;
    }}

    public NmInt RewardCount = new NmInt(0);

    public long OpenTime
    {
        get
        {
            // OpenTime is 0 whenever any packs have accumulated; otherwise the stored open time is
            // returned.
            if (((int)packAmount) > 0)
            {
                return 0;
            }

            return ((long)openTime);
        }
    }

    public void SetPackData(WWWResponse.Login.MissionPack _response)
    {
        this.openTime.Value = _response.open_time;
        this.packAmount.Value = _response.acc_Count;

        this.SlotId.Value = _response.slot_id;
        this.Count.Value = _response.complete_cnt;
        this.RewardCount.Value = _response.play_point;
    }
}
