/*
 * Panel showing the own clan's member capacity during an active clan expansion event. It asks the
 * event service through a fresh holder whether the event is active. If it is, the delivered
 * callback writes the capacity into the label and shows the panel. A clan-expansion-finished
 * message hides it and releases the holder, and that subscription exists only while the panel is
 * enabled.
 */
using BattleMechs.Client.Api.V1.Clans;
using Game.Clan;
using Game.Core;
using Game.Mail;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     Panel showing the clan member capacity that opens the clan expansion screen.
/// </summary>
public class ClanMemberCapacityIncreasePanel : MonoBehaviour, IMailSubscriber<ClanExpansionFinishedMailMessage>
{
    [SerializeField] private Text _membersMaxCount;

    private Holder _holder;

    public void TryShowClanExpansion()
    {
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

    private void OnIsActiveRetained(bool active)
    {
        _holder.SafeDeliver(() =>
        {
            if (active)
            {
                // Capacity 40 shows 40; a null capacity shows MaxClanParticipantsCount from
                // ClanSettings.
                var count = MenuContext.ClanController.MyClanInstance.Capacity ?? ClanController.ClanSettings.MaxClanParticipantsCount;
                _membersMaxCount.text = count.ToString();
                gameObject.SetActive(true);
            }
        });
    }

    private void OnEnable()
    {
        MailMessenger.Subscribe<ClanExpansionFinishedMailMessage>(this);
    }

    private void OnDisable()
    {
        MailMessenger.Unsubscribe<ClanExpansionFinishedMailMessage>(this);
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
