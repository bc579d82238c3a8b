/*
 * Shows the ladder result popup for the previous season. Show asks the server for the ranking
 * reward. On success it copies the returned points and tiers into the user, updates inbox news,
 * looks up and logs the matching reward, then creates the popup and calls UpdateUI. UpdateUI fills
 * the ranked player rows, the reward amounts and icons, the player's own rank line and the season
 * result grade. Already-rewarded and season-break responses show an OK alert instead.
 */
using UnityEngine;

namespace LadderRankingUI
{
    public class ResultPopup : BasePopup
    {
        [SerializeField] private UILabel rankingLabel;
        [SerializeField] private UILabel[] rewardAmounts;
        [SerializeField] private UISprite[] rewardIcons;
        [SerializeField] private GameObject enableRewardToggle;
        [SerializeField] private GameObject disableRewardToggle;
        [SerializeField] private ResultPlayerItem[] listPlayerList;
        [SerializeField] private UILabel resultAreaLabel;
        /// <summary>
        /// Response and matched reward from the last UpdateUI call; reward is null when no reward
        /// row matched the player's rank.
        /// </summary>
        private WWWResponse.RewardLadderRanking data;
        private RankingRewardData reward;

        public void UpdateUI(WWWResponse.RewardLadderRanking _data, RankingRewardData _reward)
        {
            data = _data;
            reward = _reward;

            //전 시즌 랭킹
            UpdateRankerList(data.total_prev_season_ranking_list);

            // Exactly one of the two toggles is visible, depending on whether a reward matched.
            enableRewardToggle.SetActive(reward != null);
            disableRewardToggle.SetActive(reward == null);

            //초기화
            for (int i = 0; i < rewardAmounts.Length; i++)
            {
                // Every amount starts as "-", so slots the reward list does not reach keep the
                // placeholder.
                rewardAmounts[i].text = "-";
            }

            // Default icons are set first; the reward loop below overwrites them by index when a
            // reward exists.
            rewardIcons[0].spriteName = "Price_Type_1";
            rewardIcons[1].spriteName = "Price_Type_4";
            // Stays 0 when there is no reward, which falls to the default case and shows "-".
            int rewardRankingType = 0;
            //보상
            if (reward != null)
            {
                for (int i = 0; i < reward.ITEM_COUNT_LIST.Length; i++)
                {
                    rewardAmounts[i].text = reward.ITEM_COUNT_LIST[i].ToString();
                }

                for (int i = 0; i < reward.ITEM_TYPE_LIST.Length; i++)
                {
                    rewardIcons[i].spriteName = reward.GetRewardIconName(i);
                }

                rewardRankingType = reward.RANK_TYPE;
            }

            //내 등수
            switch (rewardRankingType)
            {
                case 1://등수
                    rankingLabel.text = $"{data.my_info.rank}";
                    break;
                case 2://백분율
                    // Percentage-type rewards show rank and percentage together, e.g. rank 12 with
                    // readable percentage 3.5 gives "12 (3.5%)".
                    rankingLabel.text = $"{data.my_info.rank} ({data.my_info.GetReadablePercentage()}%)";
                    break;

                default://보상 없음
                    rankingLabel.text = "-";
                    break;
            }
            
            // Tier codes carry the main tier in the hundreds, and the higher of the two is used.
            // For example, dark 305 and light 412 give max(3, 4) = 4, so the key is
            // TIER_SEASON_RESULT_GRADE_4.
            int alwaysMainTier = Mathf.Max(_data.dark_tier_code / 100, _data.light_tier_code / 100);
            resultAreaLabel.text = StringTable.Get($"TIER_SEASON_RESULT_GRADE_{alwaysMainTier}");
        }


        /// <summary>
        /// Buckets players by rank: rank r goes to slot r - 1, and ranks outside
        /// 1..listPlayerList.Length are dropped. Players sharing a rank share one list. Slots with
        /// nobody stay null and are still passed to their row. A null list returns before any row
        /// is touched.
        /// </summary>
        private void UpdateRankerList(WWWResponse.LadderRankingList.Player[] rankerList)
        {
            if (rankerList == null) return;
            //배열 구조로 만든 후
            var array = new System.Collections.Generic.List<WWWResponse.LadderRankingList.Player>[listPlayerList.Length];
            for (int i = 0; i < rankerList.Length; i++)
            {
                var data = rankerList[i];
                int idx = data.rank - 1;
                if (idx >= 0 && idx < array.Length)
                {
                    if (array[idx] == null) array[idx] = new System.Collections.Generic.List<WWWResponse.LadderRankingList.Player>();
                    array[idx].Add(data);
                }
            }

            //순위별로 등록
            for (int i = 0; i < array.Length; i++)
            {
                // Each row receives its slot index and that rank's list, which may be null.
                listPlayerList[i].UpdateUI(i, array[i]);
            }
        }

        /// <summary>
        /// The callback returns true for the three handled outcomes and false for any other
        /// response.
        /// </summary>
        public static void Show()
        {
            WWWHelper.RewardLadderRanking((_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    // Points and tiers from the response are stored on the user before the popup
                    // is built.
                    MainSystem.user.DarkRankingPoint = _response.dark_ranking_point;
                    MainSystem.user.LightRankingPoint = _response.light_ranking_point;
                    MainSystem.user.DarkTier = _response.dark_tier_code;
                    MainSystem.user.LightTier = _response.light_tier_code;
                    MainSystem.alarm.CheckInboxNews(_response.message_count.new_message_count, _response.message_count.old_message_count);

                    // The reward is matched from the player's rank and percentage; when none
                    // matches, the log records reward id 0.
                    var reward = GameBridge.GetRankingRewardData(_response.my_info.rank, _response.my_info.percentage);
                    NMLogSender.LadderReward(_response.my_info.rank, _response.my_info.percentage, reward != null ? reward.REWARD_ID : 0);
                    ResultPopup popup = MainSystem.ui.main.Popup.CreatePopup<ResultPopup>();
                    popup.UpdateUI(_response, reward);
                }
                else if (WWWError.IsError(_response, WWWError.AlreadyReward))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "RECORD_MSG_COMPLETE");
                }
                else if (WWWError.IsError(_response, WWWError.SeasonBreakTime))
				{
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TIER_LAST_SEASON_CALCULATE_DESC");
                }
                else return false;

                return true;
            });
        }
    }
}
