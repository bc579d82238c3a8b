/*
 * Shows the reward table: the player's current and next reward at the top, and below them one row
 * per entry of GetRankingRewardList. Each row also gets the entry before it so it can show its
 * rank range. Rows are created only when needed and kept in rewardItemList, so later calls reuse
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LadderRankingUI
{
	public class RankingRewardPopup : BasePopup
	{
		[SerializeField] public RankingRewardItem curReward;
		[SerializeField] public RankingRewardItem nextReward;
        [SerializeField] RankingRewardItem prefab;
        [SerializeField] UIGrid grid;
        [SerializeField] UIScrollView scrollView;
        List<RankingRewardItem> rewardItemList = new List<RankingRewardItem>();

        public void UpdateUI(int ranking, float percentage)
        {
            scrollView.panel.depth = parent.Depth + 1;
            curReward.UpdateCurrentRankReward(ranking, percentage);
            nextReward.UpdateNextRankReward(ranking, percentage);
            var rewards = GameBridge.GetRankingRewardList();
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewardItemList.Count <= i)
                {
                    var item = prefab.Instantiate();
                    item.transform.parent = grid.transform;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;
                    rewardItemList.Add(item);
                }
                rewardItemList[i].UpdateUI(rewards[i], (i <= 0) ? null : rewards[i - 1]);
            }

            grid.Reposition();
            var rewardData = GameBridge.GetRankingRewardData(ranking, percentage);
            // The row index is REWARD_ID - 1, or 0 without reward data. Indexes up to 8 leave the
            // list at the top, and higher ones scroll that row's pivot into view, so REWARD_ID 12
            // scrolls to row 11.
            int id = (rewardData == null) ? 0 : rewardData.REWARD_ID - 1;
            if (id <= 8)
            {
                scrollView.SetDragAmount(0f, 0f, false);
            }
            else
            {
                MathUtil.ScrollPosition(scrollView, rewardItemList[id].pivot.transform.position, 40);
            }
        }
    }
}
