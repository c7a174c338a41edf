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
	[Collection("Engine")]
	public class MenuJobTests : IDisposable
	{
		private readonly string _replies = Path.Combine(Path.GetTempPath(), "menu-job-replies", Guid.NewGuid().ToString("N"));
		private GameHost _host;

		public MenuJobTests()
		{
			EngineLoop.Reset();
			Directory.CreateDirectory(_replies);
		}

		public void Dispose()
		{
			if (_host != null)
				_host.Dispose();
		}

		private void Reply<T>(string route, T message)
		{
			string file = Path.Combine(_replies, route.Replace('/', Path.DirectorySeparatorChar) + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				new XmlSerializer(typeof(T)).Serialize(stream, message);
		}

		// Boots the app as the host does, to the Menu scene (its SceneContext runs MenuInstaller,
		// "MenuContext") and a loaded player, on the stand-in server with this test's replies.
		private DiContainer BootMenu()
		{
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
			return UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
		}

		// Runs frames (the server answers in real time) until the condition holds.
		private bool RunUntil(Func<bool> condition)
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

		private string Log
		{
			get { return string.Join("\n", _host.Log); }
		}

		private void LotteryHappening()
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
		}

		private LuckyHappening RefreshedLottery(DiContainer container)
		{
			var happenings = container.Resolve<IHappeningService>();
			container.Resolve<RequireFetchHappenings>().Dispatch();
			Assert.True(RunUntil(() => happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery) != null), Log);
			return happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery);
		}

		[Fact]
		public void ShowingTheLotteryListLoadsTheLotteryContainers()
		{
			LotteryHappening();
			Reply("gacha/container/list/LOTTERY", new GachaClientSettings
			{
				Gachas = new Collection<GachaContainerSettings> { new GachaContainerSettings { Id = "wheel" } },
			});
			DiContainer container = BootMenu();
			LuckyHappening lottery = RefreshedLottery(container);

			container.Resolve<ShowLotteryListSignal>().Dispatch();

			Assert.True(RunUntil(() => lottery.GachaContainers.Count == 1), Log);
			Assert.Equal("wheel", lottery.GachaContainers[0].Id);
		}
	}
}
