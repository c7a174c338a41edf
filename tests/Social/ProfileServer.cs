using System;
using System.IO;
using System.Xml.Serialization;
using BattleMechs.Client;
using Game.Common;
using Game.Core;
using GameServer;
using Tasks;
using UnityEngine;

namespace Tests.Social
{
	/// <summary>
	/// One stand-in profile server for the whole test run: RestApiClient reads its URL once, when
	/// it is first touched. Each test writes the reply files of its own routes into Replies.
	/// </summary>
	internal static class ProfileServer
	{
		private static readonly object Lock = new object();
		private static StandInServer _server;
		private static string _replies;

		public static string Replies
		{
			get
			{
				Start();
				return _replies;
			}
		}

		private static void Start()
		{
			lock (Lock)
			{
				if (_server != null)
					return;
				_replies = Path.Combine(Path.GetTempPath(), "social-tests", Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(_replies);
				var config = BuildSettings.BuildInfo.CurrentConfig;
				_server = StandInServer.Start(_replies, config.ProfileA + config.ProfileB + config.ProfileC + config.ProfileD);
				config.ProfileApiUrl = _server.ApiUrl;
			}
		}

		/// <summary>Writes a REST reply: the message as the client's XML serializer writes it.</summary>
		public static void Reply(string route, object message, int status = 0)
		{
			string file = Path.Combine(Replies, route + (status == 0 ? "" : "." + status) + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			var ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty);
			using (var writer = new StreamWriter(file))
				new XmlSerializer(message.GetType()).Serialize(writer, message, ns);
		}

		/// <summary>Writes a hangar reply: the message as protobuf bytes, under route.bin.</summary>
		public static void HangarReply(string route, object message)
		{
			string file = Path.Combine(Replies, route + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				ProtoBuf.Serializer.NonGeneric.Serialize(stream, message);
		}

		/// <summary>A message as protobuf bytes.</summary>
		public static byte[] Proto(object message)
		{
			using (var stream = new MemoryStream())
			{
				ProtoBuf.Serializer.NonGeneric.Serialize(stream, message);
				return stream.ToArray();
			}
		}

		/// <summary>Writes a hangar reply that carries no data.</summary>
		public static void EmptyHangarReply(string route)
		{
			string file = Path.Combine(Replies, route + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, new byte[0]);
		}

		/// <summary>The stand-in server's port (the hangar address the client is sent to).</summary>
		public static int Port
		{
			get
			{
				Start();
				return _server.Port;
			}
		}

		/// <summary>
		/// Starts, after an engine reset, the services a request runs on (the update queue, the
		/// coroutine runner, the task manager and the network manager, as the app holds them) and returns once the server is up.
		/// </summary>
		public static void StartRequests()
		{
			Start();
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(_replies, "data-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			ApplicationContext.UpdateQueue = new UpdateQueue();
			ApplicationContext.UpdateQueue.Begin();
			// The coroutine runner's prefab, as the host registers it: kept under an inactive holder.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var provider = new GameObject("CoroutineApiProvider");
			provider.transform.SetParent(prefabs.transform, false);
			provider.AddComponent<CoroutineApiProvider>();
			Resources.Register("Core/CoroutineApiProvider", provider);
			ApplicationContext.CoroutineRunner = new GameUI.CoroutineRunner();
			ApplicationContext.CoroutineRunner.Begin();
			ApplicationContext.TasksManager = new TasksManager();
			ApplicationContext.TasksManager.Begin();
			new GameObject("Network").AddComponent<Game.Network.NetworkManager>().Init();
		}

		/// <summary>Runs frames until the condition holds, at most a few seconds of real time.</summary>
		public static void RunUntil(Func<bool> condition)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < end)
			{
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
		}
	}
}
