/*
 * Shows the count of one resurrection currency, chosen by the serialized currency type. It reads
 * the count at Init, on each count change and on each state mail, and plays an add animation on
 * count changes. The text takes the low-value color only when the service flags the amount as low
 * and either the spawn panel is open or all mechs are dead. If this currency is off at Start, it
 * hides itself and waits for the service's enabled signal.
 */
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.Resurrection
{
    public class MatchCurrency : MatchCurrencyStateDependentHudProvider
    {
        [SerializeField] private Text _currencyCount;
        [SerializeField] private Animator _animator;
        [SerializeField] private ResurrectionService.MatchCurrencyType _currencyType;

        [SerializeField] private Color _lowValueColor = Color.red;
        [SerializeField] private string _triggerName = "AddValue";

        private long _lastValue;
        private Color _defaultColor;

        protected override bool IsEnabledInThisMatch { get { return MatchContext.ResurrectionService.IsEnabledForCurrency(_currencyType); } }


        private void Awake()
        {
            // Captured before any SetText, so the normal color can be restored after the low color
            // was shown.
            _defaultColor = _currencyCount.color;
        }

        protected override void Start()
        {
            if (!IsEnabledInThisMatch)
            {
                MatchContext.ResurrectionService.OnResurrectionServiceEnabled.MapListener(Init).DisposeWith(this);
                gameObject.SetActive(false);
                return;
            }

            Init();
        }

        private void Init()
        {
            // Subscribes to state mail here, since this class overrides Start and calls Subscribe
            // directly.
            Subscribe();
            MatchContext.ResurrectionService.OnResurrectionCurrencyCountChanged.MapListener(OnResurrectionCurrencyCountChanged).DisposeWith(this);
            SetText(MatchContext.ResurrectionService.GetRessurectionCurrency(_currencyType));
        }

        protected void OnEnable()
        {
            // Re-applies the last known value when reactivated, recomputing its color against the
            // current state.
            SetText(_lastValue);
        }

        public void SetText(long newValue)
        {
            _lastValue = newValue;
            _currencyCount.text = UIUtils.GetStringForBigValues(newValue, UIUtils.RoundRule.Ceiling);

            bool isLow = MatchContext.ResurrectionService.IsLowByType(_currencyType);
            // Example: low amount with the spawn panel open → low color. Low amount with the panel
            // hidden and a mech still alive → default color.
            bool stateAward = AllMechsAreDead || PanelIsOpened;

            _currencyCount.color = isLow && stateAward ? _lowValueColor : _defaultColor;
        }

        private void TryPlayAnimation()
        {
            if (_animator != null)
            {
                _animator.SetTrigger(_triggerName);
            }
        }

        private void OnResurrectionCurrencyCountChanged(long tokenDiff, long hardDiff)
        {
            TryPlayAnimation();
            SetText(MatchContext.ResurrectionService.GetRessurectionCurrency(_currencyType));
        }

        private bool PanelIsOpened
        {
            // True whenever the SpawnPanelShowed bit is set, whatever other bits are set with it.
            get { return (MatchSpawnPanelState.SpawnPanelShowed & _currentPanelState) == MatchSpawnPanelState.SpawnPanelShowed; }
        }

        private bool AllMechsAreDead {
            get { return (MatchSpawnPanelState.AllMechsAreDead & _currentPanelState) == MatchSpawnPanelState.AllMechsAreDead; }
        }

        protected override void CheckState(MatchSpawnPanelState panelState, MatchActorState actorState)
        {
            // The base stores the new state and sets visibility first, so the color chosen below
            // uses the new state.
            base.CheckState(panelState, actorState);
            SetText(MatchContext.ResurrectionService.GetRessurectionCurrency(_currencyType));
        }
    }
}
