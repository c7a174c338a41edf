/*
 * Matchmaking waiting screen. On Start it shows the elapsed timer, the cancel text and the
 * localized mode name, subscribes to connection-lost mail and device configuration changes, and
 * sets up an optional tutorial hint or skirmish tooltip. ConnectMatchmaker starts matchmaking and
 * listens for matchmaker state changes. Those close the reconnection popup, show the
 * going-to-match text or an account-busy error, and refresh the estimated waiting time. OnDestroy
 * undoes the subscriptions and stops matchmaking. While the screen is enabled, the tooltip area
 * shows the special hint, else the special tooltip, else the rotating tooltips.
 */
using System;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.UI.MatchMaking.Tooltip;
using GameUI;
using ZENRIVAN.NativeServices;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BaseMatchmakingUI : MonoBehaviour, IMailSubscriber<HangarClientConnectionLost>
{
    [SerializeField] protected GameUI.TimerUpgrade _waitingTimer;
    [SerializeField] protected Text _cancelText;
    [SerializeField] protected Text _searchPlayers;
    [SerializeField] protected Text _gameModeText;
    
    [SerializeField] private RawImage _background;
    [SerializeField] private string _tutorialHintMobile;
    [SerializeField] private string _tutorialHintPc;
    [SerializeField] private Text _avarageWaitingTime;
    [SerializeField] private GameObject _waitingPanel;
    [SerializeField] protected TooltipController _tooltipController;

    /// <summary>
    /// Values here are passed as keys to Localization.GetText, except _waitingTimerTag, which is
    /// handed to the waiting timer.
    /// </summary>
    protected const string _goingToMatchTag = "STARTING MATCH";
    protected const string _waitingTimerTag = "{0}";
    protected const string _cancelTag = "hangar/precombat/cancel";
    const string _toHangerTag = "toHangar";
    protected const string _kohModeTag = "modes/koh/title";
    protected const string _bcModeTag = "modes/br/title";
    const string _disconnectTag = "Loading error";
    const string _accountIsBusy = "Account is used on another device";
    const string _avarageWaitingTimeKey = "precombat/waiting_label";

    protected GameUI.UniversalPopup _connectionLostPopup;
    /// <summary>
    /// Estimated seconds until matching finishes, or -1 when the matchmaker gives no estimate.
    /// </summary>
    private float _avarageMatchingFinish;
    /// <summary>
    /// Estimates up to this many seconds show the waiting panel at once; longer ones are rechecked
    /// after this many seconds.
    /// </summary>
    private const float _avarageMatchingFirstGuard = 30f;
    private GameObject _specialHint;
    /// <summary>
    /// Resource path of the hint currently instantiated, used to skip reloading the same prefab.
    /// </summary>
    private string _specialHintPath;
    /// <summary>
    /// Tooltip forced instead of the rotating ones; it comes from the skirmish description or from
    /// a TooltipForced component in the hint prefab.
    /// </summary>
    private Tooltip _specialTooltip;
    protected float _startMatchmakingTimerInitTime = 1;

    public void MailReceived(HangarClientConnectionLost message)
    {
        OnDisconnected();
    }

    protected virtual void Start()
    {
        _specialTooltip = null;

        if (_waitingTimer != null)
        {
            _waitingTimer.Show(_startMatchmakingTimerInitTime, null, _waitingTimerTag, TimerBehaviour.Clockwise, true);
        }
        
        _cancelText.text = Localization.GetText(_cancelTag);
        var modes = MenuContext.MatchmakingController.GameModes;
        var gameType = MenuContext.MatchmakingController.GameType;
        var modeLocalizationKey = ModeNamingUtils.GetModeLocalizationKey(gameType, modes);
        _gameModeText.text = Localization.GetText(modeLocalizationKey);

        MailMessenger.Subscribe(this);

        if (gameType == GameType.Skirmish)
        {
            var description = ModeNamingUtils.SkirmishModeDescription;

            if (!description.IsNullOrEmpty())
            {
                _specialTooltip = new Tooltip() { tag = description, showPanel = true, showShield = false, MustShowCount = 0 };
            }
        }

        // show special hint overrides tooltip if shown
        ShowSpecialHint();

        if (_waitingPanel != null)
        {
            _waitingPanel.SetActive(false);
        }
        
        // Lets ShowSpecialHint swap the PC and mobile hints when the device configuration changes,
        // for example when HasQwertyKeyboard changes.
        PlatformManagement.OnDeviceConfigurationChanged += PlatformManagementOnDeviceConfigurationChanged;
    }

    private void PlatformManagementOnDeviceConfigurationChanged(PlatformManagement.DeviceInfo deviceInfo)
    {
        ShowSpecialHint();
    }

    private void ShowSpecialHint()
    {
        // A hint is chosen only while the preloader tutorial is pending: the PC prefab with a
        // QWERTY keyboard, otherwise the mobile one.
        string hintPath = null;
        if(Player.ShouldShowPreloaderTutorial)
            hintPath = PlatformManagement.CurrentDevice.HasQwertyKeyboard ? _tutorialHintPc : _tutorialHintMobile;

        // No hint wanted: remove the one shown, if any.
        if (string.IsNullOrEmpty(hintPath))
        {
            if (_specialHint == null) return;
            DestroyObject(_specialHint);
            _specialHint = null;
            return;
        }
        // The same prefab is already shown, so nothing is reloaded.
        if (hintPath == _specialHintPath) return;
        _specialHintPath = hintPath;

        if (_specialHint != null)
        {
            DestroyObject(_specialHint);
            _specialHint = null;
        }
        else
        {
            // The background is blurred only when the first hint appears; replacing one hint with
            // another keeps the existing blur.
            BlurBackground();
        }
            

        // Loads the prefab from Resources and parents the instance under this screen.
        var prefab = Resources.Load(_specialHintPath);
        var result = Instantiate(prefab, transform) as GameObject;
        _specialHint = result;

        var forceTooltip = result.GetComponentInChildren<TooltipForced>();
        // A forced tooltip in the prefab replaces the skirmish tooltip.
        if (forceTooltip != null) _specialTooltip = forceTooltip.TooltipToShow;
    }

    protected virtual void OnDestroy()
    {
        // Leaving the screen stops matchmaking and drops the state listener added in
        // ConnectMatchmaker.
        if (MenuContext.MatchmakingController != null)
        {
            MenuContext.MatchmakingController.OnMatchmakerStateChanged -= OnMatchmakerStateChanged;
            MenuContext.MatchmakingController.StopMatchmaking();
        }
        _waitingTimer = null;
        _cancelText = null;
        _background.texture = null;
        _background = null;
        _specialHint = null;
        MailMessenger.Unsubscribe<HangarClientConnectionLost>(this);
        PlatformManagement.OnDeviceConfigurationChanged -= PlatformManagementOnDeviceConfigurationChanged;
        // Called on every destroy, whether or not the tutorial hint was shown.
        Player.CompletePreloaderTutorial();
    }

    protected void OnEnable()
    {
        StartTooltipRandomizer();
        UpdateAvarageTimer();
    }

    protected void OnDisable()
    {
        StopTooltipsRandomizer();
    }

    protected virtual void ConnectMatchmaker()
    {
        MenuContext.MatchmakingController.StartMatchmaking();
        MenuContext.MatchmakingController.OnMatchmakerStateChanged += OnMatchmakerStateChanged;
    }

    protected virtual void OnMatchmakerStateChanged(MatchmakerState newState)
    {
        switch (newState)
        {
            case MatchmakerState.Joined:
                CloseReconnectionPopup();
                break;
            case MatchmakerState.GoingToMatch:
                OnGoingToMatch();
                break;
            case MatchmakerState.Busy:
                OnBusy();
                break;
        }

        // Runs for every state, including states that have no case above.
        SetAvarageTimer(MenuContext.MatchmakingController.MillisTillEstimatedMatchingFinish);
    }

    protected virtual void OnGoingToMatch()
    {
        _waitingTimer.Reset();
        _waitingTimer.SetTextAndStopCountdown(Localization.GetText(_goingToMatchTag));
        _searchPlayers.gameObject.SetActive(false);
        StopTooltipsRandomizer();
    }

    protected virtual void OnBusy()
    {
        // Each Busy state opens a new error popup whose button runs OnClickCancel.
        ErrorPopup.Create(Localization.GetText(_accountIsBusy), () => OnClickCancel());
        StopTooltipsRandomizer();
    }

    protected virtual void OnDisconnected()
    {
        // Only one connection-lost popup is kept; CloseReconnectionPopup clears the field on
        // Joined, so a later disconnect can open a new one.
        if (_connectionLostPopup == null)
            _connectionLostPopup = ErrorPopup.Create(Localization.GetText(_disconnectTag, false), () => OnClickCancel(),  Localization.GetText(_toHangerTag));
        StopTooltipsRandomizer();
    }

    public virtual void OnClickCancel()
    {
        // prohibiting cancelation in case if current state is going to match
        if(MenuContext.MatchmakingController != null)
            if (MenuContext.MatchmakingController.State == MatchmakerState.GoingToMatch)
                return;
        // show current screen if something goes wrong
        if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen())
        {
            // Falls back to the garage when ShowPrevScreen reports false.
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
        }
    }

    protected void CloseReconnectionPopup()
    {
        if (_connectionLostPopup != null)
        {
            _connectionLostPopup.Close();
            _connectionLostPopup = null;
        }
    }

    private void StartTooltipRandomizer()
    {
        if (_tooltipController == null) return;
        // Checks the hint, then the forced tooltip, then the rotating tooltips; only the first one
        // present is used.
        if (_specialHint != null)
        {
            _specialHint.SetActive(true);
            return;
        }

        if (_specialTooltip != null)
        {
            _tooltipController.ForceTooltip(_specialTooltip);
            return;
        }
        _tooltipController.StartTooltips();
    }

    protected void StopTooltipsRandomizer()
    {
        if (_tooltipController != null)
        {
            _tooltipController.StopTooltips();
        }
    }

    private void BlurBackground()
    {
        // low res for fast bluring
        var blurredTexture = new RenderTexture(Screen.width >> 1, Screen.height >> 1, 0);
        // Blur gets the current background texture and the half-size target, which then becomes
        // the background; for example, a 1920x1080 screen gives a 960x540 target.
        MenuContext.CoreGameUI.UIRoot.FadeInOutController.Blur((Texture2D)_background.mainTexture, blurredTexture);
        _background.texture = blurredTexture;
    }

    protected void SetAvarageTimer(long? millis)
    {
        // Integer division of the long: 45500 ms gives 45, and anything under 1000 ms gives 0,
        // which hides the panel; null gives -1.
        _avarageMatchingFinish = millis.HasValue ? millis.Value / 1000 : -1;
        UpdateAvarageTimer();
    }

    private void UpdateAvarageTimer()
    {
        if (_waitingPanel == null) return;
        // Zero or negative means there is no usable estimate.
        if (_avarageMatchingFinish <= 0)
        {
            _waitingPanel.gameObject.SetActive(false);
            return;
        }
        // update visible graphic elements
        _avarageWaitingTime.text = string.Format("{0} {1}", Localization.GetText(_avarageWaitingTimeKey, false), UIUtils.GetStringForSeconds(_avarageMatchingFinish));

        // Example: an estimate of 20 s shows the panel now; 90 s hides it and rechecks after 30 s.
        if (_avarageMatchingFinish <= _avarageMatchingFirstGuard)
        {
            _waitingPanel.gameObject.SetActive(true);
        }
        else
        {
            _waitingPanel.gameObject.SetActive(false);
            // waits for result text visibility, otherwise blinking
            var waitingRoutine = CoroutineRunner.ExecuteAfterSecondsCoroutine(UpdateWaitingPanelAfterDelay, _avarageMatchingFirstGuard);
            StartCoroutine(waitingRoutine);
        }
    }

    private void UpdateWaitingPanelAfterDelay()
    {
        // Rechecks only that an estimate is still positive, not the 30-second guard. So after the
        // delay a 90 s estimate is shown too, with the text from its last update.
        _waitingPanel.gameObject.SetActive(_avarageMatchingFinish > float.Epsilon);
    }
}
