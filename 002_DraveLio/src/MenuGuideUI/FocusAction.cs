/*
 * Moves guide markers onto the deck editor element a tutorial step points at: a deck preset, a
 * card or a locked slot. The type picks the element, DoAction finds the world-space centre of its
 * bounds with NGUI, and SetTargetPosition places every marker there plus an offset. The card ids
 * are values the menu guide cached when its deck lookups ran, so the matching deck lookup must run
 * before any card-focus type.
 */
using UnityEngine;
using WWWResponse;
using TordeVia;

namespace MenuGuideUI
{
    public class FocusAction : BaseAction
    {
        /// <summary>
        /// Values group by hundreds: 2xx is card upgrade, 3xx card change, 400 and 500 the slot
        /// unlocks, and 600 training. CheckDeckAction uses the same numbers for its checks.
        /// </summary>
        public enum CheckEnum
        {
            NONE = 0,

            CARD_UPGRADE_FOCUS_DECK = 201,
            CARD_UPGRADE_FOCUS_CARD = 202,

            CARD_CHANGE_FOCUS_DECK = 301,
            CARD_CHANGE_FOCUS_CARD_TO_CHANGE = 302,

            UNLOCK_SLOT7_FOCUS_SLOT = 400,
            UNLOCK_SLOT8_FOCUS_SLOT = 500,
            TRAINING = 600,
        }

        [SerializeField]
        CheckEnum type;
        /// <summary>
        /// Every transform here is moved to the same point; an empty array moves nothing.
        /// </summary>
        [SerializeField]
        Transform[] target;
        /// <summary>
        /// Added in each marker's local space after the world placement, so it is measured in the
        /// parent's units.
        /// </summary>
        [SerializeField]
        Vector3 offset;

        public override Coroutine DoAction()
        {
            // Each branch leaves the markers where they are if the deck editor, the item or the
            // card is not found.
            if (type == CheckEnum.CARD_UPGRADE_FOCUS_DECK)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    int deckId = MainSystem.user.MenuGuide.GetCardUpgradeDeckId();
                    DeckItem item = deckEdit.GetPreset(deckId);
                    if (null != item)
                    {
                        SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(item.transform).center);
                    }
                }
            }
            else if (type == CheckEnum.CARD_UPGRADE_FOCUS_CARD)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    // Reads the card cached by the last GetCardUpgradeDeckId call, so
                    // CARD_UPGRADE_FOCUS_DECK or an upgrade check must have run first; the value
                    // is 0 if none has.
                    int cardId = MainSystem.user.MenuGuide.GetCardUpgradeCardId();
                    // Only a card for which the user has card data is searched for in the editor.
                    if (null != MainSystem.user.GetCard(cardId))
                    {
                        CardItem card = deckEdit.FindCard(cardId);
                        if (null != card)
                        {
                            SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(card.transform).center);
                        }
                    }
                }
            }
            else if (type == CheckEnum.CARD_CHANGE_FOCUS_DECK)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    int deckId = MainSystem.user.MenuGuide.GetCardChangeDeckId();
                    DeckItem item = deckEdit.GetPreset(deckId);
                    if (null != item)
                    {
                        SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(item.transform).center);
                    }
                }
            }
            else if (type == CheckEnum.CARD_CHANGE_FOCUS_CARD_TO_CHANGE)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    // Set by GetCardChangeDeckId: the owned card outside the deck that was chosen
                    // to bring in.
                    int cardId = MainSystem.user.MenuGuide.GetCardChangeFromCardId();
                    if (null != MainSystem.user.GetCard(cardId))
                    {
                        CardItem card = deckEdit.FindCard(cardId);
                        if (null != card)
                        {
                            SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(card.transform).center);
                        }
                    }
                }
            }
            else if (type == CheckEnum.UNLOCK_SLOT7_FOCUS_SLOT)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    // Slot indexes are zero-based, so 6 is the seventh slot and 7 the eighth.
                    CardLockItem item = deckEdit.GetLockCardBySlotIndex(6);
                    if (null != item)
                    {
                        SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(item.transform).center);
                    }
                }
            }
            else if (type == CheckEnum.UNLOCK_SLOT8_FOCUS_SLOT)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    CardLockItem item = deckEdit.GetLockCardBySlotIndex(7);
                    if (null != item)
                    {
                        SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(item.transform).center);
                    }
                }
            }
            else if (type == CheckEnum.TRAINING)
            {
                DeckEdit deckEdit = MainSystem.ui.Get<DeckEdit>();
                if (null != deckEdit)
                {
                    // Leader card cached by GetCardTrainingDeckId.
                    int cardId = MainSystem.user.MenuGuide.GetCardTrainingCardId();
                    if (null != MainSystem.user.GetCard(cardId))
                    {
                        CardItem card = deckEdit.FindCard(cardId);
                        if (null != card)
                        {
                            SetTargetPosition(NGUIMath.CalculateAbsoluteWidgetBounds(card.transform).center);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The world position is set first and the offset added to localPosition afterwards; in the
        /// reverse order the world assignment would overwrite the offset.
        /// </summary>
        private void SetTargetPosition(Vector3 _position)
        {
            for (int i = 0; i < target.Length; ++i)
            {
                target[i].position = _position;

                target[i].localPosition += this.offset;
            }
        }
    }
}
