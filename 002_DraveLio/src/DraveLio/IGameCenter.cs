/*
 * Contract for the platform game center. It covers authentication and auth status observation,
 * profile and friend requests, and profile image loads by game center id. It also controls the
 * retry alert view and its interval, and results arrive through delegates declared on GameCenter
 * and GameCenterProfile.
 */
namespace DraveLio
{
	public interface IGameCenter
	{
		string VERSION { get; }

		void RequestMyProfile(GameCenter.RequestMyProfileDelegate callback);

		void RequestFriends(GameCenter.RequestFriendsDelegate callback);

		void Authenticate(GameCenter.AuthenticateDelegate callback);

		bool IsAuthenticated();

		string PlayerId();

		void OpenGameCenterApp();

		void ObserveAuthStatus(GameCenter.ObserveAuthStatusDelegate callback);

		void ShowAuthenticationTryAlertView();

		void SetIntervalTryAlertView(float interval);

		void SetEnableAuthenticationView(bool enable);

		void LoadProfileImage(string gameCenterId, GameCenterProfile.LoadProfileImageDelegate callback);

		void LoadProfileThumbnailImage(string gameCenterId, GameCenterProfile.LoadProfileThumbnailImageDelegate callback);
	}
}
