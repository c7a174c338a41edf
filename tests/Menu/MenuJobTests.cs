using System;
using System.IO;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using MVCS.Controller;
using MVCS.Model;
using MVCS.Services;
using MVCS.Services.Happenings;
using UnityEngine;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The menu jobs, run as the program joins them: the host boots the app to the Menu scene
	// (its SceneContext with MenuInstaller, "MenuContext"), the job's signal, command or service
	// comes from that container, and the stand-in server answers with the replies the test keeps.
	//
	// The app is made once a process (Game.Core.App stays for the process, as on a device), so
	// the jobs share one start, in a process of their own (MenuJobProcessTests runs them): its
	// replies folder holds every job's replies, written before it.
	[Collection("Engine")]
	public class MenuJobTests
	{
		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				LotteryReplies();
				ResetReplies();
				ChestReplies();
				BuffReplies();
			});
		}

		private static void LotteryReplies()
		{
			Reply("happening/list1", new GarageBadgesSettings
			{
				GarageBadgeMessages = new Collection<GarageBadgeMessage>
				{
					new GarageBadgeMessage
					{
						Id = "lucky",
						GachaPresetType = "LOTTERY",
						DateRangeWithId = new DateRangeWithId { id = "lucky", fromTime = 0, toTime = long.MaxValue / 2 },
					},
				},
			});
			Reply("gacha/container/list/LOTTERY", new GachaClientSettings
			{
				Gachas = new Collection<GachaContainerSettings> { new GachaContainerSettings { Id = "wheel" } },
			});
		}

		private static void ResetReplies()
		{
			Reply("gacha/container/reset", new PlayerRewardMessage
			{
				OverrideContainer = new GachaContainerSettings { Id = "wheel", LotteryStyleId = "reset" },
			});
		}

		// The player's garage as shipped, with the regular chests switched on.
		private static void ChestReplies()
		{
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage.Replace("<RegularChestsEnabled>false<", "<RegularChestsEnabled>true<"));
			Reply("chest/regular/status", new BattleMechs.Client.Message.Chest.RegularChestStatusMessage
			{
				ChestRewardMessages = new Collection<BattleMechs.Client.Message.Chest.ChestRewardMessage>(),
				RegularChestInfoLite = new BattleMechs.Client.Message.Chest.RegularChestInfoLite { CurrentCount = 3, Capacity = 3, ServerDeltaTime = -1 },
			});
			Reply("chest/battle/status", new BattleMechs.Client.Message.Chest.BattleChestStatusMessage
			{
				CurrentHonor = 30,
				BattleChestInfoMessages = new Collection<BattleMechs.Client.Message.Chest.BattleChestInfoMessage>
				{
					new BattleMechs.Client.Message.Chest.BattleChestInfoMessage { LeagueType = "BRONZE", RequiredHonor = 50, Status = "OPEN" },
					new BattleMechs.Client.Message.Chest.BattleChestInfoMessage { LeagueType = "GOLD", RequiredHonor = 100, Status = "OPEN" },
				},
			});
			Reply("chest/regular/open", new ErrorMessage { code = "CHESTS_DISABLED" });
		}

		private static void BuffReplies()
		{
			Reply("buff/shop", new BattleMechs.Client.Message.Buff.BuffsInfoMessage
			{
				BuffInfos = new Collection<BattleMechs.Client.Message.Buff.BuffInfo> { Buff("armor", 20, 5), Buff("speed", 10, 10) },
				PlayerBuffs = new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage(),
			});
			Reply("buff/activate", new BattleMechs.Client.Message.Buff.BuffActivateConflictMessage
			{
				code = "BUFF_ACTIVATE_CONFLICT",
				CurrentBuffId = new IdWithString { id = "speed" },
				NewBuffId = new IdWithString { id = "armor" },
			});
			Reply("buff/replace", new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage
			{
				ActiveBuffs = new Collection<BattleMechs.Client.Message.Buff.ActiveBuff> { new BattleMechs.Client.Message.Buff.ActiveBuff { id = "armor", Classifier = "armor", ActiveTill = long.MaxValue / 2 } },
				StoredBuffs = new Collection<BattleMechs.Client.Message.Buff.StoredBuff>(),
			});
		}

		// A battle buff with its personal and clan percentages.
		private static BattleMechs.Client.Message.Buff.BuffInfo Buff(string id, decimal personal, decimal clan)
		{
			return new BattleMechs.Client.Message.Buff.BuffInfo { Id = id, Classifier = id, Type = "Battle", Percentage = personal, ClanPercentage = clan, ShowInShop = true,
				Prices = new Collection<IdWithLong> { new IdWithLong { id = "HARD", value = 50 } } };
		}

		private static LuckyHappening RefreshedLottery(DiContainer container)
		{
			var happenings = container.Resolve<IHappeningService>();
			container.Resolve<RequireFetchHappenings>().Dispatch();
			Assert.True(RunUntil(() => happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery) != null), Log);
			return happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery);
		}

		[AppJob]
		public void ShowingTheLotteryListLoadsTheLotteryContainers()
		{
			DiContainer container = BootMenu();
			LuckyHappening lottery = RefreshedLottery(container);

			container.Resolve<ShowLotteryListSignal>().Dispatch();

			Assert.True(RunUntil(() => lottery.GachaContainers.Count == 1), Log);
			Assert.Equal("wheel", lottery.GachaContainers[0].Id);
		}

		[AppJob]
		public void OpeningWithoutEnoughMoneyAsksTheBankInsteadOfOpening()
		{
			DiContainer container = BootMenu();
			var wallet = container.Resolve<MVCS.Services.Player.IWalletService>();
			Price.CurrencyType? asked = null;
			container.Resolve<BuyCurrencySignal>().AddListener((currency, key) => asked = currency);
			bool went = false, failed = false;

			wallet.CheckEnoughMoney(new CurrencyCount(Price.CurrencyType.HARD, long.MaxValue))
				.Then(() => went = true)
				.Catch(e => failed = true);
			AppJobs.Host.Step();

			Assert.False(went);
			Assert.False(failed);
			Assert.Equal(Price.CurrencyType.HARD, asked);
			bool free = false;
			wallet.CheckEnoughMoney(new CurrencyCount(Price.CurrencyType.HARD, 0)).Then(() => free = true);
			Assert.True(free);
		}

		[AppJob]
		public void ResettingALotteryReplacesItsContainerAndTellsTheViews()
		{
			DiContainer container = BootMenu();
			LuckyHappening lottery = RefreshedLottery(container);
			bool loaded = false;
			lottery.LoadGachaContainers().Then(() => loaded = true);
			Assert.True(RunUntil(() => loaded), Log);
			GachaContainerSettings told = null;
			container.Resolve<GachaResetSignal>().AddListener(reset => told = reset);

			lottery.ResetContainer("wheel");

			Assert.True(RunUntil(() => told != null), Log);
			Assert.Equal("reset", told.LotteryStyleId);
			Assert.Same(told, lottery.GachaContainers.Find(x => x.Id == "wheel"));
		}

		[AppJob]
		public void RegularChestStatusComesFromTheServerUntilItSaysChestsAreDisabled()
		{
			DiContainer container = BootMenu();
			var chests = container.Resolve<MVCS.Services.Chests.IChestService>();
			int changed = 0;
			container.Resolve<MVCS.Controller.ChestStatusChanged>().AddListener(() => changed++);
			Assert.True(chests.RegularChestsEnabled);
			BattleMechs.Client.Message.Chest.RegularChestStatusMessage status = null;

			chests.CachedStatus().Then(x => status = x);
			Assert.True(RunUntil(() => status != null), Log);
			Assert.Equal(3, status.RegularChestInfoLite.CurrentCount);
			// (The garage's chests panel may have asked for the status first.)
			int announced = changed;

			chests.OpenAll();
			Assert.True(RunUntil(() => changed == announced + 1), Log);
			Assert.False(chests.RegularChestsEnabled);
			Exception refused = null;
			chests.CachedStatus().Catch(e => refused = e);
			Assert.NotNull(refused);
		}

		[AppJob]
		public void ABattleChestRewardComesFromTheServersBattleChestStatus()
		{
			DiContainer container = BootMenu();
			var battleChests = container.Resolve<MVCS.Services.Chests.IBattleChestService>();
			BattleMechs.Client.Message.Chest.BattleChestInfoMessage gold = null;

			battleChests.GetRewardForChestType("GOLD").Then(x => gold = x);

			Assert.True(RunUntil(() => gold != null), Log);
			Assert.Equal(100, gold.RequiredHonor);
			Assert.NotNull(battleChests.Honor);
		}

		public class ConflictReader
		{
			[Inject(Id = "ConflictedBuffIds", Optional = true)]
			public BattleMechs.Client.Message.Buff.BuffActivateConflictMessage Conflict;
		}

		// The buff shop screen lists its buffs with their prices, in their type's colour, and counts the
		// active ones; a buff's buy button activates it, and the conflict shows its popup, the new
		// buff's values coloured better or worse, whose buy button replaces the active buff with the
		// new one.
		[AppJob]
		public void TheBuffShopListsItsBuffsAndAConflictingActivationReplacesTheActiveBuffFromItsPopup()
		{
			DiContainer container = BootMenu();
			var shop = LoadedBuffShop(container);
			Assert.NotNull(shop.Find(x => x.Id == "speed"));
			GameUI.BuffListElement[] rows = BattleBuffRows();
			Assert.All(rows, row => Assert.Contains(row.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == "50"));
			Assert.All(rows, row => Assert.Equal(global::Host.GameHost.BuffColor(BuffShopMode.Battle), row.transform.Find("_bg").GetComponent<UnityEngine.UI.Image>().color));
			Func<string> count = () => UnityEngine.Object.FindObjectOfType<MVCS.View.Buffs.BuffShopView>().transform.Find("_activeBuffsCount0").GetComponent<UnityEngine.UI.Text>().text;
			Assert.Equal("0", count());

			// The armor's buy button (the first row the shop lists).
			var buy = rows[0].GetComponentsInChildren<UnityEngine.UI.Button>().Single(button => button.name == "_buyInactiveButton");
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(buy.gameObject));

			var reader = new ConflictReader();
			Assert.True(RunUntil(() => { container.Inject(reader); return reader.Conflict != null; }), Log);
			Assert.Equal("speed", reader.Conflict.CurrentBuffId.id);
			Assert.Equal("armor", reader.Conflict.NewBuffId.id);

			MVCS.View.Buffs.BuffConflictPopupView popup = null;
			Assert.True(RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<MVCS.View.Buffs.BuffConflictPopupView>()) != null && popup.gameObject.activeInHierarchy), Log);
			Func<string, UnityEngine.UI.Text> value = name => popup.transform.Find(name).GetComponent<UnityEngine.UI.Text>();
			Assert.Equal(("20%", Color.green), (value("_newPersonal").text, value("_newPersonal").color));
			Assert.Equal(("5%", Color.red), (value("_newClan").text, value("_newClan").color));
			Assert.Equal(global::Host.GameHost.BuffColor(BuffShopMode.Battle), popup.transform.Find("_color").GetComponent<UnityEngine.UI.Image>().color);
			PopupJobTests.Click(popup, "_buyButton");
			Assert.True(RunUntil(() => popup == null && shop.Active.Count == 1), Log);
			Assert.Equal("armor", shop.Active[0].id);
			Assert.Equal("1", count());
		}

		// A buff bought for an hour: its row, on the buff shop's battle list, counts its time left down.
		[AppJob]
		public void ABoughtBuffsRowCountsItsTimeLeftDown()
		{
			var shop = LoadedBuffShop(BootMenu());
			GameUI.BuffListElement[] rows = BattleBuffRows();
			// This job's answers; the shop's are given back, and the buff disabled, after it.
			var bought = new BattleMechs.Client.Message.Buff.ActiveBuff { id = "armor", Classifier = "armor", ActiveTill = ServerTimeUtils.currentServerTime + 3600000 };
			Reply("buff/activate", new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage { ActiveBuffs = new Collection<BattleMechs.Client.Message.Buff.ActiveBuff> { bought }, StoredBuffs = new Collection<BattleMechs.Client.Message.Buff.StoredBuff>() });
			Reply("buff/disable/all", new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage { ActiveBuffs = new Collection<BattleMechs.Client.Message.Buff.ActiveBuff>(), StoredBuffs = new Collection<BattleMechs.Client.Message.Buff.StoredBuff>() });
			try
			{
				var buy = rows[0].GetComponentsInChildren<UnityEngine.UI.Button>().Single(button => button.name == "_buyInactiveButton");
				Assert.True(UnityEngine.EventSystems.EventSystem.Click(buy.gameObject));

				Func<UnityEngine.UI.Text> timer = () => UnityEngine.Object.FindObjectsOfType<GameUI.BuffListElement>()
					.Single(row => row.GetComponentsInChildren<UnityEngine.UI.Text>().Any(text => text.text == "20%")).transform.Find("_timer").GetComponent<UnityEngine.UI.Text>();
				Assert.True(RunUntil(() => shop.Active.Count == 1 && timer().text == UIUtils.GetStringForSeconds(shop.Find(x => x.Id == "armor").GetElapsedTimeInSeconds())), Log);
			}
			finally
			{
				BuffReplies();
				shop.DisableAll();
				Assert.True(RunUntil(() => shop.Active.Count == 0), Log);
			}
		}

		// The buff shop service, once its catalogue is in.
		private static Game.Core.IBuffShopService LoadedBuffShop(DiContainer container)
		{
			var shop = container.Resolve<Game.Core.IBuffShopService>();
			int updated = 0;
			// Told once the catalogue is in (also by a request the menu made before, in the same frame).
			shop.OnStatusUpdated += () => updated++;
			Assert.True(RunUntil(() => updated > 0), Log);
			return shop;
		}

		// The buff shop's battle buffs, from its mode button (the shop shown again while a screen
		// another job opened, such as the lottery list, comes after it).
		private static GameUI.BuffListElement[] BattleBuffRows()
		{
			var screens = Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager;
			Assert.True(RunUntil(() =>
			{
				if (!screens.InTransition && screens.GetCurrentScreenType() != GameUI.ScreensManager.Screens.BuffShop)
					GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.BuffShop);
				return Tests.Screens.ScreenJobTests.Showing(GameUI.ScreensManager.Screens.BuffShop);
			}), Log);
			var battle = UnityEngine.Object.FindObjectsOfType<MVCS.View.Gacha.Buffs.Widgets.BuffShopModeButton>().Single(mode => mode.Mode == BuffShopMode.Battle);
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(battle.GetComponentInChildren<UnityEngine.UI.Button>().gameObject));
			GameUI.BuffListElement[] rows = null;
			Assert.True(RunUntil(() => (rows = UnityEngine.Object.FindObjectsOfType<GameUI.BuffListElement>()).Length == 2), Log);
			return rows;
		}
	}

	[Collection("Engine")]
	public class MenuJobProcessTests
	{
		[Fact]
		public void TheMenuJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MenuJobTests));
		}
	}
}
