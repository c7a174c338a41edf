/*
 * Checks whether a logged-in user has declined the user_friends permission, after friend sync,
 * after permission updates and, when a retry is pending, after screen changes. If so, it shows a
 * dialog whose action button asks for the permission again and starts a new Facebook login. The
 * dialog is shown only on the squad, clan, duel or league screens. When it can't be shown, a flag
 * makes the next screen change try again.
 */
using Facebook.Unity;
using Game.Core;
using Game.Localization;
using Game.Mail;


public class FacebookPermissionChecker : Service, IMailSubscriber<FriendsSyncedMailMessage>, IMailSubscriber<ScreenChangedMessage>
    , IMailSubscriber<FacebookPermissionsUpdated>
{
    public override void Begin()
    {
        MailMessenger.Subscribe<FriendsSyncedMailMessage>(this);
        MailMessenger.Subscribe<ScreenChangedMessage>(this);
        MailMessenger.Subscribe<FacebookPermissionsUpdated>(this);
    }

    public override void End()
    {
        MailMessenger.Unsubscribe<FriendsSyncedMailMessage>(this);
        MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
        MailMessenger.Unsubscribe<FacebookPermissionsUpdated>(this);
    }

    public void MailReceived(FriendsSyncedMailMessage message) {
        CheckPermission();
    }

    public void MailReceived(FacebookPermissionsUpdated message) {
        CheckPermission();
    }

    public void MailReceived(ScreenChangedMessage message) {
        // The flag is true only when the last check found the permission declined but couldn't
        // show the dialog.
        if (_tryShowAfterScreenChanged)
            CheckPermission();
    }

    private void CheckPermission() {
        // When the user is not logged in, or the status is anything other than False, the retry
        // flag keeps its previous value.
        if (FB.IsLoggedIn && MenuContext.FacebookService.GetPermissionStatus("user_friends") == FacebookService.PermissionStatus.False)
        {
            // True when the dialog was skipped and false once it is shown, so screen changes stop
            // retrying after the dialog appears.
            _tryShowAfterScreenChanged = !ShowNoPermissionDialogIfCan();
        }
    }
        
    private bool ShowNoPermissionDialogIfCan()
    {
        // Returns false when the UI, its screens manager or the current screen is not available.
        if (!MenuContext.CoreGameUI.IsPresent || MenuContext.CoreGameUI.UIRoot.ScreensManager == null ||  MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null)
            return false;
        
        var currentscreen = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType;
        if (currentscreen != GameUI.ScreensManager.Screens.Squad && currentscreen != GameUI.ScreensManager.Screens.Clan && currentscreen != GameUI.ScreensManager.Screens.Duel && currentscreen != GameUI.ScreensManager.Screens.League)
            return false;
        
        GameUI.UniversalPopup.Create(new GameUI.UniversalPopupParameters
            {
                MainText = Localization.GetText(_facebookFriendsPermissionDeclinedTag, false),
                HideButton = false,
                DialogType = GameUI.UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
                Buttons = new []
                {
                    new GameUI.ButtonForPopupParameters
                    {
                        Text = Localization.GetText(_contactSupportTag, true),
                        Decision = GameUI.ButtonDecisionColor.Good,
                        OnClick = () =>
                        {
                            // The friends permission is requested before login starts; the login
                            // passes null for all three callbacks.
                            MenuContext.FacebookService.RequireFriendsPermission();
                            MenuContext.FacebookService.LoginFacebook(null, null, null);
                        }
                    },
                    new GameUI.ButtonForPopupParameters
                    {
                        Text = Localization.GetText("OK", true)
                    }
                }
            }, null);
        return true;
    }
    
    
    /// <summary>
    /// Set by CheckPermission and read on every ScreenChangedMessage.
    /// </summary>
    private bool _tryShowAfterScreenChanged;
    
    private const string _facebookFriendsPermissionDeclinedTag = "error/fb_friends_failed";
    private const string _contactSupportTag = "hangar/fb_friends_access_button";
}
