/*
 * Application-wide context that exposes its services as static fields marked [Inject], so any code
 * can reach them through the class name. Begin stores the RPC method names as a Photon player
 * property, loads the specular ramp texture and binds it as a global shader texture. It also hides
 * the developer console and disables screen sleep, all before the base Begin runs.
 */
using BattleMechs.Client;
using ExitGames.Client.Photon;
using Game.Common;
using Game.Core.Balance;
using Game.Level;
using Game.LOD;
using Game.LOD.BPV;
using Game.Match;
using Game.Mail;
using Game.Network;
using Game.Offers;
using Game.Utils;
using GameUI;
using Tasks;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Core
{
	public class ApplicationContext : Context
	{
		[Inject] public static UpdateQueue UpdateQueue;
		[Inject] public static CoroutineRunner CoroutineRunner;
		[Inject] public static ResourcesService ResourcesService;
		[Inject] public static QualityService QualityService;
		[Inject] public static CrashlyticsService CrashlyticsService;
		[Inject] public static ProfileManager ProfileManager;
		[Inject] public static EulaService EulaService;
		[Inject] public static HangarClient HangarClient;
		[Inject] public static LevelController LevelController;
		[Inject] public static MoneyController MoneyController;
		[Inject] public static AchievementsService AchievementsService;
		[Inject] public static GooglePlayGamesController GooglePlayGamesController;
		[Inject] public static AnalyticsUtils AnalyticsUtils;
		[Inject] public static TasksManager TasksManager;
		[Inject] public static MasterServerManager MasterServerManager;
		[Inject] public static SendEmailService MailService;
		[Inject] public static GameSettingsManager GameSettingsManager;
		[Inject] public static ItemRenderService RenderService;
		[Inject] public static MemoryUseTracker MemoryUseTracker;
		[Inject] public static MatchLoaderService MatchLoaderService;
		[Inject] public static PurchaseManager PurchaseManager;
		[Inject] public static ShowPreloadingService ShowPreloadingService;
		[Inject] public static MatchStorageService MatchStorage;
		[Inject] public static AppsFlyerService AppsFlyerService;
		[Inject] public static DeeplinkingService DeeplinkingService;
		[Inject] public static ShadowsController ShadowsController;
		[Inject] public static DynamicQualitySwitcher DynamicQualitySwitcher;
		[Inject] public static ANRDebugService ANRDebugService;
		[Inject] public static HelpshiftQuitHandlerService HelpshiftQuitHandlerService;
		[Inject] public static ResourceReleaseService ResourceReleaseService;
		[Inject] public static ServerBalanceService ServerBalanceService;
		[Inject] public static CacheOnDiskService CacheOnDiskService;
		[Inject] public static RuntimeStorageService RuntimeStorageService;
		[Inject] public static RenderImageCacheService RenderImageCacheService;

		/// <summary>
		/// True in a development build: extra diagnostics are logged.
		/// </summary>
		public static bool IsDeveloperMode
		{
			get { return Debug.isDebugBuild; }
		}

		public ApplicationContext()
		{
		}

		public override void Build()
		{
			base.Build();
		}

		public override void Begin()
		{
			// The list from RPCDispatcher is stored under the key rpcBinding in the local Photon
			// player's custom properties.
			Hashtable hash = new Hashtable {{"rpcBinding", RPCDispatcher.RpcMethodNames}};
			PhotonNetwork.SetPlayerCustomProperties(hash);

			// Kept in a static field so the loaded texture stays referenced while shaders read it
			// as _SpecularRamp. If the asset is missing, the as-cast yields null.
			ApplicationContext._specRampTex =
				Resources.Load("Internal/SpecRamp", typeof(Texture2D)) as Texture2D;
			Shader.SetGlobalTexture("_SpecularRamp", ApplicationContext._specRampTex);

			Debug.developerConsoleVisible = false;
			// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on for the whole
			// session.
			Screen.sleepTimeout = -1;
			// Called last, so the Photon property, the shader texture and the screen settings are
			// already in place when the base Begin runs.
			base.Begin();
		}

		private static Texture2D _specRampTex;
	}
}
