/*
 * A menu-guide step that plays the unlock effect on each listed battle mode item in the lobby. All
 * the effects are started first, then each is awaited in turn, and the guide popup then moves to
 * its next page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class UnlockBattleModeAction : BaseAction
    {
        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private Page next;

        [SerializeField]
        private BattleEnum[] modeList;

        /// <summary>
        /// Returns the running coroutine so the caller can yield until the popup has been advanced.
        /// </summary>
        public override Coroutine DoAction()
        {
            return StartCoroutine(UnlockAsync());
        }

        IEnumerator UnlockAsync()
        {
            var lobby = MainSystem.ui.Get<Lobby>();

            List<TordeVia.SWCoroutine> _coroutineList = new List<TordeVia.SWCoroutine>();

            for (int i = 0; i < modeList.Length; i++)
            {
                // Modes with no lobby item are skipped, so they neither play an effect nor delay
                // the step.
                var item = lobby.GetBattleModeItem(modeList[i]);

                if (item != null)
                {
                    var coroutine = item.ShowUnlockEffect();

                    _coroutineList.Add(coroutine);
                }
            }

            // All the effects are already running, so waiting on them in list order ends once the
            // slowest one finishes.
            for (int i = 0; i < _coroutineList.Count; i++)
            {
                while (_coroutineList[i].IsDone == false)
                {
                    yield return null;
                }
            }

            popup.MoveToNext();
        }
    }
}
