using System;
using System.IO;
using Game.Core;
using Tests.Messages;
using UnityEngine;

namespace Tests.Social
{
	/// <summary>
	/// The stand-in server these tests talk to: RestApiClient reads its URL once, so the run has
	/// one server (the request tests' RestServer) and each test writes the replies of its own
	/// routes. On top of its plumbing this joins what the social jobs also need: the data folder
	/// and the coroutine runner.
	/// </summary>
	internal static class ProfileServer
	{
		/// <summary>Writes a REST reply: the message as the client's XML serializer reads it.</summary>
		public static void Reply<T>(string route, T message, int status = 200)
		{
			RestServer.Reply(route, message, status);
		}

		/// <summary>
		/// Resets the engine and starts the services a request runs on (the update queue, the task
		/// manager and the network manager, the coroutine runner), with a fresh data folder.
		/// </summary>
		public static void StartRequests()
		{
			RestServer.Start();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "social-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			// The coroutine runner's prefab, as the host registers it: kept under an inactive holder.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var provider = new GameObject("CoroutineApiProvider");
			provider.transform.SetParent(prefabs.transform, false);
			provider.AddComponent<CoroutineApiProvider>();
			Resources.Register("Core/CoroutineApiProvider", provider);
			ApplicationContext.CoroutineRunner = new GameUI.CoroutineRunner();
			ApplicationContext.CoroutineRunner.Begin();
		}

		/// <summary>Runs frames until the condition holds, at most ten seconds of real time.</summary>
		public static void RunUntil(Func<bool> condition)
		{
			RestServer.RunUntil(condition);
		}
	}
}
