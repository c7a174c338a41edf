using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Offer;
using BattleMechs.Client.Message.Offer.Item;
using BattleMechs.Client.Message.Offer.Price;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.AppJobs;
using Screen = GameUI.ScreensManager.Screens;

namespace Tests.Screens
{
	// The menu's windows and rows, each from its button in the booted menu, with the replies
	// written here: the garage of the match jobs (a mech, a played bot match's result), with money,
	// a product sold as an offer, premium's products and three presets of which two are bought;
	// three offers, a news, the laboratory, its new research, its take and its boost.
	[Collection("Engine")]
	public class MenuWindowJobTests
	{
		private static T Read<T>(string route)
		{
			using (var stream = File.OpenRead(Path.Combine(AppJobs.Replies, route + ".xml")))
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
		}

		private static void Replies()
		{
			// A small screen: a dialog takes a picture of the screen behind it.
			UnityEngine.Screen.SetResolution(480, 270, true);
			Tests.Battle.MatchJobTests.GarageReplies();
			var garage = Read<GarageMessage>("garagewithtypes2");
			garage.fullPlayer.softMoney = 10000;
			garage.fullPlayer.hardMoney = 500;
			garage.fullPlayer.HangarPresetsCount = 2;
			garage.customParamsMessage.HangarPresetsConfig = new HangarPresetsConfig { HangarPresetsMaxCount = 3, HangarPresetsPriceHard = 100 };
			garage.products.productsLite = new Collection<ProductLiteMessage> { new ProductLiteMessage { sku = "offer_gold", productType = "GOLD", amount = 1000, price = 4.99 },
				new ProductLiteMessage { sku = "premium_week", productType = "PREMIUM", amount = 1, price = 4.99 }, new ProductLiteMessage { sku = "premium_month", productType = "PREMIUM", amount = 2, price = 9.99 } };
			// The walker's shards, which an offer sells.
			garage.types.mechTypes.Add(new MechFullTypeMessage { id = Host.GameHost.MechType, level = 1, rank = 1, fmPrice = new Collection<IdWithLong>(),
				shardPrice = new Collection<IdWithLong> { new IdWithLong { id = "shard_walker", value = 40 } } });
			Reply("garagewithtypes2", garage);
			Reply("garage2", garage);
			// The match's score lines: the player and the wingman against the gunner.
			var result = Read<BattleResultMessage>("battle/territorycontrol/submit");
			result.scores = new Collection<ScoreLineMessage>(new[] { ("standin-player-1", "0", 30), ("bot-Wingman", "0", 20), ("bot-Gunner", "1", 10) }
				.Select(line => new ScoreLineMessage { playerId = line.Item1, teamId = line.Item2, CaptureScores = line.Item3, money = new Collection<IdWithLong>() }));
			Reply("battle/territorycontrol/submit", result);

			Reply("offer/purchase", new VerifyPurchaseResponse { hardCount = 450, softCount = 15000 });
			Reply("offer/mark-as-read", new OfferMarkAsReadMessage());

			// A news of the "ToBattle" template with its link, shown now in the player's language.
			string news = "{\"TemplateType\":\"ToBattle\",\"Title\":\"To battle\",\"ButtonHref\":\"https://news.example/battle\",\"ShowAt\":0,\"HideAt\":4102444800000,\"Locales\":[\"en\"]}";
			ReplyHangar("inbox-v1/GetInbox", new System.Collections.Generic.List<BattleMechs.Client.Api.V1.Communication.ChannelMessageEnvelop>
			{
				new BattleMechs.Client.Api.V1.Communication.ChannelMessageEnvelop { Id = "news-1", Type = BattleMechs.Client.Api.V1.NotificationType.NEWS, CreatedAt = System.DateTime.UtcNow, Data = System.Text.Encoding.UTF8.GetBytes(news) },
			});

			// The laboratory: five slots open, a research done, one under way and one waiting; the
			// new research the server starts in the fourth, the done one taken, the one under way done.
			Reply("lab/get", Lab(3));
			Reply("lab/addsimple", Lab(4));
			Reply("lab/absorb", Lab(2, 0));
			Reply("lab/boost", Lab(3, 2));
			Reply("player/buyhangarpreset", new BattleMechs.Client.Message.Player.PlayerWalletState { Hard = 400, Soft = 10000 });
		}

