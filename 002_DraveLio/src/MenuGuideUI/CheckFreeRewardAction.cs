/*
 * Routes the guide to next when the free reward can be claimed, and to fail while time remains,
 * moving through the popup.
 */
using UnityEngine;

namespace MenuGuideUI
{
	public class CheckFreeRewardAction : BaseAction
	{
        [SerializeField]
        Page fail;
		[SerializeField]
		Page next;
        [SerializeField]
        MenuGuidePopup popup;

        public static long CalcFreeRewardLeftTime()
        {
            if(null == MainSystem.user.RewardData)
            {
                return 0;
            }

            return MainSystem.user.RewardData.freeReward.possibleTime - TimeUtil.GetCurrentTimestamp();
        }

        public override Coroutine DoAction()
        {
            if (CalcFreeRewardLeftTime() <= 0)
            {
                popup.MoveToNext(next);
            }
            else
            {
                popup.MoveToNext(fail);
            }

            return null;
        }
    }
}
