/*
 * Popup whose description is the guide text filled with the reward board's maximum count.
 */
using UnityEngine;

public class VictoryRewardDescPopup : BasePopup
{
    [SerializeField] public UILabel descLabel;

    public override void Start()
    {
        base.Start();

        descLabel.text = string.Format(StringTable.Get("REWARD_BOARD_GUIDE"), GameBridge.GetRewardConfig().REWARD_BOARD_COUNT_MAX);
    }
}
