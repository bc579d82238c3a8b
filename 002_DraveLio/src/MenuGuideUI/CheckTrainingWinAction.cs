/*
 * Arms the TRAINING_WIN check and stores next.MainId, so a later matching RequestTutorialStep
 * reports that page to the server.
 */
using UnityEngine;
using WWWResponse;

namespace MenuGuideUI
{
    public class CheckTrainingWinAction : BaseAction
    {
        [SerializeField]
        Page next;

        public override Coroutine DoAction()
        {
            MainSystem.user.MenuGuide.SetCheck(CheckEnum.TRAINING_WIN);
            MainSystem.user.MenuGuide.SetNextId(next.MainId);

            return null;
        }
    }
}
