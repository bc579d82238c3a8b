/// <summary>
/// Item id and count; IRewardCardPack lists rune materials and common items this way.
/// </summary>
public interface IRewardCommonItem
{
    int RewardID { get; }
    int RewardCount { get; }
}
