/*
 * Promotion visibility codes from 1 to 3, with ERROR at 999; 0 is unnamed.
 */
namespace DraveLio.IAP
{
	public enum PromoVisibility
	{
		HIDE = 1,
		SHOW = 2,
		DEFAULT = 3,
		ERROR = 999
	}
}
