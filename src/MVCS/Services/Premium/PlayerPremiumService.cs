/*
 * Reads premium status from the global Player and opens the premium purchase popup. Initialize
 * subscribes to Player's params-changed event and raises it again as ParamsChanged through
 * SafeInvoke. Dispose removes that subscription.
 */
using System;
using Game.Core;
using Game.Logs;
using Scripts.Utils;
using Zenject;

namespace MVCS.Services.Premium
{
    public class PlayerPremiumService : IPlayerPremiumService, IInitializable, IDisposable
    {
        public event Action ParamsChanged;

        public bool IsPremium
        {
            get { return global::Player.isPremium; }
        }

        public bool IsProlongateThreshold
        {
            // True once the remaining premium time has dropped to the prolongation threshold or
            // below. For example, a rest time of 3600 with a threshold of 3600 gives true.
            get { return global::Player.premiumRestTime <= global::Player.premiumProlongateThreshold; }
        }

        public void StartPurchase(string tag, string battleId)
        {
            GameUI.PremiumPopup.Create(tag, battleId);
        }

        public void StartPurchase(string tag, string battleId, int softCurrencyBonus, int xpBonus)
        {
            // This overload also passes the soft-currency and XP bonus amounts to the popup. The
            // two-argument overload leaves them out.
            GameUI.PremiumPopup.Create(tag, battleId, softCurrencyBonus, xpBonus);
        }

        public void Initialize()
        {
            global::Player.playerParamsChangedEvent += OnParamsChanged;
        }

        public void Dispose()
        {
            global::Player.playerParamsChangedEvent -= OnParamsChanged;
        }

        private void OnParamsChanged()
        {
            ParamsChanged.SafeInvoke();
        }
    }
}
