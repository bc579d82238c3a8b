/*
 * Reward bundle of pack, cash, gold and added cards; the constructor starts added_card_list as an
 * empty list.
 */
using System.Collections.Generic;

public class PktFirstPromotionReward
{
    public int pack_id;
    public int added_cash;
    public int added_gold;

    /// <summary>
    /// 카드들의id
    /// </summary>
    public List<PktAddedCard> added_card_list;

    public PktFirstPromotionReward()
    {
        added_card_list = new List<PktAddedCard>();
    }
}
