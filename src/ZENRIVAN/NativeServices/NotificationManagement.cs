/*
 * Forwards local-notification requests to a native notification class. Each call loads, uses and
 * disposes that class on the JNI dispatcher thread.
 */
using System;
using System.Collections.Generic;

namespace ZENRIVAN.NativeServices
{
    public static class NotificationManagement
    {
        public static void ShowLocalNotification(string message)
        {
            ShowLocalNotification(message, DateTime.Now);
        }

        public static void ShowLocalNotification(string message, DateTime when, int bageNumber = 0, Dictionary<string, object> userInfo = null)
        {
            // Validation happens on the caller's thread, so a null or empty message throws before
            // anything is queued.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentException("Message is empty");
            }

            // A caller-supplied dictionary is modified in place, and any existing "when" entry in
            // it is overwritten.
            userInfo = userInfo ?? new Dictionary<string, object>();
            // This is milliseconds since the Unix epoch in UTC, with local DateTime values
            // converted first; for example, a time 90 seconds after the epoch gives 90000.
            userInfo["when"] = (long) when.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            // message and userInfo are captured by the lambda, so changes to the dictionary before
            // the action runs still reach the serialized JSON.
            JniDispatcher.Dispatch(() =>
            {
                using (var controller = PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.NotificationManager"))
                {
                    controller.CallStatic("showNotification", message, Internal.Json.Serialize(userInfo, false));
                }
            });
        }

        public static void ClearAllNotifications()
        {
            JniDispatcher.Dispatch(() =>
            {
                using (var controller = PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.NotificationManager"))
                {
                    controller.CallStatic("clearAllNotifications");
                }
            });
        }

        public static void CancelFutureNotifications()
        {
            JniDispatcher.Dispatch(() =>
            {
                using (var controller = PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.NotificationManager"))
                {
                    controller.CallStatic("cancelFutureNotifications");
                }
            });
        }
    }
}
