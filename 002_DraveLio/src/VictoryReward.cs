/*
 * Maps reward type and value codes to icon sprite names, pack effect names and display captions.
 * Pack-based rewards are looked up through GameBridge. Each method casts the raw int to
 * RewardType, so codes with no named member take the default handling.
 */
using Debug = UnityEngine.Debug;
using UnityEngine;

internal class VictoryReward
{
    public enum RewardType { None = 0, Gold = 1, Cash = 2, Exp = 3, SingleCard = 6, CardPack = 7, OneGradeCard = 32, EventToken = 100 }

    /// <summary>
    /// Returns a sprite name. It returns empty for types with no icon here (SingleCard, EventToken,
    /// unlisted) or when the pack lookup fails.
    /// </summary>
    public static string GetRewardIcon(int _itemType, int _itemValue = 0)
    {
        RewardType type = (RewardType)_itemType;
        switch (type)
        {
            case RewardType.Gold:
                return "Price_Type_1";
            case RewardType.Cash:
                return "Price_Type_2";
            case RewardType.Exp:
                return "Category_2_EXP";
            case RewardType.CardPack:
            case RewardType.OneGradeCard:
                {
                    // Both pack types take their icon from the pack's resource name. A missing
                    // pack breaks out to the empty return.
                    PackProperty pack = GameBridge.GetPack(_itemValue, true);
                    if (pack != null)
                        return pack.RESOURCE;
                }
                break;
            default:
                return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// Only CardPack has an effect. Any other type, or a pack id that finds nothing, gives an empty
    /// string.
    /// </summary>
    public static string GetRewardEffect(int _itemType, int _itemValue)
    {
        RewardType type = (RewardType)_itemType;
        if (type == RewardType.CardPack)
        {
            PackProperty pack = GameBridge.GetPack(_itemValue, true);
            if (pack != null)
                return pack.EFFECT;
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds the caption: amount and name for currencies, name and count for cards, name only for
    /// packs.
    /// </summary>
    public static string GetRewardText(int _itemType, int _itemValue, int _itemCount)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        RewardType type = (RewardType)_itemType;
        switch (type)
        {
            case RewardType.Gold:
                {
                    // Gold and Cash counts use N0 formatting; e.g. 1500 gives the grouped number,
                    // a space, then the ITEM_1 text.
                    sb.Append(StringTable.GetNumber("N0", _itemCount));
                    sb.Append(" ");
                    sb.Append(StringTable.Get("ITEM_1"));
                }
                break;
            case RewardType.Cash:
                {
                    sb.Append(StringTable.GetNumber("N0", _itemCount));
                    sb.Append(" ");
                    sb.Append(StringTable.Get("ITEM_2"));
                }
                break;
            case RewardType.Exp:
                {
                    // The Exp count is appended raw, without the N0 formatting used for Gold and
                    // Cash.
                    sb.Append(_itemCount);
                    sb.Append(" ");
                    sb.Append(StringTable.Get("ITEM_3"));
                }
                break;
            case RewardType.SingleCard:
                {
                    sb.Append(StringTable.Get(string.Format("CARD_{0}", _itemValue)));
                    // The count suffix is added only when positive; e.g. count 2 gives the card
                    // name followed by " X 2".
                    if (_itemCount > 0)
                    {
                        sb.Append(" X ");
                        sb.Append(_itemCount);
                    }
                }
                break;
            case RewardType.CardPack:
                {
                    sb.Append(StringTable.GetCardPackName(_itemValue));
                }
                break;
            case RewardType.OneGradeCard:
                {
                    // The name comes from the pack's own PACK_ID. When no pack is found the
                    // caption stays empty.
                    PackProperty pack = GameBridge.GetPack(_itemValue, true);
                    if (pack != null)
                    {
                        sb.Append(StringTable.GetCardPackName(pack.PACK_ID));
                        if (_itemCount > 0)
                        {
                            sb.Append(" X ");
                            sb.Append(_itemCount);
                        }
                    }
                }
                break;
            default:
                {
                    // Unlisted types produce only the count suffix, such as " X 5", with no name.
                    sb.Append(" X ");
                    sb.Append(_itemCount);
                }
                break;
        }

        return sb.ToString();
    }
}
