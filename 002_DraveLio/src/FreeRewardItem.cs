/*
 * Shows one reward cell. SetData hides every icon and the highlight, reveals the one that matches
 * the product type and writes the count, with an X prefix for packs and cards. The popup toggles
 * the highlight through SetActiveSelect, and ShowRewardEffect sends a copy of the gold or cash
 * sprite to the main menu's reward effect.
 */
using UnityEngine;

public class FreeRewardItem : MonoBehaviour
{
    [SerializeField]
    private UISprite imgRewardGold = null;
    [SerializeField]
    private UISprite imgRewardCash = null;
    [SerializeField]
    private GameObject packImage = null;
    [SerializeField]
    private PackImgSetting packImageSetting = null;
    [SerializeField]
    private UILabel labelCount = null;
    [SerializeField]
    private CardItem cardPrefab = null;
    [SerializeField]
    private GameObject selectGroup = null;
    void Start()
    {
    }

    public void SetData(int _type, int _value, int _count)
    {
        imgRewardGold.gameObject.SetActive(false);
        imgRewardCash.gameObject.SetActive(false);
        packImage.SetActive(false);
        selectGroup.SetActive(false);
        // Types other than the four handled leave every icon hidden and labelCount holding its
        // previous text.
        ProductEnum rewardType = (ProductEnum)_type;
        switch (rewardType)
        {
            case ProductEnum.Gold:
                imgRewardGold.gameObject.SetActive(true);
                labelCount.text = string.Format("{0}", _count);
                break;
            case ProductEnum.Cash:
                imgRewardCash.gameObject.SetActive(true);
                labelCount.text = string.Format("{0}", _count);
                break;
            case ProductEnum.Pack:
                packImage.gameObject.SetActive(true);
                // Falls back to the CARDPACK_01 drawer and no effect when GetPack finds no pack
                // for _value.
                string packDrawer = "CARDPACK_01";
                string packEffect = string.Empty;
                PackProperty prop = GameBridge.GetPack(_value, true);
                if (prop != null)
                {
                    packDrawer = prop.RESOURCE;
                    packEffect = prop.EFFECT;
                }
                packImageSetting.Set(packDrawer, packEffect);
                labelCount.text = string.Format("X {0}", _count);
                break;
            case ProductEnum.Card:
                // Card rewards have no dedicated icon; the card is parented under this cell at the
                // gold sprite's position at unit scale, and labelCount takes an X prefix for cards and
                // packs only.
                CardItem instance = ResourceManager.Instantiate<CardItem>(cardPrefab);
                instance.transform.parent = transform;
                instance.transform.position = imgRewardGold.transform.position;
                instance.transform.localScale = Vector3.one;

                instance.UpdateUI(_value, 0, CardInfoEnum.NONE);
                labelCount.text = string.Format("X {0}", _count);
                break;
        }
    }

    /// <summary>
    /// Turns the highlight frame on or off; the popup's roulette moves it from cell to cell.
    /// </summary>
    public void SetActiveSelect(bool _enable)
    {
        selectGroup.SetActive(_enable);
    }

    /// <summary>
    /// Only Gold and Cash produce a floating effect; any other type does nothing here.
    /// </summary>
    public void ShowRewardEffect(ProductEnum _productEnum)
    {
        switch (_productEnum)
        {
            case ProductEnum.Gold:
                MainSystem.ui.main.Menu.ShowRewardEffect(_productEnum, Util.ToCopy(imgRewardGold).ToFloating());
                break;
            case ProductEnum.Cash:
                MainSystem.ui.main.Menu.ShowRewardEffect(_productEnum, Util.ToCopy(imgRewardCash).ToFloating());
                break;
        }
    }
}
