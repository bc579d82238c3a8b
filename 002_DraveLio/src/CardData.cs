/// <summary>
/// Holds one owned card's id, level, count and foil id in NmInt wrappers, filled either from a
/// login response or from raw values. Derived flags read the card's property and upgrade tables
/// through GameBridge on every access instead of caching them.
/// </summary>
public class CardData
{
    #region Property
    public CardProperty CardProp
    { 
        get
        {
            return GameBridge.GetCardProperty(cardId);
        }
    }

    public bool IsLevelMax
    {
        get
        {
            if (level >= CardProp.MaxLevel)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsCountMax
    {
        get
        {
            if (count >= 99999)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True only when the card is below max level, an upgrade row exists for its grade and current
    /// level, and count reaches that row's COST_CARD; e.g. COST_CARD 10 with count 12 gives true,
    /// while a max-level card always gives false.
    /// </summary>
    public bool IsNeedCountMax
    {
        get
        {
            if (IsLevelMax == false)
            {
                CardUpgradeProperty upgradeInfo = GameBridge.GetCardUpgrade(CardProp.GRADE, level);
                if (upgradeInfo != null)
                {
                    if (count >= upgradeInfo.COST_CARD)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    #endregion

    #region Value
    private NmInt cardId = new NmInt(0);
    private NmInt level = new NmInt(0);
    private NmInt count = new NmInt(0);
    private NmInt foilId = new NmInt(0);

    public CardData(WWWResponse.Login.Card _response)
    {
        count.Value = _response.cnt;
        level.Value = _response.lv;
        cardId.Value = _response.card_id;
        foilId.Value = _response.foil_id;
    }

    public CardData(int _cardId, int _level, int _count, int _foilId)
    {
        count.Value = _count;
        level.Value = _level;
        cardId.Value = _cardId;
        foilId.Value = _foilId;
    }

    public int GetCardId()
    {
        return cardId;
    }

    public int GetLevel()
    {
        return level;
    }
    public void SetLevel(int _value)
    {
        level.Value = _value;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int _value)
    {
        count.Value = _value;
    }

    public void AddCount(int _value)
    {
        count.Value += _value;
    }

    public int GetFoilId()
    {
        return foilId;
    }

    /// <summary>
    /// A foil id of zero is ignored, so a foil is never cleared here; the first nonzero foil on a
    /// card without one also stores a per-card new-foil marker.
    /// </summary>
    public void SetFoilId(int _value)
    {
        if (_value != 0)
        {
            if (foilId == 0)
            {
                DraveLioDK.SetInt(string.Format("Collection.NewFoilCard.{0}", GetCardId()), 1);
            }
            foilId.Value = _value;
        }
    }

    #endregion
}
