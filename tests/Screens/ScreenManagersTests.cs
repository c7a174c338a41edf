/*
 * Builds the Menu scene's UI by hand and checks how ScreensManager and DialogManager switch
 * screens, keep history and queue windows. The constructor ends the application context and
 * restarts it partway, then assembles an inactive UIRoot whose managers get their private fields
 * through GameHost.Set before the root is switched on. Screen and window prefabs live under an
 * inactive holder and are registered with Resources by path, so ShowScreen finds each test's
 * prefabs by name. Screen switches and window display span frames, so every check waits through
 * EngineLoop until the manager leaves its transition or a window's object turns active.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	/// <summary>
	/// The menu's screen and dialog managers as the Menu scene holds them: a "UIRoot" canvas with
	/// the screens manager, the dialog manager and the fade controller under it, and the services
	/// the screens manager loads screens through. Screen prefabs are given to Resources under
	/// "UI/Screens/&lt;name&gt;" as the build packs them; ShowScreen loads and instantiates them.
	/// </summary>
	[Collection("Engine")]
	public class ScreenManagersTests : IDisposable
	{
		/// <summary>
		/// Frame limit for every RunUntil in these tests; each wait is asserted true, so a
		/// condition never met fails the test instead of looping forever.
		/// </summary>
		private const int MaxFrames = 300;
		/// <summary>
		/// The context is ended and begun again under this name in the constructor.
		/// </summary>
		private const string ContextName = "ApplicationContext";

		private readonly GameObject _prefabs;
		private readonly GameObject _root;
		private readonly ScreensManager _screens;
		private readonly DialogManager _dialogs;
		private readonly RectTransform _panelRoot;

		public ScreenManagersTests()
		{
			EngineLoop.Reset();

			// Prefabs are kept under an inactive holder, so they never wake; Instantiate copies
			// them out active.
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
			// It is registered before App.Instance is first read below, so it is already in
			// Resources when the context begins.
			Prefab("Core/CoroutineApiProvider").AddComponent<CoroutineApiProvider>();

			// The application context as the app begins it. Without packed quality presets (engine
			// content) its quality service stops it there, after the update queue, the coroutine
			// runner and the resources service have begun: the services the screens and the mail
			// (which dialogs come by) run on. It is begun again on this fresh engine.
			App app = null;
			// The read is repeated once after the exception, and app is used next with no null
			// check, so the second read must return the instance.
			try
			{
				app = App.Instance;
			}
			catch (ArgumentOutOfRangeException)
			{
				app = App.Instance;
			}
			app.EndContext(ContextName);
			// The ended services' objects go at the end of the frame.
			EngineLoop.Step();
			// BeginContext is expected to stop with the same exception as the first read; the two
			// asserts after it confirm the services begun before that stop are set.
			Assert.Throws<ArgumentOutOfRangeException>(() => app.BeginContext(ContextName));
			Assert.NotNull(ApplicationContext.ResourcesService);
			Assert.NotNull(ApplicationContext.QualityService);

			_root = new GameObject("UIRoot");
			// The root stays inactive until every child and serialized field is in place, since
			// Unity wakes no component on an inactive object; activating it at the end wakes them
			// all with their fields already set.
			_root.SetActive(false);
			_root.AddComponent<RectTransform>();
			_root.AddComponent<Canvas>();
			_root.AddComponent<CanvasScaler>();
			var byHeight = _root.AddComponent<ChangeScaleFactorByHeight>();
			byHeight.scaleFactors = new[] { new ChangeScaleFactorByHeight.HeightToScale { scaleFactor = 1f } };
			_root.AddComponent<CoreGameUIRoot>();

			_screens = Child("ScreensManager").AddComponent<ScreensManager>();
			_panelRoot = Child("ResourcePanel").GetComponent<RectTransform>();
			// The manager's rect points at the ResourcePanel child, which is where the panel tests
			// later look for a screen's resource panel.
			Host.GameHost.Set(_screens, "_rectTransform", _panelRoot);

			var dialogsObject = Child("DialogManager");
			_dialogs = dialogsObject.AddComponent<DialogManager>();
			var background = Child("Background").AddComponent<RawImage>();
			// The background starts inactive; a later test expects it active only while a dialog
			// is open.
			background.gameObject.SetActive(false);
			Host.GameHost.Set(_dialogs, "_dialogsRoot", Child("Dialogs").transform);
			Host.GameHost.Set(_dialogs, "_popupsRoot", Child("Popups").transform);
			Host.GameHost.Set(_dialogs, "_background", background);
			// The dialog manager's own rect is where a later test expects a dialog's resource
			// panel to be parented.
			Host.GameHost.Set(_dialogs, "_rectTransform", dialogsObject.GetComponent<RectTransform>());

			var fade = Child("FadeInOutController");
			fade.AddComponent<RawImage>();
			var fadeController = fade.AddComponent<FadeInOutController>();
			fadeController.canvasGroup = fade.AddComponent<CanvasGroup>();
			// The scene gives the fade its blur shader.
			fadeController.blurShader = Shader.Find("Hidden/FastBlur");

			// MenuContext.CoreGameUI is reached through the type, so it outlives the test unless
			// Dispose clears it.
			MenuContext.CoreGameUI = new CoreGameUI();
			_root.SetActive(true);
			// One frame lets the components woken by activation run before any test acts.
			EngineLoop.Step();
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(_root);
			UnityEngine.Object.Destroy(_prefabs);
			// Unity carries out Destroy only at the end of the frame, so this Step removes both
			// trees before CoreGameUI is cleared.
			EngineLoop.Step();
			MenuContext.CoreGameUI = null;
			// Lets the mail still queued be delivered while its runner lives.
			EngineLoop.RunFrames(5);
		}

		private GameObject Child(string name)
		{
			// Each child gets a RectTransform, and worldPositionStays false keeps its local layout
			// as set, not adjusted to the canvas.
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(_root.transform, false);
			return go;
		}

		private GameObject Prefab(string path)
		{
			// Names the object after the last path segment: "UI/Screens/Garage" gives "Garage";
			// with no slash, LastIndexOf gives -1 and Substring(0) keeps the whole path.
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			// Registered under the full path, which is the key a later load by that path must
			// match.
			Resources.Register(path, go);
			return go;
		}

		/// <summary>A screen prefab as the build packs it: an object named as the screen, with its UIScreen.</summary>
		private UIScreen ScreenPrefab(ScreensManager.Screens type, bool savedInHistory = true)
		{
			// The path comes from the enum's name, so Screens.Garage registers
			// "UI/Screens/Garage", and the shown screen carries the name "Garage".
			GameObject go = Prefab("UI/Screens/" + type);
			go.AddComponent<RectTransform>();
			var screen = go.AddComponent<UIScreen>();
			// Whether Back can return to this screen; the Matchmaking test passes false.
			Host.GameHost.Set(screen, "_isSavedInHistory", savedInHistory);
			return screen;
		}

		private void Show(ScreensManager.Screens type)
		{
			_screens.ShowScreen(type);
			// Waits for both the end of the transition and the asked type, so a switch that ends
			// on a different screen still fails, and the message names the screen asked for.
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition && _screens.GetCurrentScreenType() == type, MaxFrames), "screen " + type + " did not show");
		}

		private void Back()
		{
			// ShowPrevScreen returns false when there is nothing to go back to; here that counts
			// as a failure. The wait below checks only that the transition ended, not which screen
			// is current.
			Assert.True(_screens.ShowPrevScreen());
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition, MaxFrames));
		}

		[Fact]
		public void AShownScreenIsLoadedFromItsPrefabAndBecomesCurrent()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);

			Show(ScreensManager.Screens.Garage);

			UIScreen current = _screens.currentScreen;
			Assert.Equal("Garage", current.name);
			Assert.True(current.gameObject.activeSelf);
			// The loaded screen is instantiated directly under the manager's transform.
			Assert.Same(_screens.transform, current.transform.parent);
			// With one screen shown there is no previous one.
			Assert.Null(_screens.GetPrevScreen());
		}
			[Fact]
		public void BackReturnsToThePreviousScreenWithoutGrowingTheHistory()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);

			Show(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Bank);
			Assert.Equal("Garage", _screens.GetPrevScreenName());

			Back();

			Assert.Equal(ScreensManager.Screens.Garage, _screens.GetCurrentScreenType());
			// Back consumes the history entry rather than recording Bank, so after one Back
			// nothing is left and a further ShowPrevScreen returns false.
			Assert.Null(_screens.GetPrevScreen());
			Assert.False(_screens.ShowPrevScreen());
		}

		[Fact]
		public void AScreenKeptOutOfHistoryIsSkippedByBack()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Matchmaking, savedInHistory: false);
			ScreenPrefab(ScreensManager.Screens.Bank);

			Show(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Matchmaking);
			Show(ScreensManager.Screens.Bank);

			Back();

			// Matchmaking was not saved in history, so Back from Bank lands on Garage.
			Assert.Equal(ScreensManager.Screens.Garage, _screens.GetCurrentScreenType());
		}

		[Fact]
		public void ASwitchAskedDuringATransitionIsDropped()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);

			_screens.ShowScreen(ScreensManager.Screens.Garage);
			// Made in the same frame as the first request, while its transition is still running.
			_screens.ShowScreen(ScreensManager.Screens.Bank);
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition && _screens.currentScreen != null, MaxFrames));
			// Twenty more frames show the dropped request is not replayed later.
			EngineLoop.RunFrames(20);

			Assert.Equal(ScreensManager.Screens.Garage, _screens.GetCurrentScreenType());
		}

		[Fact]
		public void AnAbsentScreenPrefabLeavesNoScreenUntilTheNextSwitch()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);
			Show(ScreensManager.Screens.Garage);

			// No "UI/Screens/Inbox" is packed: Resources.Load gives null and instantiating it
			// fails inside the transition. The screen left was closed and none is shown; the
			// manager stays marked in transition.
			_screens.ShowScreen(ScreensManager.Screens.Inbox);
			EngineLoop.RunFrames(30);
			Assert.True(_screens.InTransition);
			Assert.True(_screens.currentScreen == null);
			Assert.Null(_screens.GetCurrentScreenType());

			// The next switch shows its screen, and the screen left before the failure is still
			// the one to go back to.
			Show(ScreensManager.Screens.Bank);
			// Inbox never became current, so the failed switch recorded nothing and Garage stays
			// the previous screen.
			Assert.Equal("Garage", _screens.GetPrevScreenName());
		}

		/// <summary>The bank's screen prefab with a resource panel in its settings, and the garage's without.</summary>
		private void BankWithPanelAndGarage()
		{
			GameObject panelPrefab = Prefab("UI/ResourcePanel");
			panelPrefab.AddComponent<RectTransform>();
			panelPrefab.AddComponent<ResourcePanel>();
			UIScreen bank = ScreenPrefab(ScreensManager.Screens.Bank);
			var settings = bank.gameObject.AddComponent<ResourcePanelSettings>();
			settings.PanelPrefab = panelPrefab;
			settings.SubPanels = new SubPanelSettings[] { null };
			// The settings are both a component on the screen's object and the value of its
			// private _resourcePanelSettings field.
			Host.GameHost.Set(bank, "_resourcePanelSettings", settings);
			ScreenPrefab(ScreensManager.Screens.Garage);
		}

		[Fact]
		public void AScreenWithPanelSettingsGetsItsResourcePanelUntilTheNextScreen()
		{
			BankWithPanelAndGarage();

			Show(ScreensManager.Screens.Bank);
			ResourcePanel panel = _panelRoot.GetComponentInChildren<ResourcePanel>();
			Assert.NotNull(panel);
			Assert.Same(_panelRoot, panel.transform.parent);

			Show(ScreensManager.Screens.Garage);
			// The extra Step lets an end-of-frame destroy finish; panel == null is Unity's check
			// for a destroyed object.
			EngineLoop.Step();
			Assert.True(panel == null);
			Assert.Null(_panelRoot.GetComponentInChildren<ResourcePanel>());
		}

		[Fact]
		public void ACachedScreenShownAgainGetsItsResourcePanelAgain()
		{
			BankWithPanelAndGarage();
			// The bank is kept loaded when left, only hidden, and is shown again from the cache.
			Host.GameHost.Set(_screens, "_alwaysCached", new List<ScreensManager.Screens> { ScreensManager.Screens.Bank });

			Show(ScreensManager.Screens.Bank);
			UIScreen bank = _screens.currentScreen;
			Show(ScreensManager.Screens.Garage);
			EngineLoop.Step();
			Assert.Null(_panelRoot.GetComponentInChildren<ResourcePanel>());
			Show(ScreensManager.Screens.Bank);

			// The same instance shows that the cached object was reused, not loaded again from its
			// prefab.
			Assert.Same(bank, _screens.currentScreen);
			ResourcePanel panel = _panelRoot.GetComponentInChildren<ResourcePanel>();
			Assert.NotNull(panel);
			Assert.Same(_panelRoot, panel.transform.parent);
		}
			private static InfoPopup Popup(string name, bool canShowInIdle, params ScreensManager.Screens[] mask)
		{
			// The mask is copied into a new list, and the blacklist starts empty, so tests can
			// change either list afterwards.
			return Window<InfoPopup>(name, popup =>
			{
				popup.CanShowInIdle = canShowInIdle;
				popup.screensMask = new List<ScreensManager.Screens>(mask);
				popup.screenBlacklist = new List<ScreensManager.Screens>();
			});
		}

		/// <summary>A window with its behaviour, as a dialog prefab holds them; its hide button closes it.</summary>
		private static T Window<T>(string name, Action<T> setup = null) where T : DialogBehaviour
		{
			var windowObject = new GameObject(name);
			windowObject.AddComponent<RectTransform>();
			Window window = windowObject.AddComponent<Window>();
			// The behaviour sits on its own object, not on the window; SetParentWindow is what
			// ties the two.
			var behaviour = new GameObject(name + "Behaviour").AddComponent<T>();
			behaviour.AutoCreateBackground = false;
			if (setup != null)
				setup(behaviour);
			behaviour.SetParentWindow(window);
			// The third callback is the one the hide button runs, and it closes the window.
			window.Bind(null, null, () =>
			{
				window.Close();
			}, null);
			return behaviour;
		}

		private static bool Shown(DialogBehaviour window)
		{
			// activeSelf reads the window's own flag, whatever its parents' state.
			return window.ParentWindow.gameObject.activeSelf;
		}

		[Fact]
		public void APopupShowsOnlyOnTheScreensOfItsMask()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);
			Show(ScreensManager.Screens.Garage);

			InfoPopup popup = Popup("BankPopup", true, ScreensManager.Screens.Bank);
			EngineLoop.RunFrames(10);
			// Garage is not in the popup's mask, so after ten frames it has still not appeared.
			Assert.False(Shown(popup));

			Show(ScreensManager.Screens.Bank);
			// It appears once Bank becomes current, so the popup was kept waiting rather than
			// dropped.
			Assert.True(EngineLoop.RunUntil(() => Shown(popup), MaxFrames));
		}

		[Fact]
		public void WithTheBlacklistOnTheMaskIsIgnored()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);

			InfoPopup popup = Popup("AnyPopup", true, ScreensManager.Screens.Bank);
			popup.useScreenBlacklist = true;
			// With the blacklist on and empty, the mask, which names only Bank, no longer stops
			// the popup on Garage.
			Assert.True(popup.CanBeShownOnScreen());

			popup.screenBlacklist.Add(ScreensManager.Screens.Garage);
			Assert.False(popup.CanBeShownOnScreen());

			popup.useScreenBlacklist = false;
			// With the blacklist off, the mask decides again, and Garage is allowed only once it
			// is added to the mask.
			Assert.False(popup.CanBeShownOnScreen());
			popup.screensMask.Add(ScreensManager.Screens.Garage);
			Assert.True(popup.CanBeShownOnScreen());
		}

		[Fact]
		public void APopupNotMeantForIdleWaitsForTheNextScreenShown()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);
			Show(ScreensManager.Screens.Garage);
			// These frames let the moment right after Garage was shown pass, so the popup arrives
			// on an idle screen.
			EngineLoop.RunFrames(5);

			InfoPopup popup = Popup("StartPopup", false, ScreensManager.Screens.Garage, ScreensManager.Screens.Bank);
			EngineLoop.RunFrames(10);
			Assert.False(Shown(popup));

			// Right after a screen is shown, queued popups may show even if not meant for idle.
			Show(ScreensManager.Screens.Bank);
			Assert.True(EngineLoop.RunUntil(() => Shown(popup), MaxFrames));
		}

		[Fact]
		public void AnIdlePopupShowsAtOnceOnItsScreen()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);
			// As above, the popup arrives after the screen has settled.
			EngineLoop.RunFrames(5);

			InfoPopup popup = Popup("IdlePopup", true, ScreensManager.Screens.Garage);

			Assert.True(EngineLoop.RunUntil(() => Shown(popup), MaxFrames));
		}
			[Fact]
		public void ADialogStaysWithItsScreenAndComesBackWithIt()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);
			Show(ScreensManager.Screens.Garage);

			DialogBehaviour dialog = Window<DialogBehaviour>("GarageDialog");
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog), MaxFrames));

			Show(ScreensManager.Screens.Bank);
			// Leaving the screen hides the dialog's window without closing it, and Back shows it
			// again.
			Assert.False(Shown(dialog));

			Back();
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog), MaxFrames));
		}

		[Fact]
		public void APopupWaitsWhileADialogIsOpenUnlessItMayInterruptDialogs()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);
			DialogBehaviour dialog = Window<DialogBehaviour>("GarageDialog");
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog), MaxFrames));

			InfoPopup waiting = Popup("WaitingPopup", true, ScreensManager.Screens.Garage);
			InfoPopup interrupting = Popup("TooltipPopup", true, ScreensManager.Screens.Garage);
			interrupting.CanInterruptDialogs = true;

			Assert.True(EngineLoop.RunUntil(() => Shown(interrupting), MaxFrames));
			// Both popups allow Garage and idle, so only CanInterruptDialogs separates the one
			// shown over the open dialog from the one kept waiting.
			Assert.False(Shown(waiting));
		}

		[Fact]
		public void ClosingTheActiveWindowClosesThePopupBeforeTheDialog()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);
			DialogBehaviour dialog = Window<DialogBehaviour>("GarageDialog");
			InfoPopup popup = Popup("TooltipPopup", true, ScreensManager.Screens.Garage);
			popup.CanInterruptDialogs = true;
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog) && Shown(popup), MaxFrames));
			Window dialogWindow = dialog.ParentWindow;
			Window popupWindow = popup.ParentWindow;

			// The popup opened last is closed first; its window object is destroyed, which the
			// Unity null checks after three frames confirm.
			Assert.True(_dialogs.CloseActiveWindow());
			EngineLoop.RunFrames(3);
			Assert.True(popupWindow == null);
			Assert.True(dialogWindow != null);

			Assert.True(_dialogs.CloseActiveWindow());
			EngineLoop.RunFrames(3);
			Assert.True(dialogWindow == null);
			// With nothing open, CloseActiveWindow returns false.
			Assert.False(_dialogs.CloseActiveWindow());
		}
			[Fact]
		public void ShowingTheCurrentScreenAgainDoesNothingAndAPayloadReachesTheScreen()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);
			Show(ScreensManager.Screens.Garage);
			UIScreen garage = _screens.currentScreen;

			_screens.ShowScreen(ScreensManager.Screens.Garage);
			// Asking for the current screen starts no transition at all, so InTransition is
			// already false right after the call.
			Assert.False(_screens.InTransition);
			EngineLoop.RunFrames(10);
			Assert.Same(garage, _screens.currentScreen);
			Assert.Null(_screens.GetPrevScreen());

			var payload = new Dictionary<string, string> { { "tab", "offers" } };
			UIScreen.Show(ScreensManager.Screens.Bank, payload);
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition && _screens.GetCurrentScreenType() == ScreensManager.Screens.Bank, MaxFrames));
			// The static UIScreen.Show reaches the same manager, and the very dictionary passed in
			// ends up as the Bank screen's Payload.
			Assert.Same(payload, _screens.currentScreen.Payload);
		}

		[Fact]
		public void APopupPrefabIsMadeUnderTheHiddenCanvasAndAnAbsentOneGivesNothing()
		{
			GameObject prefab = Prefab("UI/Popups/TestPopup");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<Window>();

			Window made = UIUtils.InstantinateElement<Window>("UI/Popups/TestPopup");

			Assert.NotNull(made);
			Assert.NotSame(prefab, made.gameObject);
			Canvas canvas = made.transform.parent.GetComponent<Canvas>();
			// The element is made under a parent whose Canvas is disabled, so it is created
			// without being drawn.
			Assert.False(canvas.enabled);
			Assert.Null(UIUtils.InstantinateElement("UI/Popups/NoSuchPopup"));
			// For an unregistered path both overloads return null rather than throwing.
			Assert.Null(UIUtils.InstantinateElement<Window>("UI/Popups/NoSuchPopup"));
		}
			[Fact]
		public void AnOpenDialogSuspendsTheScreenBehindItsSnapshotUntilItCloses()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);
			UIScreen garage = _screens.currentScreen;
			GameObject background = _root.transform.Find("Background").gameObject;

			DialogBehaviour dialog = Window<DialogBehaviour>("GarageDialog");
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog), MaxFrames));
			Assert.True(background.activeSelf);
			// While the dialog is open the background is active and the screen's object is
			// inactive; closing the dialog reverses both.
			Assert.False(garage.gameObject.activeSelf);

			Assert.True(_dialogs.CloseActiveWindow());
			Assert.True(EngineLoop.RunUntil(() => garage.gameObject.activeSelf, MaxFrames));
			Assert.False(background.activeSelf);
		}

		[Fact]
		public void ADialogWithPanelSettingsHasItsResourcePanelWhileOpen()
		{
			GameObject panelPrefab = Prefab("UI/ResourcePanel");
			panelPrefab.AddComponent<RectTransform>();
			panelPrefab.AddComponent<ResourcePanel>();
			ScreenPrefab(ScreensManager.Screens.Garage);
			Show(ScreensManager.Screens.Garage);
			Transform dialogsRect = _root.transform.Find("DialogManager");

			DialogBehaviour dialog = Window<DialogBehaviour>("BuyDialog", d =>
			{
				var settings = d.gameObject.AddComponent<ResourcePanelSettings>();
				settings.PanelPrefab = panelPrefab;
				settings.SubPanels = new SubPanelSettings[0];
				d.ResourceSettings = settings;
			});
			Assert.True(EngineLoop.RunUntil(() => Shown(dialog), MaxFrames));
			ResourcePanel panel = dialogsRect.GetComponentInChildren<ResourcePanel>();
			Assert.NotNull(panel);
			// A dialog's panel is expected directly under the dialog manager's rect, not under the
			// screens' ResourcePanel.
			Assert.Same(dialogsRect, panel.transform.parent);

			Assert.True(_dialogs.CloseActiveWindow());
			// Closing the dialog destroys its panel.
			Assert.True(EngineLoop.RunUntil(() => panel == null, MaxFrames));
		}
	}
}
