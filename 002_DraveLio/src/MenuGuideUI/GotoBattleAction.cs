/*
 * Starts an offline tutorial battle from the lobby when the lobby UI is present; otherwise it does
 * nothing.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class GotoBattleAction : BaseAction
    {		
		public override Coroutine DoAction()
        {
            Lobby lobby = MainSystem.ui.Get<Lobby>();
            if(null != lobby)
            {
                lobby.StartBattle( BattleEnum.Off_Tutorial, false );
            }

            return null;
		}
	}
}
