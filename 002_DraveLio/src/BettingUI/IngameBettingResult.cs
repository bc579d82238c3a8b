/*
 * Popup that hosts a BettingResultWidget inside a single-mode game. It creates the widget once,
 * scales itself to the screen aspect, closes the game's normal UI and passes the game's win and
 * lose BGM to the widget. The widget's OK raises OnClick_OK, which sends replay views if a Replay
 * UI exists and then loads the next level.
 */
using UnityEngine;

namespace BettingUI
{
    public class IngameBettingResult : PopupSystem
    {
        [SerializeField]
        private BettingResultWidget widgetPrefab;

        private BettingResultWidget widget;

        private void Start()
        {
            this.m_ObjectRoot.SetActive(false);
        }

        private void Update()
        {
        }

        public void OpenPopup(bool _isSkip)
        {
            // Opening while already visible is ignored.
            if (IsVisible == false)
            {
                // The widget is created and subscribed only once, so reopening doesn't add
                // duplicate OK handlers.
                if (widget == null)
                {
                    widget = ResourceManager.Instantiate(widgetPrefab);
                    widget.transform.parent = m_ObjectRoot.transform;
                    widget.transform.localScale = Vector3.one;
                    widget.transform.localPosition = Vector3.zero;
                    widget.OnOkClickEvent += OnClick_OK;
                }

                float aspect = MathUtil.GetAspectScale(transform);
                // The scale is capped at 1, so it can shrink but never enlarge: an aspect of 0.8
                // gives 0.8, and 1.2 gives 1.
                transform.localScale = Vector3.one * Mathf.Min(aspect, 1.0f);

                m_ObjectRoot.SetActive(true);
                SingleModeGame singleGame = MainSystem.ui.Get<SingleModeGame>();
                singleGame.CloseNormalUI();

                widget.UpdateUI(_isSkip, singleGame.preset.resultWinBgm, singleGame.preset.resultLoseBgm);
            }
        }

        public bool IsBackEnabled()
        {
            // Needs OpenPopup to have run first, because the widget is created there.
            return widget.IsBackEnabled();
        }

        public override void ClosePopup()
        {
        }

        public void NextLevel()
        {
            MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel());
        }

        public void OnClick_OK()
        {
            Replay replay = MainSystem.ui.Get<Replay>();
            // Replay views are sent only when a Replay UI is found; the next level loads either
            // way.
            if (replay)
            {
                replay.SendViews();
            }

            NextLevel();
        }
    }
}
