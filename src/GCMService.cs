/*
 * Feeds Firebase messaging into the push service base. Init seeds the token and tracks its
 * updates, and each incoming message's JSON becomes a push dictionary. Register also replays a
 * notification it finds in the launch options.
 */
using System.Collections.Generic;
using MiniJSON;
using ZENRIVAN.NativeServices;

public class GCMService : AbstractPushService
{
    protected override void Init()
    {
        SetToken(FirebaseMessaging.DeviceToken);

        FirebaseMessaging.OnTokenRegistered += SetToken;
        FirebaseMessaging.OnMessageReceived += message =>
        {
            // A message that doesn't parse to a JSON object reaches OnPushReceived as null,
            // because the as cast yields null.
            OnPushReceived(Json.Deserialize(message) as Dictionary<string, object>);
        };
    }

    public override void Register(bool manual)
    {
        AppsFlyer.setGCMProjectNumber(FirebaseMessaging.SenderId);

        var extras = PlatformManagement.GetLaunchOptions();
        if (extras != null && extras.ContainsKey("notificationData"))
        {
            var notificationData = extras["notificationData"] as string;
            if (notificationData != null)
            {
                OnPushReceived(Json.Deserialize(notificationData) as Dictionary<string, object>);
            }
        }
    }

    protected override void FetchToken()
    {
    }

    protected override void CheckNotifications()
    {
    }
}
