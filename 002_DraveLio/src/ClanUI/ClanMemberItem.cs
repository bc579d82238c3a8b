/*
 * Fills one clan member row of a scroll list from a ClanMemberInfo. Name, level, status and the
 * ladder sprites are always set, and exactly one extra label is shown, picked by the OrderType the
 * list is sorted by. The row keeps the info it was given, so other code can read which member it
 * shows.
 */
using WWWResponse;

namespace ClanUI
{
    public class ClanMemberItem : UICustomScrollItem
    {
        public UILabel level;
        public UILabel nickName;
        public UILabel status;
        public TopRankingUI topRanking;
        public UISprite ladderGrade;
        public UISprite ladderTier;

        /// <summary>
        /// 클랜멤버 정보
        /// </summary>
        public ClanMemberInfo info;

        public UILabel lastAccessTime;
        public UILabel donationCount;
        public UILabel rankingPoint;
        public UILabel missionContribution;

        public UnityEngine.GameObject myToggle;

        /// <summary>
        /// UI 업데이트
        /// </summary>
        /// <param name="data">정보</param>
        /// <param name="type">UI 타입</param>
        public void UpdateUI(ClanMemberInfo data, OrderType type)
        {
            info = data;

            nickName.text = info.nickName;
            level.text = info.Level;
            status.text = info.Status;

            // All four optional labels are hidden first, so only the one matching type is left on,
            // whatever an earlier call turned on.
            rankingPoint.gameObject.SetActive(false);
            lastAccessTime.gameObject.SetActive(false);
            donationCount.gameObject.SetActive(false);
            missionContribution.gameObject.SetActive(false);

            // 자신여부 On
            myToggle.SetActive(info.userCode == MainSystem.user.Usn);
            // A type outside these four cases leaves every optional label hidden.
            switch (type)
            {
                case OrderType.Tier:
                    rankingPoint.gameObject.SetActive(true);
                    rankingPoint.text = info.rankingPoint.ToString();
                    break;
                case OrderType.Grade:
                    lastAccessTime.gameObject.SetActive(true);

                    // 장기 미접속시
                    if (info.lastAccessTime <= 0)
                    {
                        // A last access time of zero or less shows the long-term absence text
                        // instead of an elapsed time.
                        lastAccessTime.text = StringTable.Get("CLAN_MEMBERLIST_LONGTERM");
                    }
                    else
                    {
                        // The elapsed time is the current server time minus the stored last access
                        // time, so a member whose last access was 3600 units ago shows the text
                        // GetTimeText gives for 3600.
                        lastAccessTime.text = TimeUtil.GetTimeText(TimerManager.currServerTime - info.lastAccessTime);
                    }
                    break;
                case OrderType.Donation:
                    donationCount.gameObject.SetActive(true);
                    donationCount.text = info.donationCount.ToString();
                    break;
                case OrderType.Mission:
                    missionContribution.gameObject.SetActive(true);
                    {
                        // This local name hides the missionContribution field, which is why the
                        // label is reached through this; a member with no contribution record
                        // shows 0.
                        var missionContribution = MainSystem.user.GetContribution(info.userCode);
                        var contribution = (missionContribution != null) ? missionContribution.curContribution : 0;

                        this.missionContribution.text = contribution.ToString();
                    }
                    break;
            }

            // topRanking may be left unassigned on a row, so it is only updated when present.
            if (topRanking != null)
            {
                topRanking.UpdateUI(info.ranking);
            }

            ladderGrade.spriteName = data.LadderGrade;
            ladderTier.spriteName = data.LadderTier;
        }
    }
}
