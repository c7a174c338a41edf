/*
 * ExtractNotification chooses a decoder from the notification type alone. Five inbox types become
 * string-to-object maps and Festival becomes a string-to-string map, both read from UTF-8 JSON.
 * Types listed in ProtoTypes are decoded by the shared ProtoSerializer into their mapped message
 * class. Null data, any other type and any decoding exception all give null, so a caller needs
 * only one null check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Notifications;
using BattleMechs.Client.Api.V1.Squads2;
using Game.Core;
using Newtonsoft.Json;

namespace Game.Mail
{
    /// <summary>
    /// Decodes the payload of a server notification by its type: inbox payloads (news, read and
    /// removed marks, resets, birthdays, festivals) are JSON maps, the clan and squad events are
    /// protobuf messages. A payload that can't be decoded gives null.
    /// </summary>
    public class NotificationExtractor : Service
    {
        /// <summary>
        /// One serializer per extractor, reused for every protobuf decode.
        /// </summary>
        private readonly ProtoSerializer _serializer = new ProtoSerializer();

        /// <summary>
        /// Maps each protobuf-carried notification type to the class its bytes decode into; a type
        /// that is neither here nor a JSON case gives null.
        /// </summary>
        private static readonly Dictionary<NotificationType, Type> ProtoTypes = new Dictionary<NotificationType, Type>
        {
            { NotificationType.SquadInviteReceived, typeof(SquadInviteReceived) },
            { NotificationType.GameRoomCreated, typeof(BattleMechs.Client.Message.GameRoomCreated) },
            { NotificationType.KickedFromMatchmaking, typeof(BattleMechs.Client.Message.KickedFromMatchmaking) },
            { NotificationType.SQUAD_CHANGED, typeof(SquadChanged) },
            { NotificationType.KICKED_FROM_SQUAD, typeof(KickedFromSquad) },
            { NotificationType.CLAN_PARTICIPANT_REGISTERED, typeof(ClanParticipantRegistered) },
            { NotificationType.CLAN_PARTICIPANT_REMOVED, typeof(ClanParticipantRemoved) },
            { NotificationType.CLAN_PARTICIPANT_ROLE_CHANGED, typeof(ClanParticipantRoleChanged) },
            { NotificationType.CLAN_PROPERTIES_CHANGED, typeof(ClanPropertiesChanged) },
            { NotificationType.CLAN_REQUEST_STATUS_CHANGED, typeof(ClanRequestStateChanged) },
        };

        public object ExtractNotification(NotificationType type, byte[] data)
        {
            // Null data returns before any type check, so neither decoder ever receives a null
            // array.
            if (data == null)
                return null;

            switch (type)
            {
                case NotificationType.NEWS:
                case NotificationType.Readed:
                case NotificationType.Removed:
                case NotificationType.PlayerCleared:
                case NotificationType.BirthDay:
                    // With object values, Json.NET fills the map with its own types, such as long
                    // for integers and JObject for nested objects.
                    return FromJson<Dictionary<string, object>>(data);
                case NotificationType.Festival:
                    // Festival values are read as strings, unlike the other JSON types.
                    return FromJson<Dictionary<string, string>>(data);
            }

            Type protoType;
            // Unmapped types return null without touching the serializer.
            if (!ProtoTypes.TryGetValue(type, out protoType))
                return null;
            try
            {
                return Deserialize(_serializer, protoType, data);
            }
            catch (Exception)
            {
                // A failed decode gives the same null as an unknown type.
                return null;
            }
        }

        /// <summary>
        /// Public and static so other code can decode with its own serializer; unlike
        /// ExtractNotification it lets exceptions through, and the stream is disposed whether
        /// Deserialize returns or throws.
        /// </summary>
        public static object Deserialize(ProtoSerializer serializer, Type type, byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return serializer.Deserialize(stream, null, type);
            }
        }

        private static T FromJson<T>(byte[] data) where T : class
        {
            try
            {
                // Invalid UTF-8 JSON, or JSON that does not fit T, is caught and gives null; the
                // JSON literal null also yields null.
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
