using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The popups and windows as the booted menu opens them from the host's content: each opens, and
	// its buttons, clicked as a player clicks them, run what they are linked to.
	[Collection("Engine")]
	public partial class PopupJobTests
	{
		private const string Shard = "walker_shard";

		private static DiContainer BootMenu()
		{
			DiContainer container = AppJobs.BootMenu(() =>
			{
				// A small screen: a dialog over the menu takes a picture of the screen behind it,
				// which the engine stand-in turns over row by row.
				Screen.SetResolution(480, 270, true);
				// The player's garage as shipped, with a mech.
				GarageMessage garage = ShopJobTests.ShippedGarage();
				garage.fullPlayer.mechs = new Collection<MechMessage> { ShopJobTests.Mech("m1", 1) };
				garage.fullPlayer.nextNDayBonusTime = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds();
				// A name is 3 to 16 long, and the player has a free rename.
				garage.customParamsMessage.minNameLength = 3;
				garage.customParamsMessage.maxNameLength = 16;
				garage.fullPlayer.freeRenames = 1;
				// The walker is also made of 40 shards, of which the player holds 90.
				garage.customParamsMessage.ShardsFeatureEnabled = true;
				garage.customParamsMessage.ShardsInfoMessage.List = new Collection<ShardInfoMessage> { new ShardInfoMessage { Id = Shard, IconKey = Shard, LocaleKey = Shard, SellPriceSoft = 10, SkuList = new Collection<string>() } };
				garage.types.mechTypes = new Collection<MechFullTypeMessage> { new MechFullTypeMessage { id = "walker", level = 1, rank = 1, fmPrice = new Collection<IdWithLong>(), shardPrice = new Collection<IdWithLong> { new IdWithLong { id = Shard, value = 40 } } } };
				// The walker can be promoted to a second rank, whose stats the server's balance gives.
				garage.types.mechTypes.Add(new MechFullTypeMessage { id = "walker", level = 1, rank = 2, fmPrice = new Collection<IdWithLong>(), shardPrice = new Collection<IdWithLong>() });
				garage.customParamsMessage.ServerBalanceDataEnabled = true;
				Reply("balance/actual/null", new BattleMechs.Client.Message.balance.BalanceMessage { Signature = "v1", Data = new BattleMechs.Client.Message.balance.BalanceDataMessage
				{
					Mechs = new Collection<BattleMechs.Client.Message.balance.MechBalance> { new BattleMechs.Client.Message.balance.MechBalance { TypeId = "walker", Level = 1, Rank = 1, HealthPoints = 100 }, new BattleMechs.Client.Message.balance.MechBalance { TypeId = "walker", Level = 1, Rank = 2, HealthPoints = 150 } },
					Equips = new Collection<BattleMechs.Client.Message.balance.EquipBalance> { new BattleMechs.Client.Message.balance.EquipBalance { TypeId = "gun", Level = 1, Rank = 1 } },
				} });
				garage.fullPlayer.Shards = new Collection<IdWithLong> { new IdWithLong { id = Shard, value = 90 } };
				// Items can be sold; two more walkers wait outside the hangar, one to sell and one to promote.
				garage.customParamsMessage.itemsSaleEnabled = true;
				garage.fullPlayer.mechs.Add(Outside("m2"));
				garage.fullPlayer.mechs.Add(Outside("m3"));
				// Three modes are open: beacon rush, the new king of the hill and, for a day, a skirmish of
				// team deathmatch; the permanent festival runs.
				long day = garage.timeMessage.millis + 24 * 60 * 60 * 1000;
				garage.customParamsMessage.modes = new ModesMessage { modeParamsList = new Collection<ModeParams>
				{
					new ModeParams { modeName = "BeaconRush", modeType = "Default", modeEnabled = true },
					new ModeParams { modeName = "KingOfHill", modeType = "Default", modeEnabled = true, NewMode = true, modeFinish = day },
					new ModeParams { modeName = "TeamDeathmatch", modeType = "Skirmish", modeEnabled = true, modeFinish = day },
				} };
				garage.customParamsMessage.GarageBadgesSettings.GarageBadgeMessages.Add(new BattleMechs.Client.Message.Gacha.GarageBadgeMessage
				{
					Id = "permanent", GachaPresetType = "PERMANENT_GACHA", EntryPoint = global::Host.GameHost.FestivalEntryPoint,
					DateRangeWithId = new DateRangeWithId { id = "permanent", fromTime = 0, toTime = long.MaxValue / 2 },
				});
				Reply("gacha/container/list/PERMANENT_GACHA", ShopJobTests.FestivalChests());
				garage.products.productsLite = new Collection<ProductLiteMessage>
				{
					new ProductLiteMessage { sku = "premium_week", productType = "PREMIUM", amount = 1, price = 4.99 },
					new ProductLiteMessage { sku = "premium_month", productType = "PREMIUM", amount = 2, price = 9.99 },
					new ProductLiteMessage { sku = "starter_pack", productType = "GOLD", amount = 2500, price = 1.99 },
				};
				// The snowflake packs a clanmate is given from the festival's bank.
				foreach (string size in new[] { "small", "medium", "large" })
					garage.products.productsLite.Add(new ProductLiteMessage { sku = "flakes_for_clanmate_" + size + "_amount.com.solvovel.wwr", productType = "CLANMATE_SNOWFLAKE", amount = 100, price = 0.99 });
				Reply("garagewithtypes2", garage);
			});
			Assert.True(RunUntil(MenuShown), Log);
			Game.Mail.MailMessenger.Subscribe(_shown);
			return container;
		}

		// A walker outside the hangar, whose promotion costs nothing.
		private static MechMessage Outside(string id)
		{
			MechMessage mech = ShopJobTests.Mech(id, 1);
			mech.hangarSlot = mech.presetIndex = -1;
			mech.hardFastUpgradeCost = 0;
			return mech;
		}

		/// <summary>
		/// Clicks the control at the path under the root, as a touch does: the path dotted through
		/// fields, a name no field has being the child named so (as the content names a button after
		/// its handler); "" the root's own object.
		/// </summary>
		public static void Click(Component root, string path)
		{
			object at = root;
			foreach (string name in path.Split('.').Where(name => name.Length > 0))
			{
				System.Reflection.FieldInfo field = null;
				for (Type type = at.GetType(); field == null && type != null; type = type.BaseType)
					field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				at = field != null ? field.GetValue(at) : ((Component)at).transform.Find(name);
				Assert.True(at != null, root.name + " has no " + path);
			}
			Assert.True(EventSystem.Click(at as GameObject ?? ((Component)at).gameObject), root.name + ": " + path + " took no click\n" + Log);
		}

		// The menu shows its screen, over which dialogs show.
		private static bool MenuShown()
		{
			return MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent && MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null
				&& !MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition;
		}

		// Hears which windows their dialogs have shown.
		private sealed class Shown : Game.Mail.IMailSubscriber<Game.Mail.DialogStateUpdatedMessage>
		{
			public readonly HashSet<Window> Windows = new HashSet<Window>();

			public void MailReceived(Game.Mail.DialogStateUpdatedMessage message)
			{
				if (message.State == Game.Mail.DialogStateUpdatedMessage.DialogState.SHOWN)
					Windows.Add(message.UpdatedDialog.ParentWindow);
			}
		}

		private static readonly Shown _shown = new Shown();

		// The window made last.
		private static Window _made;

		// The window the call opens (the one it returns, else the newest one made, also later), once its
		// dialog shows it.
		public static Window Opened(string name, Func<object> create)
		{
			// Over the menu's screen (a popup before may have reloaded the menu).
			Assert.True(RunUntil(MenuShown), Log);
			Game.Mail.MailMessenger.Subscribe(_shown);
			var before = new HashSet<Window>(UnityEngine.Object.FindObjectsOfType<Window>(true));
			Window window = _made = create() as Window;
			Assert.True(RunUntil(() => (window = _made = window ?? UnityEngine.Object.FindObjectsOfType<Window>(true).LastOrDefault(w => !before.Contains(w) && w.transform.root.name != "Prefabs")) != null
				&& _shown.Windows.Contains(window)), name + " did not open (or closed as it opened)\n" + Log);
			return window;
		}

		private static InboxMessage Inbox(string type, params string[] parameters)
		{
			var message = new InboxMessage { id = "inbox-" + type, type = type, parameters = new Collection<StringToString>(), equipments = new Collection<IdWithType>(), mechs = new Collection<MechRewardMessage>() };
			for (int i = 0; i < parameters.Length; i += 2)
				message.parameters.Add(new StringToString { key = parameters[i], value = parameters[i + 1] });
			return message;
		}

		// Every popup and window the code creates, by its Create call; but those that need the player's
		// squad, duel or clan (without them they close at once, as they mean to), the Facebook friends
		// list and gift (the Facebook stand-in is never signed in; the gift renders the friend's mech), the
		// level up (it shows the unlocks of a level up), the loading splash (no dialog), and the views whose
		// data the code that opens them binds first (the buff, lottery and currency views; their jobs open them).
		private static List<(string Name, Func<object> Create, bool OkCloses)> Popups()
		{
			var list = new List<(string Name, Func<object> Create, bool OkCloses)>();
			void Add(string name, Func<object> create, bool okCloses = true) => list.Add((name, create, okCloses));
			var promo = new PromoController.Promo(new ProposalMessage { id = "p1", ppId = "p1", type = PromoController.SP_MECH_TYPE, sku = "premium_week", reward = new ProposalRewardMessage() });
			IUpgradableItem mech = Player.garage.GetMechInfoById(Player.Mechs[0].id);
			Add("AboutPopup", () => AboutPopup.Create());
			Add("AccountDetailsBuyPopup", () => { AccountDetailsBuyPopup.Create(null, null); return null; });
			// Those whose OK does their own work instead of closing (the forced update's opens the store
			// and keeps it open; the others rename, create a clan or buy) close by their close button.
			Add("AppStoreUpdatePopup", () => AppStoreUpdatePopup.Create(), false);
			Add("ChangeNicknamePopup", () => ChangeNicknamePopup.Create(), false);
			Add("ChooseGameModePopup", () => ChooseGameModePopup.Create((type, modes) => { }));
			Add("ClanErrorPopup", () => ClanErrorPopup.Create("refused"));
			Add("ClanExpansionInfoPopup", () => ClanExpansionInfoPopup.Create(new List<BattleMechs.Client.Api.V1.Festival.ClanLevelProgressionStep>(), 0, 30));
			Add("ClanGiftPopup", () => ClanGiftPopup.Create("gift", null));
			Add("ClanNotificationPopup", () => ClanNotificationPopup.Create(ClanNotificationPopup.ClanStateChangeEvents.ClanNameChanged));
			Add("ConfirmationPopupWithPlayerInfo", () => ConfirmationPopupWithPlayerInfo.Create("text", "caption", new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = new BattleMechs.Client.Api.V1.Players.Player { Id = "p2", Name = "Rival" } }, null, "", null, ""));
			Add("ConversionPopup", () => ConversionPopup.Create(100, null, null));
			Add("CreateClanPopup", () => CreateClanPopup.Create(), false);
			Add("DuelErrorPopup", () => DuelErrorPopup.CreateCommon());
			Add("DuelInviteByIdPopup", () => DuelInviteByIdPopup.Create(id => { }));
			Add("ErrorPopup", () => ErrorPopup.Create("error"));
			Add("FacebookConflictPopup", () => FacebookConflictPopup.Create(new Friend()));
			Add("FacebookNeedToLoginPopup", () => FacebookNeedToLoginPopup.Create());
			Add("FacebookPlatformPopup", () => FacebookPlatformPopup.Create());
			Add("FastSkipUpgradePopup", () => FastSkipUpgradePopup.Create(mech, mech));
			Add("UpgradePopup", () => { MVCS.View.Upgrade.UpgradePopup.Create(mech, "menu", false); return null; });
			Add("FeedbackPopup", () => FeedbackPopup.Create(false, "menu"));
			Add("FeedbackTestPopup", () => FeedbackTestPopup.Create("https://feedback.example"));
			Add("FestivalCompensationPopup", () => FestivalCompensationPopup.Create(new Collection<RewardItemMessage>(), 0, "n1"));
			Add("FestivalHistoryPopup", () => FestivalHistoryPopup.CreateHistory(new Collection<RewardItemMessage>()));
			Add("FestivalOpenAllPopup", () => FestivalHistoryPopup.CreateOpenAll(new Collection<RewardItemMessage>(), null));
			Add("FestivalSuperGamePopup", () => FestivalSuperGamePopup.Create());
			Add("FinalBattleChestPopup", () => FinalBattleChestPopup.Create(new Collection<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo>(), null));
			Add("FreePremiumPopup", () => FreePremiumPopup.Create(3));
			Add("GameCenterPopup", () => GameCenterPopup.Create(null, null, "player"));
			Add("IAPPurchasedPopup", () => IAPPurchasedPopup.Create("bought"));
			Add("LeagueListPopup", () => LeagueListPopup.Create(new List<BattleMechs.Client.Api.V1.Leagues.DivisionInfo>(), new BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry()));
			Add("LeagueRewardPopup", () => LeagueRewardPopup.Create(new BattleMechs.Client.Message.Battle.LeagueResultMessage { Transition = new BattleMechs.Client.Message.battle.League.TransitionMessage { From = new BattleMechs.Client.Message.battle.League.TransitionEntryMessage(), To = new BattleMechs.Client.Message.battle.League.TransitionEntryMessage() } }));
			Add("MechStarterPopup", () => MechStarterPopup.Create(promo));
			Add("MinRatingChangedPopup", () => { MinRatingChangedPopup.Create("100"); return null; });
			Add("OpenSettingsPopup", () => OpenSettingsPopup.Create());
			Add("PremiumPopup", () => PremiumPopup.Create("menu"), false);
			Add("PresetsChoosePopup", () => PresetsChoosePopup.Create());
			Add("PushConfirmationPopup", () => PushConfirmationPopup.Create(new Game.Mail.InternalMailMessage(Inbox("INTERNAL"))));
			Add("QuestRewardPopup", () => QuestRewardPopup.Create(new QuestInfo { id = "q1", reward = new QuestRewardMessage { Rewards = new Collection<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo>() } }));
			Add("RateUsPopup", () => RateUsPopup.Create(false, "menu", new Game.Mail.RateAppMailMessage(Inbox("RATE_APP"))));
			Add("ReferralBonusPopup", () => ReferralBonusPopup.Create(new List<Game.Mail.InviterRewardMailMessage>()));
			Add("RetargetingBonusPopup", () => RetargetingBonusPopup.Create(new Game.Inbox.RetargetingBonusNotification()));
			Add("ScreenPreferencesPopup", () => ScreenPreferencesPopup.Create());
			Add("SelectModePopup", () => SelectModePopup.Create());
			Add("ShardsInfoPopup", () => ShardsInfoPopup.Create());
			Add("ShardsRobotPurchasedPopup", () => ShardsRobotPurchasedPopup.Create("walker"));
			Add("SquadNotificationPopup", () => SquadNotificationPopup.Create(default(SquadNotificationPopup.SquadStateEvent)));
			Add("SupportTopicSelectorPopup", () => SupportTopicSelectorPopup.Create(topic => { }));
			Add("UniversalPopup", () => UniversalPopup.CreateSimple("text"));
			Add("VideoBonusPopup", () => VideoBonusPopup.Create(10, 10, 10, ad => { }));
			Add("WelcomeBonusCustom", () => WelcomeBonusCustom.Create(new Game.Mail.WelcomeBonusMailMessage(Inbox("WELCOME_BONUS"))));
			Add("YouTubeWelcomeBonusPopup", () => YouTubeWelcomeBonusPopup.Create(new Game.Mail.WelcomeBonusMailMessage(Inbox("WELCOME_BONUS"))));
			Add("WinBonusPopup", () => WinBonusPopup.Create(2));
			Add("BuffShopDetailsPopupView", () => { MVCS.View.Buffs.BuffShopDetailsPopupView.Create(); return null; });
			Add("ChestRewardDetailsPopup", () => MVCS.View.Chest.ChestRewardDetailsPopup.CreateChestDetails("REGULAR", 1, new Collection<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo>()));
			Add("ScratchCardsPopup", () => MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup.Create());
			Add("SaleConfirmationPopup", () => SaleConfirmationPopup.Create(UpgradeType.mech, mech.Id));
			Add("SalePopup", () => SalePopup.Create(UpgradeType.mech, mech.Id));
			Add("SetMinRatingPopup", () => SetMinRatingPopup.Create(new BattleMechs.Client.Api.V1.Clans.ChangeClanPropertiesCommand(), 0));
			Add("SelectCountryPopup", () => UI_2._0.Specials.Clan.SelectCountryPopup.Create());
			Add("EulaContentsPopup", () => { View.Eula.EulaContentsPopup.Create(AppJobs.Host.Server.ApiUrl + "/eula"); return null; });
			Add("EulaNotificationPopup", () => { View.Eula.EulaNotificationPopup.Create(ResponseError.EULA_ACCEPT_REQUIRED); return null; });
			Add("DronPopup", () => DronPopup.Create(new DronController.Dron(new DronInfoMessage())));
			Add("DronSalePopup", () => DronSalePopup.Create(promo));
			Add("DronStarterPopup", () => DronStarterPopup.Create(promo));
			Add("OffersPopup", () => Game.Offers.UI.OffersPopup.Create(Game.Offers.UI.OffersPopupPresenter.NewOffersPopupPath, new Game.Offers.Popup(new BattleMechs.Client.Message.Popup.PopupMessage { id = "popup-1" }, new List<Game.Offers.IOffer>())));
			Add("ClanBasePopup", () => ClanBasePopup.Create(new ClanProfileWrapper(new BattleMechs.Client.Api.V1.Clans.Clan { Id = 7, Name = "Iron Wolves", Owner = new BattleMechs.Client.Api.V1.Players.Player { Name = "Chief" }, ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() }), "search"));
			Add("ClanPlayerBasePopup", () => ClanPlayerBasePopup.Create(new ClanPlayerProfileWrapper(new BattleMechs.Client.Api.V1.Players.Player { Id = "p2", ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() }), "search"));
			Add("FestivalMoneyGiftPopup", () => FestivalMoneyGiftPopup.Create(new Game.Mail.ClanGiftMailMessage(Inbox("CLAN_GIFT")), null));
			Add("FestivalStartPopup", () => FestivalPopupFactory.Create(new Game.Inbox.FestivalPopupStartNotification(FestivalPopupMode.Start)));
			Add("FestivalAnnouncePopup", () => FestivalPopupFactory.Create(new Game.Inbox.FestivalPopupAnnouncementNotification(FestivalPopupMode.Announcement)));
			Add("FestivalAboutToFinishPopup", () => FestivalPopupFactory.Create(new Game.Inbox.FestivalPopupNotification(FestivalPopupMode.AboutToFinish)));
			Add("FestivalFinishPopup", () => FestivalPopupFactory.Create(new Game.Inbox.FestivalPopupFinishNotification(FestivalPopupMode.Finish)));
			Add("PromotionPopup", () => PromotionPopup.CreatePromotionPopup(mech, "menu"));
			Add("PromotionStatsListPopup", () => { PromotionStatsListPopup.CreatePromotionPopup(mech, "menu"); return null; });
			Add("LeagueInfoPopup", () => LeagueInfoPopup.CreateLeagueDetails(new BattleMechs.Client.Api.V1.Leagues.DivisionInfo { League = "INTERN", Number = 1 }));
			Add("GenericCurrencyPurchasedPopup", () => UI_2._0.Popups.GenericCurrencyPurchasedPopup.Create(MoneyController.ProductBySku("premium_week"), Price.CurrencyType.Generic("LUCKY_TOKEN")));
			Add("ShardsBankPopup", () => ShardsBankPopup.Create(Shard));
			Add("ShardsSellPopup", () => ShardsSellPopup.Create(Shard));
			Add("ClanQuestsStatusPopup", () => { MVCS.View.Quests.Clan.ClanQuestsStatusPopup.Create(new MVCS.View.Quests.Clan.ClanQuestsStatusData { LeagueQuests = new List<MVCS.View.Quests.Clan.QuestLeagueData>() }); return null; });
			Add("ChestRewardEffectPopup", () => { MVCS.View.Chest.ChestRewardEffectPopup.Show(new BattleMechs.Client.Message.Chest.BattleChestRewardMessage()); return null; });
			// Last: closing it reloads the player.
			Add("AccountSuspendedPopup", () => { AccountSuspendedPopup.Create(new PlayerRequestFailInfo(PlayerRequestFailReason.Unknown)); return null; }, false);
			return list;
		}

		[AppJob]
		public void EveryPopupOpensAndItsOkAndCloseButtonsRunTheirCallbacksAndCloseIt()
		{
			BootMenu();
			var failed = new List<string>();
			foreach (var popup in Popups())
				foreach (string button in popup.OkCloses ? new[] { "OnOKButtonClick", "OnHideButtonClick" } : new[] { "OnHideButtonClick" })
				{
					int logged = AppJobs.Host.Log.Count;
					try
					{
						Window window = Opened(popup.Name, popup.Create);
						string ran = null;
						window.Bind(() => ran = "OnOKButtonClick", null, () => ran = "OnHideButtonClick");
						Click(window, button);
						Assert.True(ran == button && RunUntil(() => window == null), popup.Name + ": " + button + " ran " + ran + ", closed " + (window == null));
						string thrown = AppJobs.Host.Log.Skip(logged).FirstOrDefault(l => l.StartsWith("Exception"));
						Assert.True(thrown == null, popup.Name + " threw " + thrown);
					}
					catch (Exception e)
					{
						// The next popup opens over the menu alone.
						if (_made != null)
							UnityEngine.Object.Destroy(_made.gameObject);
						failed.Add(e.Message.Split('\n')[0]);
					}
				}
			Assert.True(failed.Count == 0, string.Join("\n", failed) + "\n" + Log);
		}
	}

	partial class PopupJobTests
	{
		// The server offers the starter pack (a mech content offer) as the promo controller syncs:
		// its popup shows the offer's gold, premium days and product price.
		[AppJob]
		public void TheStarterPackOfferShowsItsPopupWithItsPromo()
		{
			BootMenu();
			Reply("proposal/active", new AllProposalsMessage { proposals = new Collection<ProposalMessage>
			{
				new ProposalMessage { id = "starter", ppId = "starter", type = PromoController.SP_MECH_TYPE, sku = "starter_pack", reward = new ProposalRewardMessage { hard = 2500, premium = 7L * 24 * 60 * 60 * 1000 } },
			} });

			var popup = (MechStarterPopup)Opened("starter pack", () => { MenuContext.PromoController.Sync(); return null; });

			Assert.Equal("7", Label(popup, "_premiumLabel"));
			Assert.Equal(MoneyController.ProductBySku("starter_pack").LocalizedPrice, Label(popup, "_priceLabel"));
			Assert.Contains("2", Label(popup, "_goldLabel"));
			Click(popup, "OnHideButtonClick");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// A permanent festival's compensation reaches the inbox: its notice shows, and its OK shows what
		// the festival's history entry gave for the currency left.
		[AppJob]
		public void AFestivalCompensationRecordShowsItsNoticeWhoseOkShowsTheCompensation()
		{
			BootMenu();
			Reply("gacha/history/hist-7", new AllRewardMessage { items = new Collection<RewardItemMessage> { new RewardItemMessage { deltaHard = 40 }, new RewardItemMessage { deltaSoft = 2500 } } });
			string record = "{\"PopupType\":\"FestivalCompensation\",\"happeningId\":\"fest-1\",\"happeningType\":\"PERMANENT_GACHA\",\"FestivalCompensation\":\"hist-7\",\"CurrencyValue\":\"300\",\"ShowAt\":\"0\",\"HideAt\":\"4102444800000\"}";
			ReplyHangar("inbox-v1/GetInbox", new List<BattleMechs.Client.Api.V1.Communication.ChannelMessageEnvelop>
			{
				new BattleMechs.Client.Api.V1.Communication.ChannelMessageEnvelop { Id = "fest-comp", Type = BattleMechs.Client.Api.V1.NotificationType.Festival, CreatedAt = DateTime.UtcNow, Data = System.Text.Encoding.UTF8.GetBytes(record) },
			});

			var notice = (FestivalBeforeCompensationPopup)Opened("compensation notice", () => { MenuContext.InboxService.Fetch(); return null; });
			Assert.StartsWith("PermanentBeforeCompensationPopup", notice.name);
			Click(notice, "OnOKButtonClick");

			var compensation = (FestivalCompensationPopup)Opened("compensation", () => null);
			Assert.True(notice == null);
			Assert.Equal(2, compensation.GetComponentsInChildren<FestivalHistoryElement>().Length);
			Assert.Equal(UIUtils.GetFormattedStringForMoney(300), Label(compensation, "_currencyValue"));
			Click(compensation, "OnHideButtonClick");
			Assert.True(RunUntil(() => compensation == null), Log);
		}

		// A name typed in the rename popup is checked by the server as its field's editing ends; a valid
		// one enables the rename button and shows its check mark, which goes while the name is typed again
		// (the close waits meanwhile), and the rename button renames the player. An empty one shows its
		// error. The close closes the popup.
		[AppJob]
		public void TheRenamePopupChecksTheNameTypedItsButtonRenamesThePlayerAndItsCloseClosesIt()
		{
			BootMenu();
			Reply("player/checkname", new RenameResponse { errors = new Collection<RenameError>() });
			Reply("player/renameuniq", new RenameResponse { errors = new Collection<RenameError>() });
			var popup = (ChangeNicknamePopup)Opened("rename", () => ChangeNicknamePopup.Create());
			var field = popup.GetComponentInChildren<UnityEngine.UI.InputField>();
			ButtonForPopup rename = popup.buttons.ButtonList[1];
			Action<string> type = name =>
			{
				Assert.True(EventSystem.Click(field.gameObject));
				field.text = name;
				field.DeactivateInputField();
			};
			Func<bool> checkedOk = () => popup.transform.Find("_nameOkIcon").gameObject.activeSelf;

			type("");
			Assert.True(popup.transform.Find("_errorText").gameObject.activeSelf);
			Assert.Equal(Game.Localization.Localization.GetText("hangar/error_name_forbidden"), Label(popup, "_errorText"));
			Assert.False(rename.button.interactable);

			type("Ace");
			Assert.True(RunUntil(() => rename.button.interactable && !Player.waitResponse && checkedOk()), Log);
			field.text = "Aces";
			Assert.False(checkedOk());
			Click(popup, "OnCloseButtonClick");
			type("Aces");
			Assert.True(RunUntil(() => popup != null && checkedOk() && !Player.waitResponse), Log);
			Assert.True(EventSystem.Click(rename.button.gameObject));
			Assert.True(RunUntil(() => Player.name == "Aces" && popup == null), Log);

			popup = (ChangeNicknamePopup)Opened("rename again", () => ChangeNicknamePopup.Create());
			Click(popup, "OnCloseButtonClick");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		private static string Label(Component popup, string name)
		{
			return popup.transform.Find(name).GetComponent<UnityEngine.UI.Text>().text;
		}

		private static GenericRewardPopup RewardPopup(string type, string id, Action closed)
		{
			GenericRewardPopup popup = GenericRewardPopup.Create(MenuContext.CoreGameUI.UIRoot.DialogManager.transform)
				.Setup(new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = type, Id = id, Value = 100 }, closed);
			popup.Show();
			return popup;
		}

		// As a lottery hands out its prize: OK plays the hide animation, whose end closes the popup.
		[AppJob]
		public void TheRewardPopupClosesAfterItsOkAndRunsItsCloseAction()
		{
			BootMenu();
			bool closed = false;
			GenericRewardPopup popup = RewardPopup("CURRENCY", "SOFT", () => closed = true);

			Click(popup, "#confirmButton");

			Assert.True(popup != null && !closed);
			Assert.True(RunUntil(() => popup == null && closed), Log);
		}

		// The final battle chest's shards, of two kinds, show as one item: every shard won.
		[AppJob]
		public void TheFinalBattleChestShowsItsShardsAsOneItemOfAllTheShardsWon()
		{
			BootMenu();
			var rewards = new Collection<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo>
			{
				new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "SHARD", Id = Shard, Value = 5 },
				new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "SHARD", Id = "gun_shard", Value = 10 },
				new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "CURRENCY", Id = "SOFT", Value = 100 },
			};

			Window popup = Opened("final battle chest", () => FinalBattleChestPopup.Create(rewards, null));

			Assert.Equal("100", Label(popup, "#chestRewardDataGroup/#content/item-0/#value"));
			Assert.Equal("15", Label(popup, "#chestRewardDataGroup/#content/item-1/#value"));
			Assert.Null(popup.transform.Find("#chestRewardDataGroup/#content/item-2"));
			popup.Close();
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// A shard reward the player holds enough of collects its mech: the server sells the mech, its
		// popup shows, and closing it completes the collecting, which closes the reward popup.
		[AppJob]
		public void CollectingAShardedMechShowsItsPopupAndClosingItCompletesTheCollecting()
		{
			BootMenu();
			Reply("mech/buy", new MechBuyMessage { mechMessage = ShopJobTests.Mech("m9", 1) });
			Reply("equipment/all", new Collection<Equipment>());
			bool closed = false;
			GenericRewardPopup reward = RewardPopup("SHARD", Shard, () => closed = true);

			Click(reward, "#collectShardButton");

			ShardsRobotPurchasedPopup popup = null;
			Assert.True(RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<ShardsRobotPurchasedPopup>()) != null && _shown.Windows.Contains(popup)), Log);
			Assert.NotNull(Player.garage.GetMechById("m9"));
			Assert.False(closed);
			Click(popup, "OnOKButtonClick");
			Assert.True(RunUntil(() => popup == null && reward == null && closed), Log);
		}
	}

	// The popups' own controls, each clicked as a player taps it.
	partial class PopupJobTests
	{
		// The menu back at the garage.
		private static void Garage()
		{
			UIScreen.Show(ScreensManager.Screens.Garage);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(ScreensManager.Screens.Garage)), Log);
		}

		// The start button offers the game modes: each mode's button starts the matchmaking of its modes,
		// which the server joins (and the garage leaves); the choice's buffs block adds buffs in the shop.
		[AppJob]
		public void TheGameModeChoicesButtonsStartTheirMatchmakingAndItsBuffsBlockOpensTheBuffShop()
		{
			BootMenu();
			ReplyHangar("matchmaking/join", new JoinMatchmakingResponse { MillisTillEstimatedMatchingFinish = 1000 });
			ReplyHangar("matchmaking/leave", "");
			Reply("buff/shop", new BattleMechs.Client.Message.Buff.BuffsInfoMessage { BuffInfos = new Collection<BattleMechs.Client.Message.Buff.BuffInfo>(), PlayerBuffs = new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage() });
			Func<Window> choice = () => Opened("game modes", () => { Tests.Menu.PopupJobTests.Click(UnityEngine.Object.FindObjectOfType<StartMatchScreenPart>(), "startMatchButton._button"); return null; });
			foreach (var (button, type, modes) in new[]
			{
				("_randomModeButtonText", GameType.Practice, new[] { GameMode.EXTERMINATION, GameMode.KING_OF_THE_HILL }),
				("_newModeAvailable", GameType.Practice, new[] { GameMode.KING_OF_THE_HILL }),
				("_skirmishAvailable", GameType.Skirmish, new[] { GameMode.DEATHMATCH }),
			})
			{
				Garage();
				MatchMakingController matchmaking = MenuContext.MatchmakingController;
				Window popup = choice();
				// One view of the new mode shows, the available one.
				Assert.False(popup.transform.Find("_newModeNotAvailable").gameObject.activeSelf);
				Click(popup, button);
				Assert.True(RunUntil(() => popup == null && matchmaking.State == MatchmakerState.Joined), button + "\n" + Log);
				Assert.Equal(type, matchmaking.GameType);
				Assert.Equal(modes, matchmaking.GameModes);
				Garage();
				Assert.True(RunUntil(() => matchmaking.State == MatchmakerState.Idle), Log);
			}

			Window chooser = choice();
			Click(chooser.GetComponentInChildren<MVCS.View.Buffs.BattleBuffsView>(), "OnAddClick");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(ScreensManager.Screens.BuffShop)), Log);
			// Back at the garage the choice shows again, to be closed.
			Garage();
			Assert.True(RunUntil(() => chooser.gameObject.activeInHierarchy), Log);
			Click(chooser, "OnHideButtonClick");
			Assert.True(RunUntil(() => chooser == null), Log);
		}

		// The shards sell popup's plus and minus step the count to sell by ten, and its sell sends the
		// count: the server's answer is the player's wallet, and the count starts again.
		[AppJob]
		public void TheShardsSellPopupsPlusAndMinusSetTheCountThatItsSellSends()
		{
			BootMenu();
			Reply("shard/sell", new SellResponse { soft = 200, Shards = new Collection<IdWithLong> { new IdWithLong { id = Shard, value = 70 } } });
			var popup = (ShardsSellPopup)Opened("shards sell", () => ShardsSellPopup.Create(Shard));

			foreach (string button in new[] { "_plusButton", "_plusButton", "_minusButton", "_plusButton" })
				Click(popup, button);
			Assert.Equal("20", Label(popup, "_currentShardsText"));
			Assert.Equal("200", Label(popup, "_currentPriceText"));
			Click(popup, "_okButton");

			Assert.True(RunUntil(() => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(Shard)) == 70 && Label(popup, "_currentShardsText") == "0"), Log);
			Assert.Equal(200, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.SOFT));
			Assert.Equal("70", Label(popup, "_totalShardsCountText"));
			Click(popup, "OnHideButtonClick");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// A mech's sale popup asks to confirm its sell; the confirmation's close goes back to the sale
		// popup, and its sell sends the sale: the garage the server gives after it has no such mech.
		[AppJob]
		public void TheSalePopupsSellIsConfirmedAndSentAndTheConfirmationsCloseGoesBack()
		{
			BootMenu();
			Reply("mech/sell", new SellResponse { soft = 300 });
			Reply("mech/all", new MechMessageList { mechs = new Collection<MechMessage>(Player.ServerPlayerData.mechs.Where(m => m.id != "m2")) });
			Reply("equipment/all", new Collection<Equipment>());
			var sale = (SalePopup)Opened("sale", () => SalePopup.Create(UpgradeType.mech, "m2"));

			var confirmation = (SaleConfirmationPopup)Opened("sale confirmation", () => { Click(sale, "OnSellClick"); return null; });
			Assert.True(RunUntil(() => sale == null), Log);
			sale = (SalePopup)Opened("sale again", () => { Click(confirmation, "OnCloseClick"); return null; });
			Assert.True(RunUntil(() => confirmation == null), Log);
			confirmation = (SaleConfirmationPopup)Opened("sale confirmation", () => { Click(sale, "OnSellClick"); return null; });
			Click(confirmation, "okButton");

			Assert.True(RunUntil(() => confirmation == null && Player.garage.GetMechById("m2") == null), Log);
			Assert.Equal(300, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.SOFT));
		}

		// A rate-us with check boxes: its later asks for feedback instead, which shows its three options,
		// and its OK sends the answer with the option ticked.
		[AppJob]
		public void ARateUsWithCheckBoxesAsksForFeedbackWhoseTickedOptionIsSent()
		{
			BootMenu();
			Window rateUs = Opened("rate us", () => RateUsPopup.Create(true, "menu", null));
			Window feedback = Opened("feedback", () => { Click(rateUs, "OnLaterButtonClick"); return null; });
			Assert.True(RunUntil(() => rateUs == null) && feedback is FeedbackPopup, Log);
			var options = feedback.GetComponentsInChildren<FeedbackGridElement>();
			Assert.Equal(3, options.Length);

			Click(options[1], "");
			AppJobs.Host.Server.Received.TryRemove("rateApp", out _);
			Click(feedback, "OnOKButtonClick");

			byte[] sent = null;
			Assert.True(RunUntil(() => feedback == null && AppJobs.Host.Server.Received.TryGetValue("rateApp", out sent)), Log);
			var answer = (RateAppMessage)new System.Xml.Serialization.XmlSerializer(typeof(RateAppMessage)).Deserialize(new System.IO.MemoryStream(sent));
			Assert.Equal(BattleMechs.Client.RateAppResponses.NO_SEND, answer.id);
			Assert.Equal(new[] { "feedback/option_controls" }, answer.rates);
		}

		// The other popups' own buttons: the video bonus asks the ads for its ad, the referral bonus's OK
		// shows the referrals, a festival notice's open shows the festival, the clan gift's send shows the
		// bank that gifts its sender back, and the promotion's promote is sent, the server's mech promoted.
		[AppJob]
		public void EachPopupsOwnButtonDoesItsJob()
		{
			BootMenu();
			var placement = VideoAdInGame.PostcombatPopupIncreaseReward;
			UnityEngine.Advertisements.Advertisement.TestSetAdReady(placement.ToString(), UnityEngine.Advertisements.ShowResult.Finished);
			bool watched = false;
			Window bonus = Opened("video bonus", () => VideoBonusPopup.Create(100, 10, 50, ad => PlayerContext.AdsService.ShowAd(ad, () => watched = true, null)));
			Click(bonus, "OnButtonClick");
			Assert.True(RunUntil(() => bonus == null && watched), Log);
			Assert.False(UnityEngine.Advertisements.Advertisement.IsReady(placement.ToString()));

			Window referral = Opened("referral bonus", () => ReferralBonusPopup.Create(new List<Game.Mail.InviterRewardMailMessage>()));
			Click(referral, "OnOkClick");
			Assert.True(RunUntil(() => referral == null && Tests.Screens.ScreenJobTests.Showing(ScreensManager.Screens.Referrals)), Log);

			var announcement = new Game.Inbox.FestivalPopupAnnouncementNotification(FestivalPopupMode.Announcement) { TransitionType = MVCS.Services.Happenings.HappeningPreset.Type.Permanent };
			Window festival = Opened("festival notice", () => FestivalPopupFactory.Create(announcement));
			Click(festival, "OnOpenButtonClick");
			Assert.True(RunUntil(() => festival == null && Tests.Screens.ScreenJobTests.Showing(ScreensManager.Screens.PermanentGacha)), Log);

			Window gift = Opened("clan gift", () => FestivalMoneyGiftPopup.Create(new Game.Mail.ClanGiftMailMessage(Inbox("CLAN_GIFT", "SENDER_ID", "p7", "SENDER_NAME", "Mate")), null));
			Click(gift, "SendGift");
			Assert.True(RunUntil(() => gift == null && Tests.Screens.ScreenJobTests.Showing(ScreensManager.Screens.BankFestival)), Log);
			var clanmateBank = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.GetComponentInChildren<BankClanmateFestivalScreenPart>();
			Assert.Equal("Mate", Label(clanmateBank, "nickname"));
			// It lists the snowflake packs for the clanmate.
			Assert.True(RunUntil(() => clanmateBank.GetComponentsInChildren<BankInfoElement>().Count(row => row.Sku != null && row.Sku.StartsWith("flakes_for_clanmate_")) == 3), Log);

			MechMessage promoted = Outside("m3");
			promoted.rank = 2;
			Reply("mech/fastupgrade2", new UpgradeEndResponse { id = "m3" });
			Reply("mech/info/m3", promoted);
			Window promotion = Opened("promotion", () => PromotionPopup.CreatePromotionPopup(Player.garage.GetMechInfoById("m3"), "garage"));
			Click(promotion, "_okButton/_baseButton");
			Assert.True(RunUntil(() => promotion == null && Player.garage.GetMechInfoById("m3").Rank == 2), Log);
			Garage();
		}

		// The promotion's picture of its mech, drawn again as its dialog shows it again (as the dialogs
		// hide and show a popup over a new screen), still shows the mech.
		[AppJob]
		public void ThePromotionsPictureStillShowsWhenItsDialogShowsItAgain()
		{
			BootMenu();
			Window promotion = Opened("promotion", () => PromotionPopup.CreatePromotionPopup(Player.garage.GetMechInfoById(Player.Mechs[0].id), "menu"));
			var picture = promotion.GetComponentInChildren<EquipmentRenderer>(true).GetComponent<UnityEngine.UI.RawImage>();
			Assert.True(RunUntil(() => picture.texture != null), Log);
			promotion.DialogBehaviourInstance.Hide();
			promotion.DialogBehaviourInstance.Show();
			RunUntil(() => false, 3);
			Assert.True(picture.texture != null, Log);
			promotion.Close();
			Assert.True(RunUntil(() => promotion == null), Log);
		}
	}

	[Collection("Engine")]
	public class PopupJobProcessTests
	{
		[Fact]
		public void ThePopupJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(PopupJobTests));
		}
	}
}
