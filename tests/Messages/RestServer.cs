using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using BuildSettings;
using Game.Common;
using Game.Core;
using Game.Network;
using GameServer;
using Tasks;
using UnityEngine;

namespace Tests.Messages
{
	/// <summary>
	/// The profile server stand-in these tests talk to, and the client's request plumbing joined as
	/// the start joins it (update queue, tasks manager, network manager). RestApiClient reads the
	/// API URL once, so one server serves the whole run; each test writes the replies of its own
	/// routes into its folder, and the shipped start replies stand behind them for any later run of
	/// the host in the same process.
	/// </summary>
	internal static class RestServer
	{
		private static readonly object Lock = new object();
		private static StandInServer _server;
		private static string _folder;

		/// <summary>Resets the engine and joins the plumbing a resource call goes through.</summary>
		public static void Start()
		{
			EngineLoop.Reset();
			lock (Lock)
			{
				if (_server == null)
				{
					_folder = Path.Combine(Path.GetTempPath(), "msg-tests-replies-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(_folder);
					var config = BuildInfo.CurrentConfig;
					_server = StandInServer.Start(_folder, config.ProfileA + config.ProfileB + config.ProfileC + config.ProfileD, StandInServer.ShippedReplies);
					config.ProfileApiUrl = _server.ApiUrl;
				}
			}

			var queue = new UpdateQueue();
			ApplicationContext.UpdateQueue = queue;
			queue.Begin();
			var tasks = new TasksManager();
			ApplicationContext.TasksManager = tasks;
			tasks.Begin();
			new GameObject("NetworkManager").AddComponent<NetworkManager>().Init();
		}

		/// <summary>The server's port, where the hangar client connects.</summary>
		public static int Port
		{
			get { return _server.Port; }
		}

		/// <summary>Writes the hangar reply of a route as protobuf, with its return code (0: done).</summary>
		public static void ReplyHangar<T>(string route, T message, int code = 0)
		{
			string file = Path.Combine(_folder, route.Replace('/', Path.DirectorySeparatorChar)) + (code == 0 ? ".bin" : "." + code + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				ProtoBuf.Serializer.Serialize(stream, message);
		}

		/// <summary>Writes the reply of a route as the server's message classes serialize it.</summary>
		public static void Reply<T>(string route, T message, int status = 200)
		{
			string file = Path.Combine(_folder, route.Replace('/', Path.DirectorySeparatorChar)) + (status == 200 ? ".xml" : "." + status + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var writer = new StreamWriter(file))
				new XmlSerializer(typeof(T)).Serialize(writer, message);
		}

		/// <summary>Runs frames until the condition holds or ten seconds have passed.</summary>
		public static bool RunUntil(Func<bool> condition)
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					return false;
				EngineLoop.Step();
				Thread.Sleep(5);
			}
			return true;
		}
	}
}
