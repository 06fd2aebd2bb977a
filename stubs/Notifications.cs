// Stands in for Simple Android Notifications (Assets.SimpleAndroidNotifications), which needs Android:
// a scheduled notification is kept in a list and printed instead of being posted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Star }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }

    public static class NotificationManager
    {
        public static List<NotificationParams> scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            // A sent notification stays in this list after its delay, since nothing posts it,
            // until Cancel removes its id.
            scheduled.Add(notificationParams);
            Debug.Log("Notification " + notificationParams.Id + " in " + notificationParams.Delay + ": "
                + notificationParams.Title + " - " + notificationParams.Message);
        }

        public static void Cancel(int id)
        {
            scheduled.RemoveAll(n => n.Id == id);
        }
    }
}
