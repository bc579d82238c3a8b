/*
 * Tags a requested message as either event_url (1) or event_product_code (2).
 */
namespace Mission
{
	public enum WWWRequestedMessageType
	{
		event_url = 1,
		event_product_code = 2,
	}
}
