/*
 * Shows the result of a finished clan cooperation mission step: the step number, the group's total
 * progress, the reward pack with its fixed-grade card counts, and a ranked list of contributing
 * members. UpdateUI fills the header from MainSystem.mission.CurrentGuildMission and the reward
 * table, then calls UpdateContributeUI. UpdateContributeUI filters, sorts and ranks the members
 * and gives their count to the scroll view, which calls SetPrefab back for each row. The stored
 * response and step info are reused by Close to open the pack-opening popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mission
{
	public class ClanMissionRewardPopup : BasePopup
	{
        public UILabel completeMissionStep;
        public UILabel progressedCount;
        public PackImgSetting rewardIcon;
        public UILabel totalAmount;
        public UILabel[] fixedAmount;
        public UISprite[] fixedCardImage;
        public GameObject[] fixedCard;

        public UILabel missionTitle;
        public UICustomScrollView scroll;
        public UIPanel panel;

        /// <summary>
        /// Members with a positive prevContribution, in display order. SetPrefab indexes into it,
        /// so it must match the count given to scroll.Init.
        /// </summary>
        List<ClanUI.ClanMemberInfo> contributeDataList = new List<ClanUI.ClanMemberInfo>();
        WWWResponse.ClanMissionReward response;
        GuildMissionInfoData stepInfo;

        public void UpdateUI(WWWResponse.ClanMissionReward _response)
        {
            response = _response;
            // Puts this popup's panel one depth above its parent so it draws on top.
            panel.depth = parent.Depth + 1;

            var wrapper = MainSystem.mission.CurrentGuildMission;
            // When IsPrevComplete is set, PrevStepCount and PrevStepInfo are used. Otherwise
            // PrevStep is shown and its info is looked up at PrevStep - 1.
            if(wrapper.IsPrevComplete)
            {
                completeMissionStep.text = string.Format(StringTable.Get("COOPERATION_MISSION_SUCCESS"), wrapper.PrevStepCount);
                stepInfo = wrapper.PrevStepInfo;
            }
            else
            {
                completeMissionStep.text = string.Format(StringTable.Get("COOPERATION_MISSION_SUCCESS"), wrapper.PrevStep);
                stepInfo = wrapper.GetPrevStepInfo(wrapper.PrevStep - 1);
            }

            // A missing step info, or a missing reward below, returns early, leaving the later
            // labels as they were and the contribution list not rebuilt.
            if (null == stepInfo)
                return;

            // The description key depends on the mission group: group 2 gives
            // COOPERATION_MISSION_SUCCESS_DESC2, which is then filled with PrevTotalValue.
            var txt = StringTable.Get(string.Format("COOPERATION_MISSION_SUCCESS_DESC{0}", stepInfo.GUILD_MISSION_GROUP_ID));
            progressedCount.text = string.Format(txt, wrapper.PrevTotalValue);

            var reward = GameBridge.GetGuildMissionReward(stepInfo.GUILD_MISSION_ID);
            if (null == reward)
                return;

            missionTitle.text = StringTable.GetCardPackName((int)reward.PACK_ID);

            txt = "x {0}";
            totalAmount.text = string.Format(txt, reward.CARD_AMOUNT);

            // fixedCard and fixedCardImage are indexed with fixedAmount's length, so they must be
            // at least as long. A slot whose amount is zero or less is hidden and keeps its old
            // sprite and color.
            for(int i = 0; i < fixedAmount.Length; ++i)
            {
                fixedAmount[i].text = string.Format(txt, reward.GetFixCardAmount(i));
                fixedCard[i].SetActive(0 < reward.GetFixCardAmount(i));
                if(fixedCard[i].activeSelf)
                {
                    fixedCardImage[i].spriteName = StringTable.GetGradeIconSprite(reward.GetFixCardGrade(i));
                    fixedCardImage[i].color = MainSystem.config.GetGradeColor(reward.GetFixCardGrade(i)).Basic;
                    fixedAmount[i].color = MainSystem.config.GetGradeColor(reward.GetFixCardGrade(i)).Basic;
                }
            }

            rewardIcon.Set(reward.RESOURCE, reward.EFFECT);

            UpdateContributeUI();
        }

        public void UpdateContributeUI()
        {
            contributeDataList.Clear();

            var members = MainSystem.user.clanData.clanMembers;
            for (int i = 0; i < members.Count; ++i)
            {
                var key = members[i].userCode;
                var data = MainSystem.user.GetContribution(key);
                if (null == data || 0 >= data.prevContribution)
                    continue;

                contributeDataList.Add(members[i]);
            }

            contributeDataList.Sort(SortToContribute);

            // fix ranking data
            if (0 < contributeDataList.Count)
            {
                var prev = MainSystem.user.GetContribution(contributeDataList[0].userCode);
                int rank = 1;
                // Assigns competition ranks: an equal contribution shares the previous rank, and a
                // lower one takes its 1-based position. For example, contributions 50, 50, 30 get
                // ranks 1, 1, 3. The ranks are stored in each member's contribution data, which
                // SetPrefab reads.
                for (int i = 0; i < contributeDataList.Count; ++i)
                {
                    var data = MainSystem.user.GetContribution(contributeDataList[i].userCode);
                    if (null == data || 0 >= data.prevContribution)
                        continue;

                    if (data.prevContribution == prev.prevContribution)
                    {
                        data.prevRanking = rank;
                    }
                    else
                    {
                        data.prevRanking = i + 1;
                    }

                    rank = data.prevRanking;
                    prev = data;
                }
            }

            scroll.Init(contributeDataList.Count, new UICustomScrollView.ChangeIndexDelegate(SetPrefab));
        }

        /// <summary>
        /// Orders by prevContribution, highest first, and counts missing data as 0. Ties fall back
        /// to string.Compare on nicknames, ascending.
        /// </summary>
        int SortToContribute(ClanUI.ClanMemberInfo _a, ClanUI.ClanMemberInfo _b)
        {
            var a = MainSystem.user.GetContribution(_a.userCode);
            var b = MainSystem.user.GetContribution(_b.userCode);
            int contributeA = a != null ? a.prevContribution : 0;
            int contributeB = b != null ? b.prevContribution : 0;

            if (contributeA != contributeB)
                return contributeB.CompareTo(contributeA);

            return string.Compare(_a.nickName, _b.nickName);
        }

        /// <summary>
        /// A row whose contribution data is missing is activated but left with its old contents.
        /// </summary>
        public void SetPrefab(UIListNode _node, int index)
        {
            _node.Target.SetActive(true);
            var item = _node.Target.GetComponent<ClanMissionRankItem>();

            var name = contributeDataList[index].nickName;
            var data = MainSystem.user.GetContribution(contributeDataList[index].userCode);
            if (null != data)
            {
                item.UpdateUI(name, data.prevContribution, data.prevRanking);
            }
        }

        public override bool Close()
        {
            // If stepInfo was never set, mission id 0 is looked up. A missing reward passes pack
            // id 0 to the opening popup.
            var reward = GameBridge.GetGuildMissionReward(null != stepInfo ? stepInfo.GUILD_MISSION_ID : 0);
            OpenPopup.Show(null != reward ? (int)reward.PACK_ID : 0, response, ProductEnum.Pack);

            return base.Close();
        }
    }
}
