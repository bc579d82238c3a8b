
/*
 * Previous-season ranking result: the full previous season list and my_info as
 * LadderRankingList.Player, inbox counts, per-faction ranking points and tier codes, and
 * season_info.
 */
namespace WWWResponse
{
    public class RewardLadderRanking : Empty
    {
        #region LOAD_PARAM
        public LadderRankingList.Player[] total_prev_season_ranking_list;
        public LadderRankingList.Player my_info;
        public RefreshInfo.InboxCount message_count;
        public int dark_ranking_point;
        public int dark_tier_code;
        public int light_ranking_point;
        public int light_tier_code;
        public LadderRankingSeasonInfo season_info;
        #endregion
    }
}
