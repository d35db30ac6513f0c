using Framework.Common;
using Framework.Console;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Notifications
{
    /// <summary>
    /// Service meant to register notifications to all platforms.
    /// All usage of notifications should point to this service to keep code agnostic to platform.
    /// </summary>
    public class NotificationsService
    {
        const string DEFAULT_CHANNEL = "DEFAULT_CHANNEL";
        const string NOTIFICATION_IDENTIFIER_ = "NOTIFICATION_IDENTIFIER_";

        public NotificationsService()
        {
            // Registers a console entry that schedules a fixed test notification. Update is true,
            // so repeating it overrides the pending one rather than being ignored.
            GameConsole.AddCallback("Notifications", "Send Local Notification", SendTestLocalNotification, "Send a local notification within 15 seconds");
        }

        void SendTestLocalNotification()
        {
            SetLocalNotification("test", "Testing", "This is a test!", 15, true);
        }

        public void SetLocalNotification(string id, string title, string text, int seconds, bool update)
        {
            Debug.LogError("[Notifications] Define Symbol not set!!!");
        }
    }
}
