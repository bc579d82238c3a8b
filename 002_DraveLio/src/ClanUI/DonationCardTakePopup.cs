/*
 * Shows the donations received for one card. The donor entries are sorted by count, the card of
 * the top entry is displayed, one row is listed per donor, and the label shows the total count.
 * Nothing is built for a null or empty list. Show creates the popup and fills it from the given
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    public class DonationCardTakePopup : BasePopup
    {
        [SerializeField] private CardItem cardPrefab;
        [SerializeField] private Transform cardParent;
        [SerializeField] private UILabel takeCountLabel;

        [SerializeField, Header("Scroll")] private UIScrollView scrollView;
        [SerializeField] private UIGrid grid;
        [SerializeField] private DonationCardTakePopupItem selectItem;

        private int cardId = -1;

        public void UpdateUI(List<PktCardDonorInfo> _cardDonorList)
        {
            if (_cardDonorList != null && _cardDonorList.Count > 0)
            {
                // The comparison l - r sorts by cardCnt in descending order, so counts 2,5,1
                // become 5,2,1. The card shown comes from the first, largest entry.
                _cardDonorList.Sort((PktCardDonorInfo r, PktCardDonorInfo l) => { return l.cardCnt - r.cardCnt; });
                cardId = _cardDonorList[0].cardId;

                // The result is used without a null check, so the card must be in the user's
                // inventory.
                var card = MainSystem.user.GetCard(cardId);

                var cardItem = ResourceManager.Instantiate(cardPrefab) as CardItem;
                cardItem.transform.parent = cardParent;
                cardItem.transform.localPosition = Vector3.zero;
                cardItem.transform.localScale = Vector3.one;
                cardItem.UpdateUI(card.GetCardId(), 0, CardInfoEnum.COUNT);
                cardItem.UpdateLevelUI(card);
                cardItem.UpdateCountUI(card);

                scrollView.ResetPosition();

                var totalProvideCount = 0;
                for (var i = 0; i < _cardDonorList.Count; i++)
                {
                    var item = ResourceManager.Instantiate(selectItem) as DonationCardTakePopupItem;
                    item.transform.parent = grid.transform;
                    item.transform.localScale = Vector3.one;
                    item.UpdateUI(_cardDonorList[i]);
                    NGUITools.SetActiveSelf(item.gameObject, true);
                    // Sums every donor's count, so 5, 2 and 1 show 8.
                    totalProvideCount += _cardDonorList[i].cardCnt;
                }

                grid.Reposition();
                // Position is reset again after Reposition so the scroll view starts at the top of
                // the laid-out rows.
                scrollView.ResetPosition();

                takeCountLabel.text = totalProvideCount.ToString();
            }
        }

        public static void Show(List<PktCardDonorInfo> cardDonorList)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<DonationCardTakePopup>();
            popup.UpdateUI(cardDonorList);
        }
    }
}
