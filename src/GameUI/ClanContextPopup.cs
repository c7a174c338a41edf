/*
 * Holds several Unity popup windows used in menus: a nickname-change dialog, a game-mode picker, a
 * clan capacity table and clan context popups whose buttons are built by strategy objects. Each
 * popup is spawned from a prefab path through a static Create method that stores its inputs on the
 * component before Unity runs Start or OnShow. The nickname dialog runs a small state machine:
 * input focus events, a server name check and the OK button change the state, and every state
 * change redraws icons, error text and the OK button. The clan popups pass their button grid to a
 * ClanContextBasePopupStrategy, whose BuildLayout asks the shared context-action controller which
 * actions apply and adds one button for each.
 */
using UnityEngine;
using UnityEngine.UI;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

namespace GameUI
{
    /// <summary>
    /// Nickname editor that checks the typed name locally, then with the server, and only then
    /// submits the rename through Player.SetName.
    /// </summary>
    public class ChangeNicknamePopup : Window
    {
        /// <summary>
        /// States of the dialog; every assignment goes through DialogueState, so each one
        /// immediately repaints the UI in UpdateState.
        /// </summary>
        enum ChangeNicknameStates
        {
            Default,
            Input,
            Validation,
            ServerError,
            InputError,
            /// <summary>
            /// Set after a server error when the player presses OK again; it re-runs the check and
            /// submits on success without a second click.
            /// </summary>
            AutoValidation,
            Valid
        }

        [SerializeField]
        private InputField _inputText;
        [SerializeField]
        private Text _errorText;
        [SerializeField]
        private Text _nameEnterTooltipText;
        [SerializeField]
        private Image _nameOkIcon;
        [SerializeField]
        private Image _nameErrorIcon;
        public HorizontalButtonsForPopup buttons;

        /// <summary>
        /// Backing field of DialogueState; write it only through the property so the UI stays in
        /// sync.
        /// </summary>
        private ChangeNicknameStates _dialogueState;
        private ButtonForPopup _okButton;
        /// <summary>
        /// Handle of the pending name-check request, released when the popup hides.
        /// </summary>
        private Game.Core.Holder _holder;

        private const string _okChangeNameTag = "hangar/menu/button_rename";
        private const string _nameForbiddenTag = "hangar/error_name_forbidden";
        private const string _nameLengthInvalidTag = "hangar/error_name_length_invalid";
        private const string _noUniqueNameTag = "hangar/error_name_taken";
        private const string _serverErrorTag = "hangar/error_name_interrupted";
        /// <summary>
        /// Only the rename tag is used for the OK button text; the OK, close and tutorial tags
        /// below are used where shown.
        /// </summary>
        private const string _okTag = "Change";
        private const string _closeTag = "CANCEL";
        private const string _tutorialTargetId = "NICKNAME_CHANGE";

        public static ChangeNicknamePopup Create()
        {
            var container = UIUtils.InstantinateElement("UI/Popups/ChangeNicknamePopup");
            var result = container.GetComponent<ChangeNicknamePopup>();
            return result;
        }

        public override void Start()
        {
            base.Start();

            // Starts from the current name, so ValidateName treats an untouched field as Default
            // rather than as a change.
            _inputText.text = Player.name;
            if (Player.serverCustomParamsData != null)
            {
                // The character limit follows the server's maximum only when the server parameters
                // have arrived; otherwise the field keeps its prefab limit.
                _inputText.characterLimit = Player.serverCustomParamsData.maxNameLength;
            }

            _errorText.gameObject.SetActive(false);

            // The cancel button closes the window directly, unlike OnCloseButtonClick, which is
            // blocked during Input.
            buttons.AddButton(new ButtonForPopupParameters()
            {
                Text = Game.Localization.Localization.GetText(_closeTag, true),
                OnClick = () => base.Close()
            });
            // The OK button is kept in _okButton because UpdateState toggles its loading indicator
            // and interactability for each state.
            _okButton = buttons.AddButton(new ButtonForPopupParameters()
            {
                Text = Game.Localization.Localization.GetText(_okChangeNameTag, true),
                OnClick = OnOKButtonClick,
                Price = Player.freeRenamesCount <= 0 ? new Price(0, Player.renameCostHC, 0, 0, null, null) : Price.InvalidPrice
            });
            // The tutorial system finds this button by the NICKNAME_CHANGE id set on the added
            // component.
            _okButton.gameObject.AddComponent<TutorialTarget>();
            _okButton.gameObject.GetComponent<TutorialTarget>().Id = _tutorialTargetId;

            // Assigning through the property runs UpdateState, so the popup opens with the tooltip
            // shown, icons hidden and OK not interactable.
            DialogueState = ChangeNicknameStates.Default;
        }

