/*
 * Extends the two-button confirmation popup with a player card, an optional countdown text and a
 * duel icon. Create builds Cancel-then-OK parameters and lets UniversalPopup.Create instantiate
 * the given prefab and apply them. It then stores the player, the loading flag and the popup type,
 * which Start reads to fill in the card. LockCloseButtons disables the hide button and the cancel
 * button together.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class ConfirmationPopupWithPlayerInfo : UniversalPopup
    {
        [SerializeField]
        private GameObject _playerInfoPanel;
        [SerializeField]
        private Text _level;
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _timerText;
        [SerializeField]
        private Image _duelImage;

        private PlayerProfile _player;
        private bool _showLoadingOnOkClick;
        private PopupType _type;
        /// <summary>
        /// Squad is the default; Duel is the only value that turns on _duelImage.
        /// </summary>
        public enum PopupType {Squad,Duel};
        public static UniversalPopup Create(string mainText, string caption, PlayerProfile player, Action onOkClicked, 
            string okText, Action onCancelClicked, string cancelText, ButtonDecisionColor okButtonColor = ButtonDecisionColor.Good, 
            bool instantHide = false, bool showLoadingOnOkClick = true, PopupType type = PopupType.Squad)
        {
            // Button order matters: index 0 is Cancel and index 1 is OK, and both Start and
            // LockCloseButtons rely on these positions. PropagateBehaviorOnHideClick makes the
            // hide button run the cancel action. Because instantHide defaults to false here,
            // buttons do not close the popup on their own.
            var parameters = new UniversalPopupParameters
            {
                CaptionText = caption,
                MainText = mainText,
                HideButton = true,
                HideAfterAnyButtonClick = instantHide,
                Buttons = new[]
                {
                    new ButtonForPopupParameters
                    {
                        OnClick = onCancelClicked,
                        Sound =UISounds.Cancel,
                        Text = cancelText,
                        PropagateBehaviorOnHideClick = true
                    },
                    new ButtonForPopupParameters
                    {
                        Text = okText,
                        Decision = okButtonColor,
                        OnClick = onOkClicked,
                        Sound = UISounds.Click
                    }
                }
            };
            // The cast requires the prefab at this path to carry this component; ResetParams has
            // already run inside Create before these fields are set.
            var toReturn = (ConfirmationPopupWithPlayerInfo)Create(parameters, "UI/Popups/ConfirmationPopupWithPlayerInfo");
            toReturn._player = player;
            toReturn._showLoadingOnOkClick = showLoadingOnOkClick;
            toReturn._type = type;
            return toReturn;
        }

        public override void Start()
        {
            base.Start();
            // A null player hides the whole info panel, so the popup falls back to a plain
            // confirmation.
            if (_player == null)
            {
                _playerInfoPanel.SetActive(false);
            }
            else
            {
                _level.text = _player.Player.Level.ToString();
                // With a clan, the name gets its abbreviation prefix; abbreviation "ABC" and name
                // "Pilot" give "[ABC] Pilot".
                _name.text = _player.Clan == null
                    ? _player.Player.Name
                    : string.Format("[{0}] {1}", _player.Clan.Details.Abbreviation, _player.Player.Name);
            }

            if(_showLoadingOnOkClick)
            {
                // Index 1 is the OK button from Create's order; ShowLoading is added to its click
                // so the button shows loading once pressed.
                var okButton = ButtonsContainer.ButtonList[1];
                okButton.OnClick += okButton.ShowLoading;
            }

            _duelImage.gameObject.SetActive(_type == PopupType.Duel);
        }

        public void SetTimer(string time)
        {
            _timerText.text = time;
            // A null or empty string hides the timer text, so passing string.Empty removes the
            // countdown.
            _timerText.gameObject.SetActive(!string.IsNullOrEmpty(time));
        }

        public void LockCloseButtons(bool lockButtons)
        {
            // The hide button may be absent on a prefab, hence the null check.
            if (_hideButton != null)
            {
                _hideButton.GetComponent<Button>().interactable = !lockButtons;
            }
            if (ButtonsContainer.ButtonList != null && ButtonsContainer.ButtonList.Count > 0)
            {
                // Index 0 is the Cancel button, so a locked popup can be left neither through the
                // hide button nor through Cancel.
                ButtonsContainer.ButtonList[0].button.interactable = !lockButtons;
            }
           
        }
    }
}
