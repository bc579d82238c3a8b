using System;

namespace WWWResponse
{
    /// <summary>
    /// Shared season block sent by Login, RefreshInfo, LadderRankingList and RewardLadderRanking.
    /// </summary>
    [Serializable]
    public class LadderRankingSeasonInfo
    {
        public int   type;
        /// <summary>
        /// The cur_ and prev_ pairs let the client still settle the previous season's reward after
        /// the current season has started.
        /// </summary>
        public int   cur_key;            // 이번 시즌
        public long  cur_expire_time;    // 이번 시즌 만료시간
        public int   prev_key;           // 지난 시즌
        public long  prev_expire_time;   // 지난 시즌 종료 시간
        public int   reward_key;           // 보상 key
        /// <summary>
        /// Break period between seasons; the reply does not show its unit.
        /// </summary>
        public long  break_time;         // 휴식기 시간
    }
}
