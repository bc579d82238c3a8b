using System;
using System.Collections.Generic;

namespace WWWResponse
{

    /// <summary>
    /// Active pick-winner events.
    /// </summary>
    [Serializable]
    public class PickWinnerList : Empty
    {
        /// <summary>
        /// Minimal card reward used as a pick-winner prize.
        /// </summary>
        [Serializable]
        public class Reward : IRewardCard
        {
            public int card_id;
            public int card_count;
            
            public int RewardCardId { get { return card_id; } }
            public int RewardCount { get { return card_count; } }
            /// <summary>
            /// Always 0, because this reward type has no foil.
            /// </summary>
            public int RewardFoilId{ get { return 0; } }

            /// <summary>
            /// The foilId argument is not stored, so it has no effect; only the card and the count
            /// are kept.
            /// </summary>
            public void Set(int cardId, int count, int foilId)
            {
                card_id = cardId;
                card_count = count;
            }
        }

        [Serializable]
        public struct Event
        {
            public int event_id;  // 이벤트 id
            public int event_key; // 관리용 key
            public long expire_time; //  시간
            /// <summary>
            /// long, although other tier ids in these replies are int.
            /// </summary>
            public long pick_tier_id; // pick_tier_id
            /// <summary>
            /// A side is assigned to the player here, so the player does not have to choose one.
            /// </summary>
            public int pick_faction;        /// <summary> 자동 배정될 진영 </summary>
            /// <summary>
            /// One list covers both sides because the prizes are identical.
            /// </summary>
            public Reward[] reward_list;    /// <summary> 다크, 라이트 모두 동일 한 리워드 </summary>
            /// <summary>
            /// Until this time the client keeps the reward prompt open.
            /// </summary>
            public long reward_expire_time; // 어느 시점에 클라이언트에서 보상받기 여부 팝업을 닫을 수 있는지 체크하는 시간
            /// <summary>
            /// Per-side counts, used to show how the players split between the sides.
            /// </summary>
            public int dark_pick_count;
            public int light_pick_count;
            public BattleLog tv_arena; // 직전에 뽑기에 참여한 User의 배틀로그를 노출하기 위해
        }

        #region LOAD_PARAM
        /// <summary>
        /// A List, not an array, unlike most other replies.
        /// </summary>
        public List<Event> event_list;
        #endregion
    }
}