        public override void OnHide()
        {
            // Releases the name-check request handle when the popup hides, through SafeRelease
            // with the field passed by reference.
            Game.Core.Holder.SafeRelease(ref _holder);
        }

        public void OnCloseButtonClick()
        {
            // Closing is ignored while the player is typing; any other state closes the window.
            if (DialogueState != ChangeNicknameStates.Input)
            {
                base.Close();
            }
        }
        /// <summary>
        /// Validates the field in order: empty or rich-text input, whitespace normalization,
        /// unchanged name, length limits, then an asynchronous server check whose result arrives in
        /// OnValidationFinished or OnValidationError.
        /// </summary>
        public void ValidateName()
        {
            // A name of only spaces trims to length 0 and is rejected here before any server call,
            // as is text carrying rich-text tags.
            if (_inputText.text.Trim().Length == 0 || UIUtils.ContainsRichTextTags(_inputText.text))
            {
                _errorText.text = Game.Localization.Localization.GetText(_nameForbiddenTag);
                DialogueState = ChangeNicknameStates.InputError;
                return;
            }

            // Collapses runs of spaces and writes the result back into the field, so the text that
            // is checked and later submitted is the normalized one.
            _inputText.text = UIUtils.ToSigleSpace(_inputText.text);
            var newName = _inputText.text;

            // Returning to the current name resets to Default, which also leaves OK
            // non-interactable; no server check is made.
            if (newName.Equals(Player.name))
            {
                DialogueState = ChangeNicknameStates.Default;
                return;
            }

            if (Player.serverCustomParamsData != null)
            {
                // Bounds are inclusive: with a minimum of 3 and a maximum of 16, lengths 3 through
                // 16 pass and 2 or 17 fail.
                if (newName.Length < Player.serverCustomParamsData.minNameLength ||
                    newName.Length > Player.serverCustomParamsData.maxNameLength)
                {
                    _errorText.text = Game.Localization.Localization.GetText(_nameLengthInvalidTag);
                    DialogueState = ChangeNicknameStates.InputError;
                    return;
                }
            }

            // AutoValidation is kept as it is, because OnValidationFinished reads it to decide
            // whether to submit right away or only mark the name Valid.
            if (DialogueState != ChangeNicknameStates.AutoValidation)
            {
                DialogueState = ChangeNicknameStates.Validation;
            }

            // The returned handle overwrites _holder; callbacks come back later and move the
            // dialog to Valid, InputError, ServerError or straight into submission.
            _holder = BattleMechs.Client.RestApiClient.PlayerResource.CheckName(newName, OnValidationFinished, OnValidationError);
        }

        public void OnInputGotFocus()
        {
            // Focus enters Input, which hides the OK icon and makes OnCloseButtonClick ignore
            // close requests.
            DialogueState = ChangeNicknameStates.Input;
        }
        
        public void OnInputLostFocus()
        {
            // Leaving the field is what starts validation; typing alone only switches to Input.
            ValidateName();
        }
        
        public void OnInputValueChanged()
        {
            DialogueState = ChangeNicknameStates.Input;
        }

        /// <summary>
        /// Either retries after a server error or submits the rename; the retry path re-enters this
        /// method from OnValidationFinished once the check passes.
        /// </summary>
        public override void OnOKButtonClick()
        {
            // After a server failure the first click does not submit; it switches to
            // AutoValidation, whose UpdateState branch re-runs ValidateName.
            if (DialogueState == ChangeNicknameStates.ServerError)
            {
                DialogueState = ChangeNicknameStates.AutoValidation;
                return;
            }

            // The base handler runs before the rename request is made, and it is skipped on the
            // ServerError retry path.
            base.OnOKButtonClick();

            var newName = _inputText.text;
            // Nothing is sent when the name is unchanged or the player is not yet set up.
            if (newName != Player.name && Player.isPlayerSetuped)
            {
                // The loading splash is shown before the request and hidden in both the success
                // and failure callbacks.
                Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash(true);
                Player.SetName(newName,
                    () =>
                    {
                        Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
                        // On success the player's profile is requested again with the last
                        // argument true, so screens reading the profile can pick up the new name.
                        Game.Core.ApplicationContext.ProfileManager.GetPlayerProfile(Player.id, null, null, true);
                    },
                    (failReason) =>
                    {
                        OnNameChangeFailed(failReason);
                    });
            }
        }

