using System;

namespace WWWResponse
{
    /// <summary>
    /// Mission progress snapshot with the daily lists and their end times.
    /// </summary>
    public class MissionState : Empty
    {
        /// <summary>
        /// Derives from Empty only to share its base; it is also used as an array element.
        /// </summary>
        [Serializable]
        public class State : Empty
        {
            public State()
            { }
            
            /// <summary>
            ////  임무 번호
            /// </summary>
            public int mission_id;
            /// <summary>
            /// 완료 공헌도
            /// </summary>
            public int mission_proceed;
        }

        #region LOAD_PARAM
        /// <summary>
        /// The reply key is capitalised (Missions), unlike most replies.
        /// </summary>
        public State[] Missions;
        /// <summary>
        ///  기본 미션 일간 지역, 확장시 스케줄 시간 변경 필요
        /// </summary>
        public State[] Daily;
        /// <summary>
        /// 개인 게시판 미션 일간 지역, 확장시 스케줄 시간 변경 필요
        /// </summary>
        public State[] BoardDaily;

        /// <summary>
        ///  기본, 개인 게시판 미션 동일. 이전 기획 잘못된 부분을 대응이슈 하느라 시간 처리가 달라짐.
        ///  새로들어오는 시간과 매치하기 위해 초 단위로 받는게 좋을듯. 내부단에서 시간으로 변환.
        /// </summary>
        public long   DailyMissionEndTime;
        /// <summary>
        ///  개인 게시판 일간 리셋 시간
        /// </summary>
        public long   BoardDailyMissionEndTime;

        #endregion
    }
}
