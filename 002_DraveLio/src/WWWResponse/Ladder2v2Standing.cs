/*
 * Serializable 2v2 ladder standing for one season, with tier, points, rank and play count kept
 * separately for dark and light, plus reward_info; RefreshInfo carries it as ladder_2v2.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class Ladder2v2Standing
    {
        public int season;
        public int dark_tier_code;
        public int dark_ranking_point;
        public int dark_ranking;
        public int dark_play_count;
        public int light_tier_code;
        public int light_ranking_point;
        public int light_ranking;
        public int light_play_count;
        public RewardInfo[] reward_info;
    }
}
