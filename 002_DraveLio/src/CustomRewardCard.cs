/*
 * Plain IRewardCard holding a card id, count and foil id, set by the constructor, where the foil
 * id defaults to 0, or replaced together by Set.
 */
using UnityEngine;

public class CustomRewardCard : IRewardCard
{
    public int RewardCardId
    {
        get;
        private set;
    }

    public int RewardCount
    {
        get;
        private set;
    }

    public int RewardFoilId
    {
        get;
        private set;
    }

    public CustomRewardCard(int _cardId, int _count, int _foilId = 0)
    {
        RewardCardId = _cardId;
        RewardCount = _count;
        RewardFoilId = _foilId;
    }

    public void Set(int cardId, int count, int foilId)
    {
        RewardCardId = cardId;
        RewardCount = count;
        RewardFoilId = foilId;
    }
}
