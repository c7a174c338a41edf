/*
 * Sets up the menu's dependency-injection container and then starts a context type chosen by a
 * serialized name. Install first binds factories, services, signals, signal-to-command pairs,
 * view-to-mediator pairs and view models. StartUp runs last because it resolves a context from
 * this container, so everything that context needs must already be bound. Signals and most
 * services are single instances, so every dispatcher and listener of a signal shares one object.
 */
namespace MVCS.Contexts {
	using System.Collections.Generic;
	using Solvovel.App.MVCS;
	using Game.Core;
	using GameUI;
	using GameUI.Hangar.LotteryBanners;
	using MVCS.Controller;
	using MVCS.Services.Happenings;
	using MVCS.Services.Happenings.Containers;
	using MVCS.Services.Player;
	using MVCS.Services.Duel;
	using MVCS.View;
	using MVCS.View.Upgrade;
	using Solvovel.App.MVCS.Installer;
	using UI_2._0.Specials.Clan;
	using UI_2._0.Popups;
	using UnityEngine;
	using Zenject;
	using MVCS.View.Gacha.Lottery;
	using MVCS.View.Chest;
	using MVCS.View.Chest.Battle;
	using MVCS.View.Buffs;
	using Game.UI;
	using Solvovel.App.Utils.Extensions;
	using MVCS.View.ScratchCards.ScratchCardsPopup;
	using global::View.Eula;
	using MVCS.View.Quests;
	

	

	public	class MenuInstaller : MvcsInstaller {
		
		/// <summary>
		/// Holds the context name set in the Unity inspector. StartUp uses it three times: to look
		/// up the context type, as the resolved context's ContextName, and as the key passed to
		/// StartContext.
		/// </summary>
		[SerializeField]
		string _obsoleteContextName;

		
		

		/// <summary>
		/// StartUp resolves from the container, so it has to stay after all the Bind calls. Moving
		/// it earlier would resolve the context before its dependencies are registered.
		/// </summary>
		protected override void Install () {
			BindFactories();
			BindServices();
			BindSignals();
			BindCommands();
			BindViews();
			BindModels();
			
			StartUp();
		}

		/// <summary>
		/// The looked-up type is bound as a single instance under itself and its interfaces and
		/// then resolved, so the container builds it and injects its dependencies. It is then named
		/// and handed to the app to start.
		/// </summary>
		private void StartUp()
		{
			var obsoleteType = Game.Core.App.Instance.GetContextType(_obsoleteContextName);
			Container.BindInterfacesAndSelfTo(obsoleteType).AsSingle();
			// The cast throws InvalidCastException if the type found for the name does not derive
			// from Game.Core.Context.
			var contextBase = (Game.Core.Context)Container.Resolve(obsoleteType);
			contextBase.ContextName = _obsoleteContextName;
			Game.Core.App.Instance.StartContext(_obsoleteContextName, contextBase);
		}

