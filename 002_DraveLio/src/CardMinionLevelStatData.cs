/// <summary>
/// A stat entry for a minion level change that keeps the card id and the before and after levels,
/// rounded to whole numbers, alongside the base stat values.
/// </summary>
public class CardMinionLevelStatData : CardStatData
{
    public int CardId                 { get; private set; }
    public int LevelFrom              { get; private set; }
    public int LevelTo                { get; private set; }
    public bool IsUpgrade             { get; private set; }

    public CardMinionLevelStatData Init(int _cardId, int _type, double _current, double _next, bool _isUpgrade)
    {
        base.Init(_type, _current, _next, _isUpgrade);
        CardId = _cardId;
        LevelFrom = (int)MathUtil.Round(_current);
        LevelTo = (int)MathUtil.Round(_next);
        IsUpgrade = _isUpgrade;
        // Returns itself so that creation and Init can be chained.
        return this;
    }
}
