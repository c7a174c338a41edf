/*
 * Badge that shows the clan notification count. Awake subscribes to BadgeUpdatedMessage and starts
 * hidden. Start takes the current clan count from BadgesUpdateService, if that service exists.
 * Later messages update the count only when their badgeID is Clan. OnDestroy unsubscribes from the
 * messages.
 */
using Game.Core;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

public class StickerNotifier : MonoBehaviour, IMailSubscriber<BadgeUpdatedMessage>
{
    [SerializeField]
    private Text _countLabel;
    [SerializeField]
    private Image _background;
    private int _count;

    public void Hide()
    {
        _countLabel.enabled = false;
        _background.enabled = false;
    }

    public void Show()
    {
        // The count is turned into text by GetStringWithUpperLimit, with 11 as the limit.
        _countLabel.text = UIUtils.GetStringWithUpperLimit(_count, 11);
        _countLabel.enabled = true;
        _background.enabled = true;
    }

    protected virtual void Awake()
    {
        MailMessenger.Subscribe<BadgeUpdatedMessage>(this);
        Hide();
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe<BadgeUpdatedMessage>(this);
    }

    void Start()
    {
        if (MenuContext.BadgesUpdateService != null)
        {
            Apply(MenuContext.BadgesUpdateService.clanBadge);
        }
    }

    protected void Apply(int count)
    {
        _count = count;
        // A count of zero or less hides the badge, and any positive count shows it.
        if (_count > 0)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void MailReceived(BadgeUpdatedMessage message)
    {
        if (message.badgeID == BadgeID.Clan)
        {
            Apply(message.value);
        }
    }
}
