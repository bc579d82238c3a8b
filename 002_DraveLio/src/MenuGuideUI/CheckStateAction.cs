/*
 * Branches the guide popup on whether any deck has an empty slot, for the slot-unlock steps.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class CheckStateAction : BaseAction
    {
        [SerializeField]
        MenuGuidePopup popup;
        [SerializeField]
        int type;
        [SerializeField]
        Page case0;
        [SerializeField]
        Page case1;

        public override Coroutine DoAction()
        {
            int deckId = 0;
            // 400 and 500 are the slot-7 and slot-8 unlock codes; any other type leaves deckId at
            // 0 and always lands on case1.
            if (type == 400 || type == 500)
            {
                deckId = MainSystem.user.MenuGuide.GetUnlockableDeckId();
            }

            if (deckId > 0)
            {
                popup.MoveToNext(case0);
            }
            else
            {
                popup.MoveToNext(case1);
            }

            return null;
        }
    }
}
