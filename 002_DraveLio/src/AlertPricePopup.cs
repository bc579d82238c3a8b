/*
 * Fills a price-confirmation popup from optional arguments and leaves a label untouched when its
 * argument is empty. It adds the OK and close callbacks to events, which are raised after the
 * popup is popped from MainSystem's popup stack.
 */
using System;
using UnityEngine;

public class AlertPricePopup : BasePopup
{
    [SerializeField] protected UILabel _title;
    [SerializeField] protected UILabel _descLabel;
    [SerializeField] protected UISprite _btnIconSprite;
    [SerializeField] protected UILabel[] _btnLabel;
    [SerializeField] protected UIToggle _btnToggle;

    public event Action OnOkEvent;
    public event Action OnCloseEvent;

    public virtual void UpdateUI(string title = "", string desc = "", ProductPriceEnum _priceType = ProductPriceEnum.None, string btnText = "", Action _onOkEvent = null, Action _onCloseEvent = null)
    {
        if (false == string.IsNullOrEmpty(title))
        {
            _title.text = title;
        }

        if (false == string.IsNullOrEmpty(desc))
        {
            _descLabel.text = desc;
        }

        // The toggle is turned on for any price type except None, and only when the icon sprite
        // exists. The sprite name changes only for a real price type, so None keeps the old
        // sprite.
        if (null != _btnIconSprite)
        {
            if(_priceType != ProductPriceEnum.None)
                _btnIconSprite.spriteName = StringTable.GetPriceSprite(_priceType);

            _btnToggle.Set(ProductPriceEnum.None != _priceType, true);
        }

        if (false == string.IsNullOrEmpty(btnText))
        {
            // The same text goes to every button label.
            for (int i = 0, max = _btnLabel.Length; i < max; ++i)
            {
                _btnLabel[i].text = btnText;
            }
        }

        // Handlers accumulate across UpdateUI calls; they are never removed here.
        if (null != _onOkEvent)
        {
            OnOkEvent += _onOkEvent;
        }
        if (null != _onCloseEvent)
        {
            OnCloseEvent += _onCloseEvent;
        }
    }

    // UI Event
    public void OnOkClick()
    {
        if (false == IsClosed)
        {
            MainSystem.ui.main.Popup.PopPopup(parent);
            if (null != OnOkEvent)
            {
                OnOkEvent();
            }
        }
    }

    public override void OnCloseClick()
    {
        if (false == IsClosed)
        {
            MainSystem.ui.main.Popup.PopPopup(parent);
            if (null != OnCloseEvent)
            {
                OnCloseEvent();
            }
        }
    }
}
