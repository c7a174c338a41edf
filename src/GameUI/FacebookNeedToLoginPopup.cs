/*
 * Shows a popup asking the player to connect Facebook and runs that login from its button. While a
 * login is in progress, a loading splash is shown and `_holder` keeps the request handle. A
 * successful login closes the popup. A failed or cancelled login only hides the splash, so the
 * player can try again. If the popup is destroyed without going through `Close`, it clears the
 * viral service's `LoginPopupIsShown` flag.
 */
namespace GameUI
{
    using Game.Core;

    public class FacebookNeedToLoginPopup : Window
    {
        private Holder _holder;
        /// <summary>
        /// Set only by `Close`, so `OnDestroy` can tell a normal close from any other teardown.
        /// </summary>
        private bool _isClosed;

        public static FacebookNeedToLoginPopup Create()
        {
            var window = UIUtils.InstantinateElement("UI/Popups/FBInviteGiftPopup").GetComponent<FacebookNeedToLoginPopup>();
            return window;
        }

        public override void OnDestroy()
        {
            // Only a destroy that did not pass through `Close` resets the shown flag.
            if(!_isClosed){
                MenuContext.FacebookViralService.LoginPopupIsShown = false;
            }
            base.OnDestroy();
        }

        public override void Close()
        {
            // Releases any login request still pending, then marks the popup as closed before the
            // base close runs.
            Holder.SafeRelease(ref _holder);
            _isClosed = true;
            base.Close();
        }

        public void OnConnectFacebookClick()
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            // The same handler is passed for both the failure and the cancel callback, since both
            // outcomes only need the splash hidden.
            _holder = MenuContext.FacebookService.LoginFacebook(OnLoginSuccessed, OnLoginFailedOrCancelled, OnLoginFailedOrCancelled);
        }

        private void OnLoginSuccessed()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            // The request has finished, so the handle is dropped instead of released before
            // `Close` runs.
            _holder = null;
            Close();
        }

        private void OnLoginFailedOrCancelled()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            _holder = null;
        }
    }
}
