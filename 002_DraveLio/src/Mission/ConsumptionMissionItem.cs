/*
 * Displays one consumption mission as a row: its description, a state toggle, progress as text and
 * as a fill bar, and its reward with an optional tooltip. UpdateUI stores the mission, which the
 * tooltip and Consumption.OnClickReceiveReward read later.
 */
namespace Mission
{
    using UnityEngine;

    public class ConsumptionMissionItem : MonoBehaviour
    {
        [SerializeField]
        public Transform pivot;
        
        /// <summary>
        /// 미션 설명
        /// </summary>
        [SerializeField]
        private UILabel explain;

        /// <summary>
        /// 보상 아이콘
        /// </summary>
        [SerializeField]
        private MissionReward rewawrdIcon;

        /// <summary>
        /// 보상 수량
        /// </summary>
        [SerializeField]
        private UILabel rewawrdAmount;

        /// <summary>
        /// One object per MissionState value. Only the one whose index equals the state's integer
        /// value is shown.
        /// </summary>
        [SerializeField]
        private GameObject[] stateToggle;

       
        /// <summary>
        /// 미션 진행 텍스트
        /// </summary>
        [SerializeField]
        private UILabel percentage;

        /// <summary>
        /// 미션 프로그래스
        /// </summary>
        [SerializeField]
        private UISprite progress;

        public MissionWrapper mission = null;


        /// <summary>
        /// 보상 툴팁 UI
        /// </summary>
        [SerializeField]
        private GameObject tooltipToggle;
        /// <summary>
        /// 보상 수량
        /// </summary>
        [SerializeField]
        private UILabel tooltipText;

        public void OnOpenTooltip()
        {
            this.tooltipToggle.SetActive(true);
            // Reads mission, so UpdateUI must have run first. The false argument picks the tooltip
            // text form, while the amount label passes true.
            this.tooltipText.text = MainSystem.mission.GetRewardText(mission.CurMissionInfo.REWARD_TYPE, mission.CurMissionInfo.REWARD_ID, mission.CurMissionInfo.REWARD_VALUE, false);
        }

        public void OnCloseTooltip()
        {
            this.tooltipToggle.SetActive(false);
        }


        public void UpdateUI(MissionWrapper _mission)
        {
            // A null mission leaves the row unchanged.
            if (_mission != null)
            {
                this.mission = _mission;

                for (int i = 0; i < this.stateToggle.Length; ++i)
                {
                    this.stateToggle[i].SetActive(i == (int)this.mission.CurrentMissionState);
                }

                this.percentage.text = string.Format("{0} / {1}", this.mission.MissionProceed, mission.CurMissionInfo.MISSION_Value);
                // Fill is progress over goal: 3 of 10 gives 0.3. The division is in float, so a
                // goal of 0 gives Infinity or NaN rather than throwing.
                this.progress.fillAmount = (float)this.mission.MissionProceed / (float)this.mission.CurMissionInfo.MISSION_Value;

                this.explain.text = this.mission.CurMissionInfo.Explain;
                this.rewawrdIcon.UpdateUI(this.mission.CurMissionInfo);
                this.rewawrdAmount.text = MainSystem.mission.GetRewardText(this.mission.CurMissionInfo.REWARD_TYPE, this.mission.CurMissionInfo.REWARD_ID, this.mission.CurMissionInfo.REWARD_VALUE, true);
            }
        }
    }
}
