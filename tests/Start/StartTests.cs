using System;
using System.IO;
using Xunit;

namespace Tests.Start
{
	/// <summary>The start as the program runs it: first scene, through "Blank", to the menu and the loaded player.</summary>
	[Collection("Engine")]
	public class StartTests : IDisposable
	{
		private readonly string _data = Path.Combine(Path.GetTempPath(), "start-run-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_data))
				Directory.Delete(_data, true);
		}

		[Fact]
		public void StartsThroughBlankToTheMenuAndTheLoadedPlayer()
		{
			string output = LoginTests.RunHost(_data, null);
			int start = output.IndexOf("Loading scene Start", StringComparison.Ordinal);
			int blank = output.IndexOf("Loading scene Blank", StringComparison.Ordinal);
			int menu = output.IndexOf("Loading scene Menu", StringComparison.Ordinal);
			int loaded = output.IndexOf("Host: player loaded: id standin-player-1, name Pilot", StringComparison.Ordinal);
			Assert.True(start >= 0 && start < blank && blank < menu && menu < loaded, output);
		}

		// The network manager is set up in the first scene, so the Menu scene's context begins the
		// menu services (their requests carry its game version) on the scene's first load.
		[Fact]
		public void TheFirstLoadOfTheMenuBeginsTheMenuContextWhole()
		{
			string output = LoginTests.RunHost(_data, null);
			Assert.Contains("Loading scene Menu", output);
			Assert.DoesNotContain("Game.Core.MenuContext.Begin()", output);
		}
	}
}