		/// <summary>
		/// Each call pairs a view type with the mediator type that serves it. A mediator may serve
		/// several views: the cards and wheel-of-fortune lottery views both use
		/// LotteryGachaMediator, while the monopoly view has its own.
		/// </summary>
		private void BindViews()
		{
			_mediatorBinder.Bind<CardsLotteryView, LotteryGachaMediator>();
			_mediatorBinder.Bind<WheelOfFortuneLotteryView, LotteryGachaMediator>();
			_mediatorBinder.Bind<MonopolyLotteryView, MonopolyGachaMediator>();
			_mediatorBinder.Bind<MVCS.View.Gacha.List.LotteryListView, MVCS.View.Gacha.List.LotteryListMediator>();
			_mediatorBinder.Bind<MVCS.View.Gacha.Popup.Reset.ResetGachaPopup, MVCS.View.Gacha.Popup.Reset.ResetGachaPopupMediator>();
			_mediatorBinder.Bind<LotteryBannerView, LotteryBannerMediator>();
			_mediatorBinder.Bind<MVCS.View.Gacha.LotteryStartPopup.LotteryStartPopup, MVCS.View.Gacha.LotteryStartPopup.LotteryStartPopupMediator>();
			_mediatorBinder.Bind<MVCS.View.PostCombat.PostCombatView, MVCS.View.PostCombat.PostCombatMediator>();
			
			// Chest, upgrade, country, clan, scratch-card, currency, EULA, quest and buff-shop
			// popups and screens follow the same view-to-mediator pattern.
			_mediatorBinder.Bind<RegularChestView, RegularChestMediator>();
			_mediatorBinder.Bind<BattleChestView, BattleChestMediator>();
			_mediatorBinder.Bind<ChestsInfoPanelView, ChestsInfoPanelMediator>();
			_mediatorBinder.Bind<BattleChestsInfoPanelView, BattleChestsInfoPanelMediator>();
			_mediatorBinder.Bind<ChestRewardDetailsPopup, ChestRewardDetailsMediator>();
			_mediatorBinder.Bind<UpgradePopup, UpgradePopupMediator>();
			_mediatorBinder.Bind<SelectCountryPopup, SelectCountryPopupMediator>();
			_mediatorBinder.Bind<ClanSettingsPopup, ClanSettingsPopupMediator>();
			_mediatorBinder.Bind<CreateClanPopup, CreateClanPopupMediator>();
			_mediatorBinder.Bind<ScratchCardsPopup, ScratchCardsPopupMediator>();
			_mediatorBinder.Bind<ChestRewardEffectPopup, ChestRewardEffectMediator>();
			_mediatorBinder.Bind<BuyGenericCurrencyPopup, BuyGenericCurrencyPopupMediator>();
			_mediatorBinder.Bind<EulaContentsPopup, EulaContentsPopupMediator>();
			_mediatorBinder.Bind<QuestsScreenView, QuestsScreenMediator>();
			_mediatorBinder.Bind<BuffShopView, BuffShopMediator>();
			_mediatorBinder.Bind<BuffShopDetailsPopupView, BuffShopDetailsPopupMediator>();
			_mediatorBinder.Bind<BuffInfoPopupView, BuffInfoPopupMediator>();
			_mediatorBinder.Bind<BuffConflictPopupView, BuffConflictPopupMediator>();
		}

		/// <summary>
		/// Dispatching a signal here runs its command. The signal's payload types match the
		/// command's [Inject] fields. For example, BuyCurrencySignal's CurrencyType and string
		/// correspond to BuyCurrencyCommand's _currency and _overrideAnalitycsKey.
		/// </summary>
		private void BindCommands () {
			_commandBinder.Bind<BuyCurrencySignal, BuyCurrencyCommand>();
			_commandBinder.Bind<ShowLotteryListSignal, ShowLotteryListCommand>();
			_commandBinder.Bind<ShowLotteryGachaSignal, ShowLotteryGachaCommand>();
			_commandBinder.Bind<UpdateEquipmentSignal, UpdateEquipmentCommand>();
			_commandBinder.Bind<OpenHappeningViewSignal, OpenHappeningViewCommand>();
			_commandBinder.Bind<UpdateLastViewedLotterySignal, UpdateLastViewedLotteryCommand>();
			_commandBinder.Bind<CollectShardedEntitySignal, CollectShardedEntityCommand>();
		}

		/// <summary>
		/// Each factory is created once and shared by everything in this container that asks for
		/// it.
		/// </summary>
		private void BindFactories () {
			Container.Bind<HappeningFactory>().AsSingle();
			Container.Bind<GachaViewModelFactory>().AsSingle();
		}

