/*
 * A menu-guide step that presses the open button on the card pack popup, if one is present under
 * the main popup root, and then waits while a web request is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class UnlockCardPackAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            return StartCoroutine(UnlockAsync());
        }

        IEnumerator UnlockAsync()
        {
            var popup = MainSystem.ui.main.Popup.GetComponentInChildren<ShopUI.CardPackPopup>();

            if (popup != null)
            {
                popup.OnOpenClick();

                // When no popup is found, the coroutine ends at once without waiting.
                while (WWWHelper.IsRequesting)
                    yield return null;
            }
        }
    }
}
