/*
 * Facebook account popup with two states, chosen by the Friend given to Create. With a friend, it
 * reports that another game account is linked and shows that account's name and level. Without
 * one, it reports that no account is linked. Both states start loading the player's own Facebook
 * name for display. Attach links Facebook to the current profile behind a loading splash; success
 * closes the popup, and failure logs out of Facebook and closes it. Close releases the name
 * request if it is still pending.
 */
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using UnityEngine;
using UILocalization = Game.Localization;

namespace GameUI
{
    public class FacebookConflictPopup : Window
    {
        [SerializeField]
        private GameObject _namePanel;
        [SerializeField]
        private UnityEngine.UI.Text _name;
        [SerializeField]
        private UnityEngine.UI.Text _level;
        [SerializeField]
        private UnityEngine.UI.Text _facebookName;
        [SerializeField]
        private UnityEngine.UI.Text _desc;
        [SerializeField]
        private UnityEngine.UI.Text _prompt;

        private Friend _info;
        private Holder _loadNameHolder;

        private const string AttachPromptTag = "fb/no_account_linked_prompt";
        private const string AttachDescTag = "fb/no_account_linked_error";
        private const string ConflictPromptTag = "fb/another_account_linked_prompt";
        private const string ConflictDescTag = "fb/another_account_linked_error";

        public static FacebookConflictPopup Create(Friend info)
        {
            var popupObject = UIUtils.InstantinateElement("UI/Popups/FBLoginPopup");
            var popup = popupObject.GetComponent<FacebookConflictPopup>();
            popup.SetupInfo(info);

            return popup;
        }

        public override void Close()
        {
            Holder.SafeRelease(ref _loadNameHolder);
            base.Close();
        }

        public void Attach()
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            MenuContext.FacebookService.LinkFacebookToProfile(LinkFacebookSuccess, LinkFacebookFail);
        }

        public void Logout() 
        {
            // The popup closes right after the Facebook logout is started, without waiting for it
            // to finish.
            MenuContext.FacebookService.LogoutFacebook(null, null, true);
            Close();
        }

        private void SetupInfo(Friend info)
        {
            _info = info;
            // Started in both states. The callbacks clear the holder when the request finishes, so
            // Close only releases a request that is still pending.
            _loadNameHolder = MenuContext.FacebookService.LoadMyName(LoadMyNameSuccess, LoadMyNameFail);

            // A null friend means no account is linked, so the name panel stays hidden.
            if (_info != null)
            {
                SetupConflictState();
            }
            else
            {
                SetupNeedToAttachState();
            }
        }

        private void SetupNeedToAttachState()
        {
            _namePanel.SetActive(false);
            _prompt.text = Localization.GetText(AttachPromptTag, false);
            _desc.text = Localization.GetText(AttachDescTag, false);
        }

        private void SetupConflictState()
        {
            _namePanel.SetActive(true);
            _name.text = _info.name;
            _level.text = _info.level.ToString();
            _prompt.text = Localization.GetText(ConflictPromptTag, false);
            _desc.text = Localization.GetText(ConflictDescTag, false);
        }

        private void LoadMyNameSuccess(string facebookName)
        {
            _facebookName.text = facebookName;
            _loadNameHolder = null;
        }

        private void LoadMyNameFail()
        {
            _loadNameHolder = null;
        }

        private void LinkFacebookSuccess()
        {
            // The splash shown in Attach is hidden on both outcomes before the popup closes.
            MenuContext.CoreGameUI.HideLoadingSplash();
            Close();
        }

        private void LinkFacebookFail()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            // A failed link falls back to Logout, which also closes the popup.
            Logout();
        }
    }
}
