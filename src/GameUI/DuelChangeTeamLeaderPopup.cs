/*
 * Popup that lets the user hand leadership of their duel team to another member, either alone or
 * as part of leaving. Create stores whether the user is leaving, plus the success and failure
 * callbacks. Start sets the button text and description for that case and adds one toggle element
 * for each other joined member, online or offline. Toggling records the chosen player id, and
 * OnChangeClick sends the change request behind a loading splash. Either outcome hides the splash,
 * releases the request handle, calls the matching callback and closes the popup.
 */
namespace GameUI
{
    using Game.Core;
    using Scripts.Utils;
    using System;
    using UnityEngine;
    using UnityEngine.UI;


    public class DuelChangeTeamLeaderPopup : Window
    {
        private const string ChangeButtonTag = "duel/changeleader_dialog_transfer_button";
        private const string ChangeAndLeaveButtonTag = "duel/dialogwindow_leave_button";

        [SerializeField]
        private ToggleGroup _group;
        [SerializeField]
        private Text _changeText;
        [SerializeField]
        private Text _changeAndLeaveDesc;
        [SerializeField]
        private RectTransform _content;

        private bool _isLeaving;
        private string _selectedPlayerId;
        private Holder _holder;
        private Action _onChangeSuccess;
        private Action<BattleMechs.Client.Message.ResponseError> _onChangeFail;

        public DuelChangeTeamLeaderPopup()
        {
        }

        public static DuelChangeTeamLeaderPopup Create(bool isLeaving, Action onChangeSuccess, Action<BattleMechs.Client.Message.ResponseError> onChangeFail)
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/ChangeDuelTeamLeaderPopup").GetComponent<DuelChangeTeamLeaderPopup>();

            popup._isLeaving = isLeaving;
            popup._onChangeSuccess = onChangeSuccess;
            popup._onChangeFail = onChangeFail;
            return popup;
        }

        public override void Start()
        {
            base.Start();

            _changeText.text = (_isLeaving) ? Game.Localization.Localization.GetText(ChangeAndLeaveButtonTag, true) : Game.Localization.Localization.GetText(ChangeButtonTag, true);
            _changeAndLeaveDesc.gameObject.SetActive(_isLeaving);

            var slots = PlayerContext.DuelManager.Duel.MyTeam.Slots;
            var index = 0;
            for (int i = 0; i < slots.Count; i++)
            {
                // The user's own slot is skipped, so they cannot pick themselves.
                if (string.Equals(slots[i].PlayerId, Player.id))
                {
                    continue;
                }
                var slot = slots[i];
                // Only joined members are listed; slots in any other state are skipped.
                if (slot.State != DuelSlot.SlotState.OnlineMember && slot.State != DuelSlot.SlotState.OfflineMember)
                {
                    continue;
                }
                var element = DuelChangeTeamLeaderElement.Create(_group);
                // index counts only the added elements, so it stays consecutive from zero when
                // slots are skipped, e.g. slots [self, pending invite, member] give the member
                // index 0.
                element.SetDuelSlot(slot, index++, OnToggleChanged);
                element.GetComponent<RectTransform>().SetParent(_content);

            }
        }

        /// <summary>
        /// Releases a request that has not finished when the popup is hidden.
        /// </summary>
        public override void OnHide()
        {
            Holder.SafeRelease(ref _holder);
            base.OnHide();
        }

        public void OnChangeClick()
        {
            // With no player chosen, the button just closes the popup without sending a request,
            // and neither callback runs.
            if (string.IsNullOrEmpty(_selectedPlayerId))
            {
                Close();
                return;
            }

            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            _holder = PlayerContext.DuelManager.ChangeLeader(_selectedPlayerId, OnSuccess, OnFail);
        }

        private void OnSuccess()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            Holder.SafeRelease(ref _holder);
            _onChangeSuccess.SafeInvoke();
            Close();
        }

        private void OnFail(int status, BattleMechs.Client.Message.ResponseError code, BattleMechs.Client.Message.ErrorMessage message)
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            Holder.SafeRelease(ref _holder);
            _onChangeFail.SafeInvoke(code);
            Close();
        }

        private void OnToggleChanged(string id)
        {
            _selectedPlayerId = id;
        }
    }
}
