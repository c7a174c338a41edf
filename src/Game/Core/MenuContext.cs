/*
 * Menu context that offers services in two ways: static fields marked [Inject], and static
 * properties that resolve an interface or signal from a Zenject DiContainer. Build stores the
 * instance in a static field, and those properties read the injected _container through it. They
 * therefore work only after Build has run and the container has been injected. Dispose hands
 * teardown to App.Instance.EndContext under this context's name.
 */
using MVCS.Controller;
using MVCS.Services;
using MVCS.Services.Chests;
using MVCS.Services.Duel;
using MVCS.Services.Happenings;
using MVCS.Services.Player;
using MVCS.Services.Premium;
using MVCS.Services.ScratchCards;
using Game.Clan;
using Game.Core.Balance;
using Game.Core.MenuContexts;
using Game.Inbox;
using Game.Mail;
using Game.Offers;
using Game.Utils;
using GameUI;
using global::Tasks;
using UnityEngine;
using Zenject;

namespace Game.Core
{
	public class MenuContext : Context, System.IDisposable
	{
		[Inject]
		public static CoreGameUI CoreGameUI;

		[Inject]
		public static ClanController ClanController;

		[Inject]
		public static ChatManager ChatManager;

		[Inject]
		public static UpgradeController UpgradeController;

		[Inject]
		public static NotificationExtractor NotificationExtractor;

		[Inject]
		public static PhotonEventsReceiver PhotonEventsReceiver;

		[Inject]
		public static NotificationsDispatcher NotificationsDispatcher;

		[Inject]
		public static NotificationsController NotificationsController;

		[Inject]
		public static ClanGiftsController ClanGiftsController;

		[Inject]
		public static PlayerPopupNotificationsController PlayerPopupNotificationsController;

		[Inject]
		public static GCManager GCManager;

		[Inject]
		public static ConnectionChecker ConnectionChecker;

		[Inject]
		public static PromoController PromoController;

		[Inject]
		public static DronController DronController;

		[Inject]
		public static SquadInvitationController SquadInvitationController;

		[Inject]
		public static ClanPopupManager ClanPopupManager;

		[Inject]
		public static ContextActionController ContextActionController;

		[Inject]
		public static BadgesUpdateService BadgesUpdateService;

		[Inject]
		public static ProfileService ProfileService;

		[Inject]
		public static FriendsManager FriendsManager;

		[Inject]
		public static SaleController SaleController;

		[Inject]
		public static InboxService InboxService;

		[Inject]
		public static NewsManager NewsManager;

		[Inject]
		public static MatchMakingController MatchmakingController;

		/// <summary>
		/// Private, so no member here exposes it outside the class.
		/// </summary>
		[Inject]
		private static RejoinService _rejoinService;

		[Inject]
		public static LeagueManager LeagueManager;

		[Inject]
		public static TutorialQuests TutorialQuests;

		[Inject]
		public static QuestsManager QuestsManager;

		[Inject]
		public static LaboratoryService LaboratoryService;

		[Inject]
		public static Mechs Mechs;

		[Inject]
		public static Equipments Equipments;

		[Inject]
		public static Wallet Wallet;

		[Inject]
		public static FestivalPopupsNotificationService FestivalPopupsNotificationService;

		[Inject]
		public static RetargetingBonusNotificationService RetargetingBonusNotificationService;

		[Inject] 
		public static RegisterTransactionsService RegisterTransactionsService;

		[Inject]
		public static HelpshiftService HelpshiftService;

		[Inject]
		public static OfferManager OfferManager;

		[Inject]
		public static RenderTaskManager RenderTaskManager;

		[Inject]
		public static DuelInvitationController DuelInvitationController;

		[Inject]
		public static OfferTooltipsService OfferTooltipsService;

		[Inject]
		public static ClanExpansionEventService ClanExpansionEventService;

		[Inject]
		public static DuelSquadUIService DuelSquadUiService;

		[Inject]
		public static AvailableModesService AvailableModesService;

		[Inject] 
		public static GaragePresetsService GaragePresetsService;

		[Inject]
		public static GCMService PushService;

