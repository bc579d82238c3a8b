using System.Collections.Generic;

namespace DraveLio
{
	/// <summary>
	/// Sign-in and channel requests answer through Session's delegates; the getters return at
	/// once.
	/// </summary>
	public interface ISession
	{
		bool CreateSession();

		void SignIn(Session.SignInDelegate callback);

		void ConnectToChannel(int channelCode, Session.ConnectToChannelDelegate callback);

		void SelectChannelConnectOption(ChannelConnectOption option, Session.SelectChannelConnectOptionDelegate callback);

		void DisconnectFromChannel(int channelCode, Session.DisconnectFromChannelDelegate callback);

		string GetPlayerId();

		string GetRegion();

		string GetCountryCode();

		/// <summary>Null while the channel is not connected.</summary>
		string GetChannelId(int channelCode);
	}
}
