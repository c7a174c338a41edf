/*
 * Shows this panel only when the clan expansion event service reports an active event, and hides
 * it when a clan-expansion-finished mail message arrives. TryShowClanExpansion hands a fresh
 * holder and callback to the service. The callback runs its work through that holder, and Hide and
 * OnDestroy release it. The mail subscription exists only while the object is enabled.
 */
using Game.Clan;
using Game.Core;
using Game.Mail;
using GameUI;
using Scripts.Utils;
using System;
using UnityEngine;

/// <summary>
///     Panel that opens the clan expansion screen.
/// </summary>
public class ClanEventPanel : MonoBehaviour, IMailSubscriber<ClanExpansionFinishedMailMessage>
{
    private Holder _holder;

    public void TryShowClanExpansion()
    {
        // Each call replaces the stored holder, so Hide and OnDestroy release the one from the
        // latest request.
        _holder = new SimpleHolder();
        MenuContext.ClanExpansionEventService.IsEventActive(_holder, OnIsActiveRetained);
    }

    public void Hide()
    {
        _holder.SafeRelease();
        gameObject.SetActive(false);
    }

    public void OnEventClicked()
    {
        UIScreen.Show(ScreensManager.Screens.ClanExpansion);
    }

    private void OnEnable()
    {
        MailMessenger.Subscribe<ClanExpansionFinishedMailMessage>(this);
    }

    private void OnDisable()
    {
        MailMessenger.Unsubscribe<ClanExpansionFinishedMailMessage>(this);
    }

    private void OnIsActiveRetained(bool active)
    {
        _holder.SafeDeliver(() =>
        {
            if (active)
            {
                gameObject.SetActive(true);
            }
        });
    }

    private void OnDestroy()
    {
        _holder.SafeRelease();
    }

    public void MailReceived(ClanExpansionFinishedMailMessage message)
    {
        Hide();
    }
}
