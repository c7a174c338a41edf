using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Common;
using Game.Core;
using Game.LOD;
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
		private const int MaxFrames = 300;

		private readonly GameObject _prefabs;
		private readonly GameObject _root;
		private readonly ScreensManager _screens;
		private readonly DialogManager _dialogs;
		private readonly RectTransform _panelRoot;
		private readonly UpdateQueue _updateQueue;
		private readonly CoroutineRunner _coroutines;
		private readonly ResourcesService _resources;
		private readonly QualityService _quality;

		public ScreenManagersTests()
		{
			EngineLoop.Reset();

			// Prefabs are kept under an inactive holder, so they never wake; Instantiate copies
			// them out active.
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
			Prefab("Core/CoroutineApiProvider").AddComponent<CoroutineApiProvider>();

			_updateQueue = new UpdateQueue();
			_updateQueue.Begin();
			ApplicationContext.UpdateQueue = _updateQueue;
			_coroutines = new CoroutineRunner();
			_coroutines.Begin();
			ApplicationContext.CoroutineRunner = _coroutines;
			_resources = new ResourcesService();
			_resources.Begin();
			ApplicationContext.ResourcesService = _resources;
			_quality = new QualityService();
			// No quality presets are packed here (the embedded data is engine content): the
			// manager falls back to empty data and stops at choosing a preset. The screens manager
			// only reads its client props.
			Assert.Throws<ArgumentOutOfRangeException>(() => _quality.Begin());
			ApplicationContext.QualityService = _quality;

			_root = new GameObject("UIRoot");
			_root.SetActive(false);
			_root.AddComponent<RectTransform>();
			_root.AddComponent<Canvas>();
			_root.AddComponent<CanvasScaler>();
			var byHeight = _root.AddComponent<ChangeScaleFactorByHeight>();
			byHeight.scaleFactors = new[] { new ChangeScaleFactorByHeight.HeightToScale { scaleFactor = 1f } };
			_root.AddComponent<CoreGameUIRoot>();

			_screens = Child("ScreensManager").AddComponent<ScreensManager>();
			_panelRoot = Child("ResourcePanel").GetComponent<RectTransform>();
			Set(_screens, "_rectTransform", _panelRoot);

			var dialogsObject = Child("DialogManager");
			_dialogs = dialogsObject.AddComponent<DialogManager>();
			var background = Child("Background").AddComponent<RawImage>();
			background.gameObject.SetActive(false);
			Set(_dialogs, "_dialogsRoot", Child("Dialogs").transform);
			Set(_dialogs, "_popupsRoot", Child("Popups").transform);
			Set(_dialogs, "_background", background);
			Set(_dialogs, "_rectTransform", dialogsObject.GetComponent<RectTransform>());

			var fade = Child("FadeInOutController");
			fade.AddComponent<RawImage>();
			fade.AddComponent<FadeInOutController>().canvasGroup = fade.AddComponent<CanvasGroup>();

			MenuContext.CoreGameUI = new CoreGameUI();
			_root.SetActive(true);
			EngineLoop.Step();
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(_root);
			UnityEngine.Object.Destroy(_prefabs);
			EngineLoop.Step();
			MenuContext.CoreGameUI = null;
			_resources.End();
			_coroutines.End();
			_updateQueue.End();
			ApplicationContext.ResourcesService = null;
			ApplicationContext.CoroutineRunner = null;
			ApplicationContext.QualityService = null;
			ApplicationContext.UpdateQueue = null;
		}

		private GameObject Child(string name)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(_root.transform, false);
			return go;
		}

		private GameObject Prefab(string path)
		{
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			Resources.Register(path, go);
			return go;
		}

		private static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().FullName, field);
		}

		/// <summary>A screen prefab as the build packs it: an object named as the screen, with its UIScreen.</summary>
		private UIScreen ScreenPrefab(ScreensManager.Screens type, bool savedInHistory = true)
		{
			GameObject go = Prefab("UI/Screens/" + type);
			go.AddComponent<RectTransform>();
			var screen = go.AddComponent<UIScreen>();
			Set(screen, "_isSavedInHistory", savedInHistory);
			return screen;
		}

		private void Show(ScreensManager.Screens type)
		{
			_screens.ShowScreen(type);
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition && _screens.GetCurrentScreenType() == type, MaxFrames), "screen " + type + " did not show");
		}

		private void Back()
		{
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
			Assert.Same(_screens.transform, current.transform.parent);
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

			Assert.Equal(ScreensManager.Screens.Garage, _screens.GetCurrentScreenType());
		}

		[Fact]
		public void ASwitchAskedDuringATransitionIsDropped()
		{
			ScreenPrefab(ScreensManager.Screens.Garage);
			ScreenPrefab(ScreensManager.Screens.Bank);

			_screens.ShowScreen(ScreensManager.Screens.Garage);
			_screens.ShowScreen(ScreensManager.Screens.Bank);
			Assert.True(EngineLoop.RunUntil(() => !_screens.InTransition && _screens.currentScreen != null, MaxFrames));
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
			Assert.Equal("Garage", _screens.GetPrevScreenName());
		}

		[Fact]
		public void AScreenWithPanelSettingsGetsItsResourcePanelUntilTheNextScreen()
		{
			GameObject panelPrefab = Prefab("UI/ResourcePanel");
			panelPrefab.AddComponent<RectTransform>();
			panelPrefab.AddComponent<ResourcePanel>();
			UIScreen bank = ScreenPrefab(ScreensManager.Screens.Bank);
			var settings = bank.gameObject.AddComponent<ResourcePanelSettings>();
			settings.PanelPrefab = panelPrefab;
			settings.SubPanels = new SubPanelSettings[] { null };
			Set(bank, "_resourcePanelSettings", settings);
			ScreenPrefab(ScreensManager.Screens.Garage);

			Show(ScreensManager.Screens.Bank);
			ResourcePanel panel = _panelRoot.GetComponentInChildren<ResourcePanel>();
			Assert.NotNull(panel);
			Assert.Same(_panelRoot, panel.transform.parent);

			Show(ScreensManager.Screens.Garage);
			EngineLoop.Step();
			Assert.True(panel == null);
			Assert.Null(_panelRoot.GetComponentInChildren<ResourcePanel>());
		}
	}
}
