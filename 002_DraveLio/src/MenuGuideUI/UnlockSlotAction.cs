/*
 * A menu-guide step that plays a deck-slot unlock animation chosen by type, then shows an effect
 * object, refreshes the deck edit screen and plays a sound. It waits one second, advances the
 * guide popup, and hides the effect. Both paths do nothing when no DeckEdit screen is found, and
 * in that case the popup is not advanced.
 */
using MenuGuideUI;
using TordeVia;
using System.Collections;
using UnityEngine;

namespace MenuGuideUI
{
    public class UnlockSlotAction : BaseAction
    {
        /// <summary>
        /// Only UNLOCK_SLOT7 and UNLOCK_SLOT8 start an animation; NONE makes DoAction do nothing.
        /// </summary>
        public enum CheckEnum
        {
            NONE = 0,
            UNLOCK_SLOT7 = 400,
            UNLOCK_SLOT8 = 500
        }

        [SerializeField]
        private MenuGuidePopup popup;

        [SerializeField]
        private CheckEnum type;

        [SerializeField]
        private GameObject effectObj;

        [SerializeField]
        private AudioClip effectSe;

        /// <summary>
        /// Returns null even though it starts a coroutine, so the caller does not wait here; the
        /// popup advance comes from MoveToNext inside the coroutine.
        /// </summary>
        public override Coroutine DoAction()
        {
            if (type == CheckEnum.UNLOCK_SLOT7)
            {
                StartCoroutine(UnlockSlotAsync_400());
            }
            else if (type == CheckEnum.UNLOCK_SLOT8)
            {
                StartCoroutine(UnlockSlotAsync_500());
            }
            return null;
        }

        IEnumerator UnlockSlotAsync_400()
        {
            DeckEdit _scene = MainSystem.ui.Get<DeckEdit>();

            if (_scene != null)
            {
                SWCoroutine coroutine = null;

                CardLockItem _lockCardItem = null;

                // With at least eight cards in the deck, slot index 7 also animates, but that
                // animation is not awaited.
                if (MainSystem.user.GetCurrentDeckData().Count >= 8)
                {
                    _lockCardItem = _scene.GetLockCardBySlotIndex(7);

                    if (_lockCardItem != null)
                    {
                        _lockCardItem.UpdateUI(4);
                        StartCoroutine(_lockCardItem.UnlockDirection());
                    }
                }

                _lockCardItem = _scene.GetLockCardBySlotIndex(6);

                if (_lockCardItem != null)
                {
                    _lockCardItem.UpdateUI(2);
                    // Only the slot index 6 animation runs through SWCoroutineManager, and it is
                    // the one the loop below waits for.
                    coroutine = SWCoroutineManager.StartSWCoroutine(this, _lockCardItem.UnlockDirection());
                }

                // If slot 6 has no lock item, coroutine stays null and the loop is skipped.
                while (coroutine != null && coroutine.IsDone == false)
                {
                    yield return null;
                }

                effectObj.SetActive(true);
                _scene.UpdateUI(false, false);

                AudioManager.PlaySFX2D(effectSe, AudioLoopType.NonLoop);

                yield return new WaitForSeconds(1f);

                // MoveToNext runs before effectObj is hidden, so the effect stays visible as the
                // next page opens.
                popup.MoveToNext();

                effectObj.SetActive(false);
            }
        }

        IEnumerator UnlockSlotAsync_500()
        {
            DeckEdit _scene = MainSystem.ui.Get<DeckEdit>();

            if (_scene != null)
            {
                SWCoroutine coroutine = null;

                // This path animates only slot index 7 and waits for that animation to finish.
                CardLockItem _lockCardItem = _scene.GetLockCardBySlotIndex(7);

                if (_lockCardItem != null)
                {
                    _lockCardItem.UpdateUI(4);
                    coroutine = SWCoroutineManager.StartSWCoroutine(this, _lockCardItem.UnlockDirection());
                }

                while (coroutine != null && coroutine.IsDone == false)
                {
                    yield return null;
                }

                effectObj.SetActive(true);
                _scene.UpdateUI(false, false);

                AudioManager.PlaySFX2D(effectSe, AudioLoopType.NonLoop);

                yield return new WaitForSeconds(1f);

                popup.MoveToNext();

                effectObj.SetActive(false);
            }
        }
    }
}
