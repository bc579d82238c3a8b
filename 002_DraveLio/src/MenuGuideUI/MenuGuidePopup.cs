/*
 * Runs the menu guide overlay as a chain of Page objects. An init call gathers every child Page,
 * hides it, groups it by MainId, and fades in the page with the requested MainId and SubId 0.
 * Transitions go through MoveToNext, which allows only one fade at a time: it fades the current
 * page out and the next one in, then calls Init on the new page; with no next page the whole popup
 * is popped. A shared hand object is moved under whichever anchor the current page names. A
 * fallback trigger advances any page that has no triggers or check action of its own.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MenuGuideUI
{
    public class MenuGuidePopup : BasePopup
    {
        [SerializeField]
        private UIEventTrigger fallbackTrigger;

        [SerializeField]
        private AudioClip fallbackSe;

        [SerializeField]
        private GameObject handPrefab;

        private Dictionary<int, List<Page>> pageTable = new Dictionary<int, List<Page>>();
        private Page current;
        private GameObject hand;
        private Coroutine fadeCoroutine;

        /// <summary>
        /// Starts the guide at page MainId _id. The setup matches UpdateUI(GroupEnum), which reads
        /// the step stored for a group instead.
        /// </summary>
        public void UpdateGuideQuestUI(int _id)
        {
            parent.Depth -= 1;
            parent.UpdateBackgroundUI(false);

            hand = ResourceManager.Instantiate(handPrefab);
            hand.SetActive(false);
            hand.transform.parent = transform;

            EventDelegate.Add(fallbackTrigger.onClick, OnFallbackClick);

            AttachToScene();

            // Includes inactive pages; each is hidden at alpha 0 so the first fade-in starts from
            // transparent.
            var page_list = GetComponentsInChildren<Page>(true);
            foreach (var p in page_list)
            {
                p.gameObject.SetActive(false);
                p.Alpha = 0;

                List<Page> list;
                if (!pageTable.TryGetValue(p.MainId, out list))
                {
                    list = pageTable[p.MainId] = new List<Page>();
                }

                list.Add(p);
            }

            current = FindStartPage(_id);
            // If no page has this MainId with SubId 0, the popup is closed straight away.
            if (current == null)
            {
                MainSystem.ui.main.Popup.PopPopup(parent);
                return;
            }

            // Fades in with no previous page, so the fade always runs from 0 to 1. Init runs in
            // the same frame the fade starts.
            StartCoroutine(current.FadeInAsync(null));
            current.Init(this);
        }

        public void UpdateUI(GroupEnum _group)
        {
            var id = MainSystem.user.MenuGuide.GetStep(_group);
            parent.Depth -= 1;
            parent.UpdateBackgroundUI(false);

            hand = ResourceManager.Instantiate(handPrefab);
            hand.SetActive(false);
            hand.transform.parent = transform;

            EventDelegate.Add(fallbackTrigger.onClick, OnFallbackClick);

            AttachToScene();

            var page_list = GetComponentsInChildren<Page>(true);
            foreach (var p in page_list)
            {
                p.gameObject.SetActive(false);
                p.Alpha = 0;

                List<Page> list;
                if (!pageTable.TryGetValue(p.MainId, out list))
                {
                    list = pageTable[p.MainId] = new List<Page>();
                }

                list.Add(p);
            }

            current = FindStartPage(id);
            if (current == null)
            {
                MainSystem.ui.main.Popup.PopPopup(parent);
                return;
            }

            StartCoroutine(current.FadeInAsync(null));
            current.Init(this);
        }

        /// <summary>
        /// Returns the first page, in child order, under MainId _id with SubId 0, or null if there
        /// is none.
        /// </summary>
        private Page FindStartPage(int _id)
        {
            List<Page> list;
            if (!pageTable.TryGetValue(_id, out list))
            {
                return null;
            }

            for (int i = 0; i < list.Count; i += 1)
            {
                var p = list[i];
                if (p.SubId == 0)
                {
                    return p;
                }
            }

            return null;
        }

        public void AttachToScene()
        {
            // This local shadows the Page field current and names the active scene.
            var current = MainSystem.ui.current;
            if (current != null)
            {
                var widget = GetComponent<UIWidget>();
                var save = transform.parent;
                // Briefly reparents under the scene to reset position and scale and to anchor the
                // widget to the scene. It then moves back under the parent popup, keeping that
                // anchor target.
                transform.parent = current.transform;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
                widget.SetAnchor(current.gameObject, 0, 0, 1, 1);
                transform.parent = parent.transform;
            }
        }

        public void AttachToPopup()
        {
            var widget = GetComponent<UIWidget>();
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            widget.SetAnchor(MainSystem.ui.main.gameObject, 0, 0, 1, 1);
        }

        public void BringToTop()
        {
            MainSystem.ui.main.Popup.BringToTop(parent);
        }

        /// <summary>
        /// Reports true only while a transition coroutine is held, which includes the time after
        /// the last page has popped the popup.
        /// </summary>
        public override bool Close()
        {
            return fadeCoroutine != null;
        }

        public void MoveToNext(Page _next)
        {
            // The sound plays on every call, even one dropped because a transition is already
            // running.
            AudioManager.PlaySFX2D(fallbackSe, AudioLoopType.NonLoop);
            if (fadeCoroutine == null)
            {
                fadeCoroutine = StartCoroutine(MoveToNextAsync(_next));
            }
        }

        public void MoveToNext()
        {
            MoveToNext(current.Next);
        }

        /// <summary>
        /// A null parent hides the hand. Otherwise the hand is reparented with local position,
        /// rotation and scale reset, so it sits exactly on the anchor.
        /// </summary>
        public void SetHandActive(Transform _parent)
        {
            if (_parent == null)
            {
                hand.SetActive(false);
                return;
            }

            hand.SetActive(true);
            hand.transform.parent = _parent;
            hand.transform.localPosition = Vector3.zero;
            hand.transform.localRotation = Quaternion.identity;
            hand.transform.localScale = Vector3.one;
        }

        private void OnFallbackClick()
        {
            // Pages with triggers or a check action advance themselves, so the fallback click is
            // ignored for them.
            if (!current.IsCustom)
            {
                MoveToNext();
            }
        }

        /// <summary>
        /// current is replaced only after the next page has fully faded in. fadeCoroutine is
        /// cleared before Init, so a page's check action can call MoveToNext right away. When the
        /// last page ends, the popup is popped and fadeCoroutine stays set, so any later MoveToNext
        /// is ignored.
        /// </summary>
        private IEnumerator MoveToNextAsync(Page _next)
        {
            yield return StartCoroutine(current.FadeOutAsync(_next));
            if (_next != null)
            {
                yield return StartCoroutine(_next.FadeInAsync(current));
                fadeCoroutine = null;
                current = _next;
                current.Init(this);
            }
            else
            {
                MainSystem.ui.main.Popup.PopPopup(parent);
            }
        }
    }
}