        /// <summary>
        /// Hides the splash for every failure; only a money failure goes further and opens the bank
        /// screen, other reasons are dropped silently.
        /// </summary>
        private void OnNameChangeFailed(PlayerRequestFailInfo failReason)
        {
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
            if (failReason.reason == PlayerRequestFailReason.Money)
            {
                UIScreen.Show(ScreensManager.Screens.Bank);
            }
        }

        /// <summary>
        /// Handles the server's name-check reply: an empty error list means the name is accepted.
        /// </summary>
        void OnValidationFinished(BattleMechs.Client.Message.RenameResponse res)
        {
            if (res.errors.Count == 0)
            {
                // In AutoValidation a passing check submits immediately by calling
                // OnOKButtonClick, which now proceeds because the state is no longer ServerError.
                if (DialogueState == ChangeNicknameStates.AutoValidation)
                {
                    OnOKButtonClick();
                }
                else
                {
                    DialogueState = ChangeNicknameStates.Valid;
                }
            }
            else
            {
                string text = string.Empty;

                // Only the first reported error picks the message; an error value not listed
                // leaves the text empty while still showing InputError.
                switch (res.errors[0])
                {
                    case BattleMechs.Client.Message.RenameError.Length:
                        text = Game.Localization.Localization.GetText(_nameLengthInvalidTag);
                        break;
                    case BattleMechs.Client.Message.RenameError.Notunique:
                        text = Game.Localization.Localization.GetText(_noUniqueNameTag);
                        break;
                    case BattleMechs.Client.Message.RenameError.Forbidden:
                    // Forbidden and Invalid share the same forbidden-name message.
                    case BattleMechs.Client.Message.RenameError.Invalid:
                        text = Game.Localization.Localization.GetText(_nameForbiddenTag);
                        break;
                }

                _errorText.text = text;
                DialogueState = ChangeNicknameStates.InputError;
            }
        }
        
        /// <summary>
        /// Any transport or server failure of the check, whatever the code or payload, becomes
        /// ServerError, which shows the interrupted message and arms the retry on the next OK
        /// click.
        /// </summary>
        void OnValidationError(int code, BattleMechs.Client.Message.ResponseError status, BattleMechs.Client.Message.ErrorMessage message)
        {
            DialogueState = ChangeNicknameStates.ServerError;
        }

        /// <summary>
        /// Applies the visual state of _dialogueState; branches set only the widgets they care
        /// about, so states like Input and Validation leave the rest as the previous state left it.
        /// </summary>
        void UpdateState()
        {
            switch (_dialogueState)
            {
                case ChangeNicknameStates.Default:
                    _nameOkIcon.gameObject.SetActive(false);
                    _nameErrorIcon.gameObject.SetActive(false);
                    // Default shows the entry tooltip and disables OK, since an unchanged name has
                    // nothing to submit.
                    _nameEnterTooltipText.gameObject.SetActive(true);
                    _okButton.HideLoading();
                    _okButton.button.interactable = false;
                    _errorText.gameObject.SetActive(false);
                    break;
                case ChangeNicknameStates.Input:
                    _nameOkIcon.gameObject.SetActive(false);
                    break;
                case ChangeNicknameStates.Validation:
                    // Only turns on the button's loading indicator; icons and texts stay as they
                    // were while the server check runs.
                    _okButton.ToggleLoading(true);
                    break;
                case ChangeNicknameStates.ServerError:
                    _nameErrorIcon.gameObject.SetActive(true);
                    _errorText.gameObject.SetActive(true);
                    _okButton.HideLoading();
                    // The server-error message is set here, not by the caller, so entering
                    // ServerError always shows the same text.
                    _errorText.text = Game.Localization.Localization.GetText(_serverErrorTag);
                    _nameOkIcon.gameObject.SetActive(false);
                    _nameEnterTooltipText.gameObject.SetActive(false);
                    break;
                case ChangeNicknameStates.InputError:
                    _nameErrorIcon.gameObject.SetActive(true);
                    _errorText.gameObject.SetActive(true);
                    _nameOkIcon.gameObject.SetActive(false);
                    _nameEnterTooltipText.gameObject.SetActive(false);
                    _okButton.HideLoading();
                    // Keeps OK non-interactable while the name is invalid; the error text itself
                    // was set by the caller before switching state.
                    _okButton.button.interactable = false;
                    break;
                case ChangeNicknameStates.Valid:
                    _okButton.HideLoading();
                    _nameOkIcon.gameObject.SetActive(true);
                    _nameEnterTooltipText.gameObject.SetActive(true);
                    _errorText.gameObject.SetActive(false);
                    _nameErrorIcon.gameObject.SetActive(false);
                    break;
                // Setting this state starts validation from inside the setter, so ValidateName may
                // assign a new state, such as InputError or Default, before this assignment
                // returns.
                case ChangeNicknameStates.AutoValidation:
                    _okButton.ShowLoading();
                    ValidateName();
                    break;
            }
        }

