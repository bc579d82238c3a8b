/*
 * Store backends, numbered implicitly from Dummy at 0 up to Amazon at 11.
 */
namespace DraveLio.IAP
{
	public enum StoreType
	{
		Dummy,
		GooglePlay,
		NMPay,
		OneStore,
		Cayenne,
		TDP,
		FET,
		MOLWallet,
		OneTwoCall,
		TrueMoney,
		KakaoMarket,
		Amazon
	}
}
