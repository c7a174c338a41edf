/*
 * Context that exposes its services as static fields marked [Inject], so code can read them
 * through the class name.
 */
using Game.LOD;
using Game.LOD.BPV;
using Game.Match;
using Game.Match.Services;
using GameUI;
using UI.Battle.Resurrection;

namespace Game.Core
{
	/// <summary>
	/// Has no lifecycle overrides, so Build, Begin and End come unchanged from the base Context.
	/// </summary>
	public class MatchContext : Context
	{
		[Inject]
		public static ActorWatcherService ActorWatcherService;

		[Inject]
		public static BattleViewsNavigator BattleViewsNavigator;

		[Inject]
		public static DynamicQualitySwitcherServiceStarter dynamicQualityStarter;

		[Inject]
		public static BlobShadowService blobShadowService;

		[Inject]
		public static MatchCrashlyticsService MatchCrashlyticsService;

		[Inject]
		public static SpawnService SpawnService;

		[Inject]
		public static MatchPresetsService MatchPresetsService;

		[Inject]
		public static MultiKillService MultiKillService;

		[Inject]
		public static ResurrectionService ResurrectionService;

		[Inject]
		public static AutoSpawnService AutoSpawnService;

		[Inject]
		public static MatchCurrencyStateManager MatchCurrencyStateManager;

		[Inject]
		public static PlayerGameInfoService PlayerGameInfoService;
	}
}
