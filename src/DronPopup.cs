/*
 * Popup for one drone that shows a search panel, a waiting panel or a reward panel depending on
 * the drone's state. The state comes from the drone at creation. While the popup is shown, it is
 * updated by DronMailMessage mail whose drone id matches, and each change re-runs SetPopupParams.
 * In the search state, a one-second countdown runs on the shared coroutine runner and closes the
 * popup when it runs out. When a reward is ready, the popup asks the drone controller to collect
 * it and keeps the interface locked until that request answers.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using GameUI;
using System.Collections;
using Game.Mail;
using Game.Core;
using Game.Utils;
using Game.Localization;

public sealed class DronPopup : Window, IMailSubscriber<DronMailMessage>
{
    [SerializeField] private Text _timerTopLabel;
    [SerializeField] private Text _searchTimerLabel;
    [SerializeField] private Text _currentRewardLabel;

    [SerializeField] private GameObject _searchPanel;
    [SerializeField] private GameObject _waitingPanel;
    [SerializeField] private GameObject _rewardPanel;

    [Header("Dron")]
    [SerializeField] private ItemsRendererToTexture _itemRenderer;
    [SerializeField] private RawImage _dronImage;
    private GameObject _dronObject;

    private DronController.Dron _dron;
    private DronController.DronState _state;
    private Coroutine _timerCoroutine;
    private bool _interfaceLocked;

    private const string GoldminerDaysCountdownTag = "starter_pack/goldminer_days_countdown";

    public static DronPopup Create([NotNull]DronController.Dron dron)
    {
        GameObject popupObject = UIUtils.InstantinateElement("UI/Popups/DronPopup");
        var popup = popupObject.GetComponent<DronPopup>();
        popup._dron = dron;
        popup._state = dron.State;

        return popup;
    }

    public override void OnShow()
    {
        base.OnShow();

        // The renderer copy is created on the first show only and reactivated on later shows.
        // OnHide deactivates it, and OnDestroy destroys it.
        if (_dronObject == null)
        {
            _dronObject = Instantiate(_itemRenderer.gameObject);
            _dronObject.GetComponent<ItemsRendererToTexture>().uiTexSprite = _dronImage;
        }
        else
        {
            _dronObject.SetActive(true);
        }

        // Subscribing before SetPopupParams lets any mail that arrives afterwards update the
        // panels.
        Subscribe();
        SetPopupParams();
    }

    public override void OnHide()
    {
        _dronObject.SetActive(false);
        Unsubscribe();
        base.OnHide();
    }

    public override void OnDestroy()
    {
        if (_dronObject != null)
        {
            Destroy(_dronObject);
        }
        if (_timerCoroutine != null)
        {
            Game.Core.ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
            _timerCoroutine = null;
        }
    }

    public override void Close()
    {
        // While a collection request is pending, Close shows the loading splash instead of
        // closing, so the popup stays open until the request answers.
        if (!_interfaceLocked)
        {
            base.Close();
        }
        else
        {
            Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash(true);
        }
    }

    private void Subscribe()
    {
        MailMessenger.Subscribe<DronMailMessage>(this);
    }

    private void Unsubscribe()
    {
        MailMessenger.Unsubscribe<DronMailMessage>(this);
    }

    private void SetPopupParams()
    {
        // The timer runs on the application-wide runner, not on this component, so it is stopped
        // explicitly before each state switch. This keeps two countdowns from writing to the
        // label.
        if (_timerCoroutine != null)
        {
            Game.Core.ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
            _timerCoroutine = null;
        }

        // All panels are hidden first, so at most one is visible after the switch, and none for
        // INACTIVE.
        _searchPanel.SetActive(false);
        _waitingPanel.SetActive(false);
        _rewardPanel.SetActive(false);

        switch (_state)
        {
            case DronController.DronState.IN_FIND:
                _searchPanel.SetActive(true);
                _timerTopLabel.text = Localization.GetFormattedText(GoldminerDaysCountdownTag, (_dron.Info.rewardsLeft));
                _timerCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(SearchTimerCoroutine());
                break;

            case DronController.DronState.REWARD_FOUND:
            case DronController.DronState.REWARD_COLLECTING_IN_PROGRESS:
                _waitingPanel.SetActive(true);
                break;

            case DronController.DronState.REWARD_READY_TO_GET:
                _waitingPanel.SetActive(true);
                CollectReward();
                break;

            case DronController.DronState.REWARD_COLLECTED:
                // Collected is the last state handled here. Unsubscribing keeps later drone mail
                // from replacing the reward panel.
                Unsubscribe();
                _rewardPanel.SetActive(true);
                _timerTopLabel.text = Localization.GetFormattedText(GoldminerDaysCountdownTag, _dron.Info.rewardsLeft);
                _currentRewardLabel.text = UIUtils.GetFormattedStringForMoney(_dron.Info.hardPerPeriod);
                break;

            case DronController.DronState.INACTIVE:
                Close();
                break;
        }
    }

    private void CollectReward()
    {
        // The lock makes Close show the loading splash instead of closing, until one of the two
        // callbacks below clears it.
        _interfaceLocked = true;
        Game.Core.MenuContext.DronController.RewardCollected(_dron.Info.id, () =>
        {
            _interfaceLocked = false;
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
        },
        () =>
        {
            // On failure the popup stops listening for drone mail. Once the no-connection error is
            // acknowledged, the popup closes.
            Unsubscribe();
            _interfaceLocked = false;
            Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
            ErrorPopup.CreateNoConnection(() =>
            {
                Close();
            });
        });
    }

    private IEnumerator SearchTimerCoroutine()
    {
        while (true)
        {
            // The label is refreshed once per second. A reading of 0 or below ends the loop and
            // closes the popup, so it closes within about a second of the countdown running out.
            float left = _dron.GetNextRewardCountdown();

            if (left > 0)
            {
                _searchTimerLabel.text = UIUtils.GetStringForSeconds(left);
            }
            else
            {
                break;
            }

            yield return new WaitForSeconds(1f);
        }

        Close();
    }
    
    public void MailReceived(DronMailMessage mailMessage)
    {
        // Mail about other drones, or mail without a drone, is ignored.
        if (mailMessage.dron != null && mailMessage.dron.Info.id.Equals(_dron.Info.id))
        {
            _state = mailMessage.dron.State;
            SetPopupParams();
        }
    }
}
