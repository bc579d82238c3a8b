/// <summary>
/// Links a pack to a card and a foil item, keyed by pack id.
/// </summary>
public class FoilPackProperty : IProperty<int>
{
  public int PACK_ID;
  public int CARD_ID;
  public int FOIL_ITEM_ID;

  public int GetKey()
  {
    return this.PACK_ID;
  }
}
