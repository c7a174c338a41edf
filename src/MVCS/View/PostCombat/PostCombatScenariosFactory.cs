/*
 * Maps the last match to a scenario, first by matchmaking type and then by match type. It never
 * returns null: a missing match, an unlisted combination or any other matchmaking type gets the
 * error scenario.
 */
namespace MVCS.View.PostCombat
{
	using Game.Logs;
	using Game.Logger;

	public static class PostCombatScenariosFactory
	{
		public static PostCombatScenarioBase CreateForMatch(IMatchInfo match)
		{
			if (match == null) return new PostCombatErrorScenario();

			switch (match.MmType)
			{
				case Game.Match.MatchMakingType.Regular:
					switch (match.MatchType)
					{
						// Single, DM and the three KOH-named types share one scenario;
						// KingOfTheHill has its own.
						case Game.Match.MatchType.Single:
						case Game.Match.MatchType.DM:
						case Game.Match.MatchType.KOH:
						case Game.Match.MatchType.TutorialKOH:
						case Game.Match.MatchType.BotKOH:
							return new PostCombatDominationRegularScenario();
						case Game.Match.MatchType.KingOfTheHill:
							return new PostCombatKotHRegularScenario();
						case Game.Match.MatchType.TDM:
							return new PostCombatTDMRegularScenario();
						case Game.Match.MatchType.FreeForAll:
							return new PostCombatFreeForAllRegularScenario();
					}
					break;
				// The duel branch lists no FreeForAll case, so a duel free-for-all match reaches
				// the error scenario.
				case Game.Match.MatchMakingType.Duel:
					switch (match.MatchType)
					{
						case Game.Match.MatchType.Single:
						case Game.Match.MatchType.DM:
						case Game.Match.MatchType.KOH:
						case Game.Match.MatchType.TutorialKOH:
						case Game.Match.MatchType.BotKOH:
							return new PostCombatDuelScenario();
						case Game.Match.MatchType.KingOfTheHill:
							return new PostCombatDuelKotHScenario();
						case Game.Match.MatchType.TDM:
							return new PostCombatDuelTDMScenario();
					}
					break;
			}

			return new PostCombatErrorScenario();
		}
	}
}
