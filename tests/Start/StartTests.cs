using System;
using System.Collections.Generic;
using System.IO;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
	/// <summary>The app booted once, as the program runs it, to the loaded player.</summary>
	public sealed class BootedApp : IDisposable
	{
		public readonly GameHost Host;

		/// <summary>Replies the server gives before the shipped ones (the server reads them per request).</summary>
		public readonly string Replies = Path.Combine(Path.GetTempPath(), "start-replies-" + Guid.NewGuid().ToString("N"));

		public BootedApp()
		{
			EngineLoop.Reset();
			Directory.CreateDirectory(Replies);
			Host = GameHost.BootToLoadedPlayer(Replies);
		}

		public void Dispose()
		{
			Host.Dispose();
			Directory.Delete(Replies, true);
		}
	}

	/// <summary>
	/// The app started from its first scene to the loaded player, and the jobs of the running app
	/// (one app a process: the app starts once, so these run on the one booted app).
	/// </summary>
	[Collection("Engine")]
	public class StartTests : IClassFixture<BootedApp>
	{
		private readonly GameHost _host;
		private readonly string _replies;

		public StartTests(BootedApp app)
		{
			_host = app.Host;
			_replies = app.Replies;
		}

		private string Reply(string route, string body)
		{
			string file = Path.Combine(_replies, route);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, body);
			return file;
		}

		[Fact]
		public void StartsToTheLoadedPlayerFromTheServersReply()
		{
			Assert.True(_host.PlayerLoaded);
			Assert.Equal("standin-player-1", _host.PlayerId);
			Assert.Equal("Pilot", _host.PlayerName);
			Assert.Equal(GameHost.MenuScene, SceneManager.GetActiveScene().name);
		}

		private sealed class Subscriber : IMailSubscriber<LockBackButtonMessage>
		{
			public readonly List<LockBackButtonMessage> Received = new List<LockBackButtonMessage>();
			public bool Throws;

			public void MailReceived(LockBackButtonMessage message)
			{
				Received.Add(message);
				if (Throws)
					throw new InvalidOperationException("subscriber fails");
			}
		}

		[Fact]
		public void TheMailMessengerDeliversToEverySubscriberEvenPastOneThatFails()
		{
			var failing = new Subscriber { Throws = true };
			var other = new Subscriber();
			var gone = new Subscriber();
			MailMessenger.Subscribe(failing);
			MailMessenger.Subscribe(other);
			MailMessenger.Subscribe(gone);
			MailMessenger.Unsubscribe(gone);
			try
			{
				var message = new LockBackButtonMessage(false);
				MailMessenger.AddMessageToInbox(message);

				Assert.Same(message, Assert.Single(failing.Received));
				Assert.Same(message, Assert.Single(other.Received));
				Assert.Empty(gone.Received);
			}
			finally
			{
				MailMessenger.Unsubscribe(failing);
				MailMessenger.Unsubscribe(other);
			}
		}

		[Fact]
		public void ASceneSwitchGoesThroughBlank()
		{
			var loaded = new List<string>();
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded.Add(scene.name);
			SceneManager.sceneLoaded += onLoaded;
			bool done = false;
			try
			{
				ApplicationContext.LevelController.LoadScene(GameHost.MenuScene, -1, () => done = true, "test");
				Assert.True(_host.RunUntil(() => done, 300));
			}
			finally
			{
				SceneManager.sceneLoaded -= onLoaded;
			}
			Assert.Equal(new[] { GameHost.BlankScene, GameHost.MenuScene }, loaded);
			Assert.Equal(GameHost.MenuScene, SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void SettingsAreSavedAndReadBackAndTheQualityPresetApplies()
		{
			GameSettingsManager manager = ApplicationContext.GameSettingsManager;
			float before = manager.DisplaySensitivitySettings.Value;
			manager.DisplaySensitivitySettings.Value = 1.5f;
			// Out of range: dropped, the value kept.
			manager.DisplaySensitivitySettings.Value = 5f;

			manager.End();
			manager.Begin();
			try
			{
				Assert.Equal(1.5f, manager.DisplaySensitivitySettings.Value);
			}
			finally
			{
				manager.DisplaySensitivitySettings.Value = before;
			}
			Assert.Equal("Default", ApplicationContext.QualityService.GetQM().CurrentMasterQuality.Name);
		}

		[Fact]
		public void AReplyWithAWrongSignatureIsAnIncorrectDictionary()
		{
			var config = BuildSettings.BuildInfo.CurrentConfig;
			string key = config.ProfileA;
			ResponseError? code = null;
			// The client checks with another key than the server signs with.
			config.ProfileA = key + "x";
			try
			{
				RestApiClient.SessionResource.Login(true, (id, session) => code = ResponseError.DEFAULT, (status, error, message) => code = error);
				Assert.True(_host.RunUntil(() => code != null, 300));
			}
			finally
			{
				config.ProfileA = key;
			}
			Assert.Equal(ResponseError.INCORRECT_DICTIONARY, code);
		}
	}
}
