/// <summary>
/// Everything one reward hands out: currencies, cards, runes and items.
/// </summary>
public interface IRewardCardPack
{
    long RewardGold { get; }
    long RewardCash { get; }
    long RewardMileage { get; }
    long RewardEventCoin { get; }
    long RewardEventCoinID { get; }
    IRewardCard[] RewardCardList { get; }
    IRewardEquipItem[] RewardRuneList { get; }
    IRewardCommonItem[] RewardRuneMaterialList { get; }
    IRewardCommonItem[] RewardCommonItemList { get; }
}
