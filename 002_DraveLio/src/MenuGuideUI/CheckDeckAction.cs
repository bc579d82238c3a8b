/*
 * Decides which page the tutorial page target advances to. It asks the menu guide for the deck a
 * step concerns and compares that deck with the player's current deck. The guide lookups also
 * cache the matching card ids, which later focus actions read.
 */
using UnityEngine;
using TordeVia;
using MenuGuideUI;
using WWWResponse;

namespace MenuGuideUI
{
    public class CheckDeckAction : BaseAction
    {
        public enum CheckEnum
        {
            NONE = 0,

            CARD_UPGRADE = 201,
            CARD_CHANGE = 301,

            UNLOCK_SLOT7 = 400,
            UNLOCK_SLOT8 = 500,
            TRAINING = 600,
        }

        [SerializeField]
        Page target;
        [SerializeField]
        CheckEnum type;
        [SerializeField]
        Page failure;
        [SerializeField]
        Page pass;
        
        public override Coroutine DoAction()
        {
            int deckId = 0;
            if(type == CheckEnum.CARD_UPGRADE)
            {
                deckId = MainSystem.user.MenuGuide.GetCardUpgradeDeckId();
            }
            else if(type == CheckEnum.CARD_CHANGE)
            {
                deckId = MainSystem.user.MenuGuide.GetCardChangeDeckId();
            }
            else if(type == CheckEnum.UNLOCK_SLOT7 || type == CheckEnum.UNLOCK_SLOT8)
            {
                deckId = MainSystem.user.MenuGuide.GetUnlockableDeckId();
            }
            else if(type == CheckEnum.TRAINING)
            {
                deckId = MainSystem.user.MenuGuide.GetCardTrainingDeckId();
            }

            // A found deck that is not the current one leads to failure. No deck counts as pass: 0
            // comes from NONE, and -1 from GetUnlockableDeckId.
            if(deckId > 0)
            {
                target.SetNext (deckId != MainSystem.user.CurrentDeckId ? failure : pass);
            }
            else
            {
                target.SetNext(pass);
            }

            return null;
        }
    }
}
