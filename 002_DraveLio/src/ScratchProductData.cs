/*
 * Holds the shop's scratch data, copied from server responses: the per-product state (bonus flag,
 * last-bonus slot and bought slots keyed by slot index), the resource group with its five prize
 * tiers, and the resource item rows. ScratchPopup reads these through MainSystem.shop to draw the
 * board and prize counts.
 */
using System.Collections.Generic;

public class ScratchProductData
{
    NmInt groupId = new NmInt(0);
    NmInt goodsId = new NmInt(0);
    /// <summary>
    /// Holds the server flag inverted: 0 when the bonus is active and 1 when it is not.
    /// </summary>
    NmInt is_bonus = new NmInt(0);
    /// <summary>
    /// -1 means no last bonus has been awarded; callers check for this value.
    /// </summary>
    NmInt last_bonus_index = new NmInt(-1);

    Dictionary<int, ScratchProductItemData> item_list = new Dictionary<int, ScratchProductItemData>();

    public int GoodsId { get { return goodsId; } }
    public int IsBonus
    {
        get
        {
            return is_bonus;
        }
        set
        {
            is_bonus.Value = value;
        }
    }
    public int Last_bonus_index { get { return last_bonus_index; } }

    public Dictionary<int, ScratchProductItemData> ItemList { get { return item_list; } }

    public ScratchProductData(WWWResponse.Shop.Product_SpecialPackage _data)
    {
        groupId.Value = _data.group_id;
        goodsId.Value = _data.goods_id;
        // Inverts the boolean. For example, a server is_bonus of true is stored as 0.
        is_bonus.Value = _data.is_bonus ? 0 : 1;
        last_bonus_index.Value = _data.last_bonus_index;

        item_list.Clear();
        // Keyed by the server's slot index. Because Dictionary.Add throws on a repeated key, two
        // items with the same index make the constructor fail.
        for (int i = 0; i < _data.item_list.Length; i++)
        {
            item_list.Add(_data.item_list[i].index, new ScratchProductItemData(_data.item_list[i]));
        }
    }

    /// <summary>
    /// Returns null for a slot with no entry, and callers treat that as an unbought card back.
    /// </summary>
    public ScratchProductItemData GetItemData(int index)
    {
        if (item_list.ContainsKey(index))
        {
            return item_list[index];
        }

        return null;
    }

	/// <summary>
	/// Linear scan that returns the first item with the product id, or null when none matches.
	/// </summary>
	public ScratchProductItemData GetItemDataByProductId(int productId)
	{
		foreach (var item in item_list)
		{
			if (item.Value.ProductID == productId)
			{
				return item.Value;
			}
		}
		return null;
	}
}

public class ScratchProductItemData
{
	NmInt product_id = new NmInt(0);
    NmInt buy_state = new NmInt(0);
    int index;

    public int ProductID
    {
        get { return (int)product_id; }
    }
    /// <summary>
    /// ScratchPopup treats 1 as bought and 0 as still available.
    /// </summary>
    public int Buy_State { get { return buy_state; } }

    public ScratchProductItemData(WWWResponse.Shop.Product_SpecialPackage.Product_SpecialPackageItem _item)
    {
        index = _item.index;
        product_id.Value = _item.product_id;
        buy_state.Value = _item.buy_state;
    }
}

public class ScratchResourceGroupData
{
    public int GROUP_ID = 0;
    public int SLOT_COMPOSITION = 0;
    public int SAME_PRODUCT_BONUS = 0;
    public int MAIN_CHARACTER_ID = 0;
    public string TEXT_KEY = "";
    public int PRODUCT1_ITEM = 0;
    public int PRODUCT2_ITEM = 0;
    public int PRODUCT3_ITEM = 0;
    public int PRODUCT4_ITEM = 0;
    public int PRODUCT5_ITEM = 0;

    public ScratchResourceGroupData(WWWResponse.Shop.Resource_SpecialPackage.Resource_SpecialPackageGroup _data)
    {
        GROUP_ID = _data.special_package_id;
        SLOT_COMPOSITION = _data.slot_composition;
        SAME_PRODUCT_BONUS = _data.same_product_bonus;
        MAIN_CHARACTER_ID = _data.main_chararacter_id;
        TEXT_KEY = _data.text_key;
        PRODUCT1_ITEM = _data.product1_item;
        PRODUCT2_ITEM = _data.product2_item;
        PRODUCT3_ITEM = _data.product3_item;
        PRODUCT4_ITEM = _data.product4_item;
        PRODUCT5_ITEM = _data.product5_item;
    }

    /// <summary>
    /// Accepts 1 to 5. Any other value falls back to PRODUCT1_ITEM instead of failing.
    /// </summary>
    public int GetPRODUCT_ITEM(int index)
    {
        switch (index)
        {
            case 1: return PRODUCT1_ITEM;
            case 2: return PRODUCT2_ITEM;
            case 3: return PRODUCT3_ITEM;
            case 4: return PRODUCT4_ITEM;
            case 5: return PRODUCT5_ITEM;
        }
        return PRODUCT1_ITEM;
    }

}

/// <summary>
/// One resource row from the server. ScratchPopup branches on ITEM_TYPE and matches prize tiers by
/// ITEM_VALUE.
/// </summary>
public class ScratchResourceItemData
{
    public int PRODUCT_ID = 0;
    public int GROUP_ID = 0;
    public int ITEM_TYPE = 0;
    public int ITEM_VALUE = 0;
    public int ITEM_COUNT = 0;
    public int BONUS_CHECK = 0;
    public int SAME_PRODUCT_CHECK = 0;
    public int GRADE_TYPE = 0;

    public ScratchResourceItemData(WWWResponse.Shop.Resource_SpecialPackage.Resource_SpecialPackageItem _data)
    {
        PRODUCT_ID = _data.product_id;
        GROUP_ID = _data.special_package_Id;
        ITEM_TYPE = _data.item_type;
        ITEM_VALUE = _data.item_value;
        ITEM_COUNT = _data.item_count;
        BONUS_CHECK = _data.bonus_check;
        SAME_PRODUCT_CHECK = _data.same_product_check;
        GRADE_TYPE = _data.grade_type;
    }
}
