/*
 * Drives a shop action button through three modes. Simple shows plain text on an interactable
 * button. Locked shows a reason, a lock sprite and dimmed alpha on a disabled button. Complex
 * shows item text with a price value and a currency icon. Every public state setter passes through
 * SetState, which sets interactivity, alpha, icon and the visible group, and stops any running
 * timer coroutine. The timer state counts down in the item text and then returns to Simple. Shard
 * prices are routed through purchase and gacha availability checks.
 */
namespace GameUI
{
    using System.Collections;
    using Game.Core;
    using Game.Localization;
    using Game.Shards;
    using Scripts.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class ShopActionButtonController : MonoBehaviour
    {
        [Header("Base params")]
        [SerializeField] private Button _baseButton;

        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Image _baseIconImage;
        [SerializeField] private Text _equipText;

        [Header("Sprites")]
        [SerializeField] private Sprite _defaultSprite;
        [SerializeField] private Sprite _lockSprite;
        /// <summary>
        /// Alpha for interactable and for locked looks; the same pair is used by SetToSimpleLocked
        /// and SetButtonState.
        /// </summary>
        [SerializeField] private float _defaultAlpha = 1f;
        [SerializeField] private float _lockedAlpha = 0.5f;
        
        [Header("Presets & Install")]
        [SerializeField] private GameObject _presetsContainer;
        [SerializeField] private Text _presetsText;
        [SerializeField] private Image _installIcon;
        
        [Header("Simple State")]
        [SerializeField] private Text _simpleStateText;

        [Header("Complex State")]
        [SerializeField] private GameObject _complexStateGroup;
        [SerializeField] private ChangeIconById _complexStateIcon;
        [SerializeField] private Text _complexStateItemText;
        [SerializeField] private Text _complexStateValueText;
        
        /// <summary>
        /// The timer runs on the shared runner rather than on this object, so it has to be stopped
        /// explicitly.
        /// </summary>
        private Coroutine _coroutine;
        /// <summary>
        /// Starts as Simple, the enum's first value, until a setter runs.
        /// </summary>
        private ShopActionButtonState _state;

        public Button BaseButton
        {
            get { return _baseButton; }
        }

        public GameObject ComplexStateGroup
        {
            get { return _complexStateGroup; }
        }

        public void SetBaseIcon(Sprite icon)
        {
            if (_baseIconImage != null)
            {
                _baseIconImage.sprite = icon;
            }
        }
        
        /// <summary>
        /// presetIndex is 0-based and a negative value means no preset: index 2 shows "3", while -1
        /// shows the install icon instead.
        /// </summary>
        public void SetPreset(int presetIndex)
        {
            if (presetIndex >= 0)
            {
                _presetsText.text = (presetIndex + 1).ToString();
                _presetsContainer.SetActive(true);
                _installIcon.gameObject.SetActive(false);
            }
            else
            {
                _presetsText.text = string.Empty;
                _presetsContainer.SetActive(false);
                _installIcon.gameObject.SetActive(true);
            }

            if (_equipText != null)
            {
                if (Player.PresetsServerData.Available)
                {
                    // With ActivePreset 0 the text names robot 1.
                    var robotIndex = MenuContext.GaragePresetsService.ActivePreset + 1;      // 1-based
                    _equipText.text = Localization.GetFormattedText("hangars/choose_robot", true, robotIndex);
                }
                else
                {
                    _equipText.text = Localization.GetText("setToSlot", true);
                }
            }
        }

        /// <summary>
        /// Returns early when Locked so this cannot re-enable a locked button. true makes it
        /// interactable at default alpha, and the default false dims it; _state and the icon stay
        /// unchanged.
        /// </summary>
        public void SetToSimpleLocked(bool value = false)
        {
            if (_state == ShopActionButtonState.Locked)
            {
                return;
            }

            if (_baseButton != null)
            {
                _baseButton.interactable = value;
            }

            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = value ? _defaultAlpha : _lockedAlpha;
            }
        }

        public void SetToSimpleState(string text = "")
        {
            // The state is set first so the text lands on the label that SetComplexState just made
            // visible.
            SetState(ShopActionButtonState.Simple);

            if (_simpleStateText != null)
            {
                _simpleStateText.text = text;
            }
        }

        public void SetToLockedState(string reason = "")
        {
            SetState(ShopActionButtonState.Locked);

            if (_simpleStateText != null)
            {
                _simpleStateText.text = reason;
            }
        }
        
        public void SetToTimerState(int price, Price.CurrencyType type, float remainSeconds)
        {
            SetState(ShopActionButtonState.Complex);
            // SetState stops any old timer before this one starts; the reverse order would stop
            // the new timer.
            _coroutine = ApplicationContext.CoroutineRunner.Start(TimerCountdownCoroutine(remainSeconds));
            SetValue(price);
            SetCurrency(type);
        }

