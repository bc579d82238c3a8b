/*
 * Holds one training's display data (icon, title and description string keys) and returns
 * TRAINING_ID as its lookup key.
 */
namespace LeaderTraining
{
  public class LeaderTrainingInfoProperty : IProperty<int>
  {
    public NmIntImpl TRAINING_ID;
    public NmIntImpl FOIL;
    public NmIntImpl TRAINING_NUM;
    public string TRAINING_ICON;
    public string TRAINING_TITLE;
    public string TRAINING_DESC;
    public string TRAINING_1;
    public string TRAINING_F;

    public int GetKey()
    {
      return (int) this.TRAINING_ID;
    }
  }
}
