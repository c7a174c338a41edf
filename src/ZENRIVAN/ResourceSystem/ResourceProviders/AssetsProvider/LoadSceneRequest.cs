/*
 * Runs a scene load through the engine's scene manager once the request is processed, and reports
 * success or the failure to its callback. Finish's result gates each callback, so only a request
 * that Finish accepts answers.
 */
using System;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>A load of a scene of the build by its name; it ends when the engine has loaded it.</summary>
	public class LoadSceneRequest : ResourceSystemRequest
	{
		public LoadSceneRequest(string sceneKey, IReferrer referrer, LoadSceneMode loadSceneMode, OnResponse response,
			OnProgress onProgress, RequestPriority priority, LoadMode loadMode)
			: base(onProgress, priority, loadMode)
		{
			SceneKey = sceneKey;
			Referrer = referrer;
			LoadSceneMode = loadSceneMode;
			Response = response;
		}

		public string SceneKey { get; private set; }

		public IReferrer Referrer { get; private set; }

		public LoadSceneMode LoadSceneMode { get; private set; }

		public OnResponse Response { get; private set; }

		public override void ProcessRequest()
		{
			// A request is processed once; a canceled, finished or running one is ignored.
			if (IsCanceled || IsFinished || IsInProgress)
			{
				return;
			}
			Begin();
			AsyncOperation operation;
			try
			{
				operation = SceneManager.LoadSceneAsync(SceneKey, LoadSceneMode);
				// LoadSceneAsync returns null for a scene missing from the build settings, so that
				// case is turned into an error.
				if (operation == null)
				{
					throw new Exception(string.Format("Scene '{0}' is not in the build", SceneKey));
				}
			}
			catch (Exception e)
			{
				if (Finish(e))
				{
					Response.Call(e);
				}
				return;
			}
			// Progress goes straight to 1 on completion; no progress is reported in between.
			operation.completed += delegate
			{
				ReportProgress(1f);
				if (Finish(null))
				{
					Response.Call();
				}
			};
		}
	}
}
