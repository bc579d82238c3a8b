/*
 * Closes the menu guide quest popup when it is open under the main popup root, and finishes in the
 * same frame.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class CloseGuideQuestPopupAction : BaseAction
    {
		public override Coroutine DoAction()
		{
            Mission.MenuGuideQuestPopup popup = MainSystem.ui.main.Popup.GetComponentInChildren<Mission.MenuGuideQuestPopup>();
            if (null != popup)
            {
                popup.Close();
            }

            return null;
		}
	}
}
