using System;
using System.IO;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Host;
using MVCS.Controller;
using MVCS.Model;
using MVCS.Services;
using MVCS.Services.Happenings;
using UnityEngine;
using Xunit;
using Zenject;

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
		private static readonly string _replies = Path.Combine(Path.GetTempPath(), "menu-job-replies", Guid.NewGuid().ToString("N"));
		private static GameHost _host;
		private static DiContainer _menu;

		private static void Reply<T>(string route, T message)
		{
			string file = Path.Combine(_replies, route.Replace('/', Path.DirectorySeparatorChar) + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				new XmlSerializer(typeof(T)).Serialize(stream, message);
		}

		// Boots the app as the host does, to the Menu scene (its SceneContext runs MenuInstaller,
		// "MenuContext") and a loaded player, on the stand-in server with this test's replies.
		private static DiContainer BootMenu()
		{
			if (_menu != null)
				return _menu;
			Directory.CreateDirectory(_replies);
			LotteryReplies();
			ResetReplies();
			ChestReplies();
			BuffReplies();
			_host = GameHost.BootToLoadedPlayer(_replies);
			Assert.True(_host.PlayerLoaded, Log);
			// Back to the menu, as after a battle: the network manager kept from the first load
			// is up before the scene context starts the menu context. (On the host's first load
			// the scene context wakes before ResourcesInit.Start inits the network manager, so
			// that menu context stops half begun: it is ended first.)
			Game.Core.App.Instance.EndContext("MenuContext");
			UnityEngine.SceneManagement.SceneManager.LoadScene(GameHost.MenuScene);
			_host.Step();
			_host.Step();
			_menu = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
			return _menu;
		}

		// Runs frames (the server answers in real time) until the condition holds.
		private static bool RunUntil(Func<bool> condition)
		{
			for (int frame = 0; frame < 400; frame++)
			{
				if (condition())
					return true;
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
			return condition();
		}

		private static string Log
		{
			get { return string.Join("\n", _host.Log); }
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
			File.WriteAllText(Path.Combine(_replies, "garagewithtypes2.xml"), garage.Replace("<RegularChestsEnabled>false<", "<RegularChestsEnabled>true<"));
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
				BuffInfos = new Collection<BattleMechs.Client.Message.Buff.BuffInfo> { new BattleMechs.Client.Message.Buff.BuffInfo { Id = "armor" }, new BattleMechs.Client.Message.Buff.BuffInfo { Id = "speed" } },
				PlayerBuffs = new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage(),
			});
			Reply("buff/activate", new BattleMechs.Client.Message.Buff.BuffActivateConflictMessage
			{
				code = "BUFF_ACTIVATE_CONFLICT",
				CurrentBuffId = new IdWithString { id = "speed" },
				NewBuffId = new IdWithString { id = "armor" },
			});
		}

		private static LuckyHappening RefreshedLottery(DiContainer container)
		{
			var happenings = container.Resolve<IHappeningService>();
			container.Resolve<RequireFetchHappenings>().Dispatch();
			Assert.True(RunUntil(() => happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery) != null), Log);
			return happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery);
		}

		[MenuJob]
		public void ShowingTheLotteryListLoadsTheLotteryContainers()
		{
			DiContainer container = BootMenu();
			LuckyHappening lottery = RefreshedLottery(container);

			container.Resolve<ShowLotteryListSignal>().Dispatch();

			Assert.True(RunUntil(() => lottery.GachaContainers.Count == 1), Log);
			Assert.Equal("wheel", lottery.GachaContainers[0].Id);
		}

		[MenuJob]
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
			_host.Step();

			Assert.False(went);
			Assert.False(failed);
			Assert.Equal(Price.CurrencyType.HARD, asked);
			bool free = false;
			wallet.CheckEnoughMoney(new CurrencyCount(Price.CurrencyType.HARD, 0)).Then(() => free = true);
			Assert.True(free);
		}

		[MenuJob]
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

		[MenuJob]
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
			Assert.Equal(1, changed);

			chests.OpenAll();
			Assert.True(RunUntil(() => changed == 2), Log);
			Assert.False(chests.RegularChestsEnabled);
			Exception refused = null;
			chests.CachedStatus().Catch(e => refused = e);
			Assert.NotNull(refused);
		}

		[MenuJob]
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

		[MenuJob]
		public void TheBuffShopListsItsBuffsAndHoldsTheConflictOfAnActivation()
		{
			DiContainer container = BootMenu();
			var shop = container.Resolve<Game.Core.IBuffShopService>();
			int updated = 0;
			shop.OnStatusUpdated += () => updated++;
			Assert.True(RunUntil(() => updated == 1), Log);
			Assert.NotNull(shop.Find(x => x.Id == "speed"));

			shop.Activate("armor");

			var reader = new ConflictReader();
			Assert.True(RunUntil(() => { container.Inject(reader); return reader.Conflict != null; }), Log);
			Assert.Equal("speed", reader.Conflict.CurrentBuffId.id);
			Assert.Equal("armor", reader.Conflict.NewBuffId.id);
		}
	}

	/// <summary>A menu job test: it runs in the menu jobs' own process, and is skipped elsewhere.</summary>
	public sealed class MenuJobAttribute : FactAttribute
	{
		public const string ProcessVariable = "MENU_JOBS_PROCESS";

		public MenuJobAttribute()
		{
			if (Environment.GetEnvironmentVariable(ProcessVariable) != "1")
				Skip = "runs in the menu jobs' own process (MenuJobProcessTests)";
		}
	}

	[Collection("Engine")]
	public class MenuJobProcessTests
	{
		[Fact]
		public void TheMenuJobsPassInAStartOfTheirOwn()
		{
			var start = new System.Diagnostics.ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			foreach (string arg in new[] { "test", Path.Combine(AppContext.BaseDirectory, "Tests.dll"), "--filter", "FullyQualifiedName~Tests.Menu.MenuJobTests" })
				start.ArgumentList.Add(arg);
			start.Environment[MenuJobAttribute.ProcessVariable] = "1";
			using (var process = System.Diagnostics.Process.Start(start))
			{
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(300000));
				Assert.True(process.ExitCode == 0, output);
				Assert.Contains("Failed:     0", output);
				Assert.Contains("Skipped:     0", output);
			}
		}
	}
}
