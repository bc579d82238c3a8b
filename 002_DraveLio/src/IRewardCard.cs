/// <summary>
/// One rewarded card as IRewardCardPack.RewardCardList holds it, with all three values filled
/// through Set.
/// </summary>
public interface IRewardCard
{
    int RewardCardId { get; }
    int RewardCount { get; }
    int RewardFoilId { get; }
    void Set(int cardId, int count, int foilId);
}
