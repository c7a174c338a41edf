using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Festival;
using BattleMechs.Client.Api.V1.Server;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;
using ApiClan = BattleMechs.Client.Api.V1.Clans.Clan;
using ApiPlayer = BattleMechs.Client.Api.V1.Players.Player;
using PlayerFromLastBattle = BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle;
using Click = Tests.Menu.PopupJobTests;
using Lists = Tests.Screens.ListJobTests;
using Screen = GameUI.ScreensManager.Screens;
using Duels = BattleMechs.Client.Api.V1.Duels;
using Squads = BattleMechs.Client.Api.V1.Squads2;

namespace Tests.Social
{
	// The social lists and the chat, run as the program joins them: the host boots the app to the
	// menu with the replies written here, each screen opens from its button, and the rows its lists
	// show and the requests their buttons send go to the stand-in server. A job that needs the player
	// in a clan or out of one writes the clan the server gives and has the clan screen (or, before
	// the squad, duel and chat, the clan controller) fetch it.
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

		private static ChannelMessageEnvelop ClanMessage(string sender, string text, int minutes)
		{
			return Message(new ClanChannel(11), sender, text, minutes);
		}

		private static ChannelMessageEnvelop Message(Channel channel, string sender, string text, int minutes)
		{
			var stream = new MemoryStream();
			ProtoBuf.Serializer.Serialize(stream, new TextMessage { Channel = channel, SenderId = sender, Text = text });
			return new ChannelMessageEnvelop { Id = sender + minutes, CreatedAt = new DateTime(2026, 1, 2, 0, minutes, 0, DateTimeKind.Utc), Data = stream.ToArray() };
		}

