/*
 * HUD panel that subscribes to mech resurrections when its resurrection-dependent base initializes
 * it. On each resurrection it shows the mech's display level, the name built by PromotionUtils
 * from rank and name, and a currency amount with its icon. It then fires the animator trigger.
 */
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game.Utils;

using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.Resurrection
{
    public class ResurrectionNotificationPanel : ResurrectionDependentHudProvider
    {
        [SerializeField]
        private Text _level;

        [SerializeField]
        private Text _name;

        [SerializeField]
        private Text _currency;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Image _currencyIcon;

        [SerializeField]
        private string _trigger = "ShowNotification";

        private const string HardCurrencyKey = "Hard";
        private const string TokenKey = "Token";

        protected override void Initialize()
        {
            gameObject.SetActive(true);
            // The listener's subscription is disposed together with this component.
            MatchContext
                .ResurrectionService
                .OnMechResurrected
                .MapListener(OnMechResurrected)
                .DisposeWith(this);
        }

        void OnMechResurrected(MechDataWrapper mechData, long tokenDiff, long hardDiff)
        {
            // A zero hard diff is shown as a token resurrection with the token icon and token
            // diff; otherwise the hard currency icon and hard diff are shown. For example,
            // tokenDiff 1 with hardDiff 0 displays the token icon and "1".
            if (hardDiff == 0)
            {
                ChangeIconById.Change(TokenKey, _currencyIcon.gameObject);
                _currency.text = tokenDiff.ToString();
            }
            else
            {
                ChangeIconById.Change(HardCurrencyKey, _currencyIcon.gameObject);
                _currency.text = hardDiff.ToString();
            }
            _level.text = mechData.DisplayLevel.ToString();
            _name.text = PromotionUtils.GetRankNameColorizedString(mechData.Rank, mechData.Name);
            _animator.SetTrigger(_trigger);
        }
    }
}
