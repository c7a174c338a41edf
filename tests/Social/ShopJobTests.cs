/*
 * Drives the booted app through its shop flows: the bank listing gold and silver products with a
 * store purchase left unpaid, an offer marked read and then bought without payment, and the inbox
 * turning server envelopes into news and festival popups and then applying read and removed
 * notices. Each job boots the menu with the replies written by BankReplies, OfferReplies and
 * InboxReplies. It then polls with RunUntil until a condition holds, with Log as the failure
 * message. Purchases records the finish messages sent by mail, and ShopJobProcessTests runs the
 * jobs in a process of their own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using BattleMechs.Client.Message.Offer.Price;
using System.Text;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Inbox;
using Game.Core;
using Game.Inbox;
using Game.Mail;
using Game.Offers;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Social
{
	// The bank, offer and inbox jobs, as the booted app joins them: the money controller, the
	// offer manager and the inbox services begin with the menu context, the billing stand-in
	// answers unpaid and the stand-in server answers with the replies written here.
	[Collection("Engine")]
	public class ShopJobTests
	{
		/// <summary>
		/// These SKUs are matched against the garage reply, the product list and the bank rows.
		/// Gold is also the real-money SKU behind the offer.
		/// </summary>
		private const string Gold = "gold_100_for_99c.com.solvovel.wwr";
		private const string MoreGold = "gold_500_for_499c.com.solvovel.wwr";
		private const string Silver = "silver_500000";

		private static DiContainer BootMenu()
		{
			// All three reply sets go through the callback AppJobs.BootMenu takes, so every job
			// boots against the same server answers.
			return AppJobs.BootMenu(() =>
			{
				BankReplies();
				OfferReplies();
				InboxReplies();
			});
		}

		// The player's garage as shipped, with two gold products and a silver one on sale, the silver
		// for 50 gold.
		private static void BankReplies()
		{
			// The shipped garage reply is copied, its empty productsLite element is swapped for
			// three products, and the result is written into AppJobs.Replies under the same file
			// name.
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			string product = "<productsLite><ProductLiteMessage><amount>100</amount><disabledByServer>false</disabledByServer><price>0.99</price><productType>GOLD</productType><sku>" + Gold + "</sku></ProductLiteMessage>"
				+ "<ProductLiteMessage><amount>500</amount><disabledByServer>false</disabledByServer><price>4.99</price><productType>GOLD</productType><sku>" + MoreGold + "</sku></ProductLiteMessage>"
				+ "<ProductLiteMessage><amount>500000</amount><disabledByServer>false</disabledByServer><price>0</price><productType>SILVER</productType><sku>" + Silver + "</sku></ProductLiteMessage></productsLite>";
			// If the shipped garage does not contain exactly "<productsLite />", Replace leaves it
			// unchanged. The products are then missing and the bank job's waits time out.
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage.Replace("<productsLite />", product));
			// The product list disables MoreGold, which the garage left enabled, and lists no
			// silver. The first job waits for exactly this: after UpdateProducts, MoreGold turns
			// unavailable while Gold stays available.
			Reply("product/list", new ProductListMessage
			{
				productsLite = new Collection<ProductLiteMessage>
				{
					new ProductLiteMessage { sku = Gold, productType = "GOLD", amount = 100 },
					new ProductLiteMessage { sku = MoreGold, productType = "GOLD", amount = 500, disabledByServer = true },
				},
			});
			// This is the price answer for the 500000 silver amount. Its value of 50 is the text
			// the silver row must show.
			Reply("player/bank/price/500000", new IntBean { value = 50 });
		}

		private static void OfferReplies()
		{
			// A single global offer is priced in real money through the Gold SKU, and maxBuyCount
			// 1 allows one purchase.
			Reply("offer/list", new OfferListMessage
			{
				offers = new Collection<OfferMessage>
				{
					new OfferMessage
					{
						id = "week", type = "GLOBAL_OFFER", duration = 60 * 24 * 365 * 100, maxBuyCount = 1,
						price = new OfferPriceMessage { realPrice = new OfferPriceRealMessage { realSKU = Gold } },
					},
				},
			});
			// An empty mark-as-read reply gives the mark call an answer with no body.
			File.WriteAllText(Path.Combine(AppJobs.Replies, "offer", "mark-as-read.xml"), "");
		}

		/// <summary>
		/// This is the base time for the envelopes. Each envelope adds its own minutes, so their
		/// creation order is fixed: news-1, then fest-start, fest-old, read-1 and removed-1.
		/// </summary>
		private static readonly System.DateTime Sent = new System.DateTime(2026, 1, 2, 0, 0, 0, System.DateTimeKind.Utc);

		private static ChannelMessageEnvelop Envelop(string id, NotificationType type, string json, int minutes = 0)
		{
			// Data holds the JSON as UTF-8 bytes.
			return new ChannelMessageEnvelop { Id = id, Type = type, CreatedAt = Sent.AddMinutes(minutes), Data = Encoding.UTF8.GetBytes(json) };
		}

		// A news item, a festival's start to show now and a finished festival's popup.
		private static void InboxReplies()
		{
			// Festival ShowAt and HideAt are written as strings, while the news item's are
			// numbers. fest-old's window runs only from 0 to 1, and the third job expects its
			// popup not issued while fest-start's is.
			ReplyHangar("inbox-v1/GetInbox", new List<ChannelMessageEnvelop>
			{
				Envelop("news-1", NotificationType.NEWS, "{\"Title\":\"news/title\",\"Priority\":1,\"ShowAt\":0,\"HideAt\":4102444800000,\"Locales\":[\"en\"]}"),
				Envelop("fest-start", NotificationType.Festival, "{\"PopupType\":\"StartEvent\",\"happeningId\":\"july4\",\"ShowAt\":\"0\",\"HideAt\":\"4102444800000\"}", 1),
				Envelop("fest-old", NotificationType.Festival, "{\"PopupType\":\"FinishEvent\",\"happeningId\":\"spring\",\"ShowAt\":\"0\",\"HideAt\":\"1\"}", 2),
			});
			// The MarkAsReaded and Remove calls answer with empty responses. The job checks what a
			// later fetch does, not what these calls return.
			ReplyHangar("inbox-v1/MarkAsReaded", new GetInboxResponse());
			ReplyHangar("inbox-v1/Remove", new GetInboxResponse());
		}

		/// <summary>
		/// Gathers purchase results from the mail messenger. It subscribes in its constructor, so
		/// each job creates it before starting a purchase.
		/// </summary>
		private sealed class Purchases : IMailSubscriber<InAppPurchaseFinished>, IMailSubscriber<OfferPurchaseFinished>
		{
			/// <summary>
			/// Store holds the bank results and Offers holds the offer results, each in order of
			/// arrival.
			/// </summary>
			public readonly List<MoneyController.PurchaseResult> Store = new List<MoneyController.PurchaseResult>();
			public readonly List<PurchaseResult> Offers = new List<PurchaseResult>();

			public Purchases()
			{
				MailMessenger.Subscribe<InAppPurchaseFinished>(this);
				MailMessenger.Subscribe<OfferPurchaseFinished>(this);
			}

			public void MailReceived(InAppPurchaseFinished message)
			{
				Store.Add(message.Result);
			}

			public void MailReceived(OfferPurchaseFinished message)
			{
				Offers.Add(message.PurchaseResult);
			}
		}

		// The products the server lists (one it then disables) are on sale: the garage's gold plus
		// opens the bank, whose gold tab lists the gold packs and whose silver tab, tapped, the silver
		// at its price; a gold pack's buy goes to the store, which leaves it unpaid, crediting nothing.
		[AppJob]
		public void TheBankListsItsProductsAndAPurchaseTheStoreLeavesUnpaidCreditsNothing()
		{
			BootMenu();
			MoneyController bank = ApplicationContext.MoneyController;
			// The job waits until the bank is supported and both gold products are known. Only
			// then is the hard currency read as the baseline the last assert compares with.
			Assert.True(RunUntil(() => bank.IsSupported() && MoneyController.ProductsByType("GOLD").Count == 2), Log);
			long hard = MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD);
			var purchases = new Purchases();

			// Asking again brings in the server list, and the wait ends once MoreGold has become
			// unavailable.
			bank.UpdateProducts();
			Assert.True(RunUntil(() => !MoneyController.ProductBySku(MoreGold).Available), Log);
			Assert.True(MoneyController.ProductBySku(Gold).Available);

			GameUI.ScreensManager screens = MenuContext.CoreGameUI.UIRoot.ScreensManager;
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Garage)), Log);
			// Tapping PlusButton on the garage's gold panel is what opens the bank screen.
			Tests.Menu.PopupJobTests.Click(screens.GetComponentInChildren<GameUI.GoldSubPanel>(), "PlusButton");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.Bank)), Log);
			var part = screens.currentScreen.GetComponentInChildren<GameUI.BankScreenPart>();
			// Rows whose Sku is null are left out, so only product rows are counted.
			System.Func<GameUI.BankInfoElement[]> packs = () => part.bankInfoPanel.GetComponentsInChildren<GameUI.BankInfoElement>().Where(row => row.Sku != null).ToArray();
			// The gold tab shows Gold then MoreGold, and MoreGold is still listed after it became
			// unavailable.
			Assert.True(RunUntil(() => packs().Select(row => row.Sku).SequenceEqual(new[] { Gold, MoreGold })), Log);
			// Tab 1 holds the silver: one row whose price text is the 50 from the price reply and
			// whose value text is 500000 in the UI's big-value format. Tab 0 returns to the two
			// gold packs.
			Tests.Menu.PopupJobTests.Click(part.bankModeTabController.tabButtons[1], "");
			Assert.True(RunUntil(() => packs().Length == 1 && packs()[0].Sku == Silver && packs()[0].priceText.text == "50"), Log);
			Assert.Equal(UIUtils.GetFormatedStringForBigValues(500000), packs()[0].valueText.text);
			Tests.Menu.PopupJobTests.Click(part.bankModeTabController.tabButtons[0], "");
			Assert.True(RunUntil(() => packs().Length == 2), Log);

			// Buying the first row buys Gold. The billing leaves it unpaid, so the mailed result
			// is Canceled and the hard currency equals the baseline.
			Tests.Menu.PopupJobTests.Click(packs()[0], "buyButton");
			Assert.True(RunUntil(() => purchases.Store.Count == 1), Log);
			Assert.Equal(MoneyController.PurchaseResult.Canceled, purchases.Store[0]);
			Assert.Equal(hard, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));
		}

		[AppJob]
		public void AnOfferIsListedMarkedReadAndItsUnpaidPurchaseEndsCanceled()
		{
			BootMenu();
			OfferManager offers = MenuContext.OfferManager;
			// The single offer starts out unread, giving a count of 1.
			Assert.True(RunUntil(() => offers.GetUnreadCount() == 1), Log);
			IOffer offer = offers.FindOffersToShow()[0];
			Assert.Equal("week", offer.Id);
			var purchases = new Purchases();
			bool marked = false;

			// Analytics are passed per offer id. The wait is on the success callback's flag, after
			// which the count drops to 0 and the offer's state is Read.
			offers.MarkOffersAsRead(new Dictionary<string, OfferAnalytics> { { "week", new OfferAnalytics { source = "feed" } } }, m => marked = true, null);
			Assert.True(RunUntil(() => marked), Log);
			Assert.Equal(0, offers.GetUnreadCount());
			Assert.Equal(OfferState.Read, offer.State);

			// The purchase object comes back at once, and its outcome arrives later by mail.
			// Canceled leaves PurchaseCount at 0 and the same offer instance first on show, so an
			// unpaid purchase uses none of maxBuyCount.
			IPurchase purchase = offers.PurchaseOffer(offer, new OfferAnalytics { source = "feed" });
			Assert.NotNull(purchase);
			Assert.True(RunUntil(() => purchases.Offers.Count == 1), Log);
			Assert.Equal(PurchaseResult.Canceled, purchases.Offers[0]);
			Assert.Equal(0, offer.PurchaseCount);
			Assert.Same(offer, offers.FindOffersToShow()[0]);
		}

		[AppJob]
		public void TheInboxRaisesNewsAndFestivalPopupsAndTheServerTellsOfWhatWasReadAndRemoved()
		{
			BootMenu();
			NewsManager newsManager = MenuContext.NewsManager;
			FestivalPopupsNotificationService festivals = MenuContext.FestivalPopupsNotificationService;
			// Both festival notifications are kept, including fest-old, whose popup is not issued.
			Assert.True(RunUntil(() => newsManager.News.Count == 1 && festivals.PopupNotifications.Count == 2), Log);
			News news = newsManager.News[0];
			Assert.Equal("news/title", news.Title);
			Assert.True(festivals.PopupNotifications.Find(f => f.Id == "fest-start").PopupIssued);
			Assert.False(festivals.PopupNotifications.Find(f => f.Id == "fest-old").PopupIssued);

			// The next GetInbox reply is replaced before Fetch is called; otherwise the fetch
			// would get the first inbox again. It carries a Readed notice for news-1 and a Removed
			// notice for fest-old.
			newsManager.MarkNewsAsRead(news);
			ReplyHangar("inbox-v1/GetInbox", new List<ChannelMessageEnvelop>
			{
				Envelop("read-1", NotificationType.Readed, "{\"MessagesIds\":[\"news-1\"]}", 3),
				Envelop("removed-1", NotificationType.Removed, "{\"MessagesIds\":[\"fest-old\"]}", 4),
			});
			MenuContext.InboxService.Fetch();

			// The job waits until both notices are applied: the news item reads as read and only
			// fest-start remains among the popups.
			Assert.True(RunUntil(() => news.Read && festivals.PopupNotifications.Count == 1), Log);
			Assert.Equal(0, newsManager.UnreadNewsCount);
			Assert.Equal("fest-start", festivals.PopupNotifications[0].Id);
		}
	}

	[Collection("Engine")]
	public class ShopJobProcessTests
	{
		[Fact]
		public void TheShopJobsPassInAStartOfTheirOwn()
		{
			// Runs the AppJob methods of ShopJobTests in a separate process, so they boot the app
			// fresh and not inside this test host.
			AppJobs.RunInOwnProcess(typeof(ShopJobTests));
		}
	}
}
