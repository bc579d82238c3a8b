/// <summary>
/// Equipment reward by id and ISN; IRewardCardPack.RewardRuneList holds runes this way.
/// </summary>
public interface IRewardEquipItem
{
    int RewardID { get; }
    long RewardISN { get; }
}
