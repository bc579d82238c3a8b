/*
 * Once the card command popup's tween ends, places the guide marker on one of its anchors. The
 * target, the index and DoActionDetail are inherited from LocatedBaseAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mission;
using TordeVia;
using MenuGuideUI;

namespace MenuGuideUI
{
    public class LocatedAtCardCommandPopupAction : LocatedBaseAction
    {
        public override Coroutine DoAction()
        {
            return StartCoroutine(WaitingAsync());
        }

        public IEnumerator WaitingAsync()
        {
            CardCommandPopup commandPopup = MainSystem.ui.main.Popup.GetComponentInChildren<CardCommandPopup>();
            if (null != commandPopup)
            {
                // The marker stays hidden for every frame IsPlayTween reports true, and is shown
                // again just before it is placed.
                target.gameObject.SetActive(false);

                while (commandPopup.IsPlayTween())
                {
                    yield return null;
                }

                target.gameObject.SetActive(true);

                Transform targetPoint = commandPopup.GetGuideAnchorPoint(index);

                DoActionDetail(targetPoint);
            }

            yield return null;
        }
    }
}