		[Inject]
		public static FacebookService FacebookService;

		[Inject]
		public static FacebookPermissionChecker FacebookPermissionChecker;

		[Inject]
		public static FacebookViralService FacebookViralService;

		[Inject]
		public static ShareService ShareService;

		[Inject]
		public static DreamSquadService DreamSquadService;

		[Inject]
		public static VideoAdStateService VideoAdStateService;

		/// <summary>
		/// Resolves from the container on every access instead of caching, so what comes back
		/// depends on how the container binds ISquadService. Before Build has set instance, this
		/// throws NullReferenceException. Every resolving property below follows the same pattern.
		/// </summary>
		public static ISquadService SquadService
		{
			get { return instance._container.Resolve<ISquadService>(); }
		}

		public static IDuelService DuelService
		{
			get { return instance._container.Resolve<IDuelService>(); }
		}

		public static IPlayerPremiumService PlayerPremiumService
		{
			get { return instance._container.Resolve<IPlayerPremiumService>(); }
		}

		public static IChestService ChestService
		{
			get { return instance._container.Resolve<IChestService>(); }
		}

		public static IBattleChestService BattleChestService
		{
			get { return instance._container.Resolve<IBattleChestService>(); }
		}

		public static IHappeningService Happenings
		{
			get { return instance._container.Resolve<IHappeningService>(); }
		}

		public static IWinnersLogSerivce HappeningWinners
		{
			get { return instance._container.Resolve<IWinnersLogSerivce>(); }
		}

		public static ICompensationService CompensationService
		{
			get { return instance._container.Resolve<ICompensationService>(); }
		}

		public static IUpgradeService UpgradeService
		{
			get { return instance._container.Resolve<IUpgradeService>(); }
		}

		public static IBuffShopService BuffShopService
		{
			get { return instance._container.Resolve<IBuffShopService>(); }
		}

		public static IClanService ClanService
		{
			get { return instance._container.Resolve<IClanService>(); }
		}

		/// <summary>
		/// Signals are fetched in the same way as the service interfaces above, through a fresh
		/// Resolve call on each access.
		/// </summary>
		public static OpenHappeningViewSignal OpenHappeningViewSignal
		{
			get { return instance._container.Resolve<OpenHappeningViewSignal>(); }
		}

		public static CollectShardedEntitySignal CollectShardedEntitySignal
		{
			get { return instance._container.Resolve<CollectShardedEntitySignal>(); }
		}

		public static OnBuyResourceBySubPanel OnBuyResourceBySubPanel
		{
			get { return instance._container.Resolve<OnBuyResourceBySubPanel>(); }
		}

		public static ClosedByHardwareButtonSignal ClosedByHardwareButtonSignal
		{
			get { return instance._container.Resolve<ClosedByHardwareButtonSignal>(); }
		}

		public static IScratchCardsService ScratchCardsService
		{
			get { return instance._container.Resolve<IScratchCardsService>(); }
		}

		public static ShowScratchCardsPopupSignal ShowScratchCardsPopupSignal
		{
			get { return instance._container.Resolve<ShowScratchCardsPopupSignal>(); }
		}

		public static BuyCurrencySignal BuyCurrencySignal
		{
			get { return instance._container.Resolve<BuyCurrencySignal>(); }
		}

		/// <summary>
		/// Uses Zenject's Inject attribute explicitly, and every resolving property reaches this
		/// field through the static instance.
		/// </summary>
		[Zenject.Inject]
		private DiContainer _container;

		public override void Build()
		{
			// Assigned before base.Build, so anything the base build runs already sees this
			// context as instance. A MenuContext built later replaces it.
			instance = this;
			base.Build();
		}

		public override void Begin()
		{
			base.Begin();
		}

		public void Dispose()
		{
			// Disposing does no cleanup itself; it asks App.Instance to end the context registered
			// under ContextName.
			App.Instance.EndContext(ContextName);
		}

		/// <summary>
		/// Shared by every resolving property. Dispose does not reset it, so it keeps pointing at
		/// the last built context.
		/// </summary>
		private static MenuContext instance;
	}
}
