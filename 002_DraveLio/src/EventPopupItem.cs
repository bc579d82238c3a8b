/*
 * Fills one reward entry of an event popup from a shop package record and reacts when the player
 * taps it. UpdateUI stores the record and dispatches on its item type to a per-type method, which
 * switches sprites, toggles and labels on or off and sets their text. The currency and pack
 * methods first call UpdateResourceUI to hide everything, then turn back on only the sprites they
 * use. Rune entries are drawn through a RuneItem child that is created on first use. OnClick reads
 * the record stored by UpdateUI to open a card info popup, a pack popup or a toast, so it must run
 * only after UpdateUI.
 */
using UnityEngine;


public class EventPopupItem : MonoBehaviour
{
    #region Inspector

    [SerializeField] FoilCardItem foilCard;
    [SerializeField] UISprite emblemSprite;
    [SerializeField] UISprite portraitSprite;
    [SerializeField] UISprite resourceSprite;
    [SerializeField] UISprite cardpackSprite;
    [SerializeField] GameObject costToggle;
    [SerializeField] UILabel costLabel;
    [SerializeField] UILabel countLabel;
    [SerializeField] GameObject leaderToggle;
    [SerializeField] UISprite gradeSprite;
    [SerializeField] BoxCollider2D boundary;
    /// <summary>
    /// Record passed to the last UpdateUI call; OnClick reads it, and it stays null until UpdateUI
    /// has run.
    /// </summary>
    WWWResponse.Shop.Resource_Package _prop;

