using System;
using System.IO;
using System.Xml.Serialization;
using Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
	/// <summary>
	/// A job run through the booted app: it runs in its class's own process (the app is made once a
	/// process, as on a device; AppJobs.RunInOwnProcess starts it), and is skipped elsewhere.
	/// </summary>
	public sealed class AppJobAttribute : FactAttribute
	{
		public const string ProcessVariable = "APP_JOBS_PROCESS";

		public AppJobAttribute()
		{
			if (Environment.GetEnvironmentVariable(ProcessVariable) != "1")
				Skip = "runs in its class's own process (AppJobs.RunInOwnProcess)";
		}
	}

	/// <summary>
	/// What the app-booted job tests share: the replies the stand-in server gives, the boot to the
	/// Menu scene's container, frames run until a condition holds, and the process of their own.
	/// </summary>
	public static class AppJobs
	{
		/// <summary>The replies folder of this process's start; its jobs write their replies before it.</summary>
		public static readonly string Replies = Path.Combine(Path.GetTempPath(), "app-job-replies", Guid.NewGuid().ToString("N"));

		public static GameHost Host { get; private set; }

		private static DiContainer _menu;

		/// <summary>Writes the stand-in server's reply to a route, as the XML the client reads.</summary>
		public static void Reply<T>(string route, T message)
		{
			string file = Path.Combine(Replies, route.Replace('/', Path.DirectorySeparatorChar) + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				new XmlSerializer(typeof(T)).Serialize(stream, message);
		}

		/// <summary>
		/// Writes the stand-in server's hangar reply to a route: the message as the protobuf bytes the
		/// client reads ("" for none), with its return code (0: done).
		/// </summary>
		public static void ReplyHangar<T>(string route, T message, int code = 0)
		{
			string file = Path.Combine(Replies, route.Replace('/', Path.DirectorySeparatorChar)) + (code == 0 ? ".bin" : "." + code + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var stream = File.Create(file))
				if (!(message is string))
					ProtoBuf.Serializer.Serialize(stream, message);
		}

		/// <summary>
		/// Boots the app as the host does, to the Menu scene (its SceneContext runs MenuInstaller,
		/// "MenuContext") and a loaded player, once a process; writeReplies runs before the first boot,
		/// which keyboard makes a device with a keyboard.
		/// </summary>
		public static DiContainer BootMenu(Action writeReplies, bool keyboard = false)
		{
			if (_menu != null)
				return _menu;
			Boot(writeReplies, keyboard);
			Assert.True(Host.RunUntilPlayerLoaded(600), Log);
			_menu = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
			return _menu;
		}

		/// <summary>Boots the app as the host does (writeReplies runs first) and loads its first scene; nothing runs yet.</summary>
		public static GameHost Boot(Action writeReplies, bool keyboard = false)
		{
			Directory.CreateDirectory(Replies);
			writeReplies();
			Host = GameHost.Create(Replies, keyboard: keyboard);
			Host.Boot();
			return Host;
		}

		/// <summary>Runs frames (the server answers in real time) until the condition holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 400)
		{
			for (int frame = 0; frame < maxFrames; frame++)
			{
				if (condition())
					return true;
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
			return condition();
		}

		public static string Log
		{
			get { return Host == null ? "" : string.Join("\n", Host.Log); }
		}

		/// <summary>
		/// Runs the [AppJob] tests of one class in a test process of their own, and asserts they all
		/// pass. A class that fails runs once more in a new start: the app's connection ping times out
		/// after 5 s of real time, which a busy machine can reach while a job writes its replies.
		/// </summary>
		public static void RunInOwnProcess(Type jobs)
		{
			string output = null;
			for (int start = 0; start < 2; start++)
				if (RunClass(jobs, out output))
					return;
			Assert.True(false, output);
		}

		// Whether one start's run of the class's [AppJob] tests passed them all, and its output.
		private static bool RunClass(Type jobs, out string output)
		{
			var start = new System.Diagnostics.ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			foreach (string arg in new[] { "test", Path.Combine(AppContext.BaseDirectory, "Tests.dll"), "--filter", "FullyQualifiedName~" + jobs.FullName })
				start.ArgumentList.Add(arg);
			start.Environment[AppJobAttribute.ProcessVariable] = "1";
			using (var process = System.Diagnostics.Process.Start(start))
			{
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
				output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(300000));
				return process.ExitCode == 0 && output.Contains("Failed:     0") && output.Contains("Skipped:     0");
			}
		}
	}
}
