/*
 * Boots a SceneContext with a small installer that binds UpdateLastViewedLotterySignal to its
 * command. The stored lottery id is read back by injecting an optional field keyed by the
 * selected-container id. A second test drives TimerUtils.WaitFor through the engine loop with a
 * fixed frame time.
 */
using MVCS.Controller;
using MVCS.Model;
using MVCS.Services;
using Solvovel.App.MVCS.Installer;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Menu
{
	// The last viewed lottery, as the menu context keeps it: the signal MenuInstaller binds to
	// UpdateLastViewedLotteryCommand stores the id under the selected-container key, where the
	// lottery list mediator reads it; and the timer the lottery views count down with.
	[Collection("Engine")]
	public class LotteryCommandTests
	{
		public class LastViewedInstaller : MvcsInstaller
		{
			protected override void Install()
			{
				_commandBinder.Bind<UpdateLastViewedLotterySignal, UpdateLastViewedLotteryCommand>();
			}
		}

		public class SelectedReader
		{
			[Inject(Id = LuckyHappeningKeys.SelectedGachaContainer, Optional = true)]
			public string Selected;
		}

		public class Runner : MonoBehaviour
		{
		}

		private static SceneContext StartContext()
		{
			EngineLoop.Reset();
			var contextObject = new GameObject("SceneContext");
			// The object stays inactive until Installers is set, so the context's start-up, which
			// runs as the object becomes active, already sees the installer.
			contextObject.SetActive(false);
			var installer = contextObject.AddComponent<LastViewedInstaller>();
			var context = contextObject.AddComponent<SceneContext>();
			context.Installers = new MonoInstaller[] { installer };
			contextObject.SetActive(true);
			return context;
		}

		/// <summary>
		/// Optional = true lets injection leave the field null when nothing is bound under the key,
		/// which the first assertion relies on.
		/// </summary>
		private static string Selected(DiContainer container)
		{
			var reader = new SelectedReader();
			container.Inject(reader);
			return reader.Selected;
		}

		[Fact]
		public void TheLastViewedLotteryReplacesTheOneBefore()
		{
			DiContainer container = StartContext().Container;
			Assert.Null(Selected(container));

			container.Resolve<UpdateLastViewedLotterySignal>().Dispatch("wheel");
			container.Resolve<UpdateLastViewedLotterySignal>().Dispatch("cards");

			Assert.Equal("cards", Selected(container));
		}

		[Fact]
		public void TheTimerCompletesOnlyOnceItsSecondsHavePassed()
		{
			EngineLoop.Reset();
			bool done = false;
			new GameObject("timer").AddComponent<Runner>().StartCoroutine(TimerUtils.WaitFor(2, () => done = true));

			// Ten frames of 0.1 s make 1 s of the 2 s wait, so the timer is not done yet; twelve
			// more make 2.2 s, past the wait.
			EngineLoop.RunFrames(10, 0.1f);
			Assert.False(done);
			EngineLoop.RunFrames(12, 0.1f);
			Assert.True(done);
		}
	}
}
