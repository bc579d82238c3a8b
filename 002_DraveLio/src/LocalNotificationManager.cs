/*
 * Keeps one scheduled local notification per LocalNotificationEnum key and mirrors it to the
 * platform through GameBridge. Add replaces any entry for the same key, cancelling its old
 * schedule before setting a new end time in server seconds. Pause cancels all entries, and Resume
 * reschedules each one from its remaining time. Nothing is registered while IsGameEnabled is false
 * or once the end time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalNotificationManager
{
    public bool IsNoticeEnabled = true;

    public bool IsGameEnabled = true;
    public bool IsNightNoticeEnabled = false;

    [Serializable]
    public class LocalNotification
    {
        public LocalNotificationEnum Key;
        public int Id;
        public bool IsRegistered = false;
        public long EndTime;

        public string Message;
        public string Title;
        public string Attachment;

        /// <summary>
        /// Seconds until EndTime by server time; negative once the time has passed.
        /// </summary>
        public long LeftTime
        {
            get
            {
                return EndTime - TimerManager.currServerTime;
            }
        }

        /// <summary>
        /// The platform cancel runs only for a registered entry, but the flag is always cleared.
        /// </summary>
        public void Unregister()
        {
            if (IsRegistered)
            {
                GameBridge.CancelLocalNotification(Id);
            }
            IsRegistered = false;
        }

        /// <summary>
        /// Skips entries already registered, so callers unregister first to reschedule. For
        /// example, with EndTime 1300 and server time 1000, it schedules 300 seconds ahead and
        /// stores the returned Id.
        /// </summary>
        public void Register()
        {
            int leftSecond = (int)LeftTime;
            if (!IsRegistered && leftSecond > 0)
            {
                int command = (int)Key;
                Id = GameBridge.SetLocalNotification(leftSecond, Title, Message, Attachment, command);
                IsRegistered = true;
            }
        }
    }

    public LocalNotification this[int _index]
    {
        get
        {
            return list[_index];
        }
    }

    [SerializeField] List<LocalNotification> list = new List<LocalNotification>();
    public int Count { get { return list.Count;} }

    LocalNotification Find(LocalNotificationEnum _key)
    {
        for (var i = 0; i < list.Count; i++)
        {
            var noti = list[i];
            if (noti.Key == _key)
            {
                return noti;
            }
        }

        return null;
    }

    /// <summary>
    /// For example, a _second of 3600 sets EndTime to the current server time plus 3600.
    /// </summary>
    public void Add(LocalNotificationEnum _key, long _second, string _title, string _message, string _attachment)
    {
        // Reuses the entry for the key, so each key holds at most one notification.
        var noti = Find(_key);
        if (noti == null)
        {
            noti = new LocalNotification() { Key = _key };
            list.Add(noti);
        }

        noti.Unregister();
        noti.EndTime = TimerManager.currServerTime + _second;
        noti.Message = _message;
        noti.Title = _title;
        noti.Attachment = _attachment;

        if (IsGameEnabled)
            noti.Register();
    }

    public void Pause()
    {
        for (int i = 0; i < list.Count; i++)
            list[i].Unregister();
    }

    /// <summary>
    /// Each entry is unregistered first so Register recomputes the delay from the current remaining
    /// time.
    /// </summary>
    public void Resume()
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Unregister();
            if (IsGameEnabled)
                list[i].Register();
        }
    }
}
