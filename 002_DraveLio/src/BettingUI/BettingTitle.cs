/*
 * Displays one betting event slot: the two fighters' card portraits, the reward text, and
 * countdowns to the event end and the reward deadline. UpdateUI(BettingWrapper) stores the data
 * and calls the private UpdateUI. That method works out from server time whether the event is open
 * or in its reward window, and it restarts both timer coroutines. When the event countdown
 * completes, it calls UpdateUI again so the slot moves on to the reward state. UpdateEmptyUI
 * clears the data and stops the timers, and OnClick raises OnClickEvent only while data is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;

namespace BettingUI
{
    public class BettingTitle : MonoBehaviour
    {
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private GameObject eventOnToggle;
        [SerializeField]
        private GameObject eventOffToggle;

        [SerializeField]
        private Color[] timeColor;
        [SerializeField]
        private UITweener eventTimeTween;
        [SerializeField]
        private UILabel eventTimeLabel;
        [SerializeField]
        private UISprite eventTimeSprite;
        /// <summary>
        /// Compared with the timer's LeftTime: entry 0 is the upper bound and entry 1 the lower
        /// one, which also starts the warning tween.
        /// </summary>
        [SerializeField]
        private float[] eventTimeRange;

        [SerializeField]
        private UILabel rewardGradeLabel;
        [SerializeField]
        private UILabel rewardTimeLabel;
        [SerializeField]
        private UISprite rewardTimeSprite;

        [SerializeField]
        private FoilCardItem[] foilCard;
        [SerializeField]
        private GameObject[] portraitPickToggle;

        [SerializeField]
        private GameObject resultToggle;
        [SerializeField]
        private int eventType;

        private BettingWrapper data;
        private Coroutine updateEventTimeCoroutine = null;
        private Coroutine updateRewardTimeCoroutine = null;

        public event Action<BettingTitle> OnClickEvent;

        public void UpdateEmptyUI()
        {
            data = null;
            eventOnToggle.SetActive(false);
            eventOffToggle.SetActive(true);
            if (updateEventTimeCoroutine != null)
            {
                StopCoroutine(updateEventTimeCoroutine);
            }
            if (updateRewardTimeCoroutine != null)
            {
                StopCoroutine(updateRewardTimeCoroutine);
            }
        }

        public void UpdateUI(BettingWrapper _data)
        {
            data = _data;
            eventOnToggle.SetActive(true);
            eventOffToggle.SetActive(false);
            UpdateUI();
        }

        private void UpdateBattleLogUI(BattleLog _ldata)
        {
            int leftFactionId = data.GetLeftFactionId();

            for (int i = 0; i < _ldata.battle_detail.Length; i++)
            {
                BattleLog.Player player = _ldata.battle_detail[i];
                int cardId = player.GetCardId();
                // The player whose faction equals the left faction fills slot 0, and any other
                // player fills slot 1.
                int slotIndex = player.faction == leftFactionId ? 0 : 1;

                // While waiting for the result, the side that wasn't picked is grayed out and the
                // pick marker shows only on the picked side.
                bool isGray = data.IsWaitingResult() && player.faction != data.PickFactionId;

                foilCard[slotIndex].SetPortraitD(cardId, player.foil_id);
                foilCard[slotIndex].SetGray(isGray);
                portraitPickToggle[slotIndex].SetActive(data.IsWaitingResult() && player.faction == data.PickFactionId);
            }
        }

        private void UpdateUI()
        {
            bool isEvent = TimerManager.currServerTime < data.EventExpireTime;
            // The reward window counts only after the event has expired, so the two flags are
            // never both true.
            bool isReward = !isEvent && TimerManager.currServerTime < data.RewardExpireTime;

            UpdateBattleLogUI(data.BattleLog);

            rewardGradeLabel.text = string.Format(StringTable.Get("PICK_WINNER_REWARD"),
                StringTable.GetGrade(data.RewardCardGrade), data.RewardCardCount);

            eventTimeLabel.gameObject.SetActive(isEvent);
            eventTimeSprite.gameObject.SetActive(isEvent);

            if (updateEventTimeCoroutine != null)
            {
                StopCoroutine(updateEventTimeCoroutine);
            }

            if (isEvent)
            {
                updateEventTimeCoroutine = StartCoroutine(UpdateEventTimeAsync((LeftTimer)data.EventExpireTime));
            }

            rewardTimeLabel.gameObject.SetActive(isReward);
            rewardTimeSprite.gameObject.SetActive(isReward);

            if (updateRewardTimeCoroutine != null)
            {
                StopCoroutine(updateRewardTimeCoroutine);
            }
            // The reward countdown is restarted whether or not isReward holds, even though its
            // label may be hidden.
            updateRewardTimeCoroutine = StartCoroutine(UpdateRewardTimeAsync((LeftTimer)data.RewardExpireTime));

            // The result marker needs both a pending result and an open reward window.
            resultToggle.SetActive(data.IsWaitingResult() & isReward);
        }

        public int GetEventType()
        {
            return eventType;
        }

        public float[] GetTimeRange()
        {
            return eventTimeRange;
        }

        public string GetTitleText()
        {
            return titleLabel.text;
        }

        public Color GetTitleColor()
        {
            return titleLabel.color;
        }

        private Color GetEventTimeColor(long _leftTime)
        {
            // Example with ranges {3600, 600}: 4000 left gives color 0, 1000 gives color 1, and
            // 300 gives color 2.
            if (_leftTime >= eventTimeRange[0])
            {
                return timeColor[0];
            }
            else if (_leftTime >= eventTimeRange[1])
            {
                return timeColor[1];
            }
            return timeColor[2];
        }

        private Color GetRewardTimeColor(long _leftTime)
        {
            // Fixed thresholds of 43200 and 7200, that is 12 and 2 hours counted in seconds.
            const long RANGE0 = 12 * 60 * 60;
            const long RANGE1 = 2 * 60 * 60;

            if (_leftTime >= RANGE0)
            {
                return timeColor[0];
            }
            else if (_leftTime >= RANGE1)
            {
                return timeColor[1];
            }
            return timeColor[2];
        }

        public void OnClick()
        {
            if (data != null)
            {
                OnClickEvent?.Invoke(this);
            }
        }

        private IEnumerator UpdateEventTimeAsync(LeftTimer _timer)
        {
            // Sampling at the end and disabling parks the tween so that its enabled flag can show
            // whether the warning has already started.
            eventTimeTween.Sample(1.0f, true);
            eventTimeTween.enabled = false;

            bool isComplete = false;

            do
            {
                Color curTimeColor = GetEventTimeColor(_timer.LeftTime);
                eventTimeLabel.text = _timer.LeftTimeText;
                eventTimeLabel.color = curTimeColor;
                eventTimeSprite.color = curTimeColor;

                // The enabled check keeps PlayForward from restarting the tween every frame once
                // below the lower bound.
                if (_timer.LeftTime < eventTimeRange[1] && !eventTimeTween.enabled)
                {
                    eventTimeTween.PlayForward();
                }

                // Completion is read before the yield, so the last frame still shows the final
                // text and color.
                isComplete = _timer.IsComplete;

                yield return null;
            }
            while (isComplete == false);

            // When the event ends, UpdateUI reruns with the same data, which switches the slot to
            // the reward state and restarts the timers.
            UpdateUI();
        }

        private IEnumerator UpdateRewardTimeAsync(LeftTimer _timer)
        {
            bool isComplete = false;

            do
            {
                Color curTimeColor = GetRewardTimeColor(_timer.LeftTime);
                rewardTimeLabel.text = _timer.LeftTimeText;
                rewardTimeLabel.color = curTimeColor;
                rewardTimeSprite.color = curTimeColor;

                isComplete = _timer.IsComplete;

                yield return null;
            }
            while (isComplete == false);
        }
    }
}
