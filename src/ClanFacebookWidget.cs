/*
 * Widget prompting the player to link Facebook, visible only while the Facebook SDK reports no
 * logged-in user. Setup recomputes that visibility at Start, after a successful login and on every
 * link-changed mail message. A failed login opens a localized error popup. OnDestroy drops the
 * subscription and releases the login holder.
 */
using Facebook.Unity;
using Game;
using Game.Core;
using Game.Mail;
using Game.Localization;
using GameUI;
using MVCS.View;
using Scripts.Utils;

public class ClanFacebookWidget : Widget, IMailSubscriber<FacebookLinkChangedMailMessage>
{
    private Holder _facebookLoginHolder;
    private const string _facebookFailedLinkingTag = "error/fb_link_failed";

    private void Start()
    {
        MailMessenger.Subscribe<FacebookLinkChangedMailMessage>(this);
        Setup();
    }

    protected override void OnDestroy()
    {
        MailMessenger.Unsubscribe<FacebookLinkChangedMailMessage>(this);
        _facebookLoginHolder.SafeRelease();
        base.OnDestroy();
    }

    private void Setup()
    {
        gameObject.SetActive(!FB.IsLoggedIn);
    }

    public void ClickFacebook()
    {
        // The friends permission is requested before the login starts; the returned holder is kept
        // so OnDestroy can release it.
        MenuContext.FacebookService.RequireFriendsPermission();
        _facebookLoginHolder = MenuContext.FacebookService.LoginFacebook(Setup, FailedConnectToFacebook);
    }

    private void FailedConnectToFacebook()
    {
        ErrorPopup.Create(null, string.Empty, Localization.GetText(_facebookFailedLinkingTag), Localization.GetText("OK", true), true);
    }

    public void MailReceived(FacebookLinkChangedMailMessage message)
    {
        Setup();
    }
}