		// The offers, answered once the player has loaded (asked before, the list waits for the
		// manager's next try): a mech's item needs the garage's mech types. A global offer of gold
		// for real money (one full size item), personal ones of premium and shards and of a mech
		// and a gun for gold (two halves), from the garage's server time on; with the popups given.
		private static void Offers(params BattleMechs.Client.Message.Popup.PopupMessage[] popups)
		{
			Reply("offer/list", new OfferListMessage
			{
				offers = new Collection<OfferMessage>
				{
					Offer("gold", "GLOBAL_OFFER", new[] { 1 }, new OfferPriceMessage { realPrice = new OfferPriceRealMessage { realSKU = "offer_gold" } },
						new OfferItemMessage { currency = new OfferItemCurrencyMessage { type = "GOLD", amount = 1000 } }),
					Offer("premium", "PERSONAL_OFFER", new[] { 2, 2 }, new OfferPriceMessage { virtualPrice = new OfferPriceVirtualMessage { currency = "GOLD", count = 50 } },
						new OfferItemMessage { premium = new OfferItemPremiumMessage { duration = 72 } },
						new OfferItemMessage { shards = new OfferItemShardsMessage { shardId = "shard_walker", count = 30 } }),
					Offer("kit", "PERSONAL_OFFER", new[] { 2, 2 }, new OfferPriceMessage { virtualPrice = new OfferPriceVirtualMessage { currency = "GOLD", count = 100 } },
						new OfferItemMessage { mech = new OfferItemMechMessage { typeId = Host.GameHost.MechType, level = 1, rank = 1 } },
						new OfferItemMessage { equip = new OfferItemEquipMessage { typeId = "gun", level = 1, rank = 1 } }),
				},
				popups = new Collection<BattleMechs.Client.Message.Popup.PopupMessage>(popups),
			});
		}

		private static OfferMessage Offer(string id, string type, int[] template, OfferPriceMessage price, params OfferItemMessage[] items)
		{
			return new OfferMessage { id = id, type = type, startTime = 0, duration = 600, template = new Collection<int>(template), price = price, items = new Collection<OfferItemMessage>(items) };
		}

		private static LaboratoryMessage Lab(int researches, int done = 1)
		{
			var simple = new ResearchInfo { id = 10, rpReward = 5, softPrice = 100, duration = 600000, remainingTime = 600000 };
			return new LaboratoryMessage
			{
				level = 1, maxLabLevel = 10, nextLevel = 100, slotsCount = 5, toNextDay = 3600000, soft = 10000, hard = 500,
				slotsLevels = new Collection<int> { 0, 0, 0, 0, 0, 5 },
				checkpoints = new Collection<LaboratoryCheckpoint>(),
				availableSimpleResearch = simple, availablePremiumResearch = new ResearchInfo { id = 20, rpReward = 50, hardPrice = 10 },
				researches = new Collection<ResearchInfo>(Enumerable.Range(0, researches).Select(i => new ResearchInfo { id = i + 1, done = i < done, rpReward = 5, duration = 600000, remainingTime = 600000 })),
			};
		}

		private static ScreensManager Manager
		{
			get { return MenuContext.CoreGameUI.UIRoot.ScreensManager; }
		}

		// The log's length when the job began.
		private static int _from;

