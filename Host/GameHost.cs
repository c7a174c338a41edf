// The start as a reusable piece: sets the data folders, starts the stand-in server and points the
// build config at it (as settings: the production values in src/ stay as they are), runs the
// [RuntimeInitializeOnLoadMethod] methods, registers the scenes the code loads with the bootstrap
// objects they hold and the engine content it loads (GameHost.Content*.cs), loads the first scene
// and runs frames. The program (HostProgram) and the
// tests use it alike.
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public sealed partial class GameHost : IDisposable
	{
		/// <summary>The first scene of the build (build index 0): the expansion-file check.</summary>
		public const string FirstScene = "Start";
		public const string BlankScene = "Blank";
		public const string MenuScene = "Menu";

		private static Assembly _game;
		private static GameObject _prefabs;

		private readonly List<string> _log = new List<string>();
		private readonly Stopwatch _clock = new Stopwatch();
		private readonly object _logLock = new object();

		/// <summary>The stand-in server the client talks to.</summary>
		public StandInServer Server { get; private set; }

		/// <summary>Application.persistentDataPath of this run.</summary>
		public string DataPath { get; private set; }

		/// <summary>The game's log so far (every Debug.Log* line, with its type).</summary>
		public IList<string> Log
		{
			get { lock (_logLock) return _log.ToArray(); }
		}

		/// <summary>The game's assembly (src/).</summary>
		public static Assembly Game
		{
			get { return _game ?? (_game = Assembly.Load(new AssemblyName("Program"))); }
		}

		private GameHost()
		{
		}

		/// <summary>
		/// Prepares a fresh start: resets the engine loop, sets the data folders (dataPath, or a new
		/// temporary folder), starts the stand-in server answering first from repliesFolder (or the
		/// shipped replies alone when null), then from the shipped replies, and points the build
		/// config and the hangar address at it; keyboard makes the device one with a keyboard (a touch
		/// device by default). Nothing of the game runs yet: call Boot.
		/// </summary>
		public static GameHost Create(string repliesFolder = null, string dataPath = null, bool keyboard = false)
		{
			var host = new GameHost();
			EngineLoop.Reset();
			AndroidJavaObject.DeviceHasQwertyKeyboard = keyboard;
			ProjectSettings.Apply();
			host.DataPath = Path.GetFullPath(dataPath ?? Path.Combine(Path.GetTempPath(), "mech-client-host", Guid.NewGuid().ToString("N")));
			Directory.CreateDirectory(host.DataPath);
			Application.persistentDataPath = host.DataPath;
			// On Android the data path is the APK, and the streaming assets a jar URL into it.
			Application.dataPath = PackApk(host.DataPath);
			Application.streamingAssetsPath = "jar:file://" + Application.dataPath + "!/assets";

			Application.logMessageReceivedThreaded += host.OnLog;

			string shipped = StandInServer.ShippedReplies;
			var config = BuildSettings.BuildInfo.CurrentConfig;
			string key = config.ProfileA + config.ProfileB + config.ProfileC + config.ProfileD;
			host.Server = repliesFolder == null
				? StandInServer.Start(shipped, key)
				: StandInServer.Start(Path.GetFullPath(repliesFolder), key, shipped);
			config.ProfileApiUrl = host.Server.ApiUrl;
			// The game runs with its data folder as the working directory: the file cache makes
			// folders relative to it.
			Directory.SetCurrentDirectory(host.DataPath);
			return host;
		}

		// The build's streaming assets, shipped next to the host.
		private static string ShippedStreamingAssets
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		// Packs the shipped streaming assets into an APK in the folder, under "assets/", as the
		// build does.
		private static string PackApk(string folder)
		{
			string apk = Path.Combine(folder, "base.apk");
			File.Delete(apk);
			using (var zip = System.IO.Compression.ZipFile.Open(apk, System.IO.Compression.ZipArchiveMode.Create))
				foreach (string file in Directory.GetFiles(ShippedStreamingAssets, "*", SearchOption.AllDirectories))
					System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, file, "assets/" + Path.GetRelativePath(ShippedStreamingAssets, file).Replace('\\', '/'));
			return apk;
		}

		/// <summary>
		/// Runs the [RuntimeInitializeOnLoadMethod] methods, registers the scenes and loads the first
		/// scene (it loads at the start of the next frame).
		/// </summary>
		public void Boot()
		{
			EngineLoop.RunRuntimeInitializeMethods(Game);
			RegisterAssets();
			RegisterScenes();
			SceneManager.LoadScene(FirstScene);
			_clock.Restart();
		}

		/// <summary>
		/// Runs one frame, as the engine does: a frame's game time does not run ahead of the real
		/// time, so replies from the server (and other real-time work) come within the frames they
		/// would come in on a device.
		/// </summary>
		public void Step()
		{
			EngineLoop.Step();
			double ahead = Time.time - _clock.Elapsed.TotalSeconds;
			if (ahead > 0)
				Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}

		/// <summary>Runs frames until the condition holds (true) or maxFrames have run (false).</summary>
		public bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int frame = 0; frame < maxFrames && !EngineLoop.HasQuit; frame++)
			{
				if (condition())
					return true;
				Step();
			}
			return condition();
		}

		/// <summary>Runs frames until the player's profile has loaded (true) or maxFrames have run.</summary>
		public bool RunUntilPlayerLoaded(int maxFrames)
		{
			return RunUntil(() => PlayerLoaded, maxFrames);
		}

		/// <summary>Creates, boots and runs until the player has loaded.</summary>
		public static GameHost BootToLoadedPlayer(string repliesFolder = null, string dataPath = null, int maxFrames = 600)
		{
			GameHost host = Create(repliesFolder, dataPath);
			host.Boot();
			host.RunUntilPlayerLoaded(maxFrames);
			return host;
		}

		/// <summary>Player.isLoaded.</summary>
		public bool PlayerLoaded
		{
			get { return global::Player.isLoaded; }
		}

		/// <summary>Player.id (from the server's reply).</summary>
		public string PlayerId
		{
			get { return global::Player.id; }
		}

		/// <summary>Player.name (from the server's reply).</summary>
		public string PlayerName
		{
			get { return global::Player.name; }
		}

		/// <summary>True when a line of the game's log so far holds the text.</summary>
		public bool LogContains(string text)
		{
			lock (_logLock)
				return _log.Exists(l => l.Contains(text));
		}

		public void Dispose()
		{
			Application.logMessageReceivedThreaded -= OnLog;
			if (Server != null)
				Server.Dispose();
			Server = null;
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			string line = type == LogType.Log ? condition : type + ": " + condition;
			if (type == LogType.Exception)
				line += Environment.NewLine + stackTrace;
			lock (_logLock)
				_log.Add(line);
		}

		// --- scenes ---

		// The assets the boot loads from Resources, as the build packs them. There are no prefab
		// assets here: a prefab is an object kept across scenes under an inactive holder, so it
		// never wakes itself, and Instantiate copies it out as an active object.
		private static void RegisterAssets()
		{
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(_prefabs);
			Prefab("Core/CoroutineApiProvider", "Game.Core.CoroutineApiProvider");
			// The shadows, with the blur of the screen's shadows that a capture pauses with them.
			Built(Child(Prefab("Core/ShadowsController", "ShadowsRenderer"), "ShadowsBlur"), "Game.PostEffects.ShadowsBlur");
			RegisterQualityAssets();
			RegisterAdsPlacements();
			// The loading background shown while the menu loads (its parts: RegisterMenuParts).
			Prefab("UI/gamebg");
			RegisterProviders();
			RegisterScreens();
			RegisterPopups();
			RegisterLists();
			RegisterMenuParts();
			RegisterSocial();
			RegisterWindows();
			RegisterScreenButtons();
			RegisterGacha();
			RegisterBattleAssets();
			LotteryAbilityIcons();
		}

		private static GameObject Prefab(string path, params string[] components)
		{
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			foreach (string component in components)
				Add(go, component);
			Resources.Register(path, go);
			return go;
		}

		private static void RegisterScenes()
		{
			SceneManager.RegisterBuilder(FirstScene, BuildFirstScene);
			SceneManager.RegisterBuilder(BlankScene, () => { });
			SceneManager.RegisterBuilder(MenuScene, BuildMenuScene);
			RegisterLocations();
		}

		// The first scene (build index 0, where a match goes back to) also sets up the network
		// manager, once a run (ResourcesInit.Start; NetworkManager.Init keeps it over loads), so
		// it is up before the Menu scene's context begins the menu services and their requests.
		private static void BuildFirstScene()
		{
			GameObject go = Inactive("ObbCheckAndDownload");
			Component obb = Add(go, "ObbCheckAndDownload");
			Set(obb, "nextScene", MenuScene);

			GameObject resources = Inactive("ResourcesInit");
			Component network = Add(resources, "Game.Network.NetworkManager");
			Component init = Add(resources, "ResourcesInit");
			Set(init, "_networkManager", network);
			SetProviders(init);

			// The app's lifecycle parts, kept over loads: back from a long pause the game reloads to
			// the menu, the battle connection's fallback acknowledgements wait out a pause, and the
			// object's awake, start and destroy are tracked. The bank screens, left for the store's
			// payment, are not reloaded.
			GameObject lifecycle = Inactive("AppLifecycle");
			Built(lifecycle, "ReloadGameOnPause", ("dontDestroy", true), ("StopList", new[] { GameUI.ScreensManager.Screens.Bank, GameUI.ScreensManager.Screens.BankClanmate,
				GameUI.ScreensManager.Screens.BankPromo, GameUI.ScreensManager.Screens.BankFestival }));
			Add(lifecycle, "AndroidACKController");
			Add(lifecycle, "LifecycleAppMatrTracker");

			lifecycle.SetActive(true);
			resources.SetActive(true);
			go.SetActive(true);
		}

		private static void BuildMenuScene()
		{
			// Scene objects are deserialized with their values before any wakes; the scene
			// context wakes first (it injects the others).
			GameObject contextObject = Inactive("SceneContext");
			Component installer = Add(contextObject, "MVCS.Contexts.MenuInstaller");
			Set(installer, "_obsoleteContextName", "MenuContext");
			Component context = contextObject.AddComponent(typeof(Zenject.SceneContext));
			Set(context, "_monoInstallers", new List<Zenject.MonoInstaller> { (Zenject.MonoInstaller)installer });

			GameObject garage = Inactive("GarageLoader");
			Add(garage, "GameUI.GarageLoader");

			GameObject uiRoot = BuildUIRoot();

			// The menu's UI sounds, played through their audio source; its music, kept over the
			// menu's loads; the back button's (Escape's) navigation.
			GameObject sounds = Inactive("UISounds");
			sounds.AddComponent<AudioSource>();
			Add(sounds, "UISoundsController");
			GameObject music = Inactive("MusicController");
			music.AddComponent<AudioSource>();
			Built(music, "MusicController", ("scenesForThisMusic", new[] { MenuScene }));
			GameObject navigation = Inactive("GarageNavigation");
			Built(navigation, "GarageNavigation");

			contextObject.SetActive(true);
			uiRoot.SetActive(true);
			garage.SetActive(true);
			sounds.SetActive(true);
			music.SetActive(true);
			navigation.SetActive(true);
		}

		// The "UIRoot": a canvas with CoreGameUIRoot, which finds its managers among its children.
		private static GameObject BuildUIRoot()
		{
			GameObject uiRoot = Inactive("UIRoot");
			uiRoot.AddComponent<RectTransform>();
			uiRoot.AddComponent<Canvas>();
			uiRoot.AddComponent<UnityEngine.UI.CanvasScaler>();
			// CoreGameUIRoot requires the scaler by height; one step, scale 1 from any height.
			Component byHeight = Add(uiRoot, "ChangeScaleFactorByHeight");
			if (byHeight != null)
			{
				Type step = byHeight.GetType().GetNestedType("HeightToScale");
				Array steps = Array.CreateInstance(step, 1);
				object one = Activator.CreateInstance(step);
				step.GetField("scaleFactor").SetValue(one, 1f);
				steps.SetValue(one, 0);
				Set(byHeight, "scaleFactors", steps);
			}
			Add(uiRoot, "GameUI.CoreGameUIRoot");

			GameObject screens = Child(uiRoot, "ScreensManager");
			Set(Add(screens, "GameUI.ScreensManager"), "_rectTransform", screens.GetComponent<RectTransform>() ?? screens.AddComponent<RectTransform>());

			// The parts the screens take from the container as they activate.
			GameObject parts = Child(uiRoot, "ScreenPartsContainer");
			foreach (string part in new[] { "GameUI.StartMatchScreenPart", "GameUI.RecommendationUIScreenPart", "ChatScreenPart" })
				Built(BlankChild(parts, part), part);
			ChatPart(parts);
			ContainerParts(parts);
			Add(parts, "GameUI.ScreenPartsContainer");

			GameObject dialogs = Child(uiRoot, "DialogManager");
			Component dialogManager = Add(dialogs, "GameUI.DialogManager");
			Set(dialogManager, "_dialogsRoot", Child(dialogs, "Dialogs").transform);
			Set(dialogManager, "_popupsRoot", Child(dialogs, "Popups").transform);
			Set(dialogManager, "_background", Child(dialogs, "Background").AddComponent<UnityEngine.UI.RawImage>());
			Set(dialogManager, "_rectTransform", dialogs.GetComponent<RectTransform>() ?? dialogs.AddComponent<RectTransform>());

			// The fade overlay: a picture faded through the canvas group it requires, blurred by
			// the standard assets' fast blur shader (a downsample pass, then the blur pass pairs).
			GameObject fade = Child(uiRoot, "FadeInOutController");
			fade.AddComponent<UnityEngine.UI.RawImage>();
			CanvasGroup fadeGroup = fade.AddComponent<CanvasGroup>();
			Component fadeController = Add(fade, "GameUI.FadeInOutController");
			Set(fadeController, "canvasGroup", fadeGroup);
			Set(fadeController, "blurShader", Shader.Find("Hidden/FastBlur"));

			Add(Child(uiRoot, "UpgradeNotificationController"), "UpgradeNotificationController");
			Balloon(uiRoot);
			return uiRoot;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		private static GameObject Inactive(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		private static Component Add(GameObject go, string typeName)
		{
			Type type = Game.GetType(typeName, false);
			if (type == null)
			{
				UnityEngine.Debug.LogError("Host: the game has no " + typeName + " (not built yet)");
				return null;
			}
			return go.AddComponent(type);
		}

		/// <summary>Sets a serialized field of a component, as its asset holds it (null component: nothing).</summary>
		public static void Set(object component, string field, object value)
		{
			if (component != null)
				MemberOf(component.GetType(), field).SetValue(component, value);
		}
	}
}
