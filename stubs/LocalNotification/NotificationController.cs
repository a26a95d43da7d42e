// Stand-in for the local-notification plug-in (NotificationController): nothing reaches the device;
// it records what is scheduled. Stand-in-only: scheduled (id → the notification, delay in ms).
using System.Collections.Generic;
using UnityEngine;

public static class NotificationController
{
    public class Notification
    {
        public int id;
        public long delayMs;
        public string title;
        public string message;
    }

    public static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

    public static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel)
    {
        scheduled[id] = new Notification { id = id, delayMs = delayMs, title = title, message = message };
        return id;
    }

    public static void CancelNotification(int id)
    {
        scheduled.Remove(id);
    }

    public static void ClearNotifications()
    {
        scheduled.Clear();
    }
}
