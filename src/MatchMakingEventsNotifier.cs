/*
 * Routes matchmaking notifications from the mail system to the matchmaker that asked for them.
 * Between StartListeningNotifications and EndListeningNotification it is subscribed to
 * MMNotificationReceived. GameRoomCreated leads to GoToMatch with the stored analytics source.
 * KickedFromMatchmaking leads to KickedFromMatchMaking. Only these handled messages are marked
 * read; other types or missing payloads leave the message unread.
 */
using System;
using UnityEngine;
using BattleMechs.Client;
using Solvovel;
using ExitGames.Client.Photon;
using PlayerInfo = BattleMechs.Client.Message.PlayerInfo;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Matchmaking2;

public class MatchMakingEventsNotifier : IMatchMakingEventsNotifier, IMailSubscriber<MMNotificationReceived>
{
    protected IServerMatchmaker hangarBasedMM;

    public bool NotificationsActive
    {
        get;
        private set;
    }

    public void StartListeningNotifications(IServerMatchmaker hangarBasedMM)
    {
        this.hangarBasedMM = hangarBasedMM;
        NotificationsActive = true;
        MailMessenger.Subscribe<MMNotificationReceived>(this);
    }

    public void EndListeningNotification()
    {
        hangarBasedMM = null;

        NotificationsActive = false;
        MailMessenger.Unsubscribe<MMNotificationReceived>(this);
    }

    public void MailReceived(MMNotificationReceived message)
    {
        switch (message.NotificationType)
        {
            case NotificationType.GameRoomCreated:
                GameRoomCreated roomCreatedNotification = message.GetNotification<GameRoomCreated>();
                if (roomCreatedNotification == null)
                {
                    return;
                }

                // GoToMatch leaves matchmaking, which calls EndListeningNotification and nulls
                // hangarBasedMM during this handler. Only the mark-as-read after the break
                // follows, so the nulled field is not touched again.
                hangarBasedMM.GoToMatch(roomCreatedNotification.GameRoom, ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource);
                break;
            case NotificationType.KickedFromMatchmaking:
                KickedFromMatchmaking notification = message.GetNotification<KickedFromMatchmaking>();
                if (notification == null)
                {
                    return;
                }
                hangarBasedMM.KickedFromMatchMaking();
                break;
            default:
                return;
        }
        // Reached only through a break, so unread messages are exactly the unhandled or empty
        // ones.
        MailMessenger.MarkMessageAsRead(message);
    }
}
