/// <summary>
/// Holds one card's matchup row, keyed by CARD_ID: an enable flag plus five superior and five weak
/// card ids, where zero marks an empty slot.
/// </summary>
public class SynastryInfoProperty : IProperty<int>
{
	public NmIntImpl CARD_ID;
	public NmByteImpl ENABLE_CHECK;
	public NmIntImpl SUPERIORITY_1;
	public NmIntImpl SUPERIORITY_2;
	public NmIntImpl SUPERIORITY_3;
	public NmIntImpl SUPERIORITY_4;
	public NmIntImpl SUPERIORITY_5;
	public NmIntImpl WEAK_1;
	public NmIntImpl WEAK_2;
	public NmIntImpl WEAK_3;
	public NmIntImpl WEAK_4;
	public NmIntImpl WEAK_5;

	public int GetKey()
	{
		return CARD_ID;
	}
}
