/*
 * A menu-guide step that presses the upgrade button on an open card info popup and then waits
 * while a web request is in progress; when there is no popup, the coroutine ends at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
    public class UpgradeCardAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            return StartCoroutine(UpgradeAsync());
        }

        IEnumerator UpgradeAsync()
        {
            var popup = MainSystem.ui.main.Popup.GetComponentInChildren<CardInfoPopup>();

            if (popup != null)
            {
                popup.OnUpgradeButtonClick();

                while (WWWHelper.IsRequesting)
                    yield return null;
            }
        }
    }
}
