using System.Collections.Generic;

namespace DraveLio
{
	/// <summary>
	/// Remote-push consent goes to the push server through callbacks; local notifications return
	/// at once.
	/// </summary>
	public interface IPush
	{
		int SetLocalNotification(int sec, string message, int notificationId, string soundFileName, Dictionary<string, object> extras);

		bool CancelLocalNotification(int localPushId);

		void SetAllowPushNotification(AllowPushNotification notice, AllowPushNotification game, AllowPushNotification nightNotice, Push.SetAllowPushNotificationDelegate callback);

		void GetAllowPushNotification(Push.GetAllowPushNotificationDelegate callback);
	}
}
