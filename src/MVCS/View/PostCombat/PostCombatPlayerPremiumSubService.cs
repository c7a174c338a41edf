/*
 * Links the post-combat screen to the premium purchase flow and to the stats panel animation.
 * Subscribe hides the skip-animation button when the panel animation ends. While the player lacks
 * premium or is at the prolong threshold, it also listens for premium parameter changes. Once
 * premium is active and outside the threshold, it dispatches OnPremiumPurchased and replays the
 * stats animation with the skip button shown again. Subscribe and Unsubscribe reach the view
 * through _context, so Init must come first.
 */
using Game.Core;
using MVCS.Services.Premium;
using strange.extensions.signal.impl;

namespace MVCS.View.PostCombat
{
	public class PostCombatPlayerPremiumSubService
	{
		private PostCombatMediator _context;
		public Signal OnPremiumPurchased = new Signal();

		public bool PremiumCanBePurchased
		{
			get { return !Player.isPremium; }
		}

		public void Init(PostCombatMediator context)
		{
			_context = context;
		}

		public void Subscribe()
		{
			_context.View.PersonalStatsPanel.animationFinishedEvent += AnimationFinished;
			var playerPremiumService = MenuContext.PlayerPremiumService;

			var isPremium = playerPremiumService.IsPremium;
			var isProlongateThreshold = playerPremiumService.IsProlongateThreshold;

			if (isPremium == false || isProlongateThreshold)
			{
				playerPremiumService.ParamsChanged += OnPlayerParamsChangedEvent;
			}
		}

		public void Unsubscribe()
		{
			var playerPremiumService = MenuContext.PlayerPremiumService;
			// Removes the handler without repeating the condition that Subscribe used to add it.
			playerPremiumService.ParamsChanged -= OnPlayerParamsChangedEvent;
			_context.View.PersonalStatsPanel.animationFinishedEvent -= AnimationFinished;
		}

		public void OpenPurchasePopup(string battleId, int softCurrencyBonus, int xpBonus)
		{
			var playerPremiumService = MenuContext.PlayerPremiumService;
			var isPremium = playerPremiumService.IsPremium;
			var isProlongateThreshold = playerPremiumService.IsProlongateThreshold;

			// Nothing starts unless the service is at its prolong threshold, and the soft currency
			// and XP bonuses are passed only when the player is not premium.
			if (isProlongateThreshold)
			{
				if (isPremium)
				{
					playerPremiumService.StartPurchase("PostCombat", battleId);
				}
				else
				{
					playerPremiumService.StartPurchase("PostCombat", battleId, softCurrencyBonus, xpBonus);
				}
			}
		}

		private void AnimationFinished()
		{
			_context.View.SkipAnimationButton.gameObject.SetActive(false);
		}

		private void OnPlayerParamsChangedEvent()
		{
			var playerPremiumService = MenuContext.PlayerPremiumService;
			var isPremium = playerPremiumService.IsPremium;
			var isProlongateThreshold = playerPremiumService.IsProlongateThreshold;
			if (isPremium && !isProlongateThreshold)
			{
				OnPremiumPurchased.Dispatch();
				_context.View.PersonalStatsPanel.PlayNewAnimation();
				_context.View.SkipAnimationButton.enabled = true;
				_context.View.SkipAnimationButton.gameObject.SetActive(true);
			}
		}
	}
}