		/// <summary>
		/// Signals bound AsSingle are one shared object, so a listener that resolves a signal hears
		/// every dispatch made through that same instance.
		/// </summary>
		private void BindSignals () {
			Container.Bind<PlayerService.Inited>().AsSingle();
			Container.Bind<PlayerService.LevelUp>().AsSingle();

			Container.Bind<global::MVCS.Services.HangarClientService.ConnectionLost>().AsSingle();
			Container.Bind<global::MVCS.Services.HangarClientService.ConnectionEstablished>().AsSingle();
			Container.Bind<global::MVCS.Services.HangarClientService.ClienStateChanged>().AsSingle();
			Container.Bind<WinnersLogUpdated>().AsSingle();
			Container.Bind<RequireFetchHappenings>().AsSingle();
			Container.Bind<RequireFetchFestivalInfos>().AsSingle();
			Container.Bind<GachaResetSignal>().AsSingle();
			Container.Bind<ChestStatusChanged>().AsSingle();
			Container.Bind<OnBuyResourceBySubPanel>().AsSingle();
			Container.Bind<ClosedByHardwareButtonSignal>().AsSingle();

			Container.Bind<MVCS.Services.ScratchCards.ShowScratchCardsPopupSignal>().AsSingle();
		}

		/// <summary>
		/// Services marked NonLazy (happenings, winners log, hangar client, compensation) are built
		/// as soon as the container is set up. The rest are built on first request.
		/// </summary>
		private void BindServices() {
			Container.BindInterfacesAndSelfTo<PlayerService>().AsSingle();
			Container.BindInterfacesAndSelfTo<HappeningService>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<WinnersLogService>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<MVCS.Services.HangarClientService>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<CompensationService>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<SquadService>().AsSingle();
			Container.BindInterfacesAndSelfTo<DuelService>().AsSingle();
			Container.BindInterfacesAndSelfTo<MVCS.Services.Premium.PlayerPremiumService>().AsSingle();
			Container.BindInterfacesAndSelfTo<ClanService>().AsSingle();
			Container.BindInterfacesAndSelfTo<BattleMechs.Client.ChestResource>().AsSingle();
			Container.BindInterfacesAndSelfTo<BattleMechs.Client.GachaResource>().AsSingle();
			Container.BindInterfacesAndSelfTo<MVCS.Services.Chests.ChestService>().AsSingle();
			Container.BindInterfacesAndSelfTo<MVCS.Services.Chests.BattleChestService>().AsSingle();
			Container.BindInterfacesAndSelfTo<MVCS.Services.ScratchCards.ScratchCardsService>().AsSingle();
			// Interface-only bindings like this one can be resolved only through the interface,
			// not the concrete class.
			Container.Bind<MVCS.Services.Happenings.IHappeningPopupNotificationService>()
				.To<MVCS.Services.Happenings.HappeningPopupNotificationService>().AsSingle();

			Container.Bind<MVCS.Services.IScreenManager>().To<MVCS.Services.ScreenManager>().AsSingle();
			Container.Bind<MVCS.Services.Player.IWalletService>().To<MVCS.Services.Player.WalletService>().AsSingle();
			Container.Bind<MVCS.Services.Player.IUpgradeService>().To<MVCS.Services.Player.UpgradeService>().AsSingle();
			Container.Bind<MVCS.Services.IMailMessengerService>().To<MVCS.Services.MailMessengerService>().AsSingle();
			// Both definitions are created eagerly here and registered as ready-made instances
			// rather than being built by the container.
			Container.BindInterfacesAndSelfTo<Definitions.BankDefinition>().FromInstance(Definitions.BankDefinition.Create());
			Container.BindInterfacesAndSelfTo<Definitions.CurrencyIconRangesDefinition>().FromInstance(Definitions.CurrencyIconRangesDefinition.Create());
		
			Container.BindInterfacesAndSelfTo<BattleMechs.Client.BuffShopResource>().AsSingle();
			Container.BindInterfacesAndSelfTo<Game.Core.BuffShopService>().AsSingle();
		}

		/// <summary>
		/// AsTransient makes every resolve of QuestsViewModel return a new instance, unlike the
		/// single-instance bindings above.
		/// </summary>
		public void BindModels()
		{
			Container.Bind<QuestsViewModel>().AsTransient();
		}
	}

}
