/*
 * Holds one reward's id, type and amount, all set by the constructor into public fields.
 */
using TordeVia;

namespace Mission
{
  public class ReceiveMSG
  {
    public int RewardID;
    public int RewardType;
    public int RewardAmount;

    public ReceiveMSG(int id, int type, int amount)
    {
      RewardID = id;
      RewardType = type;
      RewardAmount = amount;
    }


  }


}