        /// <summary>
        /// Every write triggers UpdateState, even when the value is unchanged, so reassigning the
        /// same state repaints the UI again.
        /// </summary>
        ChangeNicknameStates DialogueState
        {
            get
            {
                return _dialogueState;
            }
            set
            {
                _dialogueState = value;
                UpdateState();
            }
        }
    }

    /// <summary>
    /// Game-mode picker with three sections: random among the available modes, a single new mode
    /// with optional countdown, and a timed skirmish, plus optional buff info.
    /// </summary>
    public class ChooseGameModePopup : Window
    {
        /// <summary>
        /// Callback that receives the chosen game type and the list of modes to queue for; every
        /// Find method calls it after hiding the popup.
        /// </summary>
        private System.Action<BattleMechs.Client.Api.V1.Matchmaking2.GameType, System.Collections.Generic.List<BattleMechs.Client.Api.V1.Matchmaking2.GameMode>> _onSelectGameMode;

        [SerializeField] private GameObject _timer;
        [SerializeField] private TimerUpgrade _timerText;

        [Header("Random")]
        [SerializeField] private Text _randomModeButtonText;
        [SerializeField] private Text _randomModeMainText;
        [SerializeField] private Text _randomModeDescriptionText;

        [Header("New")]
        [SerializeField] private GameObject _newModeRoot;
        [SerializeField] private GameObject _newModeAvailable;
        [SerializeField] private GameObject _newModeNotAvailable;
        [SerializeField] private Text _newModeNotAvailableText;
        [SerializeField] private Text _newModeButtonText;
        [SerializeField] private Text _newModeDescriptionText;
        [SerializeField] private GameObject _newModeHintButton;

        [Header("Temporary")]
        [SerializeField] private GameObject _skirmishRoot;
        [SerializeField] private GameObject _skirmishAvailable;
        [SerializeField] private GameObject _skirmishNotAvailable;
        [SerializeField] private TimerUpgrade _skirmishTimerText;
        [SerializeField] private Text _skirmishName;
        [SerializeField] private Text _skirmishDesc;
        [SerializeField] private Text _skirmishNotAvailableName;

        [Header("Buffs")]
        [SerializeField] private Transform _buffsInfoContainer;

        /// <summary>
        /// Builds and fills the popup immediately after instantiation; returns null when the prefab
        /// lacks this component.
        /// </summary>
        public static ChooseGameModePopup Create(System.Action<BattleMechs.Client.Api.V1.Matchmaking2.GameType, System.Collections.Generic.List<BattleMechs.Client.Api.V1.Matchmaking2.GameMode>> onSelectGameMode, bool isInSquad = false)
        {
            var container = UIUtils.InstantinateElement("UI/Popups/ChooseGameModePopup");
            var result = container.GetComponent<ChooseGameModePopup>();

            if (result == null)
            {
                return null;
            }

            result._onSelectGameMode = onSelectGameMode;

            result.SetNewModeTimer();

            // With two or more modes, the random section shows a generic description and a
            // newline-separated list of localized mode names.
            if (Game.Core.MenuContext.AvailableModesService.AvailableGameModes.Count > 1)
            {
                var modesBuilder = new System.Text.StringBuilder();
                var mainDescriptionKey = ModeNamingUtils.GetModeDescriptionRandomKey;
                var mainDescription = Game.Localization.Localization.GetText(mainDescriptionKey);
                foreach (var gameMode in Game.Core.MenuContext.AvailableModesService.AvailableGameModes)
                {
                    // Newlines go only between names, so modes A and B give "A\nB" with no
                    // trailing break.
                    if (modesBuilder.Length > 0)
                    {
                        modesBuilder.Append("\n");
                    }

                    var modeNameKey = ModeNamingUtils.GetModeLocalizationKey(gameMode);
                    modesBuilder.Append(Game.Localization.Localization.GetText(modeNameKey));
                }

                var actionButtonKey = ModeNamingUtils.GetModeTitleRandomKey;
                result.SetRandomModeText(mainDescription, modesBuilder.ToString(), actionButtonKey);
            }
            else if (Game.Core.MenuContext.AvailableModesService.AvailableGameModes.Count == 1)
            {
                // With exactly one mode, its own description is shown, the mode list is empty and
                // the button carries that mode's name.
                var availableMode = Game.Core.MenuContext.AvailableModesService.AvailableGameModes[0];
                var descriptionKey = ModeNamingUtils.GetModeDescriptionLocalizationKey(availableMode);
                var mainDescription = Game.Localization.Localization.GetText(descriptionKey);
                var actionButtonKey = ModeNamingUtils.GetModeLocalizationKey(availableMode);
                result.SetRandomModeText(mainDescription, string.Empty, actionButtonKey);
            }
            else
            {
                var descriptionKey = string.Empty;
                var mainDescription = Game.Localization.Localization.GetText(descriptionKey);
                var actionButtonKey = string.Empty;
                result.SetRandomModeText(mainDescription, string.Empty, actionButtonKey);
            }

            // New-mode texts are set after SetNewModeTimer, so the squad check in SetupSquadMode
            // can override the timer's visible state.
            result.SetupNewModeTexts(isInSquad);
            result.SetSkirmishEnabled(Game.Core.MenuContext.AvailableModesService.IsSkirmishAvailable, Game.Core.MenuContext.AvailableModesService.SkirmishTimeLeft, isInSquad);

            if (Game.Core.MenuContext.BuffShopService.IsAvailable)
            {
                result.AddBuffsInfo();
            }

            return result;
        }

