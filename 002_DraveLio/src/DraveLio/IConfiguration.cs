namespace DraveLio
{
	/// <summary>
	/// The SDK's settings; DraveLioDK.ConfigManually sets them from the server data.
	/// </summary>
	public interface IConfiguration
	{
		string GetGameCode();

		string GetMarket();

		string GetZone();

		void SetZone(string zone);

		void SetUseLog(bool use);

		void SetUsePush(bool use);

		void SetHttpTimeOutSec(int sec);

		void SetUseFacebookLoginViewInApp(bool use);

		Language GetLanguage();

		void SetLanguage(Language language);
	}
}
