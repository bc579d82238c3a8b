/*
 * Counts down to the season end in a tooltip. UpdateUI turns the end time into a LeftTimer and
 * starts a per-frame coroutine, stopping any earlier one so only one countdown runs. Each frame
 * the coroutine writes the remaining time and picks one of three colors for both label and sprite.
 * Once the timer completes, the tooltip hides itself and asks the main menu to refresh its info.
 */
using System.Collections;
using UnityEngine;

namespace LadderRankingUI
{
    public class SeasonEndTooltip : MonoBehaviour
    {
        [SerializeField] private UISprite timeSprite;
        [SerializeField] private UILabel timeLabel;
        [SerializeField] private Color[] timeColor;
        private Coroutine updateTimeCoroutine;

        public void UpdateUI(long _endTime)
        {
            if (updateTimeCoroutine != null)
            {
                StopCoroutine(updateTimeCoroutine);
            }

            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync((LeftTimer)_endTime));
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            while (true)
            {
                timeLabel.text = _timer.LeftTimeText;

                // Above 43200 (3600 * 12) picks timeColor[0], at most 7200 picks timeColor[2], and
                // anything between picks timeColor[1]. For example, 10000 gives timeColor[1].
                // timeColor needs at least three entries.
                Color color = _timer.LeftTime > 3600 * 12 ? timeColor[0] : _timer.LeftTime <= 7200 ? timeColor[2] : timeColor[1];
                timeLabel.color = color;
                timeSprite.color = color;

                // Completion is checked after drawing, so the final state is shown for one frame
                // before the tooltip hides.
                if (_timer.IsComplete) break;

                yield return null;
            }

            gameObject.SetActive(false);
            MainSystem.ui.main.Menu.RefreshInfo();
        }
    }
}