        private void AddBuffsInfo()
        {
            // The buff container is activated only when the buff shop is available; otherwise it
            // keeps its prefab state.
            _buffsInfoContainer.TrySetActive(true);
            MVCS.View.Buffs.BattleBuffsView.Create(_buffsInfoContainer.transform, false);
        }

        void SetupNewModeTexts(bool isInSquad)
        {
            // NewMode is nullable; with no new mode the whole new-mode section is hidden and
            // nothing else in it is set.
            var newModeValue = Game.Core.MenuContext.AvailableModesService.NewMode;

            if (newModeValue == null)
            {
                _newModeRoot.SafeSetActive(false);
                return;
            }

            var newGameMode = newModeValue.Value;
            var descriptionKey = ModeNamingUtils.GetModeDescriptionLocalizationKey(newGameMode);
            var mainDescription = Game.Localization.Localization.GetText(descriptionKey);
            var actionButtonKey = ModeNamingUtils.GetModeLocalizationKey(newGameMode);
            SetNewModeText(mainDescription, actionButtonKey);

            var leagueModeParams = Game.Core.MenuContext.AvailableModesService.NewModeParams;
            // The league hint button appears only when parameters exist and league scores are
            // disabled for the mode.
            _newModeHintButton.TrySetActive(leagueModeParams != null && !leagueModeParams.LeagueScoresEnabled);

            // Runs after SetNewModeText because it copies the already-localized button text into
            // the unavailable label.
            SetupSquadMode(isInSquad);
        }

        void SetNewModeText(string description, string buttonTextKey)
        {
            _newModeButtonText.text = Game.Localization.Localization.GetText(buttonTextKey, true);
            _newModeDescriptionText.text = description;
        }

        void SetRandomModeText(string main, string description, string buttonTextKey)
        {
            _randomModeButtonText.text = Game.Localization.Localization.GetText(buttonTextKey, true);

            // Each text object is shown only when its string is non-empty, so the one-mode case
            // hides the mode list line.
            _randomModeMainText.TrySetActive(!string.IsNullOrEmpty(main));
            _randomModeMainText.text = main;

            _randomModeDescriptionText.TrySetActive(!string.IsNullOrEmpty(description));
            _randomModeDescriptionText.text = description;
        }

        void SetNewModeTimer()
        {
            var timeLeft = Game.Core.MenuContext.AvailableModesService.NewModeTimeLeft();
            // The countdown shows only with positive time left and when the service allows it;
            // otherwise the timer object is hidden.
            if (timeLeft <= 0L || !Game.Core.MenuContext.AvailableModesService.ShouldShowTimer())
            {
                _timer.SetActive(false);
                return;
            }

            _timer.SetActive(true);
            // When the countdown ends, the new-mode section swaps to its unavailable view.
            _timerText.Show(timeLeft, () =>
            {
                _newModeAvailable.SetActive(false);
                _newModeNotAvailable.SetActive(true);
            },
            "{0}", TimerBehaviour.Countdown, true);
        }

