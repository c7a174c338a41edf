/*
 * Fakes premium purchase: both StartPurchase overloads ignore their arguments, and one second
 * later they set both flags to true and raise ParamsChanged. Nothing here sets the flags back to
 * false.
 */
using System;
using Game.Core;
using MVCS.Services.Premium;
using Scripts.Utils;

namespace Mock
{
	public class MockPlayerPremiumService : IPlayerPremiumService
	{
		public bool IsPremium { get; private set; }
		public bool IsProlongateThreshold { get; private set; }

		public event Action ParamsChanged;

		public void StartPurchase(string tag, string battleId)
		{
			ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(() =>
			{
				IsPremium = true;
				IsProlongateThreshold = true;
				// SafeInvoke is used so that raising the event with no subscribers does not throw.
				ParamsChanged.SafeInvoke();
			}, 1);
		}

		public void StartPurchase(string tag, string battleId, int softCurrencyBonus, int xpBonus)
		{
			ApplicationContext.CoroutineRunner.ExecuteAfterSeconds(() =>
			{
				IsPremium = true;
				IsProlongateThreshold = true;
				ParamsChanged.SafeInvoke();
			}, 1);
		}
	}
}
