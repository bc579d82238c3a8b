
/// <summary>
/// Row that pairs a PICK_ID key with a CARD_ID value, both NmIntImpl.
/// </summary>
public class PickProperty
{
    //Key
    public NmIntImpl PICK_ID;

    //Value
    public NmIntImpl CARD_ID;
}
