/*
 * Resets the cached card-upgrade deck and card ids on the menu guide.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class ClearUpgradeDeckIdAction : BaseAction
    {		
		public override Coroutine DoAction()
        {
            MainSystem.user.MenuGuide.ClearCardUpgradeDeckId();
            return null;
		}
	}
}