        public void SetToPriceState(string text, int price, Price.CurrencyType type)
        {
            if (type.IsShard())
            {
                SetShardPriceState(text, price, type);
            }
            else
            {
                SetToPriceStateInternal(text, price, type);
            }
        }

        private void SetShardPriceState(string text, int price, Price.CurrencyType type)
        {
            var isPurchaseable = PlayerContext.ShardsService.IsShardPurchaseable(type.TypeId);
            var isGachaAvailable = GachaAvailabilityUtils.IsGachaAvailable();

            // Neither purchasable nor gacha gives Locked. Gacha alone gives a price with the
            // pull_off text. Purchasable keeps the caller's text.
            if (!isPurchaseable && !isGachaAvailable)
                SetToLockedState(Localization.GetText("shards/pull_off", true));

            else
                SetToPriceStateInternal(isPurchaseable ? text : Localization.GetText("shards/pull_off", true), price, type);
        }

        public void SetToPriceState(string text, Price price)
        {
            // Only the main currency of the price is shown.
            var mainTypePrice = price.GetMainTypePrice();

            Price.CurrencyType type = mainTypePrice.Key;
            long amount = mainTypePrice.Value;

            SetToPriceState(text, (int) amount, type);
        }

        private void SetToPriceStateInternal(string text, int price, Price.CurrencyType type)
        {
            SetState(ShopActionButtonState.Complex);

            if (_complexStateItemText != null)
            {
                _complexStateItemText.text = text;
            }

            SetValue(price);
            SetCurrency(type);
        }

        private void Awake()
        {
            // Applies the starting state on Awake so the visuals match _state before any setter
            // runs.
            SetState(_state);
        }

        private void OnDestroy()
        {
            // The runner can already be gone during shutdown.
            if (_coroutine != null && ApplicationContext.CoroutineRunner != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_coroutine);
            }
        }

        private void SetState(ShopActionButtonState state)
        {
            switch (state)
            {
                case ShopActionButtonState.Simple:
                    SetButtonState(true);
                    SetComplexState(false);
                    break;

                case ShopActionButtonState.Locked:
                    SetButtonState(false);
                    SetComplexState(false);
                    break;

                case ShopActionButtonState.Complex:
                    SetButtonState(true);
                    SetComplexState(true);
                    break;
            }

            _state = state;

            // Any state change, including one from the timer itself, cancels the running
            // countdown.
            if (_coroutine != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_coroutine);
                _coroutine = null;
            }
        }

        private void SetButtonState(bool interactable)
        {
            if (_baseButton != null)
            {
                _baseButton.interactable = interactable;
            }

            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = interactable ? _defaultAlpha : _lockedAlpha;
            }

            // The icon follows interactivity: the lock sprite whenever the button is disabled.
            var sprite = interactable ? _defaultSprite : _lockSprite;
            SetBaseIcon(sprite);
        }

        private void SetComplexState(bool complex)
        {
            if (_simpleStateText != null)
            {
                _simpleStateText.gameObject.SetActive(!complex);
            }

            if (_complexStateGroup != null)
            {
                _complexStateGroup.gameObject.SetActive(complex);
            }
        }

        private void SetValue(int amount)
        {
            if (_complexStateValueText != null)
            {
                // Large amounts are shortened with ceiling rounding.
                _complexStateValueText.text = UIUtils.GetStringForBigValues(amount, UIUtils.RoundRule.Ceiling);
            }
        }

        private void SetCurrency(Price.CurrencyType type)
        {
            if (_complexStateIcon != null)
            {
                SpriteUtils.SetCurrencySprite(type, _complexStateIcon.gameObject);
            }
        }

        private IEnumerator TimerCountdownCoroutine(float remainSeconds)
        {
            // Without the item text the coroutine goes straight to Simple.
            if (_complexStateItemText != null)
            {
                _complexStateItemText.text = UIUtils.GetStringForSeconds(remainSeconds, true);

                var period = new WaitForSeconds(1);
                // One tick per second, showing then decrementing. For example, 2.5 shows 2.5, 1.5
                // and 0.5, and after three waits the value is -0.5 and the loop ends.
                while (remainSeconds > 0 && _complexStateItemText != null)
                {
                    _complexStateItemText.text = UIUtils.GetStringForSeconds(remainSeconds, true);
                    remainSeconds--;
                    yield return period;
                }
            }

            // The expired timer falls back to Simple, which also stops the coroutine and clears
            // _coroutine.
            SetState(ShopActionButtonState.Simple);
        }

        private enum ShopActionButtonState
        {
            Simple,
            Locked,
            Complex,
        }
    }
}
