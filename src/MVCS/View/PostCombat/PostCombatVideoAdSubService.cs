/*
 * Handles the post-combat rewarded video ad that upgrades the battle reward. CheckVideoAdReward
 * decides whether the match offers a video reward and may open a bonus popup once per battle.
 * TryActivateVideoAdButton then signals whether the ad button may appear. ShowAd plays an ad, asks
 * the server to upgrade the last battle's reward, applies the returned wallet and records the
 * battle id, so neither the button nor the popup is offered again. Init must supply the mediator
 * first, because it holds the request holders and the rewards sub-service.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using Game.Core;
using Game.Localization;
using GameUI;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine.Advertisements;

namespace MVCS.View.PostCombat
{
	public class PostCombatVideoAdSubService
	{
		public bool VideoAdShowed { get; set; }

        public readonly Signal OnVideoAdShowed = new Signal();
        public readonly Signal<bool> OnVideoAdStateChanged = new Signal<bool>();

		private PostCombatMediator _context;
		private bool _videoAdAvailable;

		private const VideoAdInGame VideoAdPlacement        = VideoAdInGame.PostcombatDoubleReward;
		private const VideoAdInGame VideoAdPopupPlacement   = VideoAdInGame.PostcombatPopupIncreaseReward;
		private const string        VideoAdErrorTag         = "videoad/error_popup";

		public void Init( PostCombatMediator context )
		{
			_context = context;
		}

		public void ShowAdDefault()
		{
			ShowAd( VideoAdPlacement );
		}
		
		public void ShowAd( VideoAdInGame placement )
		{
			// The ads service holder is kept on the mediator. The first callback requests the
			// reward upgrade, and the second shows a localized error popup.
			_context.ShowAdHolder = PlayerContext.AdsService.ShowAd( placement,
				() =>
				{
					var battleId = ApplicationContext.MatchStorage.LastMatchInfo.battleId;
					MenuContext.CoreGameUI.ShowLoadingSplash();
					_context.UpgradeRewardHolder = RestApiClient.BattleResource.UpgradeRewardByAd( battleId, placement, walletState =>
					{
						MenuContext.CoreGameUI.HideLoadingSplash();
						
						// The splash is hidden before this check, so a response whose holder fails
						// the check still removes the splash but is otherwise ignored.
						if( !_context.UpgradeRewardHolder.SafeCheck() )
							return;
						
						Holder.SafeRelease( ref _context.UpgradeRewardHolder );
						// Recording the battle id makes IsAdShowedInThisBattle true, which hides
						// the button and blocks the popup for this battle.
						ApplicationContext.RuntimeStorageService.IncreasedByAdBattleId = battleId; 
				
						MenuContext.Wallet.Apply( walletState );
						
						VideoAdShowed = IsAdShowedInThisBattle;
						OnVideoAdShowed.Dispatch();
					}, ( status, code, message ) =>
					{
						MenuContext.CoreGameUI.HideLoadingSplash();
						
						if( !_context.UpgradeRewardHolder.SafeCheck() )
							return;
						
						Holder.SafeRelease( ref _context.UpgradeRewardHolder );
						ErrorPopup.Create( Localization.GetText( "Loading error" ), null, string.Empty );
					} );
				}, res =>
				{
					UniversalPopup.CreateSimple( Localization.GetText( VideoAdErrorTag, false ) );
				} );
		}

		/// <summary>
		/// True when the id of the battle last upgraded by an ad equals the last match's id;
		/// string.Equals treats two nulls as equal.
		/// </summary>
		public bool IsAdShowedInThisBattle => string.Equals( ApplicationContext.RuntimeStorageService.IncreasedByAdBattleId, ApplicationContext.MatchStorage.LastMatchInfo.battleId );
		/// <summary>
		/// The button needs a video reward found by CheckVideoAdReward, no ad already used for this
		/// battle, and no active squad.
		/// </summary>
		public bool VideoAdButtonCanBeShown => _videoAdAvailable && !IsAdShowedInThisBattle && !MenuContext.SquadService.HasActive;

		public void TryActivateVideoAdButton()
		{
			// Reads _videoAdAvailable, so CheckVideoAdReward has to run first; until then the flag
			// is false and the button stays hidden.
			OnVideoAdStateChanged.Dispatch( VideoAdButtonCanBeShown );
			
			VideoAdShowed = IsAdShowedInThisBattle;
		}
		
		public void CheckVideoAdReward()
		{
			var stateService = MenuContext.VideoAdStateService;
			var squadService = MenuContext.SquadService;
			// This early return leaves _videoAdAvailable at whatever an earlier check set.
			if( !stateService.IsVisible( VideoAdPlacement ) || squadService.HasActive || IsAdShowedInThisBattle )
				return;
			
			var rewards = ApplicationContext.MatchStorage.LastMatchInfo.matchResult.rewards;
			var videoReward = rewards?.Find( r => r.rewardType == "VIDEO_AD_REWARD" );
			if( videoReward == null )
			{
				_videoAdAvailable = false;
				return;
			}

			_videoAdAvailable = true;

			// The popup appears at most once per battle, because the battle id is stored right
			// after the popup is created.
			if( stateService.IsVisible( VideoAdPopupPlacement ) && !string.Equals( ApplicationContext.MatchStorage.LastMatchInfo.battleId,
					ApplicationContext.RuntimeStorageService.ShowedAdPopupBattleId ) )
			{
				var reward           = _context.RewardsSubService.FindRewardForType( "TOTAL" );
				var repair           = ApplicationContext.MatchStorage.LastMatchInfo.matchResult.repair;
				// Totals the TOTAL and repair rewards without excluding premium, and a missing
				// entry is skipped as null.
				var rewardsWrapper   = _context.RewardsSubService.GetRewardForType( false, reward, repair );

				var xpReward         = rewardsWrapper.XpReward;
				var scReward         = rewardsWrapper.ScReward;

				var video              = rewards.Find( r => r.rewardType == "VIDEO_AD_PERCENTAGE" );
				// A missing percentage reward gives 0 extra percent.
				var additionalPercents = video?.count ?? 0;

				// ShowAd is passed as a method group, so the placement the popup supplies is used
				// for the upgrade request.
				VideoBonusPopup.Create( scReward, xpReward, additionalPercents, ShowAd );
				ApplicationContext.RuntimeStorageService.ShowedAdPopupBattleId = ApplicationContext.MatchStorage.LastMatchInfo.battleId;
			}
		}
	}
}
