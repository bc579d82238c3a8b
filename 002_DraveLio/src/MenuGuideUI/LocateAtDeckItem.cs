/*
 * For the slot-unlock step codes, moves the target transform onto the deck editor preset of the
 * first deck that has an empty slot.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class LocateAtDeckItem : BaseAction
    {
        [SerializeField] Transform target;
        [SerializeField] int type;

        public override Coroutine DoAction()
        {
            int deckId = 0;
            // Only 400 and 500 do anything; any other type, or no unlockable deck (-1), leaves the
            // target in place.
            if (type == 400 || type == 500)
            {
                deckId = MainSystem.user.MenuGuide.GetUnlockableDeckId();
                if (deckId > 0)
                {
                    DeckItem item = MainSystem.ui.Get<DeckEdit>().GetPreset(deckId);
                    if (null != item)
                    {
                        target.position = item.transform.position;
                    }
                }
            }

            return null;
        }
    }
}
