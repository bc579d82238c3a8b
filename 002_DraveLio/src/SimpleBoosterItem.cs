/*
 * A shop entry for a booster product that holds two product records and shows and sells one of
 * them, depending on whether user term 1 is active. When the term is active, UpdateUI reads the
 * extended product's package contents, taking the cash count and the premium booster value, and
 * builds a sprite and a "+cash" line from them. Otherwise it shows the normal product's image,
 * name and price with no cash line. A click opens the matching purchase popup, and a completed
 * purchase refreshes the Reward_v2 UI if it is open.
 */
using UnityEngine;

public class SimpleBoosterItem : MonoBehaviour
{
    [SerializeField] private UISprite productSprite;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel cashLabel;
    [SerializeField] private UILabel priceLabel;

    private ProductData ndata;
    private ProductData edata;

    public void UpdateUI(ProductData _ndata, ProductData _edata)
    {
        ndata = _ndata;
        edata = _edata;

        if (MainSystem.user.IsTermActivated(1))
        {
            long cash_s = 0;
            long premiumbooster_s = 0;
            System.Collections.Generic.List<WWWResponse.Shop.Resource_Package> packageList = MainSystem.shop.GetPackage(edata.ProductValue);
            // If several packages share a type, the last one wins; a type that is absent leaves
            // its value at 0.
            for (int i = 0; i < packageList.Count; ++i)
            {
                WWWResponse.Shop.Resource_Package package = packageList[i];

                switch ((ProductEnum)package.item_type)
                {
                    case ProductEnum.Cash:
                        cash_s = package.item_count;
                        break;

                    case ProductEnum.PremiumBooster:
                        premiumbooster_s = package.item_value;
                        break;
                }
            }

            Util.SetSpriteName(productSprite, StringTable.GetPremiumBoosterSprite(premiumbooster_s));
            cashLabel.text = string.Format("+{0} {1}", StringTable.GetNumber("N0", cash_s), StringTable.Get("ITEM_2"));
            nameLabel.text = StringTable.GetGoodsPart(edata.TextKey);
            priceLabel.text = edata.Money;
        }
        else
        {
            Util.SetSpriteName(productSprite, ndata.ProductImage);
            cashLabel.text = string.Empty;
            nameLabel.text = ndata.ProductName;
            priceLabel.text = ndata.Money;
        }
    }

    /// <summary>
    /// Term 1 is checked again at click time, so the popup follows the current term state even if
    /// UpdateUI ran earlier.
    /// </summary>
    void OnClick()
    {
        if (MainSystem.user.IsTermActivated(1))
        {
            ShopUI.BoosterExtendPopup popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.BoosterExtendPopup>();
            popup.OnPurchaseCompleteEvent += OnPurchaseSucceed;
            popup.UpdateUI(edata);
        }
        else
        {
            ShopUI.SingleCardPopup popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.SingleCardPopup>();
            popup.OnPurchaseCompleteEvent += OnPurchaseSucceed;
            popup.CreateBody(productSprite);
            popup.UpdateUI(ndata);
        }
    }

    void OnPurchaseSucceed()
    {
        Reward_v2 reward = MainSystem.ui.Get<Reward_v2>();
        if (reward != null)
            reward.UpdateUI();
    }
}
