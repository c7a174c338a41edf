using Host;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>The app started from its first scene, as the program runs it, to the loaded player.</summary>
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void StartsToTheLoadedPlayerFromTheServersReply()
		{
			EngineLoop.Reset();
			using (GameHost host = GameHost.BootToLoadedPlayer())
			{
				Assert.True(host.PlayerLoaded);
				Assert.Equal("standin-player-1", host.PlayerId);
				Assert.Equal("Pilot", host.PlayerName);
				Assert.Equal(GameHost.MenuScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}
		}
	}
}
