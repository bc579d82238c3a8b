/// <summary>
/// Data row keyed by SUCCESS_FAIL_CHECK_ID, holding success and fail values and counts, plus the
/// play price type and count.
/// </summary>
public class ArcadeModeSuccessFailCheck : IProperty<int>
{
    public int SUCCESS_FAIL_CHECK_ID;
    public int SUCCESS;
    public int FAIL;
    public int SUCCESS_COUNT;
    public int FAIL_COUNT;
    public int PLAY_PRICE_TYPE;
    public int PLAY_PRICE_COUNT;
    public int GetKey() { return SUCCESS_FAIL_CHECK_ID; }
}
