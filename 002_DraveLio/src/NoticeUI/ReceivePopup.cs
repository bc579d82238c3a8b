/*
 * Shows the gold, cash and mileage gained by a take-all claim, each in a fixed row 0, 1 or 2 of
 * the toggle, sprite and label arrays. A row is visible only when its amount is positive. The
 * panel is raised one depth above its parent panel, and the grid is repositioned after all three
 * rows are set.
 */
using UnityEngine;

namespace NoticeUI
{
    public class ReceivePopup : BasePopup
    {
        [SerializeField]
        private GameObject[] toggle;
        [SerializeField]
        private UISprite[] sprite;
        [SerializeField]
        private UILabel[] label;
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private UIPanel panel;

        public void UpdateUI(long _gold, long _cash, long _mileage)
        {
            panel.depth = GetComponentInParent<UIPanel>().depth + 1;

            UpdateItemUI(0, ProductPriceEnum.Gold, "INBOX_MSG_GET_ALL_GOLD", _gold);
            UpdateItemUI(1, ProductPriceEnum.Cash, "INBOX_MSG_GET_ALL_CASH", _cash);
            UpdateItemUI(2, ProductPriceEnum.Mileage, "INBOX_MSG_GET_ALL_MILEAGE", _mileage);

            grid.Reposition();
        }

        private void UpdateItemUI(int _index, ProductPriceEnum _type, string _key, long _value)
        {
            toggle[_index].SetActive(_value > 0);

            Util.SetSpriteName(
                sprite[_index],
                StringTable.GetPriceSprite(_type));

            // The localized string's {0} placeholder receives the amount, formatted with the N0
            // format.
            label[_index].text = string.Format(
                StringTable.Get(_key),
                StringTable.GetNumber("N0", _value));
        }
    }
}