        void SetupSquadMode(bool isSquad)
        {
            // Outside a squad the available and unavailable views keep whatever state the prefab
            // or timer gave them.
            if (!isSquad)
            {
                return;
            }

            // In a squad, availability is decided by the service's squad check alone.
            var available = Game.Core.MenuContext.AvailableModesService.IsNewModeAvalilableInSquads();
            _newModeAvailable.SetActive(available);
            _newModeNotAvailable.SetActive(!available);
            _newModeNotAvailableText.text = _newModeButtonText.text;
        }

        void SetSkirmishEnabled(bool isActive, float timeLeft, bool isInSquad)
        {
            if (!enabled || timeLeft <= 0 || (isInSquad && !Game.Core.MenuContext.AvailableModesService.IsSkirmishAvailableForSquads))
            {
                _skirmishRoot.SafeSetActive(false);
                return;
            }

            // The skirmish section is shown even when isActive is false; then its unavailable view
            // is shown and a countdown still runs.
            _skirmishRoot.SafeSetActive(true);
            _skirmishAvailable.SafeSetActive(isActive);
            _skirmishNotAvailable.SafeSetActive(!isActive);

            // When the skirmish countdown reaches zero, the section switches to its unavailable
            // view.
            _skirmishTimerText.Show(timeLeft, () =>
            {
                _skirmishAvailable.SafeSetActive(false);
                _skirmishNotAvailable.SafeSetActive(true);
            },
            "{0}", TimerBehaviour.Countdown, true);

            _skirmishName.text = Game.Localization.Localization.GetText("skirmish/name", true);
            _skirmishDesc.text = ModeNamingUtils.SkirmishModeDescription;
            // The unavailable view reuses the localized skirmish name.
            _skirmishNotAvailableName.text = _skirmishName.text;
        }

        /// <summary>
        /// Hides the popup, then queues a Practice search over all currently available modes.
        /// </summary>
        public void FindRandomMatch()
        {
            OnHideButtonClick();
            _onSelectGameMode.SafeInvoke(BattleMechs.Client.Api.V1.Matchmaking2.GameType.Practice, Game.Core.MenuContext.AvailableModesService.AvailableGameModes);
        }

        public void FindNewModeMatch()
        {
            OnHideButtonClick();
            var newModeGameMode = Game.Core.MenuContext.AvailableModesService.NewMode;
            // With no new mode the popup is still hidden but no callback is made.
            if (newModeGameMode == null)
            {
                return;
            }
            // Builds a one-element list so the callback gets the same list shape as the random
            // search.
            var gameModes = new System.Collections.Generic.List<BattleMechs.Client.Api.V1.Matchmaking2.GameMode>(1) { newModeGameMode.Value };
            _onSelectGameMode.SafeInvoke(BattleMechs.Client.Api.V1.Matchmaking2.GameType.Practice, gameModes);
        }

        public void FindSkirmishMatch()
        {
            OnHideButtonClick();
            // Skirmish uses its own game type and the service's skirmish mode list.
            _onSelectGameMode.SafeInvoke(BattleMechs.Client.Api.V1.Matchmaking2.GameType.Skirmish, Game.Core.MenuContext.AvailableModesService.SkirmishAvailableGameModes);
        }

        /// <summary>
        /// Opens a blocking one-button hint with the league tooltip for the current new mode; does
        /// nothing if there is none.
        /// </summary>
        public void ShowLeagueHintPopup()
        {
            var newModeGameMode = Game.Core.MenuContext.AvailableModesService.NewMode;
            if (newModeGameMode == null)
            {
                return;
            }

            var popupParameters = new UniversalPopupParameters()
            {
                HideButton = true,
                DialogType = UniversalPopupParameters.PopupType.InterruptDialogs,
                MainText = Game.Localization.Localization.GetText(ModeNamingUtils.GetModeLeagueTooltipKey(newModeGameMode.Value)),
                Buttons = new ButtonForPopupParameters[] { UniversalPopup.DefaultOkButton }
            };

            UniversalPopup.Create(popupParameters, "UI/BattleModeHintPopup");
        }
    }

    /// <summary>
    /// Table of clan capacity steps that closes itself when a clan-expansion-finished mail message
    /// arrives.
    /// </summary>
    public class ClanExpansionInfoPopup : Window, Game.Mail.IMailSubscriber<Game.Clan.ClanExpansionFinishedMailMessage>
    {
        /// <summary>
        /// Stores steps, current experience and current capacity; they are read in OnShow, so
        /// Create must finish before the popup is shown.
        /// </summary>
        public static ClanExpansionInfoPopup Create(System.Collections.Generic.ICollection<BattleMechs.Client.Api.V1.Festival.ClanLevelProgressionStep> steps, int exp, int cap)
        {
            var container = UIUtils.InstantinateElement("UI/Popups/ClanExpansionInfoPopup");
            var result = container.GetComponent<ClanExpansionInfoPopup>();
            result._steps = steps;
            result._exp = exp;
            result._cap = cap;
            return result;
        }

