/*
 * Service that, between Begin and End, receives notification mails, marks each as read locally,
 * shows a simple popup with its localized title and text, and tells the server the inbox item was
 * read. Both ReadInbox callbacks are empty, so a failed server update is neither retried nor
 * shown.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Scripts.Utils;
using System;
using UnityEngine;

public class NotificationsController : Service, IMailSubscriber<NotificationMailMessage>
{
    public NotificationsController() { }


    public override void Begin()
    {
        SubscribeToEvents();
    }

    public override void End()
    {
        UnsibscribeFromEvents();
    }
    public void MailReceived(NotificationMailMessage message)
    {
        MailMessenger.MarkMessageAsRead(message);

        var header = Localization.GetText(message.Title);
        var body = Localization.GetText(message.Text);
        GameUI.UniversalPopup.CreateSimple(header, body, null);

        RestApiClient.CommonResource.ReadInbox(message.Id,
            inboxResponse =>
            {
            },
            (status, code, msg) =>
            {
            }
        );
    }

    private void SubscribeToEvents()
    {
        MailMessenger.Subscribe<NotificationMailMessage>(this);

    }

    private void UnsibscribeFromEvents()
    {
        MailMessenger.Unsubscribe<NotificationMailMessage>(this);
    }
}
