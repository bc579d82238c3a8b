/*
 * Closes the card level-up popup inside a coroutine, so the guide waits until the close succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class CloseCardLevelUpAction : BaseAction
    {
		public override Coroutine DoAction()
        {
            return StartCoroutine(CloseAsync());
        }

        IEnumerator CloseAsync()
        {
            CardLevelUpPopup popup = MainSystem.ui.main.Popup.GetComponentInChildren<CardLevelUpPopup>();
            // Close is retried each frame until it returns true; with no popup, the wait ends
            // immediately.
            while (popup != null && !popup.Close())
            {
                yield return null;
            }
        }
    }
}
