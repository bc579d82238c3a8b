/*
 * Holds the decomposition settings for one card grade and returns CARD_GRADE as its lookup key.
 */
namespace LeaderTraining
{
  public class CardDecomposeProperty : IProperty<int>
  {
    public NmIntImpl CARD_GRADE;
    public NmIntImpl GET_ITEM_ID;
    public NmIntImpl GET_ITEM_COUNT;
    public NmIntImpl DAY_LIMIT;

    public int GetKey()
    {
      return (int) this.CARD_GRADE;
    }
  }
}
