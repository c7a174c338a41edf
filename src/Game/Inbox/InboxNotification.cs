/*
 * Turns a notification payload into a typed object, either from a JSON string with a string type
 * name or from an already decoded object with an API enum type. Known message kinds become classes
 * from Notifications, while birthday, offline-reward and festival payloads stay plain
 * dictionaries. Any other type gives null.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace Game.Inbox
{
    public abstract class InboxNotification
    {
        public static object Deserialize(string json, string type)
        {
            switch (type)
            {
                case InboxNotificationType.News:
                    return Deserialize<Notifications.News>(json);
                case InboxNotificationType.Readed:
                    return Deserialize<Notifications.Readed>(json);
                case InboxNotificationType.Removed:
                    return Deserialize<Notifications.Removed>(json);
                case InboxNotificationType.ClientReset:
                    return Deserialize<Notifications.ClientReset>(json);
                case InboxNotificationType.BirthDay:
                case InboxNotificationType.Retargeting:
                    // Birthday and offline-reward payloads are read as loose key/value maps;
                    // festival payloads are read with string values.
                    return Deserialize<Dictionary<string, object>>(json);
                case InboxNotificationType.Festival:
                    return Deserialize<Dictionary<string, string>>(json);
            }
            return null;
        }

        public static object Deserialize(object notification, BattleMechs.Client.Api.V1.NotificationType type)
        {
            switch (type)
            {
                case BattleMechs.Client.Api.V1.NotificationType.NEWS:
                    return new Notifications.News(notification);
                case BattleMechs.Client.Api.V1.NotificationType.Readed:
                    return new Notifications.Readed(notification);
                case BattleMechs.Client.Api.V1.NotificationType.Removed:
                    return new Notifications.Removed(notification);
                case BattleMechs.Client.Api.V1.NotificationType.PlayerCleared:
                    return new Notifications.ClientReset(notification);
                case BattleMechs.Client.Api.V1.NotificationType.BirthDay:
                    // These casts throw InvalidCastException if the decoded object is not this
                    // exact dictionary type.
                    return (Dictionary<string, object>)notification;
                case BattleMechs.Client.Api.V1.NotificationType.Festival:
                    return (Dictionary<string, string>) notification;
            }
            return null;
        }

        /// <summary>
        /// Any JSON parse or mapping error is swallowed, so null stands for both bad input and a
        /// payload that doesn't fit T.
        /// </summary>
        public static T Deserialize<T>(string json) where T : class
        {
            try
            {
                JsonReader reader = new JsonReader(json, new JsonReaderSettings());
                return reader.Deserialize<T>();
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