		// The booted menu showing the garage.
		private static HangarViewUIScreenPart Garage()
		{
			BootMenu(Replies);
			Offers();
			_from = AppJobs.Host.Log.Count;
			if (MenuContext.CoreGameUI != null && !ScreenJobTests.Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			// Not suspended under a dialog.
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Garage) && Manager.currentScreen.gameObject.activeInHierarchy), Log);
			return Manager.currentScreen.GetComponentInChildren<HangarViewUIScreenPart>();
		}

		// A touch on the object's button.
		internal static void Click(Component button)
		{
			Assert.True(EventSystem.Click(button.gameObject), button.name + " took no click");
		}

		// A serialized field of the object's class, as its prefab holds it.
		private static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
		}

		// No exception was logged since the job began.
		private static void NoExceptions()
		{
			string exceptions = string.Join("\n", AppJobs.Host.Log.Skip(_from).Where(line => line.StartsWith("Exception")));
			Assert.True(exceptions == "", exceptions);
		}

		private static string Texts(Component under)
		{
			return string.Join(" ", under.GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text));
		}

		// After a played match the post-combat screen counts the match's rewards up; its team tab lists
		// a row of each player with its name and score, and its rewards tab the match's rewards, whose
		// silver offers premium.
		[AppJob]
		public void ThePostCombatScreenListsEachPlayersRowAndTheRewards()
		{
			Garage();
			Tests.Battle.MatchJobTests.StartedBotMatch(float.MaxValue);
			Assert.True(RunUntil(() => MenuContext.CoreGameUI != null && ScreenJobTests.Showing(Screen.PostCombat), 1500), Log);
			var view = Manager.currentScreen.GetComponentInChildren<MVCS.View.PostCombat.PostCombatView>();
			Assert.True(RunUntil(() => ApplicationContext.MatchStorage.LastMatchInfo.battleResult != null && !view.LoadingSymbolObject.activeSelf), Log);
			// The rewards panel's animation counts the match's experience and silver up, unskipped.
			var rewards = new Solvovel.App.Components.Links.LinkNode().SetRoot(view.BattleChestsWidget.transform);
			Assert.True(RunUntil(() => rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#valPanel#expVal").text == "+30"
				&& rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#rewards#silverReward#value").text == "120"), Log);
			Tests.Menu.PopupJobTests.Click(view, "SkipAnimationButton");

			Click(view.ModeTabController.tabButtons[(int)MVCS.View.PostCombat.PostCombatMode.Team]);

			System.Func<BaseInfoPanel, string[]> rows = panel => panel.GetComponentsInChildren<MVCS.View.PostCombat.PostCombatTeamMemberElement>()
				.Select(row => Field<UnityEngine.UI.Text>(row, "_nameText").text + " " + Field<UnityEngine.UI.Text>(row, "_captureScoreText").text).ToArray();
			Assert.Equal(2, rows(view.FriendlyTeamInfoPanel).Length);
			Assert.Contains(Player.name + " 30", rows(view.FriendlyTeamInfoPanel));
			Assert.Contains("Wingman 20", rows(view.FriendlyTeamInfoPanel));
			Assert.Equal(new[] { "Gunner 10" }, rows(view.EnemyTeamInfoPanel));
			Click(view.ModeTabController.tabButtons[(int)MVCS.View.PostCombat.PostCombatMode.Rewards]);
			Assert.Equal("120", rewards.GetComponent<UnityEngine.UI.Text>("#matchRewardsInfoPanel#rewards#silverReward#value").text);
			// The silver reward, which premium boosts, offers premium.
			var premium = Tests.Menu.PopupJobTests.Opened("premium", () => { Click(rewards.GetComponent<MVCS.View.Chest.Widgets.BattleRewardCurrencyWidget>("#matchRewardsInfoPanel#rewards#silverReward")); return null; });
			Assert.IsType<PremiumPopup>(premium);
			premium.Close();
			Assert.True(RunUntil(() => premium == null), Log);
			NoExceptions();
		}

		// The garage's offers button, its badge counting the three unread offers, opens the offers
		// screen with a view of each, holding a view of each of its items by its kind (a mech's item
		// and the shards' info button show their info): the gold's bought for real money ends unpaid
		// at the store, the premium's bought for gold at the server shows what was bought.
		[AppJob]
		public void TheOffersButtonOpensTheOffersWhoseBuyButtonsReachTheStoreAndTheServer()
		{
			var button = Garage().GetComponentInChildren<Game.Offers.UI.OffersEntryPoint>();
			Assert.True(RunUntil(() => Field<UnityEngine.UI.Text>(button, "_badgeText").text == "3"), Log);

			Click(button);

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Offers) && Manager.currentScreen.GetComponentsInChildren<Game.Offers.UI.OfferView>().Length == 3), Log);
			var offers = Manager.currentScreen.GetComponentsInChildren<Game.Offers.UI.OfferView>();
			Assert.Equal(new[] { "1", "2-2", "2-2" }, offers.Select(offer => offer.Offer.Template));
			// A price in gold shows the gold's picture.
			var gold = Field<UnityEngine.UI.Image>(Field<Game.Offers.UI.PriceView>(offers[1], "_realPrice"), "_currencyIcon");
			Assert.True(gold.gameObject.activeSelf && gold.sprite != null);
			Assert.Contains("1000", Texts(offers[0]));
			Assert.Contains("3", Texts(offers[1].GetComponentInChildren<Game.Offers.UI.PremiumOfferItemView>()));
			Assert.Contains("30", Texts(offers[1].GetComponentInChildren<Game.Offers.UI.ShardsOfferItemView>()));
			Assert.NotNull(offers[2].GetComponentInChildren<Game.Offers.UI.MechOfferItemView>());
			Assert.NotNull(offers[2].GetComponentInChildren<Game.Offers.UI.EquipOfferItemView>());
			string walker = new MechFullInfo(Host.GameHost.MechType, 1, 1, string.Empty).Name;
			foreach (Component info in new Component[] { offers[2].GetComponentInChildren<Game.Offers.UI.MechOfferItemView>().GetComponentInParent<Game.Offers.UI.OfferItemCommonView>(),
				offers[1].GetComponentInChildren<Game.Offers.UI.ShardsOfferItemView>().transform.Find("OnInfoCLick") })
			{
				var popup = (UniversalPopup)Tests.Menu.PopupJobTests.Opened("info", () => { Click(info); return null; });
				Assert.Contains(walker, Texts(popup));
				popup.Close();
				Assert.True(RunUntil(() => popup == null && Manager.currentScreen.gameObject.activeInHierarchy), Log);
			}
			var ends = new Tests.Menu.PurchaseEnds();
			Click(Field<Component>(offers[0], "_buyButton"));
			Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);

			var bought = (Game.Offers.UI.OfferPurchaseConfirmationPopup)Tests.Menu.PopupJobTests.Opened("offer bought", () =>
			{
				Click(Field<Component>(offers[1], "_buyButton"));
				return null;
			});

			Assert.Single(bought.GetComponentsInChildren<Game.Offers.UI.PremiumOfferItemView>());
			Assert.Equal(450, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));
			Tests.Menu.PopupJobTests.Click(bought, "OnHideButtonClick");
			Assert.True(RunUntil(() => bought == null), Log);

			// The server's popup of the kit's offer (its notice of new offers has the offers asked
			// again) shows over the garage with its title and description, the kit at its price in gold.
			Offers(new BattleMechs.Client.Message.Popup.PopupMessage { id = "kit-popup", title = "Kit", description = "A mech and a gun", Style = BattleMechs.Client.Message.Popup.PopupStyle.BigBanner,
				sourceIds = new Collection<string> { "kit" } });
			MenuContext.OfferManager.LoadOffers();
			Assert.True(RunUntil(() => MenuContext.OfferManager.Popups.Count == 1), Log);
			var offersPopup = (Game.Offers.UI.OffersPopup)Tests.Menu.PopupJobTests.Opened("offers popup", () => { UIScreen.Show(Screen.Garage); return null; });
			Assert.Contains("Kit", Texts(offersPopup));
			Assert.Contains("A mech and a gun", Texts(offersPopup));
			Assert.True(RunUntil(() => offersPopup.GetComponentInChildren<Game.Offers.UI.OfferView>() != null), Log);
			gold = Field<UnityEngine.UI.Image>(Field<Game.Offers.UI.PriceView>(offersPopup.GetComponentInChildren<Game.Offers.UI.OfferView>(), "_realPrice"), "_currencyIcon");
			Assert.True(gold.gameObject.activeSelf && gold.sprite != null);
			Tests.Menu.PopupJobTests.Click(offersPopup, "OnHideButtonClick");
			Assert.True(RunUntil(() => offersPopup == null), Log);
			NoExceptions();
		}

		// The garage's inbox button shows its marker (the inbox service runs) and a badge counting
		// the unread news; it opens the inbox, which shows the news's slide (a click opens its link)
		// and the tile after it, reached by the arrows and the switch's toggles.
		[AppJob]
		public void TheInboxButtonShowsItsMarkerAndOpensTheInboxWithItsSupportTile()
		{
			var button = Garage().GetComponentInChildren<Game.Inbox.UI.InboxEntryPoint>();
			Assert.True(RunUntil(() => Field<UnityEngine.UI.Text>(button, "_badgeText").text == "1"), Log);
			Assert.Equal(Color.green, button.GetComponent<Game.Inbox.UI.InboxMarker>().GetComponent<UnityEngine.UI.Image>().color);

			Click(button);

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Inbox) && Manager.currentScreen.GetComponentInChildren<Game.Inbox.UI.SlideWithTiles>() != null), Log);
			var slide = Manager.currentScreen.GetComponentInChildren<Game.Inbox.UI.ToBattleSlide>();
			Click(slide);
			Assert.Contains("https://news.example/battle", Application.OpenedUrls);
			var inbox = Manager.currentScreen.GetComponentInChildren<Game.Inbox.UI.InboxView>();
			var slides = Field<Game.Inbox.UI.NewsListView>(inbox, "_newsListView");
			// The right arrow moves the list to the next slide, the switch's second toggle; the first
			// toggle moves it back.
			Click(Field<UnityEngine.UI.Button>(inbox, "_rhtButton"));
			Assert.True(slides.Focusing);
			Assert.True(RunUntil(() => !slides.Focusing && slides.SelectedItemIndex == 1), Log);
			var toggles = Field<Game.Inbox.UI.NewsSwitch>(inbox, "_newsSwitch");
			Assert.Equal(1, toggles.ToggleIndex);
			Click(toggles.Toggles[0]);
			Assert.Equal(0, slides.SelectedItemIndex);
			var tile = Manager.currentScreen.GetComponentInChildren<Game.Inbox.UI.SlideWithTiles>().GetComponentsInChildren<Game.Inbox.UI.TileToggle>().Single();
			Assert.Equal("support", tile.Id);
			int opened = Application.OpenedUrls.Count;

			// The support's tile opens the support's page (no help desk runs here).
			Click(tile);

			Assert.Equal(opened + 1, Application.OpenedUrls.Count);
			NoExceptions();
		}

		// The laboratory, as the garage's button opens it, shows each slot in its state: a research
		// done, one under way, one waiting, the slot to start one in, an open one and a locked one;
		// starting one is sent, and the slot shows the research the server started waiting.
		[AppJob]
		public void TheLaboratoryListsItsResearchesInTheirStatesAndStartingOneIsSent()
		{
			var lab = Laboratory();

			Assert.All(lab.commonElements, slot => Assert.True(slot.transform.GetChild((int)slot.state).gameObject.activeSelf));
			Assert.Equal("100", lab.commonElements[3]._childElement.startPrice.text);

			Click(lab.commonElements[3]._childElement);

			Assert.True(RunUntil(() => lab.commonElements[3].state == CommonResearchElement.States.Waiting), Log);
			Assert.Equal(CommonResearchElement.States.Available, lab.commonElements[4].state);
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Garage)), Log);
			NoExceptions();
		}

		// The laboratory, as the garage's button opens it, once its slots show the server's
		// researches: one done, one under way, one waiting, the slot to start one in, an open one
		// and a locked one.
		private static LaboratoryResearchUIScreenPart Laboratory()
		{
			Tests.Menu.PopupJobTests.Click(Garage(), ScreenJobTests.Badged("_laboratoryButton"));
			var states = new[] { CommonResearchElement.States.Ready, CommonResearchElement.States.InProgress, CommonResearchElement.States.Waiting, CommonResearchElement.States.Available, CommonResearchElement.States.Open, CommonResearchElement.States.Locked };
			LaboratoryResearchUIScreenPart lab = null;
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Laboratory) && (lab = Manager.currentScreen.GetComponentInChildren<LaboratoryResearchUIScreenPart>()) != null
				&& lab.commonElements.Select(slot => slot.state).SequenceEqual(states)), Log);
			return lab;
		}

		// The done research's take flies its points up and is sent: the server's laboratory holds
		// it no more.
		[AppJob]
		public void ALaboratoryResearchDoneIsTakenWithItsPoints()
		{
			var lab = Laboratory();

			Click(lab.commonElements[0]._childElement);

			Assert.Contains(lab.GetComponentsInChildren<FlyoutText>(), fly => fly.text.text == "+5");
			Assert.True(RunUntil(() => lab.commonElements[0].state == CommonResearchElement.States.InProgress), Log);
			NoExceptions();
		}

		// The research under way is boosted at the server, which answers it done.
		[AppJob]
		public void ALaboratoryResearchUnderWayIsBoosted()
		{
			var lab = Laboratory();

			Click(lab.commonElements[1]._childElement);

			Assert.True(RunUntil(() => lab.commonElements[1].state == CommonResearchElement.States.Ready), Log);
			NoExceptions();
		}

		// The presets popup's buttons: a click on the second bought preset makes it the garage's, and
		// the third, for sale, offers to buy it for its price; bought at the server, it is the garage's,
		// and the balloon says so, going after its idle time.
		[AppJob]
		public void ThePresetsPanelSwitchesToAnotherPresetAndOffersToBuyALockedOne()
		{
			Garage();
			try
			{
				var popup = (PresetsChoosePopup)Tests.Menu.PopupJobTests.Opened("presets", () => PresetsChoosePopup.Create());
				var buttons = popup.GetComponentsInChildren<GameUI.Presets.PresetsChooseButton>();
				Assert.Equal(3, buttons.Length);

				Click(buttons[1]);

				Assert.Equal(1, MenuContext.GaragePresetsService.ActivePreset);
				Assert.True(RunUntil(() => popup == null), Log);
				popup = (PresetsChoosePopup)Tests.Menu.PopupJobTests.Opened("presets", () => PresetsChoosePopup.Create());
				var buy = popup.GetComponentInChildren<GameUI.Presets.PresetsChooseButtonBuyState>();
				Assert.Same(popup.GetComponentsInChildren<GameUI.Presets.PresetsChooseButton>()[2], buy.GetComponentInParent<GameUI.Presets.PresetsChooseButton>());
				Assert.Equal("100", Texts(buy));
				var offer = (UniversalPopup)Tests.Menu.PopupJobTests.Opened("buy preset", () => { Click(buy); return null; });
				Tests.Menu.PopupJobTests.Click(offer.ButtonsContainer.ButtonList[1], "_button");

				Assert.True(RunUntil(() => popup == null && offer == null), Log);
				Assert.Equal(3, Player.PresetsServerData.Count);
				Assert.Equal(2, MenuContext.GaragePresetsService.ActivePreset);
				var balloon = MenuContext.CoreGameUI.UIRoot.GetComponentInChildren<Game.Offers.UI.BaloonTooltip>(true);
				Assert.True(balloon.gameObject.activeSelf);
				Assert.Equal(Game.Localization.Localization.GetText("hangars/purchased_text"), Field<UnityEngine.UI.Text>(balloon, "_tooltipText").text);
				float shown = Time.time;
				Assert.True(RunUntil(() => !balloon.gameObject.activeSelf), Log);
				Assert.True(Time.time - shown >= 2);
				NoExceptions();
			}
			finally
			{
				MenuContext.GaragePresetsService.TryChangeSet(0);
			}
		}
	}

	[Collection("Engine")]
	public class MenuWindowJobProcessTests
	{
		[Fact]
		public void TheMenuWindowJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MenuWindowJobTests));
		}
	}
}
