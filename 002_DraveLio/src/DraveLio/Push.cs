/*
 * Static push facade made of delegate types for push answers and four calls. Each call logs, then
 * forwards to the IPush implementation that ClassLoader loads on first use and keeps.
 * Local-notification calls return their result directly, while consent calls answer later through
 * the delegate passed in. DraveLioDK calls SetAllowPushNotification after storing the consent on
 * the device.
 */
using System.Collections.Generic;
using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// Static facade of the push module. Each member logs and forwards to the loaded IPush.
    /// </summary>
    public class Push
    {
        public delegate void SendPushNotificationDelegate(Result result);
        public delegate void SetUsePushNotificationDelegate(Result result);
        public delegate void GetUsePushNotificationDelegate(Result result, bool isUse);
        public delegate void SetAllowPushNotificationDelegate(Result result);
        /// <summary>
        /// Reports the three consent settings in the same order that SetAllowPushNotification takes
        /// them: notice, game, then night notice.
        /// </summary>
        public delegate void GetAllowPushNotificationDelegate(Result result, AllowPushNotification notice, AllowPushNotification game, AllowPushNotification nightNotice);
        public delegate void SetWorldsAllowPushNotificationDelegate(Result result);
        /// <summary>
        /// Each entry is one world's consent: its world id and the same three settings.
        /// </summary>
        public delegate void GetWorldsAllowPushNotificationDelegate(Result result, List<WorldAllowPushNotification> worldsAllowPushNotification);

        private static IPush push;
        private static IPush PushImpl
        {
            get
            {
                // When a load fails, push stays null, so the next access asks ClassLoader again
                // instead of keeping the failure.
                if (push == null)
                {
                    push = ClassLoader.GetTargetClass("Push") as IPush;
                }
                return push;
            }
        }

        /// <summary>Returns the id to cancel the notification with.</summary>
        public static int SetLocalNotification(int sec, string message, int notificationId, string soundFileName, Dictionary<string, object> extras)
        {
            Log.Debug("[Push] SetLocalNotification: " + notificationId + " in " + sec + " s");
            return PushImpl.SetLocalNotification(sec, message, notificationId, soundFileName, extras);
        }

        public static bool CancelLocalNotification(int localPushId)
        {
            Log.Debug("[Push] CancelLocalNotification: " + localPushId);
            return PushImpl.CancelLocalNotification(localPushId);
        }

        public static void SetAllowPushNotification(AllowPushNotification notice, AllowPushNotification game, AllowPushNotification nightNotice, SetAllowPushNotificationDelegate callback)
        {
            Log.Debug("[Push] SetAllowPushNotification: " + notice + ", " + game + ", " + nightNotice);
            // The callback is passed on unchanged, and this facade adds no handling of its Result;
            // DraveLioDK only logs a failure.
            PushImpl.SetAllowPushNotification(notice, game, nightNotice, callback);
        }

        public static void GetAllowPushNotification(GetAllowPushNotificationDelegate callback)
        {
            Log.Debug("[Push] GetAllowPushNotification");
            // The answer arrives through the callback with the three settings; the call itself
            // returns nothing.
            PushImpl.GetAllowPushNotification(callback);
        }
    }
}
