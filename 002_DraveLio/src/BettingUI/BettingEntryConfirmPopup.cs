/*
 * Confirmation popup for entering a betting event with one card: UpdateUI builds a card preview
 * and shows the event's entry card count, clicking the card opens its info, and confirming closes
 * the popup and raises OnConfirmClickEvent with the card id.
 */
using System;
using UnityEngine;

namespace BettingUI
{
    public class BettingEntryConfirmPopup : BasePopup
    {
        [SerializeField]
        private Transform cardParent;
        [SerializeField]
        private CardItem cardPrefab;
        [SerializeField]
        private UILabel countLabel;

        private int cardId;

        public event Action<int> OnConfirmClickEvent;

        public void UpdateUI(BettingWrapper _data, int _cardId)
        {
            cardId = _cardId;

            // A new card is instantiated under cardParent on every UpdateUI call.
            CardItem card = ResourceManager.Instantiate<CardItem>(cardPrefab);
            card.transform.parent = cardParent;
            card.transform.localScale = Vector3.one;
            card.transform.localPosition = Vector3.zero;

            card.OnClickEvent += (CardItem _arg) =>
            {
                OnCardClick();
            };
            card.UpdateUI(cardId);

            countLabel.text = string.Format("x{0}", _data.EntryCardCount);
        }

        public void OnConfirmClick()
        {
            // The popup closes before listeners receive the card id.
            Close();

            if (OnConfirmClickEvent != null)
            {
                OnConfirmClickEvent(cardId);
            }
        }

        public void OnCardClick()
        {
            // A card the user owns opens with level and count shown; an unowned card opens with no
            // extra info.
            CardData cardData = MainSystem.user.GetCard(cardId);

            if (cardData == null)
            {
                CardInfoPopup.Show(cardId, CardInfoEnum.NONE);
            }
            else
            {
                CardInfoPopup.Show(cardId, cardData, CardInfoEnum.LEVEL | CardInfoEnum.COUNT);
            }
        }
    }
}
