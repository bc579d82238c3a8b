/*
 * Fills one prize slot from a ScratchResourceItemData and its counts. UpdateUI switches on the
 * item type: card items show the card panel with era, portraits, leader mark, grade and an "x"
 * count. Gold and mileage items show the other panel with a currency sprite and the item's own
 * count. The stock-out overlay follows the remaining count. The stored data is read again when the
 * slot is clicked, so UpdateUI must run before OnClick.
 */
using UnityEngine;

public class PrizeCard : MonoBehaviour
{
    [SerializeField]
    [Header("CardInfo")]
    private GameObject cardInfo;
    [SerializeField]
    private UISprite factionSprite;
    [SerializeField]
    private UISprite portraitSprite;
    [SerializeField]
    private UISprite grayScalePortraitSprite;
    [SerializeField]
    private GameObject leaderGameObject;
    [SerializeField]
    private UISprite gradeSprite;

    [SerializeField]
    [Header("OtherInfo")]
    private GameObject otherInfo;
    [SerializeField]
    private UISprite otherSprite;

    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel leftCountLabel;
    [SerializeField]
    private GameObject stockOutGameObject;

    /// <summary>
    /// Set by UpdateUI and read by OnClick to decide whether a card popup opens.
    /// </summary>
    private ScratchResourceItemData data;

    public void UpdateUI(ScratchResourceItemData resourceData, int _cardCount, int _leftCount)
    {
        data = resourceData;
        // Item types other than Card, Gold and Mileage match no case, so both panels keep whatever
        // state they had.
        ProductEnum eProduct = (ProductEnum)data.ITEM_TYPE;

        switch (eProduct)
        {
            case ProductEnum.Card:
                {
                    // For card items, ITEM_VALUE is the card id used for the property lookup, both
                    // portraits and the popup.
                    var id = data.ITEM_VALUE;
                    CardProperty cp = GameBridge.GetCardProperty(id);
                    factionSprite.spriteName = StringTable.GetEraSprite2((int)cp.ERA);
                    StringTable.GetPortraitA(portraitSprite, id, (int)cp.TYPE);
                    StringTable.GetPortraitA(grayScalePortraitSprite, id, (int)cp.TYPE);

                    leaderGameObject.SetActive(cp.IsFrame);
                    StringTable.GetGradeSprite(gradeSprite, (int)cp.GRADE);

                    // Only card items use _cardCount; gold and mileage show data.ITEM_COUNT and
                    // ignore it.
                    countLabel.text = string.Format("x{0}", _cardCount);

                    NGUITools.SetActiveSelf(cardInfo, true);
                    NGUITools.SetActiveSelf(otherInfo, false);
                }
                break;
            case ProductEnum.Gold:
                Util.SetSpriteName(otherSprite, StringTable.GetPriceSprite(ProductPriceEnum.Gold));
                // Resizes the sprite to its source size, because gold and mileage sprites share
                // this widget.
                otherSprite.MakePixelPerfect();

                countLabel.text = string.Format("{0}", data.ITEM_COUNT);

                NGUITools.SetActiveSelf(cardInfo, false);
                NGUITools.SetActiveSelf(otherInfo, true);
                break;
            case ProductEnum.Mileage:
                Util.SetSpriteName(otherSprite, StringTable.GetPriceSprite(ProductPriceEnum.Mileage));
                otherSprite.MakePixelPerfect();

                countLabel.text = string.Format("{0}", data.ITEM_COUNT);

                NGUITools.SetActiveSelf(cardInfo, false);
                NGUITools.SetActiveSelf(otherInfo, true);
                break;
        }

        // At zero or below, the left-count text is not rewritten and the stock-out overlay shows
        // instead.
        if (_leftCount > 0)
        {
            leftCountLabel.text = string.Format(StringTable.Get("SPECIALPACKAGE_LEFT_COUNT"), _leftCount);
        }

        NGUITools.SetActiveSelf(stockOutGameObject, _leftCount <= 0);

    }

    private void OnClick()
    {
        // Only card prizes react to clicks.
        if (data.ITEM_TYPE == (int)ProductEnum.Card)
            CardInfoPopup.Show(data.ITEM_VALUE, CardInfoEnum.SHOP_CARDINFO);
    }
}
