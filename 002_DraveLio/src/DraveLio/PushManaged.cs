/*
 * Emulates the push API with no notification service. The three AllowPushNotification fields are
 * the only state: SetAllowPushNotification overwrites them and GetAllowPushNotification reports
 * them, both through callbacks queued via ManagedSdk.Later, so a get after a set sees the new
 * values. Local notifications are accepted but nothing is scheduled, per-world settings are
 * discarded, and a remote push always reports failure.
 */
using System.Collections.Generic;

namespace DraveLio
{
    /// <summary>
    ///   IPush implementation. Push permission settings are kept in memory, the
    ///   local-notification calls succeed without scheduling anything, and sending
    ///   remote push notifications reports failure.
    /// </summary>
    public class PushManaged : IPush
    {
        /// <summary>
        /// All three settings start as On until SetAllowPushNotification replaces them, and they
        /// live only as long as this instance.
        /// </summary>
        private AllowPushNotification notice = AllowPushNotification.On;
        private AllowPushNotification game = AllowPushNotification.On;
        private AllowPushNotification night = AllowPushNotification.On;

        public void SendPushNotification(string message, List<string> playerIdList, Push.SendPushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Fail(196611, 0, "push is off"));
            });
        }

        /// <summary>
        /// notificationId is dropped and the call goes to the other overload, so both fail the same
        /// way with code 196611.
        /// </summary>
        public void SendPushNotification(string message, int notificationId, List<string> playerIdList, Push.SendPushNotificationDelegate callback)
        {
            SendPushNotification(message, playerIdList, callback);
        }

        public void SetUseLocalPushNotification(bool use, int notificationId, Push.SetUsePushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success());
            });
        }

        /// <summary>
        /// The local-push flag is reported as false whatever SetUseLocalPushNotification was given,
        /// since that setter stores nothing.
        /// </summary>
        public void GetUseLocalPushNotificationList(Push.GetUsePushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success(), false);
            });
        }

        /// <summary>
        /// Returns the caller's notificationId as if it were the scheduled id; sec, message, sound
        /// and extras are ignored.
        /// </summary>
        public int SetLocalNotification(int sec, string message, int notificationId, string soundFileName, Dictionary<string, object> extras)
        {
            return notificationId;
        }

        /// <summary>
        /// Reports success for any id, including ids never set.
        /// </summary>
        public bool CancelLocalNotification(int localPushId)
        {
            return true;
        }

        public void DeleteAllNotification()
        {
        }

        public void SetAllowPushNotification(AllowPushNotification notice, AllowPushNotification game, AllowPushNotification nightNotice, Push.SetAllowPushNotificationDelegate callback)
        {
            // The fields are assigned before the callback is queued, so the new values are already
            // stored when this method returns, whether or not the callback has run.
            this.notice = notice;
            this.game = game;
            this.night = nightNotice;
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success());
            });
        }

        public void GetAllowPushNotification(Push.GetAllowPushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success(), notice, game, night);
            });
        }

        public void SetWorldsAllowPushNotification(List<WorldAllowPushNotification> list, Push.SetWorldsAllowPushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success());
            });
        }

        /// <summary>
        /// Gives a new empty list on each call, because SetWorldsAllowPushNotification keeps
        /// nothing.
        /// </summary>
        public void GetWorldsAllowPushNotification(Push.GetWorldsAllowPushNotificationDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Success(), new List<WorldAllowPushNotification>());
            });
        }
    }
}
