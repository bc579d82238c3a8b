/*
 * Shows one mission row in the board game UI. SetData stores the mission, its text, the reward
 * amount and a reward callback, and chooses from the mission state which of the gauge, the
 * complete label and the reward button are visible. SetProcess writes the progress text and fills
 * the gauge. Pressing the reward button passes the stored mission to that callback unless
 * isButtonLock is set.
 */
using UnityEngine;

public class BoardGameMissionItem : MonoBehaviour
{
    public delegate void Callback_Reward(DailyMissionInfoData data);

    [SerializeField]
    private UILabel descLabel;
    [SerializeField]
    private UILabel gaugeLabel;
    [SerializeField]
    private UISprite gaugeSprite;
    [SerializeField]
    private GameObject gaugeObject;
    [SerializeField]
    private UISprite missionRewardIcon;
    [SerializeField]
    private UILabel missionRewardCount;
    [SerializeField]
    private UILabel completeLabel;
    [SerializeField]
    private UILabel amountLabel;
    [SerializeField]
    private UIButton getRewardBtn;
    public bool isButtonLock;

    public event BoardGameMissionItem.Callback_Reward delegateGetReward;

    private DailyMissionInfoData missionInfo;

    public void SetData(DailyMissionInfoData data, Mission.MissionState state, BoardGameMissionItem.Callback_Reward callback)
    {
        this.missionInfo = data;
        this.descLabel.text = data.Explain;
        // Assigning replaces any earlier subscriber, so after each SetData only the latest
        // callback is invoked.
        this.delegateGetReward = callback;
        this.amountLabel.text = string.Format("x {0}", data.REWARD_VALUE);
        // The gauge shows for every state except Receive and Complete; Receive shows only the
        // complete label, and Complete shows only the reward button.
        this.gaugeObject.SetActive(state != Mission.MissionState.Receive && state != Mission.MissionState.Complete);
        this.completeLabel.gameObject.SetActive(state == Mission.MissionState.Receive);
        this.getRewardBtn.gameObject.SetActive(state == Mission.MissionState.Complete);
    }

    public void SetProcess(int current, int max)
    {
        this.gaugeLabel.text = string.Format("{0} / {1}", current, max);
        // The zero check avoids dividing by zero. For example, current 3 and max 4 give a fill of
        // 0.75, while current 0 or max 0 give an empty gauge.
        if (current == 0 || max == 0)
        {
            this.gaugeSprite.fillAmount = 0f;
            return;
        }
        this.gaugeSprite.fillAmount = (float)current / (float)max;
    }

    public void SetFuelSpriteIcon()
    {
        Util.SetSpriteName(this.missionRewardIcon, MainSystem.user.GameEvent.BoardGame.RESOURCE_FUEL_ICON);
    }

    public void OnClickGetReward()
    {
        // While isButtonLock is true, clicks do nothing, and a click with no callback set also
        // does nothing.
        if (this.isButtonLock)
        {
            return;
        }
        if (this.delegateGetReward != null)
        {
            this.delegateGetReward(this.missionInfo);
        }
    }
}