		private static void Replies()
		{
			// The player's garage as shipped, with the duel on.
			string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
			// The gold packs and the premium a clanmate is given.
			string products = string.Concat(new[] { "100_for_99c", "500_for_499c", "1200_for_999c", "2500_for_1999c", "6500_for_4999c", "14000_for_9999c" }
				.Select(pack => "<ProductLiteMessage><amount>100</amount><disabledByServer>false</disabledByServer><price>0.99</price><productType>CLANMATE_GOLD</productType><sku>clanmate_gold_" + pack + ".com.solvovel.wwr</sku></ProductLiteMessage>"))
				+ "<ProductLiteMessage><amount>1</amount><disabledByServer>false</disabledByServer><price>4.99</price><productType>CLANMATE_PREMIUM</productType><sku>clanmate_premium_for_499c.com.solvovel.wwr</sku></ProductLiteMessage>";
			garage = garage.Replace("<productsLite />", "<productsLite>" + products + "</productsLite>");
			File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage.Replace("<duelEnabled>false<", "<duelEnabled>true<"));
			ReplyHangar("v1/clan/settings", new GetClanSettingsResponse
			{
				ChangeNamePrice = new Price(), CreateClanPrice = new Price(), MaxClanParticipantsCount = 30,
				// The clan expansion runs (the shipped server clock starts at the epoch).
				ExpansionSettings = new ClanExpansionSettings { AvailableFrom = DateTime.UnixEpoch, AvailableTo = DateTime.UtcNow.AddDays(10) },
				Validation = new ClanValidationSettings { Abbreviation = new ClanPropertyValidationSettings(), Name = new ClanPropertyValidationSettings { MaxLength = 20 }, Slogan = new ClanPropertyValidationSettings() },
			});
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse());
			var steps = new List<ClanLevelProgressionStep> { new ClanLevelProgressionStep { Exp = 0, Capacity = 30 }, new ClanLevelProgressionStep { Exp = 100, Capacity = 40 } };
			ReplyHangar("v1/clan/festival/get_info", new FestivalInfo { CurrentState = steps[0], Progression = steps });
			ReplyHangar("clan/recommended-clans", new GetRecommendedClansResponse { Clans = new Collection<ApiClan> { ClanOf(7), ClanOf(8) } });
			ReplyHangar("v1/clan/lookup", new GetClansByNameResponse { Clans = new Collection<ApiClan> { ClanOf(8) } });
			ReplyHangar("v1/clan/create-join-to-clan-request", new GetClanDetailsResponse());
			ReplyHangar("v1/player/requests", new GetPlayerRequestsToClanResponse { Requests = new List<PlayerRequestToClan>() });
			ReplyHangar("v1/player/invites", new GetPlayerInvitesToClanResponse { Invites = new List<PlayerInviteToClan>() });
			// The clan chat's history: a clanmate's message.
			ReplyHangar("v1/get_persistent_messages", new List<ChannelMessageEnvelop> { ClanMessage("p2", "Hi all", 1) });
			var mechs = new[] { "walker", "gun" }.Select(mech => new InvitePostGoalInfo.MechData { typeId = mech, localizationKey = mech });
			Reply("quest/list", new QuestList { quests = new Collection<QuestInfo> { new QuestInfo
			{
				id = "dream", name = "Dream squad", description = "", tab = "BONUS", target = 5, firstReadTime = 1, duration = 1000, labels = new Collection<string> { "DREAM_SQUAD" },
				highlights = new Collection<TutorialHighlights>(), goalInfo = new GoalInfo { invitePost = new InvitePostGoalInfo { mechs = new Collection<InvitePostGoalInfo.MechData>(mechs) } },
			} } });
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
			// A screen a dialog hid shows again once the dialog has gone.
			Assert.True(RunUntil(() => MenuContext.CoreGameUI != null && Manager.currentScreen != null && Manager.currentScreen.gameObject.activeSelf), Log);
			if (!Tests.Screens.ScreenJobTests.Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.Garage)), Log);
			(opener ?? (() => UIScreen.Show(screen)))();
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(screen)), Log);
			return Manager.currentScreen;
		}

		// Taps the control at the path under the root, as a touch does, once it shows (a screen a
		// dialog hid shows again once the dialog has gone).
		private static void Tap(Component root, string path)
		{
			Transform control = root.transform.Find(path);
			Assert.True(control != null && RunUntil(() => control.gameObject.activeInHierarchy), root.name + " shows no control " + path + "\n" + Log);
			Click.Click(root, path);
		}

		private static HangarViewUIScreenPart Garage
		{
			get { return Manager.currentScreen.GetComponentInChildren<HangarViewUIScreenPart>(); }
		}

		// The lobby the garage's squad button's mode popup (the duel is on) opens with its button.
		private static UIScreen Lobby(Screen screen, string button)
		{
			return Open(screen, () => Tap(Click.Opened("mode", () => { Tap(Garage, "_squadButton"); return null; }), button));
		}

		// The squad the garage's squad button's mode popup makes: the player leads it, with a clanmate
		// in it, and the server takes a change of its leader.
		private static UIScreen Squad()
		{
			InClan(MyClan());
			ReplyHangar("squads-v2/create", new Squads.CreateSquadResponse { SquadId = "squad-1", State = SquadOf(Me, "p2") });
			ReplyHangar("squads-v2/get", new Squads.GetSquadResponse { State = SquadOf(Me, "p2") });
			ReplyHangar("squads-v2/change-leader", "");
			return Lobby(Screen.Squad, "OnCreateSquadClick");
		}

		// The clan screen the garage's clan button opens, showing the clan the server now gives (none:
		// the no-clan tabs).
		internal static ClanScreenPart ClanScreen(GetClanDetailsResponse clan)
		{
			BootMenu(Replies);
			ReplyHangar("v1/clan/details", clan);
			Open(Screen.Clan, () => Tap(Garage, Garage.transform.Find("_clanButton/_withBadge").gameObject.activeSelf ? "_clanButton/_withBadge" : "_clanButton/_withoutBadge"));
			ClanScreenPart part = null;
			Assert.True(RunUntil(() => (part = Manager.currentScreen.GetComponentInChildren<ClanScreenPart>()) != null && MenuContext.ClanController.IsClanMember == (clan.Clan != null)
				&& part.GetComponentInChildren<ClanViewPanelElementListBase>() != null), Log);
			return part;
		}

		// The player is in the clan the server now gives.
		private static void InClan(GetClanDetailsResponse clan)
		{
			BootMenu(Replies);
			ReplyHangar("v1/clan/details", clan);
			bool updated = false;
			MenuContext.ClanController.UpdateMyClanDetails(() => updated = true, null);
			Assert.True(RunUntil(() => updated), Log);
		}

		// Clicks the popup's button of the action with the text of the key; the popup closes once the
		// server has answered.
		private static void Act(Window popup, string key)
		{
			Click.Click(popup.GetComponentsInChildren<ButtonForPopup>().Single(b => b.name.EndsWith(Game.Localization.Localization.GetText(key))), "_button");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// Acts as Act does, and the clan's notification tells the action is sent, until it is closed.
		private static void Sent(Window popup, string key)
		{
			var told = Click.Opened("clan notification", () => { Act(popup, key); return null; });
			Assert.IsType<ClanNotificationPopup>(told);
			Click.Click(told, "_hideButton");
			Assert.True(RunUntil(() => told == null), Log);
		}

		// The clan screen lists the recommended clans; typing a name shows the clear button and a
		// search finds the clan, whose row opens the clan's popup, and its join button sends the
		// request; the clear button lists the recommended clans again.
		[AppJob]
		public void TheClanScreenListsClansFindsOneByNameAndSendsAJoinRequest()
		{
			var panel = ClanScreen(new GetClanDetailsResponse()).GetComponentInChildren<ClanViewPanelRecommendedClans>();
			Assert.True(RunUntil(() => Lists.Rows<ClanFilterListElement>(panel).Count(row => row.Contains("Clan ")) == 2), Log);
			var clear = panel.transform.Find("_clearSearchButton").gameObject;
			var input = panel.transform.Find("_searchInput").GetComponent<UnityEngine.UI.InputField>();
			Assert.False(clear.activeSelf);

			input.text = "Clan 8";
			Assert.True(clear.activeSelf);
			Tap(panel, "_searchButton");
			var found = panel.transform.Find("_searchResult");
			Assert.True(RunUntil(() => Lists.Rows<ClanFilterListElement>(found).Length == 1), Log);
			Assert.Contains("Clan 8", Lists.Rows<ClanFilterListElement>(found)[0]);

			var popup = Click.Opened("clan", () => { Click.Click(found.GetComponentInChildren<ClanFilterListElement>(), "OnHeaderClick"); return null; });
			ReplyHangar("v1/player/requests", new GetPlayerRequestsToClanResponse { Requests = new List<PlayerRequestToClan> { new PlayerRequestToClan { Clan = ClanOf(8), Status = ClanMembershipStatus.Pending } } });
			Sent(popup, "clan/button_send_request");
			Assert.True(RunUntil(() => MenuContext.ClanController.GetActiveRequestsCount() == 1), Log);

			Tap(panel, "_clearSearchButton");
			Assert.True(RunUntil(() => Lists.Rows<ClanFilterListElement>(panel).Count(row => row.Contains("Clan ")) == 2 && Lists.Rows<ClanFilterListElement>(found).Length == 0), Log);
			Assert.Equal("", input.text);
			Assert.False(clear.activeSelf);
		}

		// The player's own clan lists its members; its invites and requests tab lists a player's
		// request, whose row opens the player's popup, and its accept button sends the answer.
		[AppJob]
		public void TheOwnClanListsItsMembersAndRequestsAndAcceptsOne()
		{
			BootMenu(Replies);
			ReplyHangar("v1/clan/requests", new GetClanRequestsOfMembershipResponse { Requests = new List<ClanRequestsOfMembership> { new ClanRequestsOfMembership { Requester = Pilot("p4"), Status = ClanMembershipStatus.Requested } } });
			ReplyHangar("v1/clan/invites", new GetClanInvitesOfMembershipResponse { Invites = new List<InviteToClan>() });
			ReplyHangar("v1/clan/resolve-join-to-clan-request", new GetClanDetailsResponse());
			var part = ClanScreen(MyClan());
			Assert.True(RunUntil(() => Lists.Rows<ClanMemberListElement>(part).Length == 3), Log);
			Assert.Contains(Lists.Rows<ClanMemberListElement>(part), row => row.Contains("Pilot p2"));

			Assert.True(UnityEngine.EventSystems.EventSystem.Click(part.GetComponentsInChildren<BaseTabButton>().Single(tab => tab.index == (int)ClanScreenPart.ClanScreenState.InvitesAndRequests).gameObject));

			ClanInviteRequestListElement request = null;
			Assert.True(RunUntil(() => (request = part.GetComponentsInChildren<ClanInviteRequestListElement>().FirstOrDefault(row => row.InviteRequest != null)) != null), Log);
			Assert.Contains("Pilot p4", Lists.Rows<ClanInviteRequestListElement>(part)[1]);
			var popup = Click.Opened("player", () => { Click.Click(request, "OnHeaderClick"); return null; });
			Act(popup, "clan/button_accept_request");

			// A clanmate's row, back on the members' tab, opens the clanmate's popup, whose gift shows the
			// clanmate's bank listing its gold packs and its premium.
			Assert.True(RunUntil(() => part.gameObject.activeInHierarchy), Log);
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(part.GetComponentsInChildren<BaseTabButton>().Single(tab => tab.index == (int)ClanScreenPart.ClanScreenState.MyClan).gameObject));
			ClanMemberListElement mate = null;
			Assert.True(RunUntil(() => (mate = part.GetComponentsInChildren<ClanMemberListElement>().FirstOrDefault(row => string.Concat(Lists.Rows<UnityEngine.UI.Text>(row)).Contains("Pilot p2"))) != null), Log);
			var profile = Click.Opened("clanmate", () => { Click.Click(mate, "OnHeaderClick"); return null; });
			Click.Click(profile.GetComponentsInChildren<ButtonForPopup>().Single(b => b.name.EndsWith(Game.Localization.Localization.GetText("clan/button_make_gift"))), "_button");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.BankClanmate)
				&& Manager.currentScreen.GetComponentInChildren<BankClanmateScreenPart>().GetComponentsInChildren<BankInfoElement>().Count(row => row.Sku != null) == 7), Log);
			if (profile != null)
				profile.Close();
		}

		// The clan's find player tab searches players by name and lists them; a player's row opens
		// the player's popup, and its invite button sends the invite.
		[AppJob]
		public void APlayerSearchListsPlayersAndSendsAnInvite()
		{
			BootMenu(Replies);
			ReplyHangar("v1/player/players-from-last-games", new GetPlayersFromLastGamesResponse { Players = new List<PlayerFromLastBattle> { new PlayerFromLastBattle { Player = Pilot("p7") } } });
			ReplyHangar("player/search", new GetPlayersResponse { Players = new[] { "p5", "p6" }.Select(id => new PlayerProfile { Player = Pilot(id) }).ToList() });
			ReplyHangar("v1/clan/invite-player-to-clan", new GetClanDetailsResponse());
			var part = ClanScreen(MyClan());
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(part.GetComponentsInChildren<BaseTabButton>().Single(tab => tab.index == (int)ClanScreenPart.ClanScreenState.FindPlayer).gameObject));
			ClanViewPanelPlayerList panel = null;
			Assert.True(RunUntil(() => (panel = part.GetComponentInChildren<ClanViewPanelPlayerList>()) != null), Log);
			// The last games' players are drawn once the friends are in; a search waits for that,
			// as a late friends answer would draw the default list over the search's.
			Assert.True(RunUntil(() => Lists.Rows<ClanMemberListElement>(panel).Any(row => row.Contains("Pilot p7"))), Log);

			panel.transform.Find("_searchInput").GetComponent<UnityEngine.UI.InputField>().text = "Pilot";
			Click.Click(panel, "_searchButton");

			Assert.True(RunUntil(() => Lists.Rows<SearchPlayerListElement>(panel).Length == 2), Log);
			Assert.Contains("Pilot p6", Lists.Rows<SearchPlayerListElement>(panel)[1]);
			var popup = Click.Opened("player", () => { Click.Click(panel.GetComponentInChildren<SearchPlayerListElement>(), "OnHeaderClick"); return null; });
			Sent(popup, "clan/button_send_invite");
		}

		// The own clan's rating tab lists the clans the server gives; a search by name lists the one
		// found, and clearing the search lists the clans again.
		[AppJob]
		public void TheClanRatingTabListsClansAndFindsOneByName()
		{
			var part = ClanScreen(MyClan());
			ReplyHangar("v1/clan/lookup", new GetClansByNameResponse { Clans = new Collection<ApiClan> { ClanOf(7), ClanOf(8) } });
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(part.GetComponentsInChildren<BaseTabButton>().Single(tab => tab.index == (int)ClanScreenPart.ClanScreenState.ClanRating).gameObject));
			ClanViewPanelClanList panel = null;
			Assert.True(RunUntil(() => (panel = part.GetComponentInChildren<ClanViewPanelClanList>()) != null && Lists.Rows<ClanListElement>(panel).Length == 2), Log);

			ReplyHangar("v1/clan/lookup", new GetClansByNameResponse { Clans = new Collection<ApiClan> { ClanOf(8) } });
			panel.transform.Find("_searchInput").GetComponent<UnityEngine.UI.InputField>().text = "Clan 8";
			Click.Click(panel, "_searchButton");
			var found = panel.transform.Find("_searchResult");
			Assert.True(RunUntil(() => Lists.Rows<ClanListElement>(found).Length == 1 && Lists.Rows<ClanListElement>(panel).Length == 1), Log);
			Assert.Contains("Clan 8", Lists.Rows<ClanListElement>(found)[0]);

			// The list the server now gives (the one clan, as the other jobs have it) shows again.
			Click.Click(panel, "_clearSearchButton");
			Assert.True(RunUntil(() => Lists.Rows<ClanListElement>(panel).Length == 1 && Lists.Rows<ClanListElement>(found).Length == 0), Log);
		}

		// The own clan's capacity panel, shown while the clan expansion runs, opens the expansion
		// screen, whose info button lists the capacity steps, the clan's own marked.
		[AppJob]
		public void TheCapacityPanelOpensTheExpansionWhoseInfoListsTheCapacitySteps()
		{
			var part = ClanScreen(MyClan());
			ClanMemberCapacityIncreasePanel capacity = null;
			Assert.True(RunUntil(() => (capacity = part.GetComponentInChildren<ClanMemberCapacityIncreasePanel>()) != null), Log);
			Click.Click(capacity, "OnEventClicked");
			ClanExpansionScreenPart expansion = null;
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.ClanExpansion)
				&& (expansion = Manager.currentScreen.GetComponentInChildren<ClanExpansionScreenPart>()).transform.Find("_capacity").GetComponent<UnityEngine.UI.Text>().text == "30"), Log);

			var popup = Click.Opened("clan expansion info", () => { Click.Click(expansion, "OnInfoButtonClick"); return null; });
			var rows = popup.GetComponentsInChildren<ClanSizeListElement>();
			Assert.Equal(new[] { "0 30", "100 40" }, rows.Select(row => string.Join(" ", row.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text))));
			Assert.Equal(new[] { true, false }, rows.Select(row => row.transform.Find("_myBg").gameObject.activeSelf));
			popup.Close();
		}

		// The squad of the given players, the first its leader.
		private static Squads.Squad SquadOf(params string[] players)
		{
			return new Squads.Squad { Slots = players.Select(player => (Squads.Squad.Slot)new Squads.Squad.OnlineMember { PlayerId = player }).ToList() };
		}

		// The row's click shows the player's popup.
		private static void ShowsThePlayer(Component row)
		{
			Click.Opened("player", () => { Tap(row, "OnRowClicked"); return null; }).Close();
		}

		// The squad the garage's squad button's mode popup makes lists its members in their slots and
		// the player's clanmates to invite, a clanmate's row showing the player; the leader's slot
		// changes the leader through the list of members, and the change is sent.
		[AppJob]
		public void TheSquadListsItsRowsAndItsLeaderIsChangedThroughItsList()
		{
			var screen = Squad();

			Assert.True(RunUntil(() => Lists.Rows<SquadListElement>(screen).Length == 2), Log);
			Assert.Contains("Pilot p3", Lists.Rows<SquadListElement>(screen)[1]);
			ShowsThePlayer(screen.GetComponentsInChildren<SquadListElement>()[1]);
			SquadInfoElement mine = null;
			Assert.True(RunUntil(() => (mine = screen.GetComponentsInChildren<SquadInfoElement>().FirstOrDefault(slot => Lists.Rows<UnityEngine.UI.Text>(slot).Contains("Pilot " + Me))) != null), Log);
			Assert.Contains(Lists.Rows<SquadInfoElement>(screen), slot => slot.Contains("Pilot p2"));

			var popup = Click.Opened("squad leadership", () => { Click.Click(mine, "_changeLeaderButton"); return null; });
			Assert.Contains("Pilot p2", Lists.Rows<ChangeSquadLeadershipListElement>(popup).Single());
			Click.Click(popup.GetComponentsInChildren<ButtonForPopup>().Single(b => b.name.EndsWith(Game.Localization.Localization.GetText("squad/squadwindow_button_changeleader", true))), "_button");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// The leader's go to battle button shows the squad's wait, whose cancel button leaves the
		// matchmaking and goes back to the squad; the leave button, with a clanmate in the squad,
		// first asks to pass the lead, and the player leaves once it has passed.
		[AppJob]
		public void TheSquadsWaitCancelsBackToTheSquadAndItsLeaderPassesTheLeadToLeave()
		{
			var squad = Squad();
			// The squad's members show once their profiles have come (on a busy machine, late).
			Assert.True(RunUntil(() => Lists.Rows<SquadInfoElement>(squad).Any(slot => slot.Contains("Pilot p2")), 4000), Log);
			foreach (string route in new[] { "join-matchmaking", "leave-matchmaking", "leave" })
				ReplyHangar("squads-v2/" + route, "");
			Tap(squad.GetComponentInChildren<SquadUI>(true), "_gotoBattleButton/_gotoBattleButton");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.MatchmakingSquad)), Log);
			Tap(Manager.currentScreen.GetComponentInChildren<MatchmakingSquadUI>(true), "_cancelText");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.Squad)), Log);

			var popup = Click.Opened("squad leadership", () => { Tap(Manager.currentScreen.GetComponentInChildren<SquadUI>(true), "OnLeaveSquadButtonClick"); return null; });
			Act(popup, "squad/squadwindow_button_leave");
			Left();
		}

		// A duel team led by its first player.
		private static Duels.DuelTeam TeamOf(params string[] players)
		{
			return new Duels.DuelTeam { LeaderId = players.FirstOrDefault(), Slots = players.Select(player => (Duels.DuelTeam.Slot)new Duels.DuelTeam.OnlineMember { PlayerId = player }).ToList() };
		}

		// The duel the player makes (as its master), with the player's team and the opponents' team.
		private static void DuelReply(Duels.DuelTeam mine, Duels.DuelTeam opponents)
		{
			var maps = new Duels.DuelLocationConfig { GameModeLocations = new List<Duels.GameModeLocations> { new Duels.GameModeLocations { GameMode = BattleMechs.Client.Api.V1.Matchmaking2.GameMode.TDM, Location = new List<string> { "Springfield", "Hillside" } } } };
			ReplyHangar("v1/duels/create", new Duels.CreateDuelResponse { DuelId = "duel-1", State = new Duels.Duel { MasterId = Me, Team1 = mine, Team2 = opponents, DuelPreferences = new Duels.DuelPreferences(), LocationConfig = maps } });
			ReplyHangar("v1/duels/leave", "");
		}

		// The popup the control opens closes as the server answers its button's request (its refusal
		// would show the duel's error).
		private static void Sends(Window popup, string button)
		{
			Tap(popup, button);
			Assert.True(RunUntil(() => popup == null), Log);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DuelErrorPopup>());
		}

		// The duel the garage's squad button's mode popup makes lists the player's clanmates to
		// invite, a clanmate's row showing the player; its master's change map button changes the
		// map and its change leader button the team's leader, and its go to battle button sets the
		// team ready, each sent, and goes to the duel's matchmaking, whose cancel button leaves.
		[AppJob]
		public void TheDuelListsItsRowsAndSendsItsMapItsLeaderAndItsBattle()
		{
			InClan(MyClan());
			DuelReply(TeamOf(Me, "p2", "p3"), TeamOf("p5"));
			foreach (string route in new[] { "set-duel-preferences", "change-team-leader", "ready" })
				ReplyHangar("v1/duels/" + route, "");
			var screen = Lobby(Screen.Duel, "OnCreateDuelClick");
			var duel = screen.GetComponentInChildren<DuelScreenPart>();

			Assert.True(RunUntil(() => Lists.Rows<DuelListElement>(screen).Length == 2), Log);
			Assert.Contains("Pilot p2", Lists.Rows<DuelListElement>(screen)[0]);
			// The teams' titles show selected, each in its side's colour.
			var blocks = duel.GetComponentsInChildren<DuelTeamBlock>();
			Assert.Equal(Color.blue, blocks[0].transform.Find("_titleBlue").GetComponent<UnityEngine.UI.Text>().color);
			Assert.Equal(Color.red, blocks[1].transform.Find("_titleRed").GetComponent<UnityEngine.UI.Text>().color);
			ShowsThePlayer(screen.GetComponentInChildren<DuelListElement>());

			// Another map of the popup's list, then its select button.
			var preferences = Click.Opened("duel preferences", () => { Tap(duel, "_changeMap"); return null; });
			var map = preferences.transform.Find("_contentMap").GetComponentsInChildren<DuelMapListElement>().Single(row => Lists.Rows<UnityEngine.UI.Text>(row).Contains(Game.Localization.Localization.GetText("map/hillside_name", true)));
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(map.GetComponentsInChildren<UnityEngine.UI.Toggle>().Single(toggle => toggle.group != null).gameObject));
			Sends(preferences, "_selectBtn");

			// The other member than the one the popup first picks, then its change button.
			var leader = Click.Opened("duel leader", () => { Tap(duel, "_changeLeader"); return null; });
			var rows = leader.GetComponentsInChildren<DuelChangeTeamLeaderElement>();
			Assert.Equal(2, rows.Length);
			Tap(rows[1], "_toggle");
			Sends(leader, "_changeText");

			Tap(duel, "_gotoBattleButton/_gotoBattleButton");
			Assert.True(RunUntil(() => Tests.Screens.ScreenJobTests.Showing(Screen.MatchmakingDuel)), Log);
			// Its headers tell the player's team from the opponents'.
			var matchmaking = Manager.currentScreen.GetComponentInChildren<MatchmakingDuelUI>();
			Assert.True(RunUntil(() => new[] { "_firstTeam", "_secondTeam" }.Select(team => matchmaking.transform.Find(team + "/_header").GetComponent<UnityEngine.UI.Image>().color)
				.SequenceEqual(new[] { Color.blue, Color.red })), Log);
			Tap(matchmaking, "_cancelText");
			Left();
		}

		// Back in the garage from a left squad or duel, once the hangar client, let out of the lobby's
		// server, has joined the current one again.
		private static void Left()
		{
			bool left = false;
			Assert.True(RunUntil(() => (left |= ApplicationContext.HangarClient.State != HangarClientState.READY) && ApplicationContext.HangarClient.State == HangarClientState.READY
				&& Tests.Screens.ScreenJobTests.Showing(Screen.Garage), 2000), Log);
		}

		// The lobby's chat button opens its chat: a message typed and sent with its send button
		// comes back on the lobby's channel and shows.
		private static T LobbyChat<T>(Component lobby, Channel channel, string text) where T : ChatUI
		{
			ReplyHangar("v1/publish_chat_message", new TextMessage { Channel = channel, SenderId = Me, Text = text });
			ReplyHangar("v1/publish_chat_message.event", Message(channel, Me, text, 3));
			Tap(lobby, "_chatButton/OpenChat");
			T chat = null;
			Assert.True(RunUntil(() => (chat = UnityEngine.Object.FindObjectOfType<T>()) != null && chat.isOpen), Log);
			chat.transform.Find("_inputField").GetComponent<UnityEngine.UI.InputField>().text = text;
			Tap(chat, "_sendButton");
			Assert.True(RunUntil(() => Lists.Rows<ChatMessageElement>(chat).Any(row => row.Contains(text))), Log);
			Assert.Equal("", chat.transform.Find("_inputField").GetComponent<UnityEngine.UI.InputField>().text);
			Close(chat);
			return chat;
		}

		// The chat's close button closes it, and the screen under it shows again.
		private static void Close(ChatUI chat)
		{
			Tap(chat, "Hide");
			Assert.True(RunUntil(() => !chat.isOpen && Manager.currentScreen.gameObject.activeSelf), Log);
		}

		// The squad's and the duel's chats, each opened by its chat button, send a message that comes
		// back on their channel; once the squad's leader hands the lead on through the screen's change
		// leadership button, the chat opens by itself for the member the player has become; each
		// screen's leave button leaves.
		[AppJob]
		public void TheSquadAndDuelChatsSendAMessageThatComesBackOnTheirChannel()
		{
			var squad = Squad().GetComponentInChildren<SquadUI>();
			ReplyHangar("squads-v2/leave", "");
			var chat = LobbyChat<SquadChatUI>(squad, new SquadChannel("squad-1"), "Squad up");

			ReplyHangar("squads-v2/get", new Squads.GetSquadResponse { State = SquadOf("p2", Me) });
			var popup = Click.Opened("squad leadership", () => { Tap(squad, "OnChangeLeadershipButtonClick"); return null; });
			Click.Click(popup.GetComponentsInChildren<ButtonForPopup>().Single(b => b.name.EndsWith(Game.Localization.Localization.GetText("squad/squadwindow_button_changeleader", true))), "_button");
			Assert.True(RunUntil(() => chat.isOpen && Lists.Rows<ChatMessageElement>(chat).Any(row => row.Contains("Squad up"))), Log);
			Close(chat);
			string leave = GameServer.StandInServer.HangarPrefix + "squads-v2/leave";
			AppJobs.Host.Server.Received.TryRemove(leave, out _);
			Tap(squad, "OnLeaveSquadButtonClick");
			Left();
			Assert.True(AppJobs.Host.Server.Received.ContainsKey(leave), Log);

			DuelReply(TeamOf(Me), new Duels.DuelTeam());
			var duel = Lobby(Screen.Duel, "OnCreateDuelClick").GetComponentInChildren<DuelScreenPart>();
			LobbyChat<DuelChatUI>(duel, new DuelChannel("duel-1"), "Ready?");
			Tap(duel, "OnLeaveDuelButtonClick");
			Left();
		}

		// The garage's clan chat button, showing a message has come, opens the clan chat, which shows
		// the clanmate's message; the player's message, sent with its send button, comes back through
		// the channel and shows too; the chat closes back to the garage.
		[AppJob]
		public void TheChatShowsASentMessageAndOneThatCame()
		{
			BootMenu(Replies);
			ReplyHangar("v1/publish_chat_message", new TextMessage { Channel = new ClanChannel(11), SenderId = Me, Text = "Hello" });
			ReplyHangar("v1/publish_chat_message.event", ClanMessage(Me, "Hello", 2));
			InClan(MyClan());
			Open(Screen.Garage);
			var part = UnityEngine.Object.FindObjectOfType<ChatScreenPart>();
			Assert.True(RunUntil(() => part.transform.Find("_clanChatButton/_withBadge").gameObject.activeInHierarchy), Log);

			Click.Click(part, "_clanChatButton/_withBadge");
			ChatUI chat = null;
			// The sender's name comes with the sender's profile.
			Assert.True(RunUntil(() => (chat = part.GetComponentInChildren<ChatUI>()) != null && (Lists.Rows<ChatMessageElement>(chat).SingleOrDefault() ?? "").StartsWith("Pilot p2 Hi all")), Log);
			// Its sender and text show, in a player's message's colour.
			foreach (string label in new[] { "_senderNameLabel", "_messageText" })
				Assert.Equal(Color.white, chat.GetComponentInChildren<ChatMessageElement>().transform.Find(label).GetComponent<UnityEngine.UI.Text>().color);
			chat.transform.Find("_inputField").GetComponent<UnityEngine.UI.InputField>().text = "Hello";
			Click.Click(chat, "_sendButton");

			Assert.True(RunUntil(() => Lists.Rows<ChatMessageElement>(chat).Length == 2), Log);
			Assert.Contains("Hello", Lists.Rows<ChatMessageElement>(chat)[0]);
			Close(chat);
		}

		// The dream squad quest's call button fills the dream squad with the quest's mechs and, with
		// the player not signed in to Facebook, offers the Facebook button.
		[AppJob]
		public void TheDreamSquadQuestsButtonFillsTheDreamSquadAndOffersFacebook()
		{
			var screen = Open(Screen.QuestsScreen);
			DreamSquadQuestListElement row = null;
			Assert.True(RunUntil(() => (row = screen.GetComponentInChildren<DreamSquadQuestListElement>()) != null), Log);

			var popup = Click.Opened("facebook", () => { Click.Click(row, "_callButton"); return null; });

			Assert.Equal(new[] { "walker", "gun", "", "", "" }, MenuContext.DreamSquadService.Squad.Members.Select(member => member.MechId));
			Assert.Contains(popup.GetComponentsInChildren<ButtonForPopup>(), button => button.name.StartsWith("FacebookButton"));
			popup.Close();
		}

		// Each referral reward the server mails shows the referral bonus popup listing it, also one
		// that comes after the first popup has closed.
		[AppJob]
		public void EachReferralRewardMailedShowsItsBonusPopup()
		{
			BootMenu(Replies);
			foreach (string id in new[] { "reward-1", "reward-2" })
			{
				var reward = new InboxMessage { id = id, type = "INVITEE_REWARD", parameters = new Collection<StringToString> { new StringToString { key = "name", value = "Pilot " + id } } };
				var popup = Click.Opened("referral bonus", () => { Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.InviterRewardMailMessage(reward)); return null; });
				Assert.IsType<ReferralBonusPopup>(popup);
				Assert.Single(popup.GetComponentsInChildren<ReferralListItem>());
				popup.Close();
				Assert.True(RunUntil(() => popup == null), Log);
			}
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
