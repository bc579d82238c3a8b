/*
 * Internal listener through which each IAP request reports its CallbackType and raw string.
 */
namespace DraveLio.IAP
{
	internal interface OnCallback
	{
		void onResponse(CallbackType type, string response);
	}
}
