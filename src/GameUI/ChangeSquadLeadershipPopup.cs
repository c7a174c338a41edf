/*
 * Shows a dialog listing the squad's non-leader online and offline members as selectable slots,
 * and asks the squad to hand leadership to the selected member. Create instantiates the prefab and
 * stores the leaving flag and callback, and Start later reads them to localize the texts and add
 * the Cancel and confirm buttons before building the slots. Confirming calls the squad's
 * ChangeLeader and keeps the returned holder until OnHide releases it. On success the caller's
 * callback fires and the popup closes. A not-a-member failure shows an error, then rebuilds the
 * list or closes the popup.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Squads;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ChangeSquadLeadershipPopup : Window
	{
		private const string _popupPrefabPath = "UI/Popups/ChangeSquadLeadershipPopup";
		private const string _changeLeadershipTag = "squad/squadwindow_button_changeleader";
		private const string _leaveSquadTag = "squad/squadwindow_button_leave";
		private const string _mainTextTag = "squad/changeleader_dialog_description";
		private const string _captionTextTag = "squad/changeleader_dialog_title";
		[SerializeField]
		private RectTransform _toggleGroup;
		[SerializeField]
		private Text _captionText;
		[SerializeField]
		private Text _mainText;
        [SerializeField]
        private HorizontalButtonsForPopup _buttons;
        [SerializeField]
        private GameObject _slotPrefab;

        private Holder _holder;
        private List<ChangeSquadLeadershipListElement> _slotListElements;
        private Action _onLeadershipChanged;
        private bool _leavingSquad;
        /// <summary>
        /// Start reads both fields to choose the description, the confirm label and the
        /// post-success action, so they are assigned right after instantiation.
        /// </summary>
        public static ChangeSquadLeadershipPopup Create(bool leavingSquad, Action onLeadershipChanged)
		{
			ChangeSquadLeadershipPopup toReturn = UIUtils.InstantinateElement(_popupPrefabPath).GetComponent<ChangeSquadLeadershipPopup>();
            toReturn._leavingSquad = leavingSquad;
	        toReturn._onLeadershipChanged = onLeadershipChanged;
	        
			return toReturn;
		}
		public override void Start()
		{
            base.Start();
            _captionText.text = Localization.GetText(_captionTextTag);
            // The description appears only when the leader is leaving; a plain leadership change
            // leaves it blank.
            _mainText.text = _leavingSquad ? Localization.GetText(_mainTextTag) : string.Empty;
            _buttons.AddButton(new ButtonForPopupParameters {Text = Localization.GetText("Cancel", true), OnClick = Close,Sound = UISounds.Close });
            // Only the label depends on _leavingSquad, and both variants run the same
            // ChangeLeadership request.
            _buttons.AddButton(new ButtonForPopupParameters { Text = Localization.GetText(_leavingSquad?_leaveSquadTag:_changeLeadershipTag, true), OnClick = ChangeLeadership });

            _buttons.SetButtonsBySides();

            InstantiateSlotElements();

        }

	    

        public override void OnHide()
	    {
	        // Passed by ref so SafeRelease can act on the field itself, which covers the holder
	        // kept from the last ChangeLeader call.
	        Holder.SafeRelease(ref _holder);
	        base.OnHide();
	    }

	    private void InstantiateSlotElements()
	    {
	        // Without a squad manager or an active squad there is nothing to list, so the popup
	        // closes itself instead of showing an empty choice.
	        if (PlayerContext.SquadManager == null || !SquadManager.HasActiveSquad)
	        {
	            Close();
	            return;
	        }

	        var playerSlots = PlayerContext.SquadManager.Squad.SquadSlots;
            _slotListElements = new List<ChangeSquadLeadershipListElement>();
            int activeIndex = 0;
            for (var i = 0; i < playerSlots.Count; i++)
            {
                // Skips the current leader and every slot whose type is neither OfflineMember nor
                // OnlineMember.
                if (playerSlots[i].IsLeader || (playerSlots[i].Type != SquadSlot.SlotType.OfflineMember && playerSlots[i].Type != SquadSlot.SlotType.OnlineMember) )
                    continue;

                var element = Instantiate(_slotPrefab);
                element.transform.SetParent(_toggleGroup,false);
                var ag = element.GetComponent<ChangeSquadLeadershipListElement>();
                // activeIndex counts only the slots actually added, so indices run 0..n-1 without
                // gaps; for slots [leader, member, member] the two members get 0 and 1.
                ag.SetUpSlot(playerSlots[i], activeIndex++);
                _slotListElements.Add(ag);
            }
        }

	    private string GetSelectedId()
	    {
	        // Takes the first list element whose SelectionState is true and returns the id of that
	        // slot's player.
	        return _slotListElements.Find(x => x.SelectionState).SquadSlot.PlayerProfile.Player.Id;    
        }

        private void ChangeLeadership()
        {
            // The holder is stored so OnHide can release it if the popup hides while the request
            // is still pending.
            _holder = PlayerContext.SquadManager.Squad.ChangeLeader(GetSelectedId(), OnSuccess, OnFail);
        }

	    private void OnSuccess()
	    {
	        _onLeadershipChanged.SafeInvoke();
            Close();
	    }

        /// <summary>
        /// Only the NotSquadMember error is handled here; any other code leaves the popup open with
        /// no message.
        /// </summary>
        private void OnFail(int code, ResponseError error, ErrorMessage message)
        {
            if (error == (ResponseError)GeneralSquadErrorCodes.NotSquadMember)
            {
                // After the error popup is dismissed, ReinitElements rebuilds the member list from
                // the current squad state.
                ErrorPopup.Create(Localization.GetText("squad/player_is_not_squad_member"), ReinitElements);
            }
        }

        private void ReinitElements()
        {
            // Fewer than two active players leaves no one to hand leadership to, so the popup
            // closes instead of rebuilding.
            if (PlayerContext.SquadManager == null || !SquadManager.HasActiveSquad ||
                PlayerContext.SquadManager.Squad.SquadActivePlayersCount < 2)
            {
                Close();
                return;
            }
            foreach (var element in _slotListElements)
            {
                // The null check skips elements whose objects are already gone, because Unity
                // treats destroyed objects as equal to null.
                if(element!=null)
                    Destroy(element.gameObject);
            }
            // Builds a fresh list, which replaces the old _slotListElements reference.
            InstantiateSlotElements();
        }
    }
}
