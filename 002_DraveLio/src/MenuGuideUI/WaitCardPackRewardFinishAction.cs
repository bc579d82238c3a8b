/*
 * A menu-guide step that waits until the OpenPopup found under the main popup root no longer
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class WaitCardPackRewardFinishAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitAsync());
        }

        IEnumerator WaitAsync()
        {
            // The popup is looked up only once; Unity's overloaded null comparison makes _popup
            // compare equal to null after the object is destroyed, which ends the loop.
            var _popup = MainSystem.ui.main.Popup.GetComponentInChildren<OpenPopup>();

            while (_popup != null)
            {
                yield return null;
            }
        }
    }
}
