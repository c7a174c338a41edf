using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using Game.Core;
using UnityEngine;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The shop-side menu jobs, run as the program joins them (see MenuJobTests): the booted app's
	// Menu scene container, the stand-in server answering with the replies written here, and the
	// popups the jobs open given to Resources as the build packs them.
	[Collection("Engine")]
	public class ShopJobTests
	{
		private static GameObject _prefabs;

		private static DiContainer BootMenu()
		{
			DiContainer container = AppJobs.BootMenu(() =>
			{
				GarageReply();
				QuestReplies();
				UpgradeReplies();
				// The menu installer loads the bank definition as it installs.
				BankDefinitionAsset();
			});
			// The boot starts the engine afresh, so the assets come after it.
			if (_prefabs == null)
			{
				ScratchCardsAssets();
				PremiumAssets();
				GenericCurrencyPopupAsset();
			}
			return container;
		}

		// The player's garage as shipped, with what the shop jobs read.
		private static void GarageReply()
		{
			var serializer = new XmlSerializer(typeof(GarageMessage));
			GarageMessage garage;
			using (var stream = File.OpenRead(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml")))
				garage = (GarageMessage)serializer.Deserialize(stream);
			garage.customParamsMessage.ScratchCardsConfigMessage = new ScratchCardsConfigMessage
			{
				ScratchCardsBannerEnabled = true,
				ScratchCardsLink = "https://cards.example/stores",
				ScratchCardsLinkDescription = "https://cards.example/about",
			};
			garage.fullPlayer.softMoney = 5000;
			garage.fullPlayer.hardMoney = 300;
			garage.fullPlayer.mechs = new Collection<MechMessage> { Mech("m1", 1), Mech("m2", 1) };
			garage.products.productsLite = new Collection<ProductLiteMessage>
			{
				new ProductLiteMessage { sku = "tokens_100", productType = "LUCKY_TOKEN", amount = 100, price = 0.99 },
				new ProductLiteMessage { sku = "premium_week", productType = "PREMIUM", amount = 1, price = 4.99 },
				new ProductLiteMessage { sku = "premium_month", productType = "PREMIUM", amount = 2, price = 9.99 },
			};
			Reply("garagewithtypes2", garage);
		}

		private static MechMessage Mech(string id, int level)
		{
			return new MechMessage { id = id, itemId = "walker", level = level, rank = 1, softUpgradeCost = 400, hardFastUpgradeCost = 20, slots = new Collection<SlotsKeyValuePair>() };
		}

		private static void UpgradeReplies()
		{
			Reply("mech/upgrade2", new UpgradeResponse { itemId = "m1", type = UpgradeType.mech, startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), upgradeTime = 3600, skipHardCost = 30 });
			Reply("mech/info/m1", Mech("m1", 1));
			Reply("mech/skipupgrade2", new UpgradeEndResponse { id = "m1" });
		}

		private static void QuestReplies()
		{
			Reply("quest/list", new QuestList
			{
				skipPrice = 7,
				quests = new Collection<QuestInfo> { new QuestInfo { id = "win3", name = "Win three", description = "Win three battles" } },
			});
		}

		private static void ScratchCardsAssets()
		{
			GameObject popup = Prefab("UI/Popups/ScratchCards/ScratchCardsPopup");
			popup.AddComponent<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup>();
			var selector = ScriptableObject.CreateInstance<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPathSelector>();
			Type pairType = selector.GetType().GetNestedType("StorePopupPathPair", BindingFlags.NonPublic);
			Array pairs = Array.CreateInstance(pairType, 1);
			object pair = Activator.CreateInstance(pairType);
			Host.GameHost.Set(pair, "Store", BattleMechs.Client.AbstractResource.Store);
			Host.GameHost.Set(pair, "PopupPath", "UI/Popups/ScratchCards/ScratchCardsPopup");
			pairs.SetValue(pair, 0);
			Host.GameHost.Set(selector, "_storePopupPathPairs", pairs);
			Resources.Register("UI/Popups/ScratchCards/ScratchCardsPathSelector", selector);
		}

		private static void BankDefinitionAsset()
		{
			var icons = ScriptableObject.CreateInstance<GameUI.ResourceSpriteCollection>();
			Host.GameHost.Set(icons, "_resourceFolder", "UI/Bank/");
			Host.GameHost.Set(icons, "_icons", new[] { new GameUI.ResourceSpriteCollection.IconInfo { Id = "tokens", ViewId = "tokens" } });
			Resources.Register("UI/Bank/tokens", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
			var iap = new Definitions.IapBankDefinition();
			Host.GameHost.Set(iap, "_sku", "tokens_100");
			Host.GameHost.Set(iap, "_viewId", "tokens");
			var tokens = new Definitions.BankCurrencyDefinition();
			Host.GameHost.Set(tokens, "_currencyId", "LUCKY_TOKEN");
			Host.GameHost.Set(tokens, "_iaps", new List<Definitions.IapBankDefinition> { iap });
			var bank = ScriptableObject.CreateInstance<Definitions.BankDefinition>();
			Host.GameHost.Set(bank, "_resourceSpriteCollection", icons);
			Host.GameHost.Set(bank, "_bankDefs", new List<Definitions.BankCurrencyDefinition> { tokens });
			Resources.Register("Definitions/BankDefinition", bank);
		}

		// The generic currency popup: a list of product tiles, each with its icon, reward and buy button.
		private static void GenericCurrencyPopupAsset()
		{
			GameObject popup = Prefab("UI/Popups/GenericCurrencyBuyPopup");
			popup.AddComponent<UI_2._0.Popups.BuyGenericCurrencyPopup>();
			Child(popup, "#title").AddComponent<UnityEngine.UI.Text>();
			Child(popup, "#closeButton").AddComponent<UnityEngine.UI.Button>();
			GameObject item = Child(Child(popup, "#itemsDataGroup"), "#item");
			Child(item, "#icon").AddComponent<UnityEngine.UI.RawImage>();
			Child(item, "#buy-back").AddComponent<UnityEngine.UI.Button>();
			GameObject reward = Child(item, "#reward");
			GameObject icon = Child(reward, "#icon");
			icon.AddComponent<UnityEngine.UI.Image>();
			icon.AddComponent<ChangeIconById>().iconById = new ChangeIconById.IconById[0];
			Child(reward, "#value").AddComponent<UnityEngine.UI.Text>();
			GameObject buy = Child(item, "#buy-button");
			buy.AddComponent<UnityEngine.UI.Button>();
			Child(buy, "#value").AddComponent<UnityEngine.UI.Text>();
		}

		// The premium offer: its product buttons' row and its bonus texts.
		private static void PremiumAssets()
		{
			GameObject premium = Prefab("UI/Popups/PremiumPopup");
			var popup = premium.AddComponent<GameUI.PremiumPopup>();
			popup.buttons = Child(premium, "Buttons").AddComponent<GameUI.BaseButtonsForPopup>();
			Host.GameHost.Set(popup, "_premiumProductsSku", new List<string> { "premium_week", "premium_month" });
			Host.GameHost.Set(popup, "_bonusSCText", Child(premium, "BonusSC").AddComponent<UnityEngine.UI.Text>());
			Host.GameHost.Set(popup, "_bonusXPText", Child(premium, "BonusXP").AddComponent<UnityEngine.UI.Text>());
			Host.GameHost.Set(popup, "_battleBonusPanel", Child(premium, "BattleBonus"));
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		// A prefab: an object kept under an inactive holder (it never wakes), copied out by Instantiate.
		private static GameObject Prefab(string path)
		{
			if (_prefabs == null)
			{
				_prefabs = new GameObject("ShopPrefabs");
				_prefabs.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_prefabs);
			}
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			Resources.Register(path, go);
			return go;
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
		public void BuyingTokensOpensTheirPopupAndTheUnpaidPurchaseCreditsNothing()
		{
			DiContainer container = BootMenu();
			var tokens = Price.CurrencyType.Generic("LUCKY_TOKEN");
			long before = MenuContext.Wallet.GetCurrencyCount(tokens);
			var ends = new PurchaseEnds();

			container.Resolve<MVCS.Controller.BuyCurrencySignal>().Dispatch(tokens, "chest/buy-button");

			var popup = UnityEngine.Object.FindObjectOfType<UI_2._0.Popups.BuyGenericCurrencyPopup>();
			Assert.NotNull(popup);
			Assert.Equal("0.00 USD", popup.transform.Find("#itemsDataGroup/item-0/#buy-button/#value").GetComponent<UnityEngine.UI.Text>().text);
			popup.transform.Find("#itemsDataGroup/item-0/#buy-button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
			Assert.Equal(before, MenuContext.Wallet.GetCurrencyCount(tokens));
		}

		[AppJob]
		public void ThePremiumOfferIsAnsweredUnpaidAndGrantsNoPremium()
		{
			DiContainer container = BootMenu();
			var ends = new PurchaseEnds();

			container.Resolve<MVCS.Services.Premium.IPlayerPremiumService>().StartPurchase("garage", string.Empty);
			GameUI.PremiumPopup popup = null;
			// The popup hides itself as it starts, with its two product buttons made.
			Assert.True(RunUntil(() => (popup = UnityEngine.Object.FindObjectsOfType<GameUI.PremiumPopup>(true)
				.FirstOrDefault(x => x.buttons.ButtonList != null)) != null), Log);
			Assert.Equal(2, popup.buttons.ButtonList.Count);
			popup.buttons.ButtonList[1].OnClickButton();

			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
			Assert.False(container.Resolve<MVCS.Services.Premium.IPlayerPremiumService>().IsPremium);
		}

		[AppJob]
		public void TheScratchCardsPopupOpensTheStoresLink()
		{
			DiContainer container = BootMenu();
			Assert.True(container.Resolve<MVCS.Services.ScratchCards.IScratchCardsService>().ShowScratchCardsInfo);

			container.Resolve<MVCS.Services.ScratchCards.ShowScratchCardsPopupSignal>().Dispatch();

			var popup = UnityEngine.Object.FindObjectOfType<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup>();
			Assert.NotNull(popup);
			popup.ShowStores();
			Assert.Contains("https://cards.example/stores", Application.OpenedUrls);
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
