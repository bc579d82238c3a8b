/*
 * Holds one training step's table row: its id, card, foil link, pass card item and costs. GetKey
 * returns the training id as the row key.
 */
namespace LeaderTraining
{
    public class LeaderTrainingProperty : IProperty<int>
    {
        public NmIntImpl TRAINING_ID;
        public NmIntImpl CARD_ID;
        public NmIntImpl FOIL_ITEM_ID;
        public NmIntImpl FOIL_TRAINING_ID;
        public NmIntImpl PASS_ITEM_ID;
        public NmIntImpl REQ_CARD_LV;
        public NmIntImpl REQ_ITEM_ID;
        public NmIntImpl REQ_ITEM_COUNT;
        public NmIntImpl REQ_GOLD;

        public int GetKey()
        {
            return (int)(TORRALOR.NmValue<int, long>)TRAINING_ID;
        }
    }
}
