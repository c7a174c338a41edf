using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Server;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;
using ApiClan = BattleMechs.Client.Api.V1.Clans.Clan;
using ApiPlayer = BattleMechs.Client.Api.V1.Players.Player;
using Click = Tests.Menu.PopupJobTests;
using Lists = Tests.Screens.ListJobTests;
using Screen = GameUI.ScreensManager.Screens;
using Squads = BattleMechs.Client.Api.V1.Squads2;

namespace Tests.Social
{
	// The social lists and the chat, run as the program joins them: the host boots the app to the
	// menu with the replies written here, each screen opens from its button, and the rows its lists
	// show and the requests their buttons send go to the stand-in server. A job that needs the player
	// in a clan or out of one writes the clan the server gives and has the clan screen fetch it.
	[Collection("Engine")]
	public class SocialListJobTests
	{
		private const string Me = "standin-player-1";

		private static ApiPlayer Pilot(string id)
		{
			return new ApiPlayer { Id = id, Name = "Pilot " + id, Level = 3, ActivityScores = new ActivityScores(), League = new PlayerLeague() };
		}

		private static ApiClan ClanOf(long id)
		{
			return new ApiClan { Id = id, Name = "Clan " + id, Abbreviation = "C" + id, ParticipantsCount = 3, Owner = Pilot("owner" + id), ActivityScores = new ActivityScores() };
		}

		private static ClanParticipant Member(string id, string role)
		{
			return new ClanParticipant { Player = Pilot(id), RoleId = role, ActivityScores = new ActivityScores() };
		}

		// The player's clan, led by the player, with two members.
		private static GetClanDetailsResponse MyClan()
		{
			var members = new List<ClanParticipant> { Member(Me, "clan.owner"), Member("p2", "clan.participant"), Member("p3", "clan.participant") };
			return new GetClanDetailsResponse { Clan = new ClanWithParticipants { Id = 11, Name = "Clan 11", Abbreviation = "C11", Participants = members, ActivityScores = new ActivityScores() } };
		}

		private static void Replies()
		{
			ReplyHangar("v1/clan/settings", new GetClanSettingsResponse
			{
				ChangeNamePrice = new Price(), CreateClanPrice = new Price(), MaxClanParticipantsCount = 30,
				Validation = new ClanValidationSettings { Abbreviation = new ClanPropertyValidationSettings(), Name = new ClanPropertyValidationSettings { MaxLength = 20 }, Slogan = new ClanPropertyValidationSettings() },
			});
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse());
			ReplyHangar("clan/recommended-clans", new GetRecommendedClansResponse { Clans = new Collection<ApiClan> { ClanOf(7), ClanOf(8) } });
			ReplyHangar("v1/clan/lookup", new GetClansByNameResponse { Clans = new Collection<ApiClan> { ClanOf(8) } });
			ReplyHangar("v1/clan/create-join-to-clan-request", new GetClanDetailsResponse());
			ReplyHangar("v1/player/requests", new GetPlayerRequestsToClanResponse { Requests = new List<PlayerRequestToClan>() });
			ReplyHangar("v1/player/invites", new GetPlayerInvitesToClanResponse { Invites = new List<PlayerInviteToClan>() });
			ReplyHangar("v1/player/get-player-info", new GetPlayersResponse { Players = new[] { Me, "p2", "p3", "p4" }.Select(id => new PlayerProfile { Player = Pilot(id) }).ToList() });
		}

		private static ScreensManager Manager
		{
			get { return MenuContext.CoreGameUI.UIRoot.ScreensManager; }
		}

		// The menu, from the garage showing the screen the opener shows.
		private static UIScreen Open(Screen screen, Action opener = null)
		{
			BootMenu(Replies);
			if (MenuContext.CoreGameUI != null && !Tests.Screens.ScreenJobTests.Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.Garage)), Log);
			(opener ?? (() => UIScreen.Show(screen)))();
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(screen)), Log);
			return Manager.currentScreen;
		}

		// The clan screen, showing the clan the server now gives (none: the no-clan tabs).
		private static ClanScreenPart ClanScreen(GetClanDetailsResponse clan)
		{
			ReplyHangar("v1/clan/details", clan);
			var part = Open(Screen.Clan).GetComponentInChildren<ClanScreenPart>();
			Assert.True(RunUntil(() => MenuContext.ClanController.IsClanMember == (clan.Clan != null) && part.GetComponentInChildren<ClanViewPanelElementListBase>() != null), Log);
			return part;
		}

		// The clan screen lists the recommended clans; a search by name finds one, whose row opens
		// the clan's popup, and its join button sends the request.
		[AppJob]
		public void TheClanScreenListsClansFindsOneByNameAndSendsAJoinRequest()
		{
			var panel = ClanScreen(new GetClanDetailsResponse()).GetComponentInChildren<ClanViewPanelRecommendedClans>();
			Assert.True(RunUntil(() => Lists.Rows<ClanFilterListElement>(panel).Count(row => row.Contains("Clan ")) == 2), Log);

			panel.transform.Find("_searchInput").GetComponent<UnityEngine.UI.InputField>().text = "Clan 8";
			Click.Click(panel, "_searchButton");
			var found = panel.transform.Find("_searchResult");
			Assert.True(RunUntil(() => Lists.Rows<ClanFilterListElement>(found).Length == 1), Log);
			Assert.Contains("Clan 8", Lists.Rows<ClanFilterListElement>(found)[0]);

			var popup = (ClanBasePopup)Click.Opened("clan", () => { Click.Click(found.GetComponentInChildren<ClanFilterListElement>(), "OnHeaderClick"); return null; });
			ReplyHangar("v1/player/requests", new GetPlayerRequestsToClanResponse { Requests = new List<PlayerRequestToClan> { new PlayerRequestToClan { Clan = ClanOf(8), Status = ClanMembershipStatus.Pending } } });
			// The popup's buttons: the clan's rating label, then the join.
			Click.Click(popup.GetComponentsInChildren<ButtonForPopup>().Last(), "_button");
			Assert.True(RunUntil(() => popup == null && MenuContext.ClanController.GetActiveRequestsCount() == 1), Log);
		}
	}

	[Collection("Engine")]
	public class SocialListJobProcessTests
	{
		[Fact]
		public void TheSocialListJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(SocialListJobTests));
		}
	}
}
