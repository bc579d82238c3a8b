/*
 * Defines one step of the menu guide: a widget whose alpha the popup fades, plus three action
 * lists, an optional check action and a set of triggers. The lists run before fade-in, before
 * fade-out and after fade-out; the check action starts on Init, and the triggers advance the
 * guide. MenuGuidePopup calls FadeOutAsync on the old page, then FadeInAsync on the new one with
 * the old page as _prev, then Init. The old page's IsFadeOutEnabled decides whether the swap fades
 * or snaps.
 */
using System.Collections;

using UnityEngine;

namespace MenuGuideUI
{
    [RequireComponent(typeof(UIWidget))]
    public class Page : MonoBehaviour
    {
        [SerializeField]
        private int mainId;

        public int MainId
        {
            get { return mainId; }
        }

        [SerializeField]
        private int subId;

        public int SubId
        {
            get { return subId; }
        }

        [SerializeField]
        private Page next;

        public Page Next
        {
            get { return next; }
        }

        [SerializeField]
        private Transform handParent;

        [SerializeField]
        private UIEventTrigger[] triggerList;
        private UIEventTrigger touchedTrigger;

        [SerializeField]
        private BaseAction[] beforeFadeInAction;

        [SerializeField]
        private BaseAction[] beforeFadeOutAction;

        [SerializeField]
        private BaseAction[] afterFadeOutAction;

        [SerializeField]
        private BaseAction checkAction;

        private MenuGuidePopup parent;
        private UIWidget background;

        /// <summary>
        /// A page with any after-fade-out actions fades out before the next page appears; a page
        /// with none is swapped instantly by the next page's fade-in.
        /// </summary>
        public bool IsFadeOutEnabled
        {
            get { return afterFadeOutAction.Length > 0; }
        }

        public float Alpha
        {
            // The widget is fetched on first use and cached for later sets.
            set
            {
                if (background == null)
                {
                    background = GetComponent<UIWidget>();
                }

                if (background != null)
                {
                    background.alpha = value;
                }
            }
        }

        /// <summary>
        /// True when the page advances itself through a check action or its own triggers; the
        /// popup's fallback click is then ignored.
        /// </summary>
        public bool IsCustom
        {
            get
            {
                return checkAction != null || triggerList.Length > 0;
            }
        }

        /// <summary>
        /// Registers OnTrigger on every trigger's onClick. The check action's returned coroutine is
        /// not waited on.
        /// </summary>
        public void Init(MenuGuidePopup _parent)
        {
            parent = _parent;
            parent.SetHandActive(handParent);

            for (int i = 0; i < triggerList.Length; i += 1)
            {
                EventDelegate.Add(triggerList[i].onClick, OnTrigger);
            }

            if (checkAction != null)
            {
                checkAction.DoAction();
            }
        }

        public void OnTochedTrigger(UIEventTrigger _trigger)
        {
            touchedTrigger = _trigger;
        }

        /// <summary>
        /// Returns the index of the last trigger passed to OnTochedTrigger. It returns 0 when none
        /// was recorded or the trigger is not in triggerList, so 0 also covers that case.
        /// </summary>
        public int GetTouchedTriggerIndex()
        {
            if (touchedTrigger == null)
            {
                return 0;
            }

            for (int i = 0; i < triggerList.Length; i += 1)
            {
                if (touchedTrigger == triggerList[i])
                {
                    return i;
                }
            }

            return 0;
        }

        public void SetNext(Page _page)
        {
            next = _page;
        }

        #region Action Implements
        private void OnTrigger()
        {
            parent.MoveToNext();
        }
        #endregion

        #region Function Implements
        public IEnumerator FadeInAsync(Page _prev)
        {
            // prevFade is true when there is no previous page or the previous page faded itself
            // out. Otherwise this page is set to alpha 1 up front so the swap is instant.
            var prevFade = _prev == null || _prev.IsFadeOutEnabled;
            if (!prevFade)
            {
                Alpha = 1;
            }

            gameObject.SetActive(true);

            // Both pages stay active for one frame before the previous one is hidden, so no blank
            // frame shows between them.
            yield return null;

            if (_prev != null)
            {
                _prev.gameObject.SetActive(false);
            }

            yield return StartCoroutine(RunActionAsync(beforeFadeInAction));

            // The fade lasts about 0.1 s of TimerManager time. At 60 fps, t grows by about 0.167
            // per frame and reaches 1 after about 6 frames; Mathf.Lerp clamps t, so the last step
            // sets alpha exactly to 1.
            if (prevFade)
            {
                float t = 0.0f;
                while (true)
                {
                    Alpha = Mathf.Lerp(0.0f, 1.0f, t);
                    if (t >= 1.0f)
                    {
                        break;
                    }

                    yield return null;

                    t += TimerManager.deltaTime / 0.1f;
                }
            }
        }

        public IEnumerator FadeOutAsync(Page _next)
        {
            yield return StartCoroutine(RunActionAsync(beforeFadeOutAction));

            // The last page (no _next) always fades out; otherwise only pages with after-fade-out
            // actions do, which mirrors prevFade in FadeInAsync.
            if (_next == null || IsFadeOutEnabled)
            {
                float t = 0.0f;
                while (true)
                {
                    Alpha = Mathf.Lerp(1.0f, 0.0f, t);
                    if (t >= 1.0f)
                    {
                        break;
                    }

                    yield return null;

                    t += TimerManager.deltaTime / 0.1f;
                }
            }

            yield return StartCoroutine(RunActionAsync(afterFadeOutAction));
        }

        /// <summary>
        /// Runs the actions one by one, waiting on each returned coroutine; a null return moves
        /// straight to the next. Afterwards every active RectHighlight under the page recalculates,
        /// even when the list is empty, so highlights follow anything the actions moved or resized.
        /// </summary>
        private IEnumerator RunActionAsync(BaseAction[] _actionList)
        {
            for (int i = 0; i < _actionList.Length; i += 1)
            {
                var coroutine = _actionList[i].DoAction();
                if (coroutine != null)
                {
                    yield return coroutine;
                }
            }

            var list = GetComponentsInChildren<RectHighlight>();
            foreach (var h in list)
            {
                h.Calculate();
            }
        }
        #endregion
    }
}
