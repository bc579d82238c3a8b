/*
 * Fills the confirmation popup for a bulk rune or material sell. Up to ten slots are filled from
 * the selected entries after sorting, and their sell prices are summed into SellPrice. The caller
 * reads SellPrice after calling one of the UpdateUI methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RuneMultiSellPopup : AlertPricePopup
{
    [SerializeField, Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    private RuneItem runeItemPrefab;

    [SerializeField, Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    private Transform prefabParent;

    [Space(10f)]
    private List<RuneItem> _runeItemList;
    /// <summary>
    /// On first access, instantiates exactly ten slots under prefabParent, named Rune_Item_00 to
    /// Rune_Item_09; ten matches the selection cap in RuneManagePopup.
    /// </summary>
    private List<RuneItem> RuneItemList
    {
        get
        {
            if (_runeItemList == null)
            {
                _runeItemList = new List<RuneItem>();

                const int n = 10;
                for (int i = 0; i < n; ++i)
                {
                    var item = Instantiate(runeItemPrefab, prefabParent);
                    item.name = string.Format("Rune_Item_{0:D2}", i);
                    _runeItemList.Add(item);
                }
            }

            return _runeItemList;
        }
    }

    public int SellPrice { get; private set; }

    public void UpdateUI_Rune(KeyValuePair<int, long>[] isn)
    {
        int count = isn.Length;
        
        // _list is cleared first, so calling this again on the same popup replaces the earlier
        // entries.
        _list.Clear();
        for (int i = 0; i < count; ++i)
        {
            // Entries are looked up by ISN alone; runes no longer in the inventory are skipped.
            var item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn[i].Value);

            if (item != null)
                _list.Add(item as EquipInventory.ItemRune);
        }

        // Highest grade first, then EQUIP_VALUE ascending, then ISN ascending.
        _list.Sort((l, r) =>
        {
            if (l.GRADE != r.GRADE)
                return r.GRADE - l.GRADE;

            return (int)(l.EQUIP_VALUE != r.EQUIP_VALUE ? l.EQUIP_VALUE - r.EQUIP_VALUE : l.ISN - r.ISN);
        });

        SellPrice = 0;
        for (int i = 0, max = RuneItemList.Count; i < max; ++i)
        {
            // Checked against _list rather than the number of selected items, so skipped runes
            // leave empty slots.
            if (i < _list.Count)
            {
                var item = _list[i];

                if (item != null)
                {
                    var rune = item as EquipInventory.ItemRune;

                    if (rune != null)
                    {
                        // Only runes placed in a slot add to the price, so entries past the tenth
                        // are neither shown nor counted.
                        SellPrice += rune.InfoProperty.RUNE_SELL_PRICE;
                        RuneItemList[i].UpdateNormal(rune, false);
                    }
                }
            }
            else
            {
                RuneItemList[i].Update_EmptyUI();
            }
            
        }
    }

    private List<EquipInventory.ItemRune> _list = new List<EquipInventory.ItemRune>();

    public void UpdateUI_Material(KeyValuePair<int, long>[] materialID)
    {
        int count = materialID.Length;

        SellPrice = 0;

        // Sorts the caller's array in place, descending by code, so the array later sent to the
        // server is in this order too.
        Array.Sort<KeyValuePair<int, long>>(materialID, (l, r) =>
        {
            return (int)(r.Value - l.Value);
        });

        for (int i = 0, max = RuneItemList.Count; i < max; ++i)
        {
            if (i < count)
            {
                // The key is the material slot key; its last decimal digit goes to the slot, e.g.
                // key 25 gives 5.
                int index = materialID[i].Key;
                var item = InventorySystem.Common.GetItem(index);
                var prop = item.Property;
                // Each selected code adds its item's sell price once.
                SellPrice += item.InfoProperty.RUNE_SELL_PRICE;
                RuneItemList[i].UpdateMaterial(prop.ICON_RESOURCE, index % 10, -1, false);
            }
            else
            {
                RuneItemList[i].Update_EmptyUI();
            }
        }
    }
}
