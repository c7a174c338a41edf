using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Game.Core;
using UnityEngine;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The shop-side menu jobs, run as the program joins them (see MenuJobTests): the booted app's
	// Menu scene container, the stand-in server answering with the replies written here, and the
	// popups the jobs open from the host's content.
	[Collection("Engine")]
	public class ShopJobTests
	{
		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				GarageReply();
				QuestReplies();
				UpgradeReplies();
			});
		}

		/// <summary>The player's garage as shipped.</summary>
		public static GarageMessage ShippedGarage()
		{
			using (var stream = File.OpenRead(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml")))
				return (GarageMessage)new XmlSerializer(typeof(GarageMessage)).Deserialize(stream);
		}

		// The player's garage as shipped, with what the shop jobs read.
		private static void GarageReply()
		{
			GarageMessage garage = ShippedGarage();
			garage.customParamsMessage.ScratchCardsConfigMessage = new ScratchCardsConfigMessage
			{
				ScratchCardsBannerEnabled = true,
				ScratchCardsLink = "https://cards.example/stores",
				ScratchCardsLinkDescription = "https://cards.example/about",
			};
			garage.fullPlayer.softMoney = 5000;
			garage.fullPlayer.hardMoney = 300;
			MechMessage dear = Mech("m3", 1);
			dear.softUpgradeCost = 100000;
			garage.fullPlayer.mechs = new Collection<MechMessage> { Mech("m1", 1), Mech("m2", 1), dear };
			garage.products.productsLite = new Collection<ProductLiteMessage>
			{
				new ProductLiteMessage { sku = "tokens_100", productType = "LUCKY_TOKEN", amount = 100, price = 0.99 },
				new ProductLiteMessage { sku = "premium_week", productType = "PREMIUM", amount = 1, price = 4.99 },
				new ProductLiteMessage { sku = "premium_month", productType = "PREMIUM", amount = 2, price = 9.99 },
				new ProductLiteMessage { sku = "influence_100", productType = "INFLUENCE", amount = 100 },
				new ProductLiteMessage { sku = "promo_walker", productType = "PROMO", amount = 1, price = 2.99 },
				new ProductLiteMessage { sku = Host.GameHost.FestivalProduct, productType = Host.GameHost.FestivalCurrency, amount = 100, price = 0.99 },
			};
			// The permanent festival, whose chests open for its currency; video ads on.
			garage.customParamsMessage.VideoAdEnabled = true;
			garage.customParamsMessage.GarageBadgesSettings.GarageBadgeMessages.Add(new GarageBadgeMessage
			{
				Id = "permanent", GachaPresetType = "PERMANENT_GACHA", DateRangeWithId = new DateRangeWithId { id = "permanent", fromTime = 0, toTime = long.MaxValue / 2 },
			});
			Reply("gacha/container/list/PERMANENT_GACHA", FestivalChests());
			// The birthday offer, whose promo rows the bank shows.
			var offer = new ProposalMessage { id = "birthday", ppId = "birthday", type = "WR_BIRTHDAY_OFFER", isPromo = true, playerEndShow = 86400000, showFirstPromo = true, showSecondPromo = true };
			garage.proposals = new Collection<ProposalMessage> { offer };
			Reply("proposal/active", new AllProposalsMessage { proposals = new Collection<ProposalMessage> { offer } });
			Reply("garagewithtypes2", garage);
			// A hundred influence for twenty gold.
			Reply("player/prices/influence", new PricesResponseMessage { prices = new Collection<IntPair> { new IntPair { key = 100, value = 20 } } });
			Reply("player/convert/influence/100", new VerifyPurchaseResponse { hardCount = 280, softCount = 5000, influenceCount = 100 });
		}

		// The permanent festival's chests: the three its screen shows, each priced in its currency.
		public static GachaClientSettings FestivalChests() => new GachaClientSettings
		{
			Gachas = new Collection<GachaContainerSettings>(new[] { "BRONZE", "SILVER", "GOLDEN" }.Select(chest => new GachaContainerSettings
				{ Id = chest, ChestType = chest, OpenPrice = new IdWithLong { id = Host.GameHost.FestivalCurrency, value = 10 }, Items = new List<RewardItemMessage>() })),
			PermaGachaBonusSettings = new PermaGachaBonusSettings(),
		};

		public static MechMessage Mech(string id, int level)
		{
			return new MechMessage { id = id, itemId = "walker", level = level, rank = 1, softUpgradeCost = 400, hardFastUpgradeCost = 20, slots = new Collection<SlotsKeyValuePair>() };
		}

		private static void UpgradeReplies()
		{
			Reply("mech/upgrade2", new UpgradeResponse { itemId = "m1", type = UpgradeType.mech, startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), upgradeTime = 3600, skipHardCost = 30 });
			Reply("mech/info/m1", Mech("m1", 1));
			Reply("mech/skipupgrade2", new UpgradeEndResponse { id = "m1" });
			// The hard price of the soft the player lacks for the dearer upgrade.
			Reply("player/price/95000", new IntBean { value = 20 });
		}

		private static void QuestReplies()
		{
			// The server's video ad state: an ad may be watched.
			Reply("quest/list", new QuestList
			{
				skipPrice = 7, VideoAd = new VideoAdStateMessage { Available = true },
				quests = new Collection<QuestInfo> { new QuestInfo { id = "win3", name = "Win three", description = "Win three battles" } },
			});
		}

		[AppJob]
		public void TheQuestListComesFromTheServer()
		{
			BootMenu();
			List<QuestInfo> quests = null;

			// A refetch is already on its way (as after an item update): the list still comes to the caller.
			MenuContext.QuestsManager.immediatelyFetch();
			MenuContext.QuestsManager.List().Then(x => quests = x);

			Assert.True(RunUntil(() => quests != null), Log);
			Assert.Equal("win3", Assert.Single(quests).id);
		}

		[AppJob]
		public void EveryCallerWaitingOnOneQuestListRequestHearsItsRefusal()
		{
			BootMenu();
			string reply = Path.Combine(AppJobs.Replies, "quest", "list.xml");
			File.Move(reply, reply + ".kept");
			try
			{
				int refused = 0;

				MenuContext.QuestsManager.List(true).Catch(e => refused++);
				MenuContext.QuestsManager.List(true).Catch(e => refused++);

				Assert.True(RunUntil(() => refused == 2), Log);
			}
			finally
			{
				File.Move(reply + ".kept", reply);
			}
		}

		[AppJob]
		public void AMechIsUpgradedThenItsUpgradeSkipped()
		{
			DiContainer container = BootMenu();
			var upgrades = container.Resolve<MVCS.Services.Player.IUpgradeService>();
			IUpgradableItem mech = Player.garage.GetMechInfoById("m1");
			IUpgradableItem started = null, skipped = null;

			upgrades.StartUpgrade(mech, "garage", x => started = x);
			Assert.True(RunUntil(() => started != null), Log);
			Assert.True(upgrades.IsUpgrading(started));
			Assert.False(upgrades.TryToUpgradeFast(started));
			// Another mech while this one upgrades: the popup offering to skip this upgrade first.
			Assert.True(upgrades.TryToUpgradeFast(Player.garage.GetMechInfoById("m2")));
			var fast = UnityEngine.Object.FindObjectsOfType<GameUI.FastSkipUpgradePopup>(true).First(x => x.ButtonsContainer.ButtonList != null);
			Assert.Equal(2, fast.ButtonsContainer.ButtonList.Count);

			Reply("mech/info/m1", Mech("m1", 2));
			upgrades.SkipUpgrade(started, "garage", x => skipped = x);
			Assert.True(RunUntil(() => skipped != null), Log);
			Assert.Equal(2, skipped.Level);
			Assert.False(upgrades.IsUpgrading(skipped));
		}

		// The code names a kind in several spellings (the mech's info says Mech, the sale knows
		// ROBOT, the upgrades mech): each finds the garage's mech.
		[AppJob]
		public void AGarageMechIsFoundForSaleAndUpgradeUnderTheKindItsInfoNames()
		{
			BootMenu();
			MechFullInfo mech = Player.garage.GetMechInfoById("m2");
			ResponseError refused = ResponseError.NoErrors;

			mech.Sell(x => { }, (status, code, message) => refused = code);

			// Refused by the garage's rule (sales are off), not as a mech the player lacks.
			Assert.Equal(ResponseError.BmBS_SellForbidden, refused);
			Assert.Equal("m2", UpgradeController.FindUpgradable(mech.GetUpgradeType(), "m2").Id);
		}

		[AppJob]
		public void AnUpgradeWithoutEnoughSoftOffersItsConversionAtTheServersHardPriceAndCancelUpgradesNothing()
		{
			DiContainer container = BootMenu();
			var upgrades = container.Resolve<MVCS.Services.Player.IUpgradeService>();
			bool ended = false;
			IUpgradableItem upgraded = null;

			upgrades.StartUpgrade(Player.garage.GetMechInfoById("m3"), "garage", x => { ended = true; upgraded = x; });

			GameUI.ConversionPopup popup = null;
			Assert.True(RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<GameUI.ConversionPopup>()) != null && popup.ButtonsContainer.ButtonList[1].HasPrice), Log);
			Assert.Contains("20", popup.ButtonsContainer.ButtonList[1].transform.Find("_priceText").GetComponent<UnityEngine.UI.Text>().text);
			PopupJobTests.Click(popup.ButtonsContainer.ButtonList[0], "_button");
			Assert.True(RunUntil(() => popup == null && ended), Log);
			Assert.Null(upgraded);
			Assert.False(upgrades.IsUpgrading(Player.garage.GetMechInfoById("m3")));
		}

		[AppJob]
		public void BuyingTokensOpensTheirPopupAndTheUnpaidPurchaseCreditsNothing()
		{
			DiContainer container = BootMenu();
			var tokens = Price.CurrencyType.Generic("LUCKY_TOKEN");
			long before = MenuContext.Wallet.GetCurrencyCount(tokens);
			var ends = new PurchaseEnds();

			container.Resolve<MVCS.Controller.BuyCurrencySignal>().Dispatch(tokens, "chest/buy-button");

			var popup = UnityEngine.Object.FindObjectOfType<UI_2._0.Popups.BuyGenericCurrencyPopup>();
			Assert.NotNull(popup);
			Assert.Equal("0.00 USD", popup.transform.Find("#itemsDataGroup/#content/item-0/#buy-button/#value").GetComponent<UnityEngine.UI.Text>().text);
			PopupJobTests.Click(popup, "#itemsDataGroup/#content/item-0/#buy-button");

			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
			Assert.Equal(before, MenuContext.Wallet.GetCurrencyCount(tokens));
		}

		// The menu showing the screen, opened from the garage.
		private static void Show(GameUI.ScreensManager.Screens screen)
		{
			if (!Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Garage))
				GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Garage);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Garage)), Log);
			GameUI.UIScreen.Show(screen);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(screen)), Log);
		}

		private static T Part<T>() where T : Component
		{
			return MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.GetComponentInChildren<T>();
		}

		// The bank's premium row offers premium, whose offer is answered unpaid and grants none.
		[AppJob]
		public void ThePremiumOfferIsAnsweredUnpaidAndGrantsNoPremium()
		{
			DiContainer container = BootMenu();
			var ends = new PurchaseEnds();
			Show(GameUI.ScreensManager.Screens.Bank);

			var popup = (GameUI.PremiumPopup)PopupJobTests.Opened("premium", () => { PopupJobTests.Click(Part<GameUI.BankInfoElement>(), "buyButton"); return null; });
			Assert.Equal(2, popup.buttons.ButtonList.Count);
			PopupJobTests.Click(popup.buttons.ButtonList[1], "_button");

			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
			Assert.False(container.Resolve<MVCS.Services.Premium.IPlayerPremiumService>().IsPremium);
		}

		// The influence shop's row, priced by the server, converts gold to its influence there.
		[AppJob]
		public void TheInfluenceShopsRowConvertsGoldToItsInfluence()
		{
			BootMenu();
			Show(GameUI.ScreensManager.Screens.InfluenceShop);
			InfluenceShopListElement row = null;
			Assert.True(RunUntil(() => (row = Part<InfluenceShopListElement>()) != null && row.GetComponentsInChildren<UnityEngine.UI.Text>().Any(text => text.text == "20")), Log);

			PopupJobTests.Click(row, "OnBuyButtonClick");

			Assert.True(RunUntil(() => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.INFLUENCE) == 100), Log);
			Assert.Equal(280, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));
		}

		// The festival's currency row's plus, on the festival's screen, offers the festival's product
		// (the row shows on a panel made once the festival's chests, priced in its currency, are in:
		// from the festival's second opening on).
		[AppJob]
		public void TheFestivalCurrencysPlusOffersItsProduct()
		{
			BootMenu();
			Show(GameUI.ScreensManager.Screens.PermanentGacha);
			Show(GameUI.ScreensManager.Screens.PermanentGacha);
			GameUI.FestivalSubPanel row = null;
			Assert.True(RunUntil(() => (row = UnityEngine.Object.FindObjectOfType<GameUI.FestivalSubPanel>()) != null), Log);

			var popup = PopupJobTests.Opened("festival currency", () => { PopupJobTests.Click(row, "PlusButton"); return null; });

			Assert.IsType<UI_2._0.Popups.BuyGenericCurrencyPopup>(popup);
			Assert.NotNull(popup.transform.Find("#itemsDataGroup/#content/item-0"));
			popup.Close();
		}

		// With an ad ready, the festival's chest by a video shows; its click asks the ads for the
		// gacha's video, which, skipped, is told.
		[AppJob]
		public void WithAnAdReadyTheFestivalsVideoButtonAsksForTheGachasAd()
		{
			BootMenu();
			string placement = VideoAdInGame.GachaOpenChest.ToString();
			UnityEngine.Advertisements.Advertisement.TestSetAdReady(placement, UnityEngine.Advertisements.ShowResult.Skipped);
			Show(GameUI.ScreensManager.Screens.PermanentGacha);
			var video = Part<GameUI.FestivalScreenPart>().GetComponentInChildren<VideoAdButton>(true);
			Assert.True(RunUntil(() => video.BaseButton.gameObject.activeInHierarchy && video.BaseButton.interactable), Log);

			var told = PopupJobTests.Opened("video error", () => { PopupJobTests.Click(video, "_button"); return null; });

			Assert.False(UnityEngine.Advertisements.Advertisement.IsReady(placement));
			told.Close();
		}

		// The bank's promo rows, with the birthday offer on: the mech's info button tells the mech,
		// its buy button, the offer still on at the server, ends unpaid at the store.
		[AppJob]
		public void ThePromoRowsInfoTellsItsMechAndItsPurchaseEndsUnpaid()
		{
			BootMenu();
			var ends = new PurchaseEnds();
			Show(GameUI.ScreensManager.Screens.BankPromo);
			var row = Part<GameUI.BankPromoListElement>();

			var info = (GameUI.UniversalPopup)PopupJobTests.Opened("promo info", () => { PopupJobTests.Click(row, "OnInfoButtonClicked"); return null; });
			Assert.Contains(info.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == new MechFullInfo("walker", 1, 1, string.Empty).Description);
			info.Close();
			Assert.True(RunUntil(() => info == null && row.gameObject.activeInHierarchy), Log);
			PopupJobTests.Click(row, "OnBuyButtonClicked");

			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
		}

		[AppJob]
		public void TheScratchCardsPopupOpensTheStoresAndTheAboutLinks()
		{
			DiContainer container = BootMenu();
			Assert.True(container.Resolve<MVCS.Services.ScratchCards.IScratchCardsService>().ShowScratchCardsInfo);

			container.Resolve<MVCS.Services.ScratchCards.ShowScratchCardsPopupSignal>().Dispatch();

			var popup = UnityEngine.Object.FindObjectOfType<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup>();
			Assert.NotNull(popup);
			PopupJobTests.Click(popup, "ShowStores");
			PopupJobTests.Click(popup, "ShowDetails");
			Assert.Contains("https://cards.example/stores", Application.OpenedUrls);
			Assert.Contains("https://cards.example/about", Application.OpenedUrls);
		}
	}

	// Hears how the store's purchases end.
	public class PurchaseEnds : Game.Mail.IMailSubscriber<Game.Mail.InAppPurchaseFinished>
	{
		public readonly List<MoneyController.PurchaseResult> Results = new List<MoneyController.PurchaseResult>();

		public PurchaseEnds()
		{
			Game.Mail.MailMessenger.Subscribe<Game.Mail.InAppPurchaseFinished>(this);
		}

		public void MailReceived(Game.Mail.InAppPurchaseFinished message)
		{
			Results.Add(message.Result);
		}
	}

	[Collection("Engine")]
	public class ShopJobProcessTests
	{
		[Fact]
		public void TheShopJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(ShopJobTests));
		}
	}
}
