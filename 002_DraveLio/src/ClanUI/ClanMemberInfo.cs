
using WWWResponse;

namespace ClanUI
{
    /// <summary>
    /// Client-side view of one clan member. It is filled from a join-accept member record, or, by
    /// the chat constructor, with only user code, nickname and grade.
    /// </summary>
    public class ClanMemberInfo
    {
        /// <summary>
        /// ClanMemberInfo 생성자
        /// </summary>
        public ClanMemberInfo()
        {
        }

        /// <summary>
        /// ClanMemberInfo 생성자
        /// </summary>
        /// <param name="data">WWWResponse.ClanJoinAccept.Member 데이타</param>
        public ClanMemberInfo(WWWResponse.ClanJoinAccept.Member data, int week = 0)
        {
            // week is the current mission year-week; SetData compares it with the member's record
            // to decide whether donations count.
            SetData(data, week);
        }

        /// <summary>
        /// ClanMemberInfo 생성자
        /// </summary>
        /// <param name="data">PktChatRoomUserInfo 데이타</param>
        public ClanMemberInfo(PktChatRoomUserInfo data)
        {
            userCode = data.usn;
            // The chat nickname arrives URL-encoded, so it is decoded before the guest word is
            // stripped.
            nickName = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(data.nick));
            grade = (ClanUI.MemberStatus)data.clanMemberGrade;
        }

        /// <summary>
        /// 클랜코드
        /// </summary>
        public long clanCode;

        /// <summary>
        /// 등급
        /// </summary>
        public ClanUI.MemberStatus grade;

        /// <summary>
        /// 최근 갱신 시간
        /// </summary>
        public long lastUpdateTime;

        /// <summary>
        /// 최근 접속 시간
        /// </summary>
        public long lastAccessTime;

        /// <summary>
        /// 경험치
        /// </summary>
        public long exp;

        public bool IsChatConnected { get { return isConnected; } }

        /// <summary>
        /// 유저코드
        /// </summary>
        public long userCode;

        /// <summary>
        /// 티어코드
        /// </summary>
        public int tierCode;

        /// <summary>
        /// 별명
        /// </summary>
        public string nickName;

        /// <summary>
        /// 랭킹
        /// </summary>
        public int ranking;

        //<summary>
        // 랭킹점수
        //</summary>
        public int rankingPoint;

        /// <summary>
        /// 일주일간 기부한 횟수
        /// </summary>
        public int donationCount;

        /// <summary>
        /// 접속중인지에 대한 여부.
        /// 클랜시스템에서 받아온다.
        /// </summary>
        public bool isConnected;

        /// <summary>
        /// 온라인 상태
        /// true : 게임 중
        /// false : 로비 있음
        /// </summary>
        public bool isGame;

        /// <summary>
        /// Only SetData sets these. A chat-built instance keeps 0, so its ladder sprites come from
        /// tier 0.
        /// </summary>
        private int tier;
        private int tier_grade;

        /// <summary>
        /// The ranking is formatted through StringTable with the "G" format.
        /// </summary>
        public string Ranking { get { return StringTable.GetNumber("G", ranking); } }
        public string Level { get { return string.Format("Lv.{0}", GameBridge.GetCurrentUserLevel(exp)); } }
        public string LadderGrade { get { return StringTable.GetTierGradeSprite(tier, tier_grade); } }
        public string LadderTier { get { return StringTable.GetTierSprite(tier); } }

        public string Status
        {
            get
            {
                switch (grade)
                {
                    case ClanUI.MemberStatus.Leader:
                        return StringTable.Get("CLAN_ALL_MEMBER_LEADER");
                    case ClanUI.MemberStatus.Staff:
                        return StringTable.Get("CLAN_ALL_MEMBER_VICE");
                }

                // Any grade other than Leader or Staff, including an unlisted value, shows as a
                // plain member.
                return StringTable.Get("CLAN_ALL_MEMBER_MEMBER");
            }
        }

        public BattleEnum curGameMode = BattleEnum.Off_None;

        public void SetData(ClanJoinAccept.Member data, int week)
        {
            clanCode = data.clan_no;
            nickName = data.Nick;

            // 주차갱신
            if (week == data.clan_mission_yearweek)
            {
                // 기여도 설정
                donationCount = data.total_donation_stack;
            }
            else
            {
                // A donation stack recorded for another week is stale, so it shows as 0 instead of
                // being carried over.
                donationCount = 0;
            }

            tierCode = data.tier_code;
            grade = (ClanUI.MemberStatus)data.grade;
            lastUpdateTime = data.last_update_time;
            lastAccessTime = data.last_access_time;
            exp = data.exp;
            userCode = data.user_no;

            // tierCode packs tier and grade in base 100. For example, 1203 gives tier 12 and grade
            // 3.
            tier = tierCode / 100;
            tier_grade = tierCode % 100;

            ranking = data.ranking;
            rankingPoint = data.ranking_point;
        }
    }
}
