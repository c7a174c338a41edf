/*
 * Shows an item's upgrade status and drives the popup's buy, skip and close buttons. Create loads
 * screen settings and returns a Descriptor. The Descriptor instantiates the popup prefab once an
 * allowed screen is current and raises Closed after the popup hides. Setting State runs
 * UpdateState, which stops running coroutines, applies that state's animator trigger, captions and
 * button setup, and redraws the icon. The two timed states run as coroutines that end by setting a
 * new state and dispatching OnStateRequested. UpgradePopupMediator answers OnStateRequested and
 * the button events and picks the state to show.
 */
using System;
using System.Collections;
using Game;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using GameUI.UI;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MVCS.View.Upgrade
{
    public class UpgradePopup : WindowView
    {
        private const string SettingsPath = "UI/Popups/Upgrade/UpgradePopupSettings";
        private const string PrefabPath = "UI/Popups/Upgrade/UpgradePopup";
        private const string TutorialTargetIdUpgradeWeapon = "CONFIRM_UPGRADE_WEAPON";
        private const string TutorialTargetIdUpgradeRobot = "CONFIRM_UPGRADE_ROBOT";

        private const string ReadyCaptionTag = "hangar/upgrade_dialog_header";
        private const string InProgressCaptionTag = "hangar/upgrade_in_progress_header";
        private const string MaxedOutCaptionTag = "hangar/upgrade_max_header";
        private const string LevelUpCaptionTag = "hangar/upgrade_in_progress_header";

        private const string SkipButtonTag = "hangar/button_skip";
        private const string UpgradeButtonTag = "hangar/button_upgrade";

        private static readonly int LevelUpTrigger = Animator.StringToHash("LevelUp");
        private static readonly int ReadyTrigger = Animator.StringToHash("Ready");
        private static readonly int InProgressTrigger = Animator.StringToHash("InProgress");
        private static readonly int MaxedOutTrigger = Animator.StringToHash("MaxedOut");
        private static readonly int LevelRestrictedTrigger = Animator.StringToHash("LevelRestricted");
        private static readonly int EnhanceRequiredTrigger = Animator.StringToHash("EnhanceRequired");

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private EquipmentRenderer _icon;

        [SerializeField]
        private TraitsSettings _traitsSettings;

        [Header("Buttons")]
        [SerializeField]
        private CanvasGroup _buttons;

        [SerializeField]
        private ShopActionButtonController _buyButton;

        [SerializeField]
        private VideoAdButton _skipButton;

        [SerializeField]
        private FormattedText _requiredLevelLabel;

        [SerializeField]
        private GameObject _waitingForServerIndicator;

        [Header("Labels")]
        [SerializeField]
        private Text _captionText;

        [SerializeField]
        private ItemNameAndLevelBlock _captionIcon;

        [SerializeField]
        private FormattedText _levelUpText;

        [Header("Timers")]
        [SerializeField]
        private FormattedText _upgradeTimeLabel;

        [SerializeField]
        private Text _remainingTimerLabel;

        /// <summary>
        /// Replaced by the next-level clone when the level-up animation finishes, and by updated
        /// items pushed from the mediator.
        /// </summary>
        private IUpgradableItem _item;

        private string _source;

        /// <summary>
        /// Written directly by the Descriptor before the popup is shown, so no state visuals run
        /// until OnShow calls UpdateState.
        /// </summary>
        private UpgradePopupState _state;

        private bool _waitingForServer;

        [Header("Durations")]
        [SerializeField]
        private float _upgradedAnimDuration = 1f;

        public event Action Closed;

        public Signal OnShown = new Signal();
        public Signal OnStateRequested = new Signal();

        public TraitDataGroup TraitDataGroup
        {
            get { return _.RequireLinks<TraitDataGroup>("#traitsList"); }
        }

        public IUpgradableItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public UnityEvent OnClose
        {
            get { return _closeButton.onClick; }
        }

        public UnityEvent OnBuy
        {
            get { return _buyButton.BaseButton.onClick; }
        }

        public UnityEvent OnSkip
        {
            get { return _skipButton.BaseButton.onClick; }
        }

        public UpgradePopupState State
        {
            get { return _state; }
            // Assigning the current value is ignored, so re-requesting the same state does not
            // restart its coroutine or animator trigger.
            set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                UpdateState();
            }
        }

        public TraitsSettings TraitsSettings
        {
            get { return _traitsSettings; }
        }

        /// <summary>
        /// While true, the server indicator shows, the buy button's state group is hidden and every
        /// button in _buttons stops taking input. Close also shows the loading splash instead of
        /// closing.
        /// </summary>
        public bool WaitingForServer
        {
            get { return _waitingForServer; }
            set
            {
                _waitingForServer = value;
                _waitingForServerIndicator.SetActive(value);
                _buyButton.ComplexStateGroup.SetActive(!value);
                _buttons.interactable = !value;
            }
        }

        /// <summary>
        /// Returns null when the settings asset cannot be loaded, in which case no popup is ever
        /// created.
        /// </summary>
        public static IUpgradePopupDescriptor Create(IUpgradableItem item, string source, bool itemUpgraded)
        {
            var settings = Resources.Load<UpgradePopupSettings>(SettingsPath);
            return settings == null? null : new Descriptor(item, source, itemUpgraded, settings);
        }

        /// <summary>
        /// Defers popup creation until an allowed screen is current. If the screen at construction
        /// time is not allowed, it subscribes to screen changes and retries on each change. It
        /// unsubscribes once the popup is created, or when it is closed first.
        /// </summary>
        private class Descriptor : IUpgradePopupDescriptor, IMailSubscriber<ScreenChangedMessage>
        {
            private readonly IUpgradableItem _item;
            private readonly string _source;
            private readonly bool _itemUpgraded;
            private readonly UpgradePopupSettings _settings;

            private UpgradePopup _popup;

            public Descriptor(IUpgradableItem item, string source, bool itemUpgraded, UpgradePopupSettings settings)
            {
                _item = item;
                _source = source;
                _itemUpgraded = itemUpgraded;
                _settings = settings;

                // Any missing link in the UI chain leaves currentScreen null, which counts as not
                // allowed and defers creation to the next screen change.
                var coreGameUI = Game.Core.MenuContext.CoreGameUI;
                var hasScreensManager = coreGameUI != null && coreGameUI.IsPresent && coreGameUI.UIRoot != null && coreGameUI.UIRoot.ScreensManager != null;
                var currentScreen = hasScreensManager ? coreGameUI.UIRoot.ScreensManager.currentScreen : null;
                if (TryToCreatePopup(currentScreen) == false)
                {
                    MailMessenger.Subscribe(this);
                }
            }

            public event Action Closed;

            /// <summary>
            /// Raises Closed either after the popup hid or when closed before a popup ever existed,
            /// so listeners see Closed in both cases.
            /// </summary>
            private void Destroy()
            {
                MailMessenger.Unsubscribe(this);

                Closed.SafeInvoke();
            }

            void IUpgradePopupDescriptor.Close()
            {
                // Closing the popup leads to Destroy through OnHide and OnPopupClosed. While the
                // popup waits for the server, its Close only shows the loading splash, so Closed
                // is delayed.
                if (_popup != null)
                {
                    _popup.Close();
                }
                else
                {
                    Destroy(); 
                }
            }

            private void OnPopupClosed()
            {
                // Detaches first and clears the reference so a later Close goes straight to
                // Destroy rather than to a closed popup.
                _popup.Closed -= OnPopupClosed;
                _popup = null;

                Destroy();
            }

            private bool TryToCreatePopup(UIScreen currentScreen)
            {
                if (currentScreen == null || !_settings.IsScreenAllowed(currentScreen.ScreenType))
                {
                    return false;
                }

                CreatePopup();
                return true;
            }

            private void CreatePopup()
            {
                _popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<UpgradePopup>();
                _popup.Item = _item;
                _popup.Source = _source;
                // Right after an upgrade the popup opens in LevelUp with input blocked by
                // WaitingForServer. Otherwise Undefined lets the mediator resolve the state on
                // show.
                _popup._state = _itemUpgraded ? UpgradePopupState.LevelUp : UpgradePopupState.Undefined;
                _popup.WaitingForServer = _itemUpgraded;
                _popup.Closed += OnPopupClosed;
            }

            public void MailReceived(ScreenChangedMessage message)
            {
                if (TryToCreatePopup(message.NewScreen))
                {
                    MailMessenger.Unsubscribe(this);
                }
            }
        }

        /// <summary>
        /// OnShown first lets the mediator fill the trait list. UpdateState then applies any preset
        /// state, and OnStateRequested asks the mediator to resolve or refresh it.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();
            OnShown.Dispatch();

            UpdateState();
            OnStateRequested.Dispatch();
        }

        public override void OnHide()
        {
            base.OnHide();

            Closed.SafeInvoke();
        }

        /// <summary>
        /// While a server reply is pending, closing is refused and the loading splash is shown
        /// instead.
        /// </summary>
        public override void Close()
        {
            if (_waitingForServer)
            {
                MenuContext.CoreGameUI.ShowLoadingSplash(true);
            }
            else
            {
                base.Close();
            }
        }

        public void RefreshSkipButton()
        {
            _skipButton.Refresh();
        }

        public void PlaySound(UISounds sound)
        {
            UISoundsController.instance.May(s => s.PlaySound(sound));
        }

        private void UpdateState()
        {
            // Stops a previous InProgress or LevelUp coroutine so only one timer loop updates the
            // labels.
            StopAllCoroutines();

            switch (_state)
            {
                case UpgradePopupState.Undefined:
                    // Undefined leaves the previous visuals and skips the icon redraw; the
                    // mediator is expected to pick a real state next.
                    return;
                case UpgradePopupState.Ready:
                    SetReady();
                    break;
                case UpgradePopupState.InProgress:
                    StartCoroutine(SetInProgress());
                    break;
                case UpgradePopupState.LevelUp:
                    StartCoroutine(SetLevelUp());
                    break;
                case UpgradePopupState.MaxedOut:
                    SetMaxedOut();
                    break;
                case UpgradePopupState.LevelRestricted:
                    SetLevelRestricted();
                    break;
                case UpgradePopupState.EnhanceRequired:
                    SetEnhanceRequired();
                    break;
            }

            RedrawIcon();
        }

        private void RedrawIcon()
        {
            (_item as MechFullInfo).May(_icon.RenderMech);
            (_item as EquipmentFullInfo).May(e => _icon.RenderEquipment(e.TypeId));
        }

        private void SetReady()
        {
            _animator.SetTrigger(ReadyTrigger);

            WaitingForServer = false;
            _skipButton.SetActive(false);

            var next = Item.CloneNextLevel();
            // Caption shows the rank-colored name and the next level's display level; the buy
            // button then prices the upgrade in soft currency.
            var itemName = Game.Utils.PromotionUtils.GetRankNameColorizedString(Item.Rank, Item.Name);
            _captionText.text = Localization.GetFormattedText(ReadyCaptionTag, itemName, next.DisplayLevel);
            _captionIcon.Set(Item);

            var timeString = UIUtils.GetStringForSeconds(Item.UpgradeTime);
            _upgradeTimeLabel.Apply(Localization.GetText("hangar/upgrade_time", false), timeString);

            _buyButton.SetToPriceState(Localization.GetText(UpgradeButtonTag, true), Item.UpgradeSCCost, Price.CurrencyType.SOFT);
            ChangeIconById.Change("price", _buyButton.gameObject);

            SyncTutorialTarget();
        }

        private void SetMaxedOut()
        {
            _animator.SetTrigger(MaxedOutTrigger);

            WaitingForServer = false;
            _skipButton.SetActive(false);

            var itemName = Game.Utils.PromotionUtils.GetRankNameColorizedString(Item.Rank, Item.Name);
            _captionText.text = Localization.GetFormattedText(MaxedOutCaptionTag, itemName);
            _captionIcon.Set(Item);

            // Maxed-out items get a plain OK button with the no-price icon, which the mediator
            // maps to closing.
            _buyButton.SetToSimpleState(Localization.GetText("OK", true));
            ChangeIconById.Change("noPrice", _buyButton.gameObject);

            SyncTutorialTarget();
        }

        private void SetLevelRestricted()
        {
            _animator.SetTrigger(LevelRestrictedTrigger);

            WaitingForServer = false;
            var upgradeInfo = Item.CloneNextLevel();
            _requiredLevelLabel.Apply(upgradeInfo.MinPlayerLevel);
            _skipButton.SetActive(false);

            SyncTutorialTarget();
        }

        private void SetEnhanceRequired()
        {
            _animator.SetTrigger(EnhanceRequiredTrigger);

            WaitingForServer = false;
            _skipButton.SetActive(false);

            var itemName = Game.Utils.PromotionUtils.GetRankNameColorizedString(Item.Rank, Item.Name);
            // The buy button becomes a rank-up action that the mediator maps to opening the
            // promotion popup.
            _captionText.text = Localization.GetFormattedText(MaxedOutCaptionTag, itemName);
            _captionIcon.Set(Item);

            _buyButton.SetToSimpleState(Localization.GetText("feature/promote/rankup", true));
            ChangeIconById.Change("price", _buyButton.gameObject);
        }

        private IEnumerator SetInProgress()
        {
            _animator.SetTrigger(InProgressTrigger);

            WaitingForServer = false;
            // The skip button is shown only when no tutorial arrow is pending on the buy button,
            // so the tutorial keeps focus on it.
            var target = _buyButton.GetComponent<TutorialTarget>();
            if (target == null || !target.NeedAndAllowShowArrow())
            {
                _skipButton.SetActive(true);
                _skipButton.Refresh();
            }

            var next = Item.CloneNextLevel();
            var itemName = Game.Utils.PromotionUtils.GetRankNameColorizedString(Item.Rank, Item.Name);
            _captionText.text = Localization.GetFormattedText(InProgressCaptionTag, itemName, next.DisplayLevel);
            _captionIcon.Set(Item);
            ChangeIconById.Change("price", _buyButton.gameObject);

            // Ticks about once a second until the item's remaining time reaches zero, refreshing
            // the skip price and the timer label.
            while (true)
            {
                var remainTime = Item.UpgradeRestTimeSec;
                if (remainTime <= 0f)
                {
                    break;
                }

                // Once a zero skip price has switched to waiting, later ticks leave the button
                // alone until something clears WaitingForServer.
                if (!WaitingForServer)
                {
                    var price = Item.GetUpgradeSkipHCCost();
                    if (price > 0)
                    {
                        _buyButton.SetToPriceState(Localization.GetText(SkipButtonTag, true), Item.GetUpgradeSkipHCCost(), Price.CurrencyType.HARD);
                    }
                    else
                    {
                        WaitingForServer = true;
                    }
                }

                _remainingTimerLabel.text = UIUtils.GetFullStringForSeconds(remainTime);

                // Waits at most one second and never past the end, e.g. 0.4 s remaining waits 0.4
                // s, so the loop ends right at expiry.
                yield return new WaitForSeconds(Mathf.Min(remainTime, 1f));
            }

            // Setting LevelUp stops the running coroutines and starts the level-up animation; the
            // dispatch below still runs in this same step.
            State = UpgradePopupState.LevelUp;
            OnStateRequested.Dispatch();
        }
     
        private IEnumerator SetLevelUp()
        {
            _animator.SetTrigger(LevelUpTrigger);
            // Input stays blocked for the whole animation and after it until a state that clears
            // WaitingForServer is applied.
            WaitingForServer = true;
            _skipButton.SetActive(false);

            var item = Item;
            var next = Item.CloneNextLevel();

            var itemName = Game.Utils.PromotionUtils.GetRankNameColorizedString(item.Rank, item.Name);
            _levelUpText.Apply(next.DisplayLevel);
            _captionText.text = Localization.GetFormattedText(InProgressCaptionTag, itemName, next.DisplayLevel);
            _captionIcon.Set(item);

            // Scales the full upgrade time by the fraction of animation left, e.g. 600 s over a 1
            // s animation shows 300 s at t = 0.5. The do-while draws at least one frame.
            var remainTime = item.UpgradeTime;
            var t = _upgradedAnimDuration;
            do
            {
                _remainingTimerLabel.text = UIUtils.GetFullStringForSeconds(remainTime * (t / _upgradedAnimDuration));
                t -= Time.deltaTime;
                yield return null;
            } 
            while (t > 0f);

            _remainingTimerLabel.text = UIUtils.GetFullStringForSeconds(0f);

            // Swaps in the next-level item and resets to Undefined. UpdateState then does nothing,
            // and the dispatch makes the mediator resolve the upgraded item's state from scratch.
            Item = next;
            State = UpgradePopupState.Undefined;
            OnStateRequested.Dispatch();
        }

        /// <summary>
        /// Tags the buy button's tutorial target by item kind; for other item types the existing Id
        /// is kept before syncing.
        /// </summary>
        private void SyncTutorialTarget()
        {
            var target = _buyButton.GetComponent<TutorialTarget>();
            if (target == null)
            {
                return;
            }

            if (_item is EquipmentFullInfo)
            {
                target.Id = TutorialTargetIdUpgradeWeapon;
            }
            else if (_item is MechFullInfo)
            {
                target.Id = TutorialTargetIdUpgradeRobot;
            }

            target.SyncState();
        }
    }
}
