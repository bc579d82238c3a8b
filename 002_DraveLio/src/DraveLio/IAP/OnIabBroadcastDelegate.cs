/*
 * Parameterless callback registered together with the Google promo listener.
 */
namespace DraveLio.IAP
{
	public delegate void OnIabBroadcastDelegate();
}
