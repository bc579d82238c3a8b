/*
 * One row of the member management popup. UpdateUI first decides which action buttons the local
 * user may use, based on MainSystem.user.ClanGrade. It then fills name, level, ladder sprites and
 * status, shows the one info group that matches the sort order, and lights the effect for the
 * member's grade. The ClanMemberPopup handlers read info back from this row when a button is
 * pressed.
 */
using UnityEngine;
using WWWResponse;

namespace ClanUI
{
    public class ClanMemberPopupItem : UICustomScrollItem
    {
        public UILabel level;
        public UILabel nickName;
        public UILabel status;

        public UISprite ladderGrade;
        public UISprite ladderTier;

        public GameObject donation;
        public UILabel donationCount;

        public GameObject mission;
        public UILabel missionCount;

        public GameObject flow;
        public UILabel flowTime;

        public GameObject rank;
        public UILabel rankPoint;

        public UITable table;

        /// <summary>
        /// Set on each UpdateUI call; ClanMemberPopup's grade and kick handlers read the target
        /// member from here.
        /// </summary>
        public ClanMemberInfo info;


		public GameObject KickBtnBtn;
        public GameObject GradeButton;

        /// <summary>
        /// Indexed by the member's grade value, so it needs one entry for each grade value that can
        /// reach UpdateUI.
        /// </summary>
        public GameObject[] CurrentGraidEffects;


        /// <summary>
        /// UI 업데이트
        /// </summary>
        /// <param name="data">요청 클래스 객체</param>
        /// <param name="Order"> UI 변경 인수</param>
        public void UpdateUI(ClanMemberInfo data, OrderType Order)
        {
            KickBtnBtn.SetActive(true);
            GradeButton.SetActive(true);

            // With ClanGrade 0 both buttons show on every row except members of Leader grade and
            // the user's own row.
            if (MainSystem.user.ClanGrade == 0)
            {
                if ((data.grade == MemberStatus.Leader)
                    || (data.userCode == MainSystem.user.Usn))
                {
                    KickBtnBtn.SetActive(false);
                    GradeButton.SetActive(false);
                }
            }
            else if(MainSystem.user.ClanGrade == 1)
            {
                // With ClanGrade 1 the grade button is always hidden, and the kick button shows
                // only on rows that are neither Leader, Staff nor the user's own.
                GradeButton.SetActive(false);

                if ((data.grade == MemberStatus.Leader)
                    || (data.grade == MemberStatus.Staff)
                    || (data.userCode == MainSystem.user.Usn))
                {
                    KickBtnBtn.SetActive(false);
                }
            }
            else
            {
                // Any other ClanGrade gets no action buttons.
                KickBtnBtn.SetActive(false);
                GradeButton.SetActive(false);
            }

            // info is set before SetLabel because SetLabel reads it.
            info = data;

            nickName.text = info.nickName;
            level.text = info.Level;
            ladderGrade.spriteName = data.LadderGrade;
            ladderTier.spriteName = data.LadderTier;
            status.text = info.Status;

            SetLabel(Order);

            // All effects are switched off, then the one for this grade is switched on; for
            // example, grade value 1 leaves only CurrentGraidEffects[1] active.
            for (int i = 0; i < CurrentGraidEffects.Length; i++)
            {
                CurrentGraidEffects[i].SetActive(false);
            }
            CurrentGraidEffects[(int)data.grade].SetActive(true);
        }

        /// <summary>
        /// 변경 인수에 따라 UI 세팅을 변경합니다.
        /// </summary>
        /// <param name="Order">세팅 인수</param>
        public void SetLabel(OrderType Order)
        {
            // Each group is hidden first so only the one matching Order remains; an Order outside
            // the four cases leaves all of them hidden.
            flow.SetActive(false);
            mission.SetActive(false);
            donation.SetActive(false);
            rank.SetActive(false);

            switch (Order)
            {
                case OrderType.Tier:
                    rank.SetActive(true);
                    rankPoint.text = info.rankingPoint.ToString();
                    break;
                case OrderType.Grade:
                    flow.SetActive(true);

                    // 장기 미접속 여부
                    if (info.lastAccessTime <= 0)
                    {
                        // A last access time of zero or less shows the long-term absence text.
                        flowTime.text = StringTable.Get("CLAN_MEMBERLIST_LONGTERM");
                    }
                    else
                    {
                        flowTime.text = TimeUtil.GetTimeText(TimerManager.currServerTime - info.lastAccessTime);
                    }
                    break;
                case OrderType.Donation:
                    donation.SetActive(true);
                    donationCount.text = info.donationCount.ToString();
                    break;
                case OrderType.Mission:
                    mission.SetActive(true);
                    {
                        // A member with no contribution record shows 0.
                        var missionContribution = MainSystem.user.GetContribution(info.userCode);
                        var count = (missionContribution != null) ? missionContribution.curContribution : 0;

                        missionCount.text = count.ToString();
                    }
                    break;
            }

            // The table is repositioned last because showing and hiding groups changes its layout.
            table.Reposition();
        }
    }
}
