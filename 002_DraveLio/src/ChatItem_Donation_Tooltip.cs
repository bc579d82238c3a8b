/*
 * Moves the tooltip to the given transform and shows the clan's daily donation count as
 * "current/max". It also shows the time left until the reset, which is the reset time minus the
 * current server time.
 */
using UnityEngine;

public class ChatItem_Donation_Tooltip : CommonTooltip
{
    [SerializeField]
    private UILabel dailyValueLabel;
    [SerializeField]
    private UILabel resetTimeLabel;

    public void Open(Transform _transform)
    {
        transform.position = _transform.position;

        dailyValueLabel.text = string.Format("{0}/{1}",
            MainSystem.user.clanData.donationInfo.donation_stack_value, MainSystem.user.clanData.donationInfo.donation_max_stack_value);
        long resetTimeValue = MainSystem.user.clanData.donationInfo.donation_init_time - TimerManager.currServerTime;
        resetTimeLabel.text = TimeUtil.GetTimeText(resetTimeValue);

        Open();
    }
}
