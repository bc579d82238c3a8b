/*
 * Triggers the lobby's unranked match handler when the lobby UI is present; otherwise nothing
 * happens.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class GotoUnrankGameAction : BaseAction
    {		
		public override Coroutine DoAction()
        {
            Lobby lobby = MainSystem.ui.Get<Lobby>();
            if(null != lobby)
            {
                lobby.OnClickUnRankedMatch();
            }

            return null;
		}
	}
}
