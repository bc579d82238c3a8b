/*
 * Displays one daily mission bonus reward: a state toggle, the maximum count, the reward icon and
 * amount, a tooltip, and particle effects. UpdateUI takes the mission and bonus data, the state
 * and the progress. In the Complete state it rescales effect particles to the UI's scale and, when
 * progress changed since the last call, spawns a one-shot impact effect. In the Receive state it
 * snaps that toggle's tweens to their end. ReceivedBonusReward switches to the Receive toggle
 * without new data.
 */
namespace Mission
{
    using UnityEngine;

    public class DailyMissionBonusItem : MonoBehaviour
    {
        /// <summary>
        /// 미션 배경
        /// </summary>
        [SerializeField]
        private UISprite background;

        /// <summary>
        /// 보상 아이콘
        /// </summary>
        [SerializeField]
        private MissionReward rewardIcon;

        /// <summary>
        /// 보상 수량
        /// </summary>
        [SerializeField]
        private UILabel rewardAmount;

        /// <summary>
        /// 상시 보상 상태
        /// </summary>
        [SerializeField]
        private GameObject[] CurrentStateToggle;

        /// <summary>
        /// 미션 최대 횟수
        /// </summary>
        [SerializeField]
        private UILabel maximumCount;

        /// <summary>
        /// 보상 개수(툴팁)
        /// </summary>
        [SerializeField]
        private GameObject tooltipToggle;

        [SerializeField]
        private UILabel tooltipText;

        private DailyMissionInfoData dailyMission = null;
        private DailyMissionBonusData dailyMissionBonus = null;

        public DailyMissionInfoData DailyMissionInfo
        {
            get { return dailyMission; }
        }

        public DailyMissionBonusData DailyMissionBonusInfo
        {
            get { return dailyMissionBonus; }
        }

        [SerializeField]
        private Transform effectGlow;

        [SerializeField]
        private Transform effectBox;
        [SerializeField]
        private Transform effectBoxShine;
        [SerializeField]
        private Transform effectBoxRing;
        [SerializeField]
        private Transform impactEffectRoot;

        [SerializeField]
        private GameObject effectComplete;

        [SerializeField]
        private UISprite frameSprite;

        [SerializeField]
        private SetParticleRenderQueue setParticleRenderQueue;

        /// <summary>
        /// Sets every particle renderer under _effect to this item's world scale divided by 1/450,
        /// that is, times 450. A lossyScale of 1/450 gives scale 1, and z copies y. Each renderer's
        /// sortingOrder becomes 1.
        /// </summary>
        private void UpdateEffect(Transform _effect)
        {
            // 파티클 스케일
            var renders = _effect.GetComponentsInChildren<ParticleSystemRenderer>();
            if (renders != null)
            {
                float defaultUIScale = 1f / 450f;

                Vector3 scale = Vector3.one;
                scale.x = transform.lossyScale.x / defaultUIScale;
                scale.y = transform.lossyScale.y / defaultUIScale;
                scale.z = scale.y;

                foreach (var obj in renders)
                {
                    obj.transform.localScale = scale;
                    obj.sortingOrder = 1;
                }
            }
        }

        private void UpdateEffectUI()
        {
            UpdateEffect(effectGlow);
            UpdateEffect(effectBox);
            UpdateEffect(effectBoxShine);
            UpdateEffect(effectBoxRing);

            // Every particle system under impactEffectRoot is rescaled, including impact effects
            // spawned by earlier updates.
            var impactEffectObjects = impactEffectRoot.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < impactEffectObjects.Length; ++i)
            {
                UpdateEffect(impactEffectObjects[i].transform);
            }
        }

        // 즉시 업데이트
        public void ReceivedBonusReward()
        {
            // Only the toggles change; the data, texts and cached progress stay as they were.
            for (int i = 0; i < CurrentStateToggle.Length; ++i)
            {
                CurrentStateToggle[i].SetActive(i == (int)MissionState.Receive);
            }

        }

        /// <summary>
        /// UI 갱신
        /// </summary>
        public void UpdateUI(DailyMissionInfoData _missionData, DailyMissionBonusData _bonusData, MissionState _state, int _proceed, int maximum)
        {
            // _bonusData must not be null, because the reward text and icon lines below read it.
            this.dailyMission = _missionData;
            this.dailyMissionBonus = _bonusData;

            for (int i = 0; i < this.CurrentStateToggle.Length; ++i)
            {
                this.CurrentStateToggle[i].SetActive(i == (int)_state);
            }

            this.maximumCount.text = maximum.ToString();
            this.rewardAmount.text = MainSystem.mission.GetRewardText(this.dailyMissionBonus.REWARD_TYPE, this.dailyMissionBonus.REWARD_ID, this.dailyMissionBonus.REWARD_VALUE, true);
            this.rewardIcon.UpdateUI(this.dailyMissionBonus);

            // Any open tooltip is closed on each refresh.
            CloseTooltip();

            switch (_state)
            {
                case MissionState.Complete:
                    UpdateEffectUI();

                    // cacheBonusMissionProceed starts at -1, so the first update never spawns the
                    // effect. For example, a first call with progress 3 only caches 3, and a later
                    // Complete call with 4 spawns it.
                    if (cacheBonusMissionProceed > 0 && cacheBonusMissionProceed != _proceed)
                    {
                        // Reward 상품 효과 연출
                        var impact = ResourceManager.Instantiate(effectComplete);
                        impact.transform.parent = impactEffectRoot;
                        impact.transform.localScale = Vector3.one;

                        GraphicsUtil.EffectUtil.Spawn(impact, Vector3.zero);
                    }
                    break;

                case MissionState.Receive:
                    if (cacheBonusMissionProceed > 0 && cacheBonusMissionProceed != _proceed)
                    {
                        // A tweenFactor of 1 jumps the Receive toggle's tweens to their end state
                        // instead of animating them.
                        var tweenAry = CurrentStateToggle[(int)_state].GetComponentsInChildren<UITweener>();
                        foreach (var tween in tweenAry)
                            tween.tweenFactor = 1.0f;
                    }

                    break;
            }

            // Cached after the switch so the checks above compare against the previous call's
            // value.
            cacheBonusMissionProceed = _proceed;
        }

        public void OpenTooltip()
        {
            this.tooltipToggle.SetActive(true);
            // Uses the two-argument GetRewardText overload, and needs UpdateUI to have set
            // dailyMissionBonus first.
            this.tooltipText.text = MainSystem.mission.GetRewardText(this.dailyMissionBonus.REWARD_TYPE, this.dailyMissionBonus.REWARD_ID);
        }

        public void CloseTooltip()
        {
            this.tooltipToggle.SetActive(false);
        }

        private int cacheBonusMissionProceed = -1;
    }
}