        [SerializeField] private Text _expLabel;
        [SerializeField] private Text _capLabel;

        [SerializeField] private RectTransform _content;
        [SerializeField] private GameObject _elementPrefab;

        private System.Collections.Generic.ICollection<BattleMechs.Client.Api.V1.Festival.ClanLevelProgressionStep> _steps;
        private int _exp;
        private int _cap;

        public override void OnShow()
        {
            base.OnShow();

            // Experience and capacity use the same formatting as money amounts.
            _expLabel.text = UIUtils.GetFormattedStringForMoney(_exp);
            _capLabel.text = UIUtils.GetFormattedStringForMoney(_cap);

            int index = 0;
            // Adds one row per step under _content; rows are added on each OnShow call.
            foreach (var step in _steps)
            {
                var elementGo = Instantiate(_elementPrefab);
                if (elementGo != null)
                {
                    var target = elementGo.GetComponent<RectTransform>();
                    // Passing false keeps the prefab's local layout instead of preserving its
                    // world position under the new parent.
                    target.SetParent(_content, false);

                    var clanSizeListElement = elementGo.GetComponent<ClanSizeListElement>();
                    if (clanSizeListElement != null)
                    {
                        // The stripe flag alternates per placed row, and the row whose capacity
                        // equals _cap is marked as current; for example, with capacities 10, 20,
                        // 30 and _cap 20 the second row is striped and marked.
                        clanSizeListElement.Setup(step, (index % 2 != 0), step.Capacity == _cap);
                        // The index advances only for rows that were kept, so a destroyed element
                        // does not break the alternation.
                        index++;
                    }
                    else
                    {
                        Destroy(elementGo.gameObject);
                    }
                }
            }

            // Subscribes after the rows are built; the matching unsubscribe is in OnHide, so each
            // show and hide pair stays balanced.
            Game.Mail.MailMessenger.Subscribe(this);
        }

        public override void OnHide()
        {
            base.OnHide();

            Game.Mail.MailMessenger.Unsubscribe(this);
        }

        public void MailReceived(Game.Clan.ClanExpansionFinishedMailMessage message)
        {
            // Expansion finishing closes the popup, since the shown capacity data no longer
            // matches.
            Close();
        }
    }

    /// <summary>
    /// Clan info popup whose buttons depend on how it was opened: a clan profile, a candidate or an
    /// invite request, each with its own layout strategy.
    /// </summary>
    public class ClanBasePopup : ClanContextBasePopup
    {
        [SerializeField]
        private Text _motoText;
        [SerializeField]
        private Text _clanLeaderInfo;
        [SerializeField]
        private ClanListElementSingle _clanListElementSingle;
        [SerializeField]
        private ClanUtils.SelectCountryWidget _selectCountry;

        private ClanProfileWrapper _clanData;

        private const string EmptySloganTag = "clan/clan_motto_empty_field";
        private const string ThisPopupPrefabPath = "UI/Popups/ClanMenuPopup";

        /// <summary>
        /// Each overload sets _clanData and a LayoutStrategy before Start runs; Start reads both
        /// and would fail without them.
        /// </summary>
        public static ClanBasePopup Create(ClanProfileWrapper clan, string source)
        {
            ClanBasePopup result = CreatePopup<ClanBasePopup>(ThisPopupPrefabPath);
            result._clanData = clan;

            result.LayoutStrategy = new ClanStrategy(result._buttons, clan, source);

            return result;
        }

        public static ClanBasePopup Create(ClanCandidateWrapper clan, string source)
        {
            ClanBasePopup result = CreatePopup<ClanBasePopup>(ThisPopupPrefabPath);
            result._clanData = clan;

            result.LayoutStrategy = new ClanCandidateStrategy(result._buttons, clan, source);

            return result;
        }

        public static ClanBasePopup Create(ClanInviteRequestUnified inviteRequest, string source)
        {
            ClanBasePopup result = CreatePopup<ClanBasePopup>(ThisPopupPrefabPath);
            // The invite request is stored on the popup and also handed to the strategy together
            // with the popup itself.
            result.ClanInviteRequest = inviteRequest;
            result._clanData = inviteRequest.ClanTarget;

            result.LayoutStrategy = new InviteRequestStrategy(result._buttons, inviteRequest, result, source);

            return result;
        }

