/*
 * Draws the cooperation mission as pages of steps. ClanMissionStepPageList keeps a previous,
 * current and next page around a step and centres the view on the current one. Each
 * ClanMissionStepPage shows one step's progress bar, the reward for finishing it and the reward of
 * the step before it. FocusNextPage and IncreaseProgressAsync let ClanMissionPage scroll to a new
 * step and animate its bar.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ClanUI
{
    [Serializable]
    public class ClanMissionStepPageList : PageListUtil<ClanMissionStepPage>
    {
        /// <summary>
        /// Both overrides are empty; page content is set through UpdateUI with a mission instead.
        /// </summary>
        protected override void UpdateUI(ClanMissionStepPage _item)
        {
            
        }

        protected override void UpdateFail(ClanMissionStepPage _item)
        {
            
        }

        public void UpdateUI(Mission.GuildMissionWrapper _mission, int _offset, int _step, bool _isManual)
        {
            // prev and next are filled only inside 0..CurStepCount-1. For step 0 of 5 only current
            // and next are filled; for step 4 of 5 only prev and current.
            bool hasPrev = _step - 1 >= 0;
            bool hasNext = _step + 1 < _mission.CurStepCount;

            //프리팹 변경 작업
            Reposition(_offset, hasPrev, hasNext);

            //UI 변경 작업
            UpdateItemUI(_mission, current, _step);
            if (hasPrev == true)
            {
                UpdateItemUI(_mission, prev, _step - 1);
            }
            if (hasNext == true)
            {
                UpdateItemUI(_mission, next, _step + 1);
            }

            //스크롤 포지션 변경 (수동으로)
            if(_isManual == true)
            {
                // Centring happens only when the caller asks for it.
                center.CenterOn(current.transform);
            }
        }

        /// <summary>
        /// Centres on the next page and returns its progress animation without running it; the
        /// caller must run it, as ClanMissionPage does with StartCoroutine.
        /// </summary>
        public IEnumerator FocusNextPage()
        {
            center.CenterOn(next.transform);
            return next.IncreaseProgressAsync();
        }

        private void UpdateItemUI(Mission.GuildMissionWrapper _mission, ClanMissionStepPage _item, int _step)
        {
            _item.UpdateUI(_mission, _step);
        }
    }
    
    public class ClanMissionStepPage : MonoBehaviour
    {
        [Serializable]
        public class RewardItem
        {
            [SerializeField]
            public GameObject toggle;
            
            public PackImgSetting packSprite;
            public UILabel amountLabel;

            
            public GameObject[] fixedToggle;
            public UISprite[] fixedSprite;
            public UILabel[] fixedLabel;

            public void UpdateUI(PackProperty _packProp)
            {
                // A null pack leaves the widgets as they were.
                if (_packProp == null)
                {
                    return;
                }

                packSprite.Set(_packProp.RESOURCE, _packProp.EFFECT);

                amountLabel.text = string.Format("x {0}", _packProp.CARD_AMOUNT);

                // Slot i is shown only when the pack has a positive fixed card amount at i, and it
                // is tinted with that grade's basic colour.
                for (int i = 0; i < fixedToggle.Length; ++i)
                {
                    var amount = _packProp.GetFixCardAmount(i);
                    bool isActive = (amount > 0);
                    
                    fixedToggle[i].SetActive(isActive);
                    if (isActive)
                    {
                        var grade = _packProp.GetFixCardGrade(i);
                        var color = MainSystem.config.GetGradeColor(grade).Basic;

                        Util.SetSpriteName(fixedSprite[i], StringTable.GetGradeIconSprite(grade));
                        fixedSprite[i].color = color;

                        fixedLabel[i].text = string.Format("x {0}", amount);
                        fixedLabel[i].color = color;
                    }
                }
            }

            public void SetActive(bool _isActive)
            {
                toggle.SetActive(_isActive);
            }
        }
        
        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UISprite progressSprite;
        [SerializeField]
        private UILabel[] progressLabel;

        [SerializeField]
        private GameObject prevStepToggle;
        [SerializeField]
        private UILabel prevStepLabel;
        [SerializeField]
        private RewardItem prevRewardItem;
        [SerializeField]
        private GameObject prevEmptyToggle;

        [SerializeField]
        private GameObject currentStepToggle;
        [SerializeField]
        private UILabel currentStepLabel;
        [SerializeField]
        private UILabel currentRewardTitleLabel;
        [SerializeField]
        private RewardItem currentRewardItem;
        [SerializeField]
        private GameObject currentEmptyToggle;

        private int step = 0;
        private int currentValue = 0;
        private int maxValue = 0;
        
        public void UpdateUI(Mission.GuildMissionWrapper _mission, int _step)
        {
            this.step = _step;
            var info = _mission.GetCurStepInfo(step);
            if (info != null)
            {
                titleLabel.text = StringTable.Get(string.Format("COOPERATION_MISSION_TASK{0}", info.GUILD_MISSION_GROUP_ID));

                currentValue = 0;
                maxValue = info.MISSION_Value;

                // Earlier steps show as full, the current step shows its live value, and later
                // steps show zero. With CurStep 2 and CurValue 40 of 100, step 1 shows 100/100,
                // step 2 shows 40/100 and step 3 shows 0/100.
                if (step > _mission.CurStep)
                {
                    currentValue = 0;
                }
                else if (step == _mission.CurStep)
                {
                    currentValue = _mission.CurValue;
                }
                else
                {
                    currentValue = maxValue;
                }
                bool isComplete = (currentValue >= maxValue);
                
                progressSprite.fillAmount = (float)currentValue / maxValue;
                progressLabel[0].text = string.Format("{0}", currentValue);
                progressLabel[1].text = string.Format("/ {0}", maxValue);
                
                //현재 단계 토글
                bool isFinal = (step >= _mission.CurStepCount - 1 && isComplete);
                // isFinal holds for the last step once it is complete; that page shows the empty
                // marker instead of a next reward.
                currentStepToggle.SetActive(isComplete);
                currentStepLabel.text = string.Format(StringTable.Get("COOPERATION_MISSION_DIVISION2"), step + 1);
                currentEmptyToggle.SetActive(isFinal);
                currentRewardItem.SetActive(!isFinal);
                if (isFinal == false)
                {
                    currentRewardTitleLabel.text = string.Format(StringTable.Get("COOPERATION_MISSION_DIVISION_SUCCESS"), step + 1);
                    currentRewardItem.UpdateUI(GameBridge.GetGuildMissionReward(info.GUILD_MISSION_ID));
                }
                
                //지난 단계 토글
                var prevInfo = (!isFinal) ? _mission.GetCurStepInfo(step - 1) : info;
                // The previous-reward block uses the step before this one, or this step's own info
                // on the final completed step. It is shown only for steps up to the current one,
                // and step 0 is labelled as the start.
                prevStepToggle.SetActive(step <= _mission.CurStep);
                if (step <= 0)
                {
                    prevStepLabel.text = StringTable.Get("COOPERATION_MISSION_DIVISION_START");
                }
                else
                {
                    prevStepLabel.text = string.Format(StringTable.Get("COOPERATION_MISSION_DIVISION2"), step);
                }
                // With no previous info, as at step 0 when not final, the empty marker replaces
                // the reward.
                bool isActive = (prevInfo != null);
                prevEmptyToggle.SetActive(!isActive);
                prevRewardItem.SetActive(isActive);
                if (isActive)
                {
                    prevRewardItem.UpdateUI(GameBridge.GetGuildMissionReward(prevInfo.GUILD_MISSION_ID));
                }
            }
        }

        public IEnumerator IncreaseProgressAsync()
        {
            // Holds the bar at 0 for delay seconds, then fills it to currentValue over a time
            // scaled by the filled fraction. Lerp clamps its factor, so values before the delay
            // stay 0. For example, 30 of 60 gives a duration of 0.75, rising from 0 at 2 s to 30
            // at 2.75 s.
            float delay = 2f;
            float duration = 1.5f * currentValue / maxValue;

            float t = 0;
            while (true)
            {
                // CeilToInt rounds up, so any progress that has started shows at least 1.
                var value = Mathf.CeilToInt(Mathf.Lerp(0, currentValue, (t - delay) / duration));
                progressSprite.fillAmount = (float)value / maxValue;
                progressLabel[0].text = string.Format("{0}", value);
                progressLabel[1].text = string.Format("/ {0}", maxValue);

                // The loop exits after the frame that draws the final value.
                if (t >= delay + duration)
                {
                    break;
                }

                yield return null;
                t += Time.deltaTime;
            }
        }
    }
}
