/*
 * Closes the card info popup if one sits under the main popup root; otherwise it does nothing and
 * finishes at once.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class CloseCardInfoAction : BaseAction
    {		
		public override Coroutine DoAction()
        {
            CardInfoPopup popup = MainSystem.ui.main.Popup.GetComponentInChildren<CardInfoPopup>();
            if (null != popup)
            {
                popup.Close();
            }

            return null;
		}
	}
}
