using System;
using System.IO;
using System.Linq;
using BattleMechs.Client.Message;
using Host;
using View.Eula;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Start
{
	// The licence job, as the app joins it: the server refuses the login until the licence is
	// accepted; the EULA service shows its popup, and accepting it retries the login. A new player
	// is refused at the login after being created, a returning one at the login with the kept id.
	[Collection("Engine")]
	public abstract class EulaJob
	{
		private const string LoginRoute = "login/byidentity";

		// Frames past the garage loader's login timeout (15 s at the loop's 30 frames a second).
		private const int PastLoginTimeout = 16 * 30;

		// The popups made from a prefab (the prefab itself is kept under the host's "Prefabs").
		private static T[] Popups<T>() where T : UnityEngine.Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>(true)
				.Where(p => p.transform.root.name != "Prefabs").ToArray();
		}

		// The licence as the server keeps it: a manifest of documents by language, and the English one.
		private static void LicenceReplies()
		{
			Directory.CreateDirectory(Path.Combine(Replies, "eula"));
			Reply(LoginRoute, new LoginErrorMessage { code = "EULA_ACCEPT_REQUIRED", EulaUrl = "http://${SERVER_HOST}:${SERVER_PORT}/eula/manifest" });
			File.WriteAllText(Path.Combine(Replies, "eula", "manifest.xml"), "{\"en\": {\"DownloadUrl\": \"eula/en\", \"HashCode\": \"1\"}}");
			File.WriteAllText(Path.Combine(Replies, "eula", "en.xml"), "You agree to play fair.\nThe rest of the licence.");
		}

		// Boots the app to its first frame, the player as this class's start has it.
		protected abstract GameHost BootWithLicenceReplies(Action licenceReplies);

		[AppJob]
		public void ALoginRefusedForTheLicenceShowsItsPopupWhichReadsItAndLoadsThePlayerOnlyOnceAccepted()
		{
			GameHost host = BootWithLicenceReplies(LicenceReplies);

			Assert.True(host.RunUntil(() => Popups<EulaNotificationPopup>().Length == 1, 600), Log);
			// Past the garage loader's login timeout: the refusal the EULA service took stops it,
			// so no no-connection popup comes over the licence.
			host.RunUntil(() => false, PastLoginTimeout);
			Assert.Empty(Popups<GameUI.ErrorPopup>());
			Assert.False(host.PlayerLoaded);
			Assert.False(Game.Core.ApplicationContext.EulaService.EulaChecked);

			// Reading the licence shows its text in the contents popup.
			Tests.Menu.PopupJobTests.Click(Popups<EulaNotificationPopup>()[0], "ReadEula");
			EulaContentsPopup contents = null;
			Assert.True(host.RunUntil(() => (contents = UnityEngine.Object.FindObjectOfType<EulaContentsPopup>()) != null
				&& contents.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "You agree to play fair."), 600), Log);
			Assert.Empty(Popups<EulaNotificationPopup>());

			// The server lets the player in once the licence is accepted (its shipped login reply).
			File.Delete(Path.Combine(Replies, LoginRoute + ".xml"));
			Tests.Menu.PopupJobTests.Click(contents, "AcceptEula");

			Assert.True(host.RunUntilPlayerLoaded(600), Log);
			Assert.True(contents == null);
			host.RunUntil(() => false, PastLoginTimeout);
			Assert.Empty(Popups<GameUI.ErrorPopup>());
		}
	}

	// A new player: created, then refused at the login.
	public class EulaJobTests : EulaJob
	{
		protected override GameHost BootWithLicenceReplies(Action licenceReplies)
		{
			return Boot(licenceReplies);
		}
	}

	// A returning player: the id kept from an earlier start is refused at the login.
	public class EulaReturningPlayerJobTests : EulaJob
	{
		protected override GameHost BootWithLicenceReplies(Action licenceReplies)
		{
			GameHost host = Boot(licenceReplies);
			Player.SetPersistentString(Player._playerIdKey, "standin-player-1");
			return host;
		}
	}

	// The EULA service takes over only the two licence codes, and only with the agreement's URL:
	// other refusals stay with the caller (no popup).
	public class EulaRuleTests
	{
		[Theory]
		[InlineData("EULA_ACCEPT_NEEDS_UPDATE", null)]
		[InlineData("BAD_REQUEST", "https://eula.example/manifest")]
		public void ARefusalWithoutTheLicenceCodeAndUrlIsLeftToTheCaller(string code, string url)
		{
			var error = (ResponseError)System.Enum.Parse(typeof(ResponseError), code);
			Assert.False(new EulaService().ResolveMessage(error, new LoginErrorMessage { code = code, EulaUrl = url }, null));
		}
	}

	public class EulaJobProcessTests
	{
		[Fact]
		public void TheLicenceJobPassesInAStartOfItsOwn()
		{
			AppJobs.RunInOwnProcess(typeof(EulaJobTests));
		}

		[Fact]
		public void TheReturningPlayersLicenceJobPassesInAStartOfItsOwn()
		{
			AppJobs.RunInOwnProcess(typeof(EulaReturningPlayerJobTests));
		}
	}
}
