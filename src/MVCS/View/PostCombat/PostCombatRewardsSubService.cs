/*
 * Reads and totals the rewards of the last match. Rewards are found by type in the match result's
 * reward list. GetRewardForType folds a set of them into a RewardWrapper with totals for count,
 * soft, hard and experience amounts and gacha tokens, and can subtract the premium reward's share.
 * The string overload resolves type names into Reward entries and hands them to the Reward
 * overload.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message.Battle;
using Game.Logger;
using Game.Logs;
using MVCS.Services.Player;

namespace MVCS.View.PostCombat
{
	public class PostCombatRewardsSubService
	{
		private readonly SubLogger _logger = LoggersRepository.Get( typeof( PostCombatPlayerTabWidget ) );

		public Reward FindRewardForType( string rewardType )
		{
			// Returns the first reward whose type matches, or null when none does.
			return Game.Core.ApplicationContext.MatchStorage.LastMatchInfo.matchResult.rewards.Find( r => r.rewardType == rewardType );
		}

		public RewardWrapper GetRewardForType( bool excludePremium, params string[] includeTypes )
		{
			var rewards = new Reward[includeTypes.Length];
			for( var i = 0; i < includeTypes.Length; i++ )
				rewards[i] = FindRewardForType( includeTypes[i] );
			return GetRewardForType( excludePremium, rewards );
		}

		public RewardWrapper GetRewardForType( bool excludePremium = false, params Reward[] includeTypes)
		{
			var rewardWrapper = new RewardWrapper();

			if( includeTypes == null || includeTypes.Length <= 0 )
			{
				return rewardWrapper;
			}

			foreach( var r in includeTypes )
			{
                if( r == null )
                    continue;
                    
				rewardWrapper.Count += r.count;
				// Percents is overwritten for each reward, so it reflects only the last non-null
				// one. A multiplier of 1.37 gives 37, then 3.7 rounds to 4, giving 40. Math.Round
				// rounds halves to even, so 1.25 gives 2.5, which rounds to 2, giving 20.
				rewardWrapper.Percents = r.softMultiplier - 1;
				rewardWrapper.Percents *= 100;
				rewardWrapper.Percents = System.Math.Round( rewardWrapper.Percents / 10 ) * 10;

				bool containsMoney = r.money != null && r.money.Count > 0;
				// With excludePremium set, a reward typed PREMIUM has its soft, experience and
				// money amounts subtracted instead of added. Its count and hard amount are still
				// added either way.
				if( excludePremium && r.rewardType == "PREMIUM" )
				{
					rewardWrapper.ScReward -= r.softAmount;
					rewardWrapper.XpReward -= r.expAmount;
					if( containsMoney )
						rewardWrapper.GachaTokens -= ( CurrencyCount )r.money[0];
				}
				else
				{
					rewardWrapper.ScReward += r.softAmount;
					rewardWrapper.XpReward += r.expAmount;
					if( containsMoney )
						rewardWrapper.GachaTokens += ( CurrencyCount )r.money[0];
				}

				rewardWrapper.HcReward += r.hardAmount;
			}

			return rewardWrapper;
		}

		public FestivalMultiplierMessage GetGachaMultiplier( List<FestivalMultiplierMessage> multiplierList )
		{
			if( multiplierList == null || multiplierList.Count <= 0 )
				return null;
			// Matches case-insensitively on a currency containing the token name, and the first
			// match wins. Returns null for a null or empty list.
			return multiplierList.Find( x => x.Currency.ToUpperInvariant().Contains( "GACHA_TOKEN" ) );
		}

		public class RewardWrapper
		{
			public double Percents;
			public int Count;
			public int ScReward;
			public int HcReward;
			public int XpReward;
			public CurrencyCount GachaTokens = CurrencyCount.Void;
		}
	}
}
