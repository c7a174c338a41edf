/*
 * Popup for inviting a player to a duel by typing their identifier. The invite button is clickable
 * only while the input is non-empty. Clicking it rejects the user's own battle tag locally;
 * otherwise it locks the controls and searches players for the typed text. A hit passes the first
 * player's id to the callback given to Create and closes the popup, while a failed search unlocks
 * the controls and shows a not-found message.
 */
namespace GameUI
{
    using BattleMechs.Client;
    using BattleMechs.Client.Api.V1.Clans;
    using BattleMechs.Client.Message;
    using Game.Core;
    using Game.Localization;
    using Scripts.Utils;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class DuelInviteByIdPopup : Window
    {
        private const string ErrorNotFoundKey = "duel/invitebyid_dialog_fail";
        private const string ErrorSelInviteKey = "duel/invitebyid_dialog_selfy";

        [SerializeField]
        private InputField _input;
        [SerializeField]
        private Button _inviteButton;
        [SerializeField]
        private Text _inviteText;
        [SerializeField]
        private GameObject _inviteAnimation;
        [SerializeField]
        private Text _errorText;

        private Holder _resolvingHolder;
        private Action<string> _onIdSelect;

        public DuelInviteByIdPopup()
        {
        }

        public static DuelInviteByIdPopup Create(Action<string> onIdSelect)
        {
            DuelInviteByIdPopup popup = UIUtils.InstantinateElement("UI/Popups/DuelIDInvitePopup").GetComponent<DuelInviteByIdPopup>();
            popup._onIdSelect = onIdSelect;
            return popup;
        }

        /// <summary>
        /// Clears the callback and releases a search still running before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            _onIdSelect = null;
            Holder.SafeRelease(ref _resolvingHolder);
            base.OnDestroy();
        }

        public void OnInputValueChanged()
        {
            _inviteButton.interactable = !string.IsNullOrEmpty(_input.text);
        }

        public void OnInviteClick()
        {
            var input = _input.text;

            // string.Equals compares exactly, so only input identical to Player.battleTag counts
            // as the user's own tag.
            if (string.Equals(Player.battleTag, input))
            {
                _errorText.text = Localization.GetText(ErrorSelInviteKey);
                _errorText.gameObject.SetActive(true);
                return;
            }

            _errorText.gameObject.SetActive(false);
            ChangeWaitingState(true);
            // The handle is kept so OnDestroy can release a search still running when the popup
            // goes away.
            _resolvingHolder = RestApiClient.ClanResource.SearchPlayers(0, 1, input, OnFindSuccess, OnFindFail, false, true);
        }

        private void OnFindSuccess(GetPlayersResponse response)
        {
            Holder.SafeRelease(ref _resolvingHolder);
            ChangeWaitingState(false);
            // An empty result only unlocks the controls: no error text appears and the popup stays
            // open.
            if (response.Players == null || response.Players.Count <= 0)
            {
                return;
            }
            // Only the first returned player is used.
            var playerProfileWrapper = new ClanPlayerProfileWrapper(response.Players[0]);
            _onIdSelect.SafeInvoke(playerProfileWrapper.Player.Id);
            Close();
        }

        private void OnFindFail(int status, ResponseError code, ErrorMessage message)
        {
            Holder.SafeRelease(ref _resolvingHolder);
            ChangeWaitingState(false);
            _errorText.text = Localization.GetText(ErrorNotFoundKey);
            _errorText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Waiting shows the animation in place of the button text and locks both the button and
        /// the input.
        /// </summary>
        private void ChangeWaitingState(bool isWaiting)
        {
            _inviteAnimation.SetActive(isWaiting);
            _inviteButton.interactable = !isWaiting;
            _inviteText.gameObject.SetActive(!isWaiting);
            _input.interactable = !isWaiting;
        }
    }
}
