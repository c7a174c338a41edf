/*
 * Lets the player pick a Facebook friend who can be invited and assign them to a dream-squad slot.
 * It also feeds a `DynamicScrollableList` as its data provider, with two friends per row. While
 * the popup is shown, it listens for `FacebookInvitableFriendsUpdated` mail and reloads the friend
 * list from the viral service when one arrives. The refresh button asks the service to reload, and
 * that result comes back through the same mail. Toggles across all rows share `_group`, and the
 * latest toggle event decides `_selectedInvitableFriend`, which `OnSelectClick` assigns to
 * `_slotIndex`.
 */
namespace GameUI
{
    using System;
    using System.Collections.Generic;
    using Game.Core;
    using Game.Localization;
    using Game.Mail;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;

    public class InvitableFriendsListPopup : Window ,IMailSubscriber<FacebookInvitableFriendsUpdated>, IDataProvider 
    {
        [SerializeField] private ToggleGroup _group;
        [SerializeField] private Button _selectBtn;

        [SerializeField] private GameObject _emptyListPanel;
        [SerializeField] private Text _emptyListMessage;

        [SerializeField] private InputField _inputText;
        [SerializeField] private DynamicScrollableList _list;

        /// <summary>
        /// Set by the list through `RegisterDataUpdatedCallback`. It is invoked without a null
        /// check, so it must be registered before `Refresh` or `OnFindClick` runs.
        /// </summary>
        private Action _onDataUpdated;
        /// <summary>
        /// -1 until `Create` stores the target slot.
        /// </summary>
        private int _slotIndex = -1;
        private List<FacebookUserInfo> _friends = new List<FacebookUserInfo>();
        private FacebookUserInfo _selectedInvitableFriend;

        private const string _errorNoLoginTag = "error/fb_link_failed";
        private const string _errorEmptyFriendListTag = "league/friends_list_empty_message";
        private const string _errorNoPermissionTag = "error/fb_friends_failed";

        public static InvitableFriendsListPopup Create(int slotIndex)
        {
            var window = UIUtils.InstantinateElement("UI/Popups/FBFriendsListPopup").GetComponent<InvitableFriendsListPopup>();
            window._slotIndex = slotIndex;
            return window;        
        }

        public override void Start()
        {
            base.Start();
            // Registering with the list gives it access to `GetData` and `IsDataPresent`.
            _list.AttachDataProvider(this);
        }

        public override void OnShow()
        {
            base.OnShow();
            // Subscribed only while shown, and removed again in both `OnHide` and `OnDestroy`.
            MailMessenger.Subscribe(this);
            
            Refresh();
        }

        public override void OnHide()
        {
            MailMessenger.Unsubscribe(this);
            base.OnHide();
        }

        public override void OnDestroy() 
        {
            MailMessenger.Unsubscribe(this);
            base.OnDestroy();
        }

        public void MailReceived(FacebookInvitableFriendsUpdated message)
        {
            Refresh();
        }

        private void Refresh()
        {
            // A null filter returns every invitable friend.
            _friends = MenuContext.FacebookViralService.GetInvitableFriends(null);

            if (_friends.Count == 0)
            {
                // An empty list gets a message that depends on the service state: no permission,
                // no login, or otherwise simply no friends.
                FacebookViralService.State state = MenuContext.FacebookViralService.GetCurrentState();
                switch (state)
                {
                    case FacebookViralService.State.NoPermission:
                        _emptyListMessage.text = Localization.GetText(_errorNoPermissionTag, false);
                        break;

                    case FacebookViralService.State.NoLogin:
                        _emptyListMessage.text = Localization.GetText(_errorNoLoginTag, false);
                        break;

                    default:
                        _emptyListMessage.text = Localization.GetText(_errorEmptyFriendListTag, false);
                        break;
                }
            }
            else
            {
                // The select button is enabled only while some toggle in the group is on.
                _selectBtn.interactable = _group.AnyTogglesOn();
            }

            _emptyListPanel.SetActive( _friends == null || _friends.Count <= 0 );
            _onDataUpdated();
        }

        public void OnSelectClick()
        {
            if(_selectedInvitableFriend != null)
            {
                // With no friend selected, the button only closes the popup.
                MenuContext.DreamSquadService.SelectFriend(_slotIndex, _selectedInvitableFriend);
            }
            Close();
        }

        public void OnFindClick()
        {
            // Case-insensitive substring match on the name. For example, "an" matches both "Anna"
            // and "Dan", and empty input matches everyone.
            _friends = MenuContext.FacebookViralService.GetInvitableFriends(candidate => candidate.Name.ToLowerInvariant()
                    .Contains(_inputText.text.ToLowerInvariant()));

            _emptyListPanel.SetActive( _friends == null || _friends.Count <= 0 );
            _onDataUpdated();
        }

        public void OnRefreshClick()
        {
            // This only starts a reload. The list refreshes when the resulting mail message
            // arrives.
            MenuContext.FacebookViralService.ReloadInvitableFriends(true);
        }

        private void OnToggleValueChanged(InvitableFriendsListItem friendsItem, bool state)
        {
            _selectBtn.interactable = _group.AnyTogglesOn();
            // A toggle turning on selects its item's friend, and any toggle turning off clears the
            // selection.
            _selectedInvitableFriend = state ? friendsItem.Friend : null;
        }

        public void RegisterDataUpdatedCallback(Action onDataUpdated)
        {
            _onDataUpdated = onDataUpdated;
        }

        public BaseListElementData GetData(int index)
        {
            // Row `i` holds friends `2i` and `2i+1`. With 3 friends, row 1 gets friend 2 on the
            // left and null on the right.
            return IsDataPresent(index)
                ? new InvitableFriendsListRow.ItemData(index, FindFriendByIndex(index * 2), FindFriendByIndex(index * 2 + 1), _group, OnToggleValueChanged)
                : null;
        }

        public bool IsDataPresent(int index)
        {
            // Rows 0 through `floor(count/2)` are reported as present. For example, 3 friends
            // gives floor(1.5) = 1, so rows 0 and 1.
            return Math.Floor(_friends.Count/2f) >= index && index >= 0;
        }

        public bool TryToLoadMoreData(int sign, int start, Action finished)
        {
            // All data is already local, so there is never more to load.
            return false;
        }

        private FacebookUserInfo FindFriendByIndex(int index)
        {
            // An index outside the list gives null, which leaves that side of the row hidden.
            return index >= 0 && index < _friends.Count ? _friends[index] : null;
        }
    }
}
