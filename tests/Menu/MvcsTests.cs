/*
 * AskCommand and AnswerMediator record into static lists that StartContext clears, because the
 * container creates a new command for each dispatch and a mediator for each view. StartContext
 * builds the scene context on an inactive object, gives it the installer, and then activates it.
 */
using System.Collections.Generic;
using Solvovel.App.MVCS.Commands;
using Solvovel.App.MVCS.Installer;
using Solvovel.App.MVCS.Mediation;
using strange.extensions.signal.impl;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Menu
{
	// The MVCS framework the menu jobs rest on, joined as a scene does it: a scene context runs an
	// MvcsInstaller; a view's Awake registers it with the context's mediation binder, which creates
	// its mediator; a signal bound to a command runs a new command with the signal's values.
	[Collection("Engine")]
	public class MvcsTests
	{
		public class AskSignal : Signal<string, int>
		{
		}

		public class AskCommand : ICommand
		{
			public static readonly List<string> Runs = new List<string>();

			/// <summary>
			/// Both fields are filled from the values of the dispatched Signal&lt;string, int&gt;.
			/// </summary>
			[Inject] private string _text;
			[Inject] private int _count;

			public void Execute()
			{
				Runs.Add(_text + ":" + _count);
			}
		}

		public class AnswerView : UnityView
		{
			public string Shown;
		}

		public class AnswerMediator : IMediator
		{
			public static readonly List<string> Events = new List<string>();

			[Inject] private AnswerView _view;

			public void OnRegister()
			{
				_view.Shown = "registered";
				Events.Add("register");
			}

			public void OnRemove()
			{
				Events.Add("remove");
			}
		}

		public class TestInstaller : MvcsInstaller
		{
			protected override void Install()
			{
				_commandBinder.Bind<AskSignal, AskCommand>();
				_mediatorBinder.Bind<AnswerView, AnswerMediator>();
			}
		}

		private static SceneContext StartContext()
		{
			EngineLoop.Reset();
			AskCommand.Runs.Clear();
			AnswerMediator.Events.Clear();
			var contextObject = new GameObject("SceneContext");
			// The object stays inactive until Installers is set, so the context starts with the
			// installer already in place.
			contextObject.SetActive(false);
			var installer = contextObject.AddComponent<TestInstaller>();
			var context = contextObject.AddComponent<SceneContext>();
			context.Installers = new MonoInstaller[] { installer };
			contextObject.SetActive(true);
			return context;
		}

		[Fact]
		public void SignalRunsANewCommandWithTheDispatchedValuesEachTime()
		{
			var context = StartContext();
			// The signal comes from the container, where the installer's command binding put it.
			var signal = context.Container.Resolve<AskSignal>();

			signal.Dispatch("first", 1);
			signal.Dispatch("second", 2);

			Assert.Equal(new[] { "first:1", "second:2" }, AskCommand.Runs);
		}

		[Fact]
		public void ANullSignalValueIsRefusedAndTheNextDispatchStillRuns()
		{
			var context = StartContext();
			var signal = context.Container.Resolve<AskSignal>();

			// A null value throws and runs no command; the binding still works for the next
			// dispatch.
			Assert.ThrowsAny<System.Exception>(() => signal.Dispatch(null, 1));
			signal.Dispatch("after", 3);

			Assert.Equal(new[] { "after:3" }, AskCommand.Runs);
		}

		[Fact]
		public void ViewAwakeCreatesItsMediatorAndDestroyRemovesIt()
		{
			StartContext();
			var viewObject = new GameObject("view");
			// AddComponent on an active object runs Awake at once, so the mediator has already
			// registered before the assert.
			var view = viewObject.AddComponent<AnswerView>();

			Assert.Equal("registered", view.Shown);
			// Destroy is deferred, so a frame runs before the mediator's removal is checked.
			Object.Destroy(viewObject);
			EngineLoop.RunFrames(1, 0.02f);

			Assert.Equal(new[] { "register", "remove" }, AnswerMediator.Events);
		}
	}
}