    [Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    [SerializeField] RuneItem slotPrefab;
    [Header("동적 생성된 Prefab의 Parent Transform")]
    [SerializeField] Transform prefabParent;

    /// <summary>
    /// The item's layout size comes from the boundary collider's size, not from its widgets.
    /// </summary>
    public float PrefabWidth   { get { return boundary.size.x; } }
    public float PrefabHeight  { get { return boundary.size.y; } }

    RuneItem slot;

    #endregion

    #region 프로퍼티
    public int cardId
    {
        get;
        set;
    }

    /// <summary>
    /// The slot is created on first access only, so entries that never show a rune carry no
    /// RuneItem child. Every widget under it gets its depth raised by 100 so it draws above this
    /// item's own widgets, and all its colliders are turned off so the slot itself takes no
    /// touches.
    /// </summary>
    RuneItem Slot { get {
            if (slot == null)
            {
                slot = Instantiate(slotPrefab, prefabParent) as RuneItem;
                var uiList = slot.GetComponentsInChildren<UIWidget>();
                for (int i = 0; i < uiList.Length; ++i)
                    uiList[i].depth += 100;
                var colliderList = slot.GetComponentsInChildren<Collider2D>();
                for (int i = 0; i < colliderList.Length; ++i)
                    colliderList[i].enabled = false;
            }
            return slot;
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// Item types with no case here change nothing on screen, so the visuals from the previous call
    /// stay while _prop already holds the new record.
    /// </summary>
    public void UpdateUI( WWWResponse.Shop.Resource_Package prop )
    {
        _prop = prop;
        switch ( (ProductEnum)prop.item_type )
        {
            case ProductEnum.Card:        UpdateCardUI( prop.item_value, prop.item_count ); break;
            case ProductEnum.FoilCard:    UpdateFoilCardUI( prop.item_value ); break;
            case ProductEnum.Gold:        UpdateGoldUI( prop.item_count ); break;
            case ProductEnum.Cash:        UpdateCashUI( prop.item_count ); break; 
            case ProductEnum.Mileage:    UpdateMileageUI( prop.item_count ); break;
            case ProductEnum.Pack:        UpdatePackUI( prop.item_value, prop.item_count ); break;
            case ProductEnum.EventToken:  UpdateEventTokenUI( prop.item_value, prop.item_count ); break;
            case ProductEnum.Rune:        UpdateRuneUI( prop.item_value, prop.item_count ); break;
            case ProductEnum.RuneMaterial:      UpdateRuneMaterialUI( prop.item_value, prop.item_count ); break;
            case ProductEnum.ETC_Material:      UpdateETCMaterialUI(prop.item_value, prop.item_count); break;
            case ProductEnum.RunePack:  UpdateRunePackUI(prop.item_value, prop.item_count); break;
        }
    }

    /// <summary>
    /// Looks up the card and shows its era emblem, portrait and cost. The cost toggle is hidden
    /// when UNIT_COST is 0, and the leader toggle follows IsFrame. A count of 3 shows as "x3", and
    /// the portrait is set with foil id 0.
    /// </summary>
    public void UpdateCardUI( int _cardId, int _count )
    {
        CardProperty cardProp = GameBridge.GetCardProperty( _cardId );

        emblemSprite.gameObject.SetActive( true );
        portraitSprite.gameObject.SetActive( true );
        resourceSprite.gameObject.SetActive( false );
        costToggle.SetActive( cardProp.UNIT_COST != 0 );
        leaderToggle.SetActive( cardProp.IsFrame );

        Util.SetSpriteName( emblemSprite, StringTable.GetEraSprite2(cardProp.ERA) );
        costLabel.text = cardProp.UNIT_COST.ToString();
        countLabel.text = string.Format( "x{0}", _count );
        foilCard.SetPortraitA(_cardId, 0);
    }

    public void UpdateFoilCardUI( int _foilId )
    {
        // The card id is taken from the middle digits of the foil id: for 1234567, 1234567 / 100 =
        // 12345, and 12345 % 10000 = 2345.
        int cardId = ( _foilId / 100 ) % 10000;
        CardProperty cardProp = GameBridge.GetCardProperty( cardId );

        emblemSprite.gameObject.SetActive( true );
        portraitSprite.gameObject.SetActive( true );
        resourceSprite.gameObject.SetActive( false );
        costToggle.SetActive( cardProp.UNIT_COST != 0 );
        leaderToggle.SetActive( cardProp.IsFrame );

        Util.SetSpriteName( emblemSprite, StringTable.GetEraSprite2(cardProp.ERA) );
        costLabel.text = cardProp.UNIT_COST.ToString();
        // A foil entry shows no count, and the full foil id goes to the portrait instead of 0.
        countLabel.text = string.Empty;
        foilCard.SetPortraitA( cardId, _foilId );
    }

    /// <summary>
    /// Shared first step for the currency and pack entries. It hides every sprite and toggle this
    /// item controls except gradeSprite, and writes the value with the "N0" format. Callers then
    /// re-enable only the parts they use.
    /// </summary>
    public void UpdateResourceUI( long _value )
    {
        emblemSprite.gameObject.SetActive( false );
        costToggle.SetActive( false );
        portraitSprite.gameObject.SetActive( false );
        resourceSprite.gameObject.SetActive( false );
        cardpackSprite.gameObject.SetActive( false );
        leaderToggle.SetActive( false );

        countLabel.text = StringTable.GetNumber( "N0", _value );
    }

    /// <summary>
    /// Gold, cash, mileage and event token entries follow the same pattern: reset through
    /// UpdateResourceUI, show the grade sprite at grade 1, then show resourceSprite with the
    /// currency icon. The gold and cash icons are chosen from the amount.
    /// </summary>
    public void UpdateGoldUI( long _value )
    {
        UpdateResourceUI( _value );

        gradeSprite.gameObject.SetActive( true );
        StringTable.GetGradeSprite( gradeSprite, 1 );
        resourceSprite.gameObject.SetActive( true );
        Util.SetSpriteName( resourceSprite, StringTable.GetGoldSprite( _value ) );
    }

    public void UpdateCashUI( long _value )
    {
        UpdateResourceUI( _value );

        gradeSprite.gameObject.SetActive( true );
        StringTable.GetGradeSprite( gradeSprite, 1 );
        resourceSprite.gameObject.SetActive( true );
        Util.SetSpriteName( resourceSprite, StringTable.GetCashSprite(_value) );
    }

    public void UpdateEventTokenUI( int _coin_id, int _count )
    {
        UpdateResourceUI( _count );

        gradeSprite.gameObject.SetActive( true );
        StringTable.GetGradeSprite( gradeSprite, 1 );
        resourceSprite.gameObject.SetActive( true );
        // When no token property exists for the id, resourceSprite is still shown but keeps
        // whatever sprite name it had before.
        TokenEventProperty property =  GameBridge.GetTokenEventProperty(_coin_id);
        if(property != null)
        {
            Util.SetSpriteName(resourceSprite, property.COIN_IMG_SMALL);
        }
    }

    public void UpdateMileageUI( long _value )
    {
        UpdateResourceUI( _value );

        gradeSprite.gameObject.SetActive( true );
        StringTable.GetGradeSprite( gradeSprite, 1 );
        resourceSprite.gameObject.SetActive( true );
        Util.SetSpriteName( resourceSprite, StringTable.GetPriceSprite( ProductPriceEnum.Mileage ) );
    }

    /// <summary>
    /// Hides the same widgets as UpdateResourceUI plus gradeSprite, then lets the rune slot draw
    /// the rune; the first access to Slot instantiates it.
    /// </summary>
    public void UpdateRuneUI( int _value, int _count )
    {
        emblemSprite.gameObject.SetActive( false );
        costToggle.SetActive( false );
        portraitSprite.gameObject.SetActive( false );
        resourceSprite.gameObject.SetActive( false );
        cardpackSprite.gameObject.SetActive( false );
        leaderToggle.SetActive( false );
        gradeSprite.gameObject.SetActive( false );

        countLabel.text = StringTable.GetNumber( "N0", _count );

        this.Slot.UpdateUI( 30, Equipment.SubType.Rune, _value);
    }

    public void UpdateRuneMaterialUI(int _value, int _count)
    {
        emblemSprite.gameObject.SetActive(false);
        costToggle.SetActive(false);
        portraitSprite.gameObject.SetActive(false);
        resourceSprite.gameObject.SetActive(false);
        cardpackSprite.gameObject.SetActive(false);
        leaderToggle.SetActive(false);
        gradeSprite.gameObject.SetActive(false);

        countLabel.text = StringTable.GetNumber("N0", _count);


        var p = GameBridge.GetCommonItemProperty(_value);
        // The item's last decimal digit is passed as the second argument: for value 2043 that is
        // 3.
        this.Slot.UpdateMaterial(p.ICON_RESOURCE, _value % 10, -1, false);
    }

    public void UpdateETCMaterialUI(int _value, int _count)
    {
        // UpdateResourceUI writes _value into countLabel; that text is replaced by the count
        // below, so the label ends up showing the count.
        UpdateResourceUI(_value);

        gradeSprite.gameObject.SetActive(true);
        StringTable.GetGradeSprite(gradeSprite, 1);
        var itemProp = GameBridge.GetCommonItemProperty(_value);
        resourceSprite.gameObject.SetActive(true);
        Util.SetSpriteName(resourceSprite, itemProp.ICON_RESOURCE);
        countLabel.text = StringTable.GetNumber("N0", _count);
    }

    /// <summary>
    /// Rune packs and card packs share this layout: the grade sprite is hidden, the pack art is set
    /// on cardpackSprite from the pack's RESOURCE, and a count of 2 shows as "x2". The two methods
    /// differ only in the lookup, GetRunePack versus GetPack.
    /// </summary>
    public void UpdateRunePackUI(int _value, int _count)
    {
        UpdateResourceUI(_count);

        var packInfo = GameBridge.GetRunePack(_value, true);
        gradeSprite.gameObject.SetActive(false);
        cardpackSprite.gameObject.SetActive(true);
        Util.SetSpriteName(cardpackSprite, packInfo.RESOURCE);
        countLabel.text = string.Format("x{0}", _count);
    }

    public void UpdatePackUI(int _value, int _count)
    {
        UpdateResourceUI(_count);

        var packInfo = GameBridge.GetPack(_value, true);
        gradeSprite.gameObject.SetActive(false);
        cardpackSprite.gameObject.SetActive(true);
        Util.SetSpriteName(cardpackSprite, packInfo.RESOURCE);
        countLabel.text = string.Format("x{0}", _count);
    }
    #endregion

    /// <summary>
    /// Uses the record from the last UpdateUI call, so it must not run before one. Item types
    /// without a case do nothing.
    /// </summary>
    public void OnClick()
    {
        int cardId = 0;

        switch( (ProductEnum)_prop.item_type )
        {
            case ProductEnum.Card:
                {
                    cardId = _prop.item_value;
                    // A card whose TYPE is 100 opens a text detail popup instead of the card info
                    // popup, and the method returns early.
                    if (GameBridge.GetCardProperty(cardId).TYPE == 100)
                    {
                        MainSystem.ui.main.Popup.CreatePopup<ShopUI.ProductDetailPopup>().UpdateUI(StringTable.Get("GOODS_DETAIL_11001"));
                        return;
                    }
                        
                    CardInfoPopup.Show(cardId, 0, 1, 0, CardInfoEnum.SHOP_CARDINFO);
                break;
                }
            case ProductEnum.FoilCard:
                // Uses the same foil-to-card digit extraction as UpdateFoilCardUI, then opens the
                // same card info popup as for a plain card.
                cardId = ( _prop.item_value / 100 ) % 10000;
                CardInfoPopup.Show( cardId, 0, 1, 0, CardInfoEnum.SHOP_CARDINFO );
                break;
            case ProductEnum.Gold:
            case ProductEnum.Cash:
            case ProductEnum.Mileage:
            case ProductEnum.EventToken:

                // Currency toasts put the amount first and look up the name with value 0 rather
                // than the record's item value.
                MainSystem.ui.main.Popup.CreateToast( string.Format( "{0} {1}",
                    StringTable.GetNumber( "N0", _prop.item_count ),
                    StringTable.GetProductName( (ProductEnum)_prop.item_type, 0 ) ) );
                break;

            case ProductEnum.Pack:
                var popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.CardPackPackagePopup>();
                popup.UpdatePackUI( _prop.item_value, "0", ProductEnum.Pack );
                break;

            case ProductEnum.Rune:
            case ProductEnum.RuneMaterial:
                // Rune toasts put the item name first and the amount after an "x", the reverse of
                // the currency order.
                MainSystem.ui.main.Popup.CreateToast(string.Format("{0} x{1}",
                    StringTable.GetProductName((ProductEnum)_prop.item_type, _prop.item_value),
                    StringTable.GetNumber("N0", _prop.item_count)));
                break;

            case ProductEnum.ETC_Material:
                // Only item value 10101 uses the currency order, amount first; every other
                // material uses the name followed by "x" and the amount.
                if (_prop.item_value == 10101)
                {
                    MainSystem.ui.main.Popup.CreateToast(string.Format("{0} {1}",
                    StringTable.GetNumber("N0", _prop.item_count),
                    StringTable.GetProductName((ProductEnum)_prop.item_type, _prop.item_value)));
                }
                else
                {
                    MainSystem.ui.main.Popup.CreateToast(string.Format("{0} x{1}",
                        StringTable.GetProductName((ProductEnum)_prop.item_type, _prop.item_value),
                        StringTable.GetNumber("N0", _prop.item_count)));
                }
                break;

            case ProductEnum.RunePack:
                // Opens the same package popup as ProductEnum.Pack, but passes RunePack as the
                // product type.
                var popup2 = MainSystem.ui.main.Popup.CreatePopup<ShopUI.CardPackPackagePopup>();
                popup2.UpdatePackUI( _prop.item_value, "0", ProductEnum.RunePack );
                break;
        }
    }
}
