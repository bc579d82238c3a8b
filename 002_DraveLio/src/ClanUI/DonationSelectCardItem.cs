/*
 * One selectable card entry in the donation list. UpdateUI spawns a card view under cardParent,
 * shows its level, count and name, and keeps the card and the selection callback. A click opens
 * the card info popup in donation-select mode and hands it the callback, so the actual selection
 * happens in that popup.
 */
using System;
using UnityEngine;

namespace ClanUI
{
    [ExecuteInEditMode]
    public class DonationSelectCardItem : MonoBehaviour
    {
        [SerializeField] public Transform cardParent;
        [SerializeField] public CardItem cardPrefab;
        [SerializeField] private UILabel cardName;

        private CardData cardData;
        private Action<int> onSelect;

        public void UpdateUI(CardData _card, Action<int> _onSelect)
        {
            cardData = _card;
            var cardItem = ResourceManager.Instantiate(cardPrefab) as CardItem;
            cardItem.transform.parent = cardParent;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.transform.localScale = Vector3.one;
            // Clicks on the spawned card view go to OnClick; the CardItem argument is ignored.
            cardItem.OnClickEvent += (CardItem _arg0) => { OnClick(); };
            cardItem.UpdateUI(_card.GetCardId(), 0, CardInfoEnum.DONATION_SELECT);
            cardItem.UpdateLevelUI(_card);
            cardItem.UpdateCountUI(_card);

            cardName.text = StringTable.GetCardName(_card.GetCardId());

            onSelect = _onSelect;
        }

        public void OnClick()
        {
            CardInfoPopup.Show(cardData.GetCardId(), CardInfoEnum.DONATION_SELECT).UpdateDonationCardUI(cardData.GetCardId(), onSelect);
        }
    }
}
