/*
 * Moves, and optionally resizes, a target transform onto a guide anchor point. LocatedBaseAction
 * holds the shared placement logic. LocatedAtMenuAction looks the anchor up in the main menu and
 * carries its own copy of that logic. LocatedAtGuideQuestPopupAction waits for the guide quest
 * popup to finish tweening, then reads that popup's anchor by index.
 */
using System.Collections;
using UnityEngine;

namespace MenuGuideUI
{
    public class LocatedBaseAction : BaseAction
    {
        [SerializeField]
        protected Transform target;

        [SerializeField]
        protected bool sizeCopy;

        [SerializeField]
        protected int index;

        /// <summary>
        /// Returns null, so a Page running this base action moves on at once; subclasses supply the
        /// real behaviour.
        /// </summary>
        public override Coroutine DoAction()
        {
            return null;
        }

        /// <summary>
        /// When sizeCopy is set, measures the widgets under point and writes that size onto the
        /// target's UIWidget. It then moves the target to point's world position; the position step
        /// is skipped when point is null.
        /// </summary>
        protected void DoActionDetail(Transform point)
        {
            if (sizeCopy)
            {
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(point);
                var widget = target.GetComponent<UIWidget>();
                if (null != widget)
                {
                    // The size goes in as a Vector4 with w = 0, so only the current scene's
                    // rotation and scale apply, never translation; it is then brought into the
                    // main UI's local space. Example: a 100x40 box under a scene scaled 2, with a
                    // main UI scaled 1, gives 200x80.
                    var worldPos = MainSystem.ui.current.transform.localToWorldMatrix * new Vector3(bounds.size.x, bounds.size.y);
                    var scenePos = MainSystem.ui.main.transform.worldToLocalMatrix * (Vector3)worldPos;
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // value, so 80.5 becomes 80.
                    widget.width = System.Convert.ToInt32(scenePos.x);
                    widget.height = System.Convert.ToInt32(scenePos.y);
                }
            }

            if (null != point)
            {
                target.position = point.position;
            }
        }
    }

    public class LocatedAtMenuAction : BaseAction
    {
        [SerializeField]
        private GlobalMenuEnum menu;

        [SerializeField]
        private bool userInfo;

        [SerializeField]
        private Transform target;

        [SerializeField]
        private bool sizeCopy;

        /// <summary>
        /// userInfo picks the user-info anchor instead of the anchor for menu; when no anchor is
        /// found the target is left untouched.
        /// </summary>
        public override Coroutine DoAction()
        {
            Transform point = null;
            if (!userInfo)
            {
                point = MainSystem.ui.main.Menu.GetGuideAnchorPoint((int)menu);
            }
            else if (userInfo)
            {
                point = MainSystem.ui.main.Menu.GetGuideAnchorPoint_UserInfo();
            }

            if (null != point)
            {
                DoActionDetail(point);
            }

            return null;
        }

        /// <summary>
        /// Same placement as LocatedBaseAction.DoActionDetail; the caller has already checked that
        /// point is non-null.
        /// </summary>
        private void DoActionDetail(Transform point)
        {
            if (sizeCopy)
            {
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(point);
                var widget = target.GetComponent<UIWidget>();
                if (null != widget)
                {
                    var worldPos = MainSystem.ui.current.transform.localToWorldMatrix * new Vector3(bounds.size.x, bounds.size.y);
                    var scenePos = MainSystem.ui.main.transform.worldToLocalMatrix * (Vector3)worldPos;
                    widget.width = System.Convert.ToInt32(scenePos.x);
                    widget.height = System.Convert.ToInt32(scenePos.y);
                }
            }

            if (null != point)
            {
                target.position = point.position;
            }
        }
    }

    public class LocatedAtGuideQuestPopupAction : LocatedBaseAction
    {
        /// <summary>
        /// Returns the running coroutine so the Page waits until the target has been placed.
        /// </summary>
        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitingAsync());
        }

        public IEnumerator WaitingAsync()
        {
            // Without a guide quest popup the target is neither hidden nor moved, and the routine
            // ends after one frame.
            Mission.MenuGuideQuestPopup _popup = MainSystem.ui.main.Popup.GetComponentInChildren<Mission.MenuGuideQuestPopup>();
            if (_popup != null)
            {
                // The target stays hidden while the popup tweens, so it never shows at a stale
                // spot; index selects which of the popup's anchors to follow.
                target.gameObject.SetActive(false);
                while (_popup.IsPlayTween())
                {
                    yield return null;
                }
                target.gameObject.SetActive(true);
                Transform point = _popup.GetGuideAnchorPoint(index);
                DoActionDetail(point);
            }

            yield return null;
        }
    }
}
