/*
 * Startup gate for Android builds that ship an expansion (OBB) file: the next scene loads only
 * once the main OBB file is found. When the file is missing, GooglePlayDownloader is asked to
 * fetch it. Start either loads at once when the static obbExists flag is set, or locates the file
 * and starts the loadLevel coroutine, which polls until the file appears. OnApplicationPause
 * reopens the downloader UI on resume while the file is still absent. LoadAppropriateLevel then
 * chains resource-system init, localization init and the scene load, each step started from the
 * previous step's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using Game.Localization;
using ZENRIVAN.Common;
using ZENRIVAN.Common.Unity;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Implementation;
using UnityEngine;

public class ObbCheckAndDownload : MonoBehaviour
{
	/// <summary>
	/// Static, so it outlives this component: it records whether Start found the file, and while it
	/// is true OnApplicationPause never shows the downloader UI.
	/// </summary>
	public static bool foundOnStart;

	public string nextScene = "Menu";

	public List<UnityEngine.Object> AssetsToRetain = new List<UnityEngine.Object>();

	/// <summary>
	/// Set once loadLevel sees the file; a later Start on any instance then skips the search and
	/// loads straight away.
	/// </summary>
	public static bool obbExists;

	/// <summary>
	/// Stays null until Start on Android reads the expansion path; OnApplicationPause does nothing
	/// while it is null.
	/// </summary>
	private string expPath;

	private bool downloadStarted;

	private void LoadAppropriateLevel()
	{
		Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
		Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
		Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.ScriptOnly);
		// The hash is discarded; the line only evaluates App.Instance at this point.
		App.Instance.GetHashCode();
		ApplicationContext.ShowPreloadingService.ShowLoadingBg("Menu");
		// The steps are declared in reverse order of execution: InitResourceSystem's callback
		// starts initializeLocalizations, whose callback starts loadNextScene, and each hop is
		// handed to UnityThreadHelper's dispatcher rather than run inside the callback.
		Action loadNextScene = delegate
		{
			ApplicationContext.LevelController.LoadScene(nextScene, -1, null, "obb");
		};
		Action initializeLocalizations = delegate
		{
			CustomLoadableContent cachedLocalizationManifestContent = Localization.GetCachedLocalizationManifestContent(RSHelper.FileCache.WriteFileCache);
			Localization.Initialize(cachedLocalizationManifestContent, LoadMode.Concurrent, delegate
			{
				UnityThreadHelper.Dispatcher.Dispatch(loadNextScene);
			}, "LocalizationConfig", false);
		};
		RSHelper.InitResourceSystem(delegate
		{
			UnityThreadHelper.Dispatcher.Dispatch(initializeLocalizations);
		}, false);
	}

	protected virtual void Awake()
	{
		// Runs before Start, so the thread helper exists before any callback is queued through its
		// dispatcher.
		SingletonBehavior<CoroutineManager>.Instance.MakePersistent();
		UnityThreadHelper.EnsureHelper();
	}

	/// <summary>
	/// Prefers the path ObbVerifier knows; otherwise asks GooglePlayDownloader for the main OBB
	/// under expPath. A null result means the file is not there.
	/// </summary>
	private string FindObbFile(string expPath)
	{
		if (ObbVerifier.HasValidationInfo())
		{
			string mainFilePath = ObbVerifier.GetMainFilePath();
			return mainFilePath;
		}
		return GooglePlayDownloader.GetMainOBBPath(expPath);
	}

	private void OnApplicationPause(bool paused)
	{
		// Only on resume, only when Start did not find the file, and only after Start has read a
		// path.
		if (!paused && !foundOnStart && expPath != null)
		{
			string path = FindObbFile(expPath);
			if (path == null)
			{
				GooglePlayDownloader.ShowDownloaderUI();
			}
		}
	}

	private void Start()
	{
		if (obbExists)
		{
			LoadAppropriateLevel();
		}
		else if (!GooglePlayDownloader.RunningOnAndroid())
		{
			GUI.Label(new Rect(10f, 10f, Screen.width - 10, 20f), "Use GooglePlayDownloader only on Android device!");
		}
		else
		{
			ObbVerifier.Init();
			expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (expPath == null)
			{
				GUI.Label(new Rect(10f, 10f, Screen.width - 10, 20f), "External storage is not available!");
				return;
			}
			// A null path means the file is missing, so a download is requested; the coroutine is
			// started either way and waits until the file is present.
			string path = FindObbFile(expPath);
			foundOnStart = path != null;
			if (path == null)
			{
				GooglePlayDownloader.FetchOBB();
			}
			StartCoroutine(loadLevel());
		}
	}

	/// <summary>
	/// Checks every 3 seconds until FindObbFile returns a path, then sets obbExists and continues
	/// into LoadAppropriateLevel. There is no timeout; it ends only when the file appears or the
	/// object is destroyed.
	/// </summary>
	protected IEnumerator loadLevel()
	{
		string mainPath;
		do
		{
			mainPath = FindObbFile(expPath);
			if (mainPath != null)
			{
				break;
			}
			yield return new WaitForSeconds(3f);
			print("[OBB DOWNLOADER] waiting mainPath " + mainPath);
		}
		while (mainPath == null);
		print($"[OBB DOWNLOADER] download obb finished to [{mainPath}]");
		obbExists = true;
		LoadAppropriateLevel();
	}
}
