// Stand-in for the local notifications Android plugin of ralnoBex (com.ralnobex.notifications.uxLocalNotifications): notifications are logged and kept in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugins
{
    public class LocalNotification
    {
        public string Key;
        public string Text;
        public int Badge;
        public DateTime DateUtc;
    }

    [JavaClass("com.ralnobex.notifications.uxLocalNotifications")]
    public class LocalNotificationsPlugin : AndroidPlugin
    {
        public readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "clear": Scheduled.Clear(); Debug.Log("notifications cleared"); break;
                case "schedule":
                    var key = (string)args[0];
                    Scheduled.RemoveAll(n => n.Key == key);
                    var notification = new LocalNotification { Key = key, Text = (string)args[1], Badge = (int)args[2],
                        DateUtc = DateTimeOffset.FromUnixTimeMilliseconds((long)args[3]).UtcDateTime };
                    Scheduled.Add(notification);
                    Debug.Log("notification " + key + " at " + notification.DateUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm") + ": " + notification.Text);
                    break;
            }
            return null;
        }
    }
}
