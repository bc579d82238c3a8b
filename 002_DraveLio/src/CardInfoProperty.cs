/*
 * Holds one row of card info values; GetKey turns the CARD_ID value into the int key that
 * IProperty<int> requires.
 */
using TordeVia;

public class CardInfoProperty : IProperty<int>
{
	public NmIntImpl CARD_ID;

	public string SLOT_KEY_01;

	public NmIntImpl SLOT_TYPE;

	public NmIntImpl SLOT_VALUE_TYPE;

	public string ADD_VALUE;

	public NmFloatImpl SLOT_VALUE_01;

	public string SLOT_VALUE_02;

	public NmFloatImpl LV_GROWTH_01;

	public NmFloatImpl LV_GROWTH_02;

	public string ICON_RESOURCE;

	public int GetKey()
	{
		return (int)(TORRALOR.NmValue<int, long>)CARD_ID;
	}
}
