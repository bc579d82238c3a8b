/*
 * A menu-guide step that waits for time seconds and then moves the guide popup to its next page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class WaitAndNextMoveAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private float time;

        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitAsync());
        }

        IEnumerator WaitAsync()
        {
            yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(time));

            // Runs only after the full wait, so the page change happens once time seconds have
            // passed.
            popup.MoveToNext();
        }
    }
}
