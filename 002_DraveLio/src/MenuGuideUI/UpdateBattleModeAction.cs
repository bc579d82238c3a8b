/*
 * Refreshes the lobby's battle mode display if the lobby exists, and returns null at once so the
 * caller does not wait.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class UpdateBattleModeAction : BaseAction
    {
        public override Coroutine DoAction()
        {
            var lobby = MainSystem.ui.Get<Lobby>();

            if (lobby != null)
            {
                lobby.UpdateModeUI();
            }

            return null;
        }
    }
}