        public override void Start()
        {
            base.Start();

            _selectCountry.SetCountry(_clanData.CountryFlag);
            // The list element gets its own ClanProfileWrapper built from _clanData rather than
            // the stored wrapper.
            _clanListElementSingle.Set(new ClanProfileWrapper(_clanData), ClanListElementType.ClanSingleForClan);
            _motoText.text = string.IsNullOrEmpty(_clanData.Slogan) ? Game.Localization.Localization.GetText(EmptySloganTag, true) : _clanData.Slogan;
            // Shows the abbreviation in brackets before the owner name, for example "[XYZ] Pilot"
            // for abbreviation XYZ and owner Pilot.
            _clanLeaderInfo.text = $"[{_clanData.Abbreviation}] {_clanData.Owner.Name}";

            // Buttons are built last, after the clan details are filled in.
            LayoutStrategy.BuildLayout();
        }
    }

    /// <summary>
    /// Strategy for a clan shown as a candidate; it adds the matching actions and adjusts spacing
    /// for one specific button count.
    /// </summary>
    public class ClanCandidateStrategy : ClanContextBasePopupStrategy
    {
        private readonly ClanCandidateWrapper _clanData;

        private const int SpecialCaseActionsCount = 2;
        private const int SpecialCaseLayoutSpacing = 45;

        public ClanCandidateStrategy(GridButtonsForPopup buttons, ClanCandidateWrapper clanData, string source)
            : base(source)
        {
            // _buttons must be set before BuildLayout because GetActions adds buttons to it; the
            // base constructor does not set it.
            this._buttons = buttons;
            this._clanData = clanData;
        }

        public override void BuildLayout()
        {
            var actionsCount = GetActions(_clanData);
            // With exactly two actions the grid gets a left padding and spacing of 45; any other
            // count keeps the prefab layout.
            if (actionsCount == SpecialCaseActionsCount)
            {
                _buttons.Padding.left = SpecialCaseLayoutSpacing;
                _buttons.Spacing = SpecialCaseLayoutSpacing;
            }
        }
    }

    /// <summary>
    /// Base window for clan popups: holds the button grid and layout strategy, and provides prefab
    /// creation and insertion of info rows.
    /// </summary>
    public class ClanContextBasePopup : Window
    {
        [SerializeField]
        public Text _captionText;
        [SerializeField]
        public Text _captionTextError;
        [SerializeField]
        private Transform _verticalContainer;
        [SerializeField]
        protected GridButtonsForPopup _buttons;

        protected ClanInviteRequestUnified ClanInviteRequest;
        protected string _source;

        protected ClanContextBasePopupStrategy LayoutStrategy;

        /// <summary>
        /// Instantiates a row prefab, parents it to the vertical container keeping local layout,
        /// and places it at the given sibling position so rows can be inserted between existing
        /// ones.
        /// </summary>
        protected T AddInfoElement<T>(int siblingIndex, string prefabPath)
            where T : ClanListElementBase
        {
            var element = UIUtils.InstantinateElement(prefabPath).GetComponent<T>();
            element.transform.SetParent(_verticalContainer, false);
            element.transform.SetSiblingIndex(siblingIndex);
            return element;
        }

        /// <summary>
        /// Generic so each subclass's Create gets its own typed component from the prefab.
        /// </summary>
        protected static T CreatePopup<T>(string prefabPath)
            where T : ClanContextBasePopup
        {
            var popupObject = UIUtils.InstantinateElement(prefabPath);
            var result = popupObject.GetComponent<T>();
            return result;
        }
    }

    /// <summary>
    /// Base for the objects that decide which action buttons a clan popup shows.
    /// </summary>
    public abstract class ClanContextBasePopupStrategy
    {
        protected GridButtonsForPopup _buttons;
        protected string _source;
        protected ClanContextBasePopup _parentPopup;

        public abstract void BuildLayout();

        /// <summary>
        /// The parent popup is optional; strategies that do not need it pass only the source.
        /// </summary>
        protected ClanContextBasePopupStrategy(string source, ClanContextBasePopup parentPopup = null)
        {
            _source = source;
            _parentPopup = parentPopup;
        }

        /// <summary>
        /// Asks the action controller for the actions that apply to the target, binds each to that
        /// target and the source, adds a button for each in the returned order, and returns how
        /// many were added.
        /// </summary>
        protected int GetActions<T>(T type)
        {
            var foundActions = Game.Core.MenuContext.ContextActionController.ActionsFor(type);

            foundActions.ForEach(x =>
            {
                x.Bind(type, _source);
                _buttons.AddButton(x.ButtonParameters);
            });

            return foundActions.Count;
        }
    }
}
