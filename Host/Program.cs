// The start: a console program doing the engine's part (see README.md and GameHost).
using System;
using UnityEngine;

namespace Host
{
	public static class HostProgram
	{
		public const int DefaultFrames = 300;

		public static int Main(string[] args)
		{
			int frames = DefaultFrames;
			string replies = null;
			string data = null;
			bool keyboard = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames" && i + 1 < args.Length && int.TryParse(args[i + 1], out frames) && frames >= 0)
				{
					i++;
					continue;
				}
				if ((args[i] == "--replies" || args[i] == "--data") && i + 1 < args.Length)
				{
					if (args[i] == "--replies")
						replies = args[++i];
					else
						data = args[++i];
					continue;
				}
				if (args[i] == "--keyboard")
				{
					keyboard = true;
					continue;
				}
				Console.Error.WriteLine("usage: Host [--frames N] [--replies FOLDER] [--data FOLDER] [--keyboard]");
				return 2;
			}

			using (GameHost host = GameHost.Create(replies, data, keyboard))
			{
				Console.WriteLine("Host: persistent data in " + host.DataPath);
				Console.WriteLine("Host: stand-in server at " + host.Server.ApiUrl);
				host.Boot();

				bool reported = false;
				for (int frame = 0; frame < frames && !EngineLoop.HasQuit; frame++)
				{
					host.Step();
					if (!reported && host.PlayerLoaded)
					{
						reported = true;
						Console.WriteLine("Host: player loaded: id " + host.PlayerId + ", name " + host.PlayerName + " (frame " + Time.frameCount + ")");
					}
				}
				if (!reported)
					Console.WriteLine("Host: the player did not load");
				Console.WriteLine("Host: stopped after frame " + Time.frameCount + (EngineLoop.HasQuit ? " (the app quit)" : ""));
				// The run ends as the app does when it quits: its objects destroyed, its preferences saved.
				EngineLoop.Quit();
			}
			// The game's worker threads (file cache, requests) are not background threads; the
			// run ends here, as the app's process would.
			Environment.Exit(0);
			return 0;
		}
	}
}
