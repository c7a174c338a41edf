/*
 * Starts the host program as a separate dotnet process on a temporary data folder and checks its
 * standard output for the player lines. RefuseCreate fills a replies folder that makes player
 * creation fail when passed to the host. A second run on the same data folder then shows whether
 * the kept player loads without being created again.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// Logging in as a new player and as a returning one: each start is the host program in its own
	/// process (a fresh app, as on a device), two starts sharing one data folder.
	/// </summary>
	[Collection("Engine")]
	public class LoginTests : IDisposable
	{
		private readonly string _data = Path.Combine(Path.GetTempPath(), "start-login-" + Guid.NewGuid().ToString("N"));
		private readonly string _replies = Path.Combine(Path.GetTempPath(), "start-login-replies-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// _replies exists only after RefuseCreate has run, so each folder is checked before
			// deleting.
			foreach (string folder in new[] { _data, _replies })
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
		}

		// A server that refuses to create a player.
		private void RefuseCreate()
		{
			Directory.CreateDirectory(Path.Combine(_replies, "player", "v1"));
			File.WriteAllText(Path.Combine(_replies, "player", "v1", "create.500.xml"), "<ErrorMessage/>");
		}

		internal static string RunHost(string data, string replies)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			foreach (string arg in new[] { host, "--frames", "300", "--data", data })
				start.ArgumentList.Add(arg);
			// Without a replies folder the host gets no --replies argument and runs with its own
			// replies.
			if (replies != null)
			{
				start.ArgumentList.Add("--replies");
				start.ArgumentList.Add(replies);
			}
			using (Process process = Process.Start(start))
			{
				// Standard error is drained and discarded, and standard output is read to its end
				// before waiting, so the child never stalls on a full pipe.
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
				string output = process.StandardOutput.ReadToEnd();
				// WaitForExit takes milliseconds, so a host still running after two minutes fails
				// the test.
				Assert.True(process.WaitForExit(120000));
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}

		[Fact]
		public void ANewPlayerIsCreatedThenLoggedIn()
		{
			string output = RunHost(_data, null);
			Assert.Contains("Host: player loaded: id standin-player-1, name Pilot", output);
		}

		[Fact]
		public void ANewPlayerWhoseCreationIsRefusedDoesNotLoad()
		{
			RefuseCreate();
			string output = RunHost(_data, _replies);
			Assert.Contains("Host: the player did not load", output);
		}

		[Fact]
		public void AReturningPlayerLogsInWithTheKeptIdWithoutCreating()
		{
			// The first run, with nothing refused, creates the player and keeps it in _data; the
			// second finds creation refused and must still load the same id.
			Assert.Contains("Host: player loaded", RunHost(_data, null));
			RefuseCreate();
			string output = RunHost(_data, _replies);
			Assert.Contains("Host: player loaded: id standin-player-1, name Pilot", output);
		}
	}
}
