/*
 * Draws one reward row: the icons and amounts of a ranking reward, plus either the rank range or
 * percentage it covers, or the player's current or next reward. Current and next rewards are shown
 * only when the user's dark plus light play count reaches RANKING_REQUIRE_GAME; otherwise the row
 * shows a default icon or a hint text.
 */
using UnityEngine;

namespace LadderRankingUI
{
    public class RankingRewardItem : MonoBehaviour
    {
        [SerializeField] UISprite topRankerSprite;
        [SerializeField] UILabel rankingLabel;
        [SerializeField] UILabel ranking2Label;
        [SerializeField] UISprite[] rewardIcons;
        [SerializeField] UILabel[] rewardAmounts;
        public Transform pivot;

        public void UpdateReward(RankingRewardData _reward)
        {
            // Amounts reset to dashes first so slots beyond the reward's item count stay blank; a
            // null reward only sets the first icon to its default.
            for (int i = 0; i < rewardAmounts.Length; i++)
                rewardAmounts[i].text = "-";

            if (_reward == null)
            {
                rewardIcons[0].spriteName = "Price_Type_1";
                return;
            }

            // Writes by index, so rewardAmounts and rewardIcons need at least as many entries as
            // the reward's count and type lists.
            for (int i = 0; i < _reward.ITEM_COUNT_LIST.Length; i++)
                rewardAmounts[i].text = StringTable.GetNumber("N0", _reward.ITEM_COUNT_LIST[i]);

            for (int i = 0; i < _reward.ITEM_TYPE_LIST.Length; i++)
                rewardIcons[i].spriteName = _reward.GetRewardIconName(i);
        }

        public void UpdateCurrentRankReward(int ranking, float percentage)
        {
            int lightPlayCount = MainSystem.user.LightPlayCount;
            int darkPlayCount = MainSystem.user.DarkPlayCount;
            int request = (int)GameBridge.Setting.RANKING_REQUIRE_GAME;

            rankingLabel.text = StringTable.Get("TIER_RANK_REWARD");

            if ((darkPlayCount + lightPlayCount) >= request)
            {
                var rewardData = GameBridge.GetRankingRewardData(ranking, percentage);
                UpdateReward(rewardData);
            }
            else
            {
                UpdateReward(null);
            }
        }

        public void UpdateNextRankReward(int ranking, float percentage)
        {
            int lightPlayCount = MainSystem.user.LightPlayCount;
            int darkPlayCount = MainSystem.user.DarkPlayCount;
            int request = (int)GameBridge.Setting.RANKING_REQUIRE_GAME;

            rankingLabel.text = string.Empty;
            ranking2Label.text = string.Empty;
            if ((darkPlayCount + lightPlayCount) >= request)
            {
                // The next reward is the one with the ID one lower, so ID 5 leads to 4. When that
                // would drop below 1, a hint text replaces it and the icons and amounts are
                // hidden; nothing in this class shows them again.
                int rewardID = GameBridge.GetRankingRewardID(ranking, percentage);
                rewardID -= 1;

                if (rewardID >= 1)
                {
                    var rewardData = GameBridge.GetRankingRewardData(rewardID);
                    UpdateReward(rewardData);

                    rankingLabel.text = StringTable.Get("TIER_RANK_REWARD_NEXT_1");
                }
                else
                {
                    ranking2Label.text = StringTable.Get("TIER_RANK_REWARD_NEXT_2");
                    for (int i = 0; i < rewardIcons.Length; i++)
                        rewardIcons[i].gameObject.SetActive(false);
                    for (int i = 0; i < rewardAmounts.Length; i++)
                        rewardAmounts[i].gameObject.SetActive(false);
                }
            }
            else
            {
                ranking2Label.text = StringTable.Get("TIER_RANK_REWARD_NEXT_3");
                for (int i = 0; i < rewardIcons.Length; i++)
                    rewardIcons[i].gameObject.SetActive(false);
                for (int i = 0; i < rewardAmounts.Length; i++)
                    rewardAmounts[i].gameObject.SetActive(false);
            }
        }

        public void UpdateUI(RankingRewardData current, RankingRewardData prev)
        {
            UpdateReward(current);

            topRankerSprite.gameObject.SetActive(false);
            rankingLabel.text = string.Empty;

            // With RANK_TYPE 1, ranks 1 to 3 show a number sprite and others a range from the
            // previous row's RANK plus one, so 10 then 50 reads 11 - 50. Any other type shows RANK
            // as a percentage.
            if (current.RANK_TYPE == 1)
            {
                if (current.RANK <= 3)
                {
                    topRankerSprite.spriteName = string.Format("Number_{0}", current.RANK);
                    topRankerSprite.gameObject.SetActive(true);
                }
                else
                {
                    rankingLabel.text = string.Format("{0} - {1}", prev.RANK + 1, current.RANK);
                }
            }
            else
            {
                rankingLabel.text = string.Format(StringTable.Get("TIER_REWARD_PERCENT"), string.Format("{0}%", current.RANK));
            }
        }
    }
}
