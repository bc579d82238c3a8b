/*
 * Draws one step row of the stepped card product: step number, card, count, name, sale state,
 * price and grade-colored glow, all from the step's goods entry. The card view is created once per
 * row and reused on later updates, with a click handler that opens card info.
 * ShowPurchaseCompleteEffect animates a copy of that card, so it needs UpdateUI to have found
 * product data at least once.
 */
using LeaderTraining;
using UnityEngine;

namespace ShopUI
{
    public class ExtendCardPopupItem : MonoBehaviour
    {
        [SerializeField] private UILabel stepLabel;
        [SerializeField] private CardItem cardPrefab;
        [SerializeField] private Transform cardParent;
        [SerializeField] private UILabel countLabel;
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private GameObject saleToggle;
        [SerializeField] private UILabel saleLabel;
        [SerializeField] private UISprite priceSprite;
        [SerializeField] private GameObject originalToggle;
        [SerializeField] private UILabel originalLabel;
        [SerializeField] private UILabel priceLabel;
        [SerializeField] private UITable priceTable;
        [SerializeField] private UISprite[] glowSprite;

        private CardItem cardItem;

        public void UpdateUI(ExtendCardProperty _edata)
        {
            stepLabel.text = _edata.STEP.ToString();
            var productData = MainSystem.shop.GetProductData(_edata.GOODS_ID);
            // When no product matches the goods id, only the step label changes and the rest keeps
            // its earlier content.
            if (productData != null)
            {
                countLabel.text = string.Format("X{0}", productData.ProductCount);
                nameLabel.text = StringTable.GetCardName(productData.ProductValue);
                // The card and its click subscription are created once, so repeated updates do not
                // stack handlers.
                if (cardItem == null)
                {
                    cardItem = ResourceManager.Instantiate(cardPrefab);
                    cardItem.transform.parent = cardParent;
                    cardItem.transform.localPosition = Vector3.zero;
                    cardItem.transform.localRotation = Quaternion.identity;
                    cardItem.transform.localScale = Vector3.one;
                    cardItem.OnClickEvent += OnCardClick;
                }
                cardItem.UpdateUI(productData.ProductValue);
                saleToggle.SetActive(productData.IsSale);
                saleLabel.text = productData.SaleText;
                Util.SetSpriteName(priceSprite, StringTable.GetPriceSprite(productData.PriceType));
                originalToggle.SetActive(productData.IsSale);
                originalLabel.text = StringTable.GetNumber("N0", productData.PriceOriginal);
                priceLabel.text = StringTable.GetNumber("N0", productData.Price);
                priceTable.Reposition();

                // The glow is colored only when at least two sprites are assigned: the first gets
                // the grade's basic color and the second its alternate.
                if (glowSprite.Length >= 2)
                {
                    var defaultColor = MainSystem.config.GetGradeColor(cardItem.Grade);
                    glowSprite[0].color = defaultColor.Basic;
                    glowSprite[1].color = defaultColor.Alt0;
                }
            }
        }

        public void ShowPurchaseCompleteEffect()
        {
            // A copy is animated so the row's own card stays in place.
            var card = Util.ToCopy(cardItem);
            card.UpdateDragUI(true);
            MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Card, Util.ToFloating(card));
        }

        private void OnCardClick(CardItem _target)
        {
            CardInfoPopup.Show(_target.CardId, CardInfoEnum.SHOP_CARDINFO);
        }
    }
}
