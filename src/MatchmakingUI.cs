/*
 * Runs the plain matchmaking screen: it sets the cancel label, connects to the matchmaker, and
 * moves its precombat elements aside while the chat is open.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingUI : BaseMatchmakingUI, IMailSubscriber<ChatUIOpenedMessage>
{
    protected const string _cancelButtonTag = "precombat/button_battlereject";

    [SerializeField] private RectTransform _precombatElementsContainer;

    protected override void Start()
    {
        base.Start();
        _cancelText.text = Localization.GetText(_cancelButtonTag);

        ConnectMatchmaker();

        MailMessenger.Subscribe<ChatUIOpenedMessage>(this);
    }

    protected override void OnDestroy()
    {
        MailMessenger.Unsubscribe<ChatUIOpenedMessage>(this);

        base.OnDestroy();
    }

    public void MailReceived(ChatUIOpenedMessage message)
    {
        if (message.IsOpened)
        {
            // Moves the left edge in by the chat width and leaves the other edges as they are; for
            // example, a 300-wide chat insets the content by 300.
            _precombatElementsContainer.offsetMin = new Vector2(message.ChatWidth, 0);
        }
        else
        {
            // Closing the chat puts the left edge back at zero.
            _precombatElementsContainer.offsetMin = new Vector2(0, 0);
        }
    }
}
