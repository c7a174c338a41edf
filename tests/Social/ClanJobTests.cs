/*
 * Long-running app jobs, each of which boots the menu and scripts the server's replies per request
 * path with ReplyHangar. Each then drives the clan controller, the clan service or the clan
 * screens, and waits with RunUntil, passing Log for the failure message. Refreshed brings the
 * controller to the clan the latest details reply names, so tests write that reply first. To
 * answer a path with an error, a test deletes the path's ".bin" reply, writes the 409 reply, and
 * deletes the ".409.bin" file once done, so later requests get ordinary replies.
 * ClanJobProcessTests runs the whole class through AppJobs.RunInOwnProcess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Festival;
using BattleMechs.Client.Message;
using Game.Clan;
using Game.Core;
using MVCS.Services.Player;
using Xunit;
using Zenject;
using static Tests.AppJobs;
using ApiPlayer = BattleMechs.Client.Api.V1.Players.Player;
using ApiClan = BattleMechs.Client.Api.V1.Clans.Clan;
using Click = Tests.Menu.PopupJobTests;

namespace Tests.Social
{
	// The clan jobs, as the booted menu joins them: the clan controller (behind the menu
	// container's ClanService) loads the clan settings and the player's clan when the player has
	// loaded, and each step goes to the stand-in hangar server, answered with the replies written
	// here. A step that changes the player's clan rewrites the clan details the server gives.
	[Collection("Engine")]
	public class ClanJobTests
	{
		/// <summary>
		/// Hands AppJobs.BootMenu a callback that writes the replies the menu needs from the start.
		/// It returns the menu's DiContainer, from which tests resolve ClanService.
		/// </summary>
		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				// The player's garage as shipped, with the server's clock at now (the expansion event runs
				// now), gifts to clanmates open an hour after joining and the gold a clan costs.
				string garage = File.ReadAllText(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml"));
				// Each Replace only hits if the shipped text holds exactly that element with 0;
				// otherwise that value stays as shipped. With 100 hard money, creating a clan
				// (100) is affordable but renaming (500) is not.
				File.WriteAllText(Path.Combine(AppJobs.Replies, "garagewithtypes2.xml"), garage.Replace("<millis>0</millis>", "<millis>" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "</millis>")
					.Replace("<ClanGiftUiAvailableAfterMinutes>0<", "<ClanGiftUiAvailableAfterMinutes>60<").Replace("<hardMoney>0<", "<hardMoney>100<"));
				// The expansion window runs from ten days before now to ten days after, so the
				// event counts as active during the job.
				ReplyHangar("v1/clan/settings", new GetClanSettingsResponse
				{
					ChangeNamePrice = new Price { Hard = 500 },
					CreateClanPrice = new Price { Hard = 100 },
					Validation = new ClanValidationSettings { Abbreviation = new ClanPropertyValidationSettings(), Name = new ClanPropertyValidationSettings(), Slogan = new ClanPropertyValidationSettings() },
					ExpansionSettings = new ClanExpansionSettings { AvailableFrom = DateTime.UtcNow.AddDays(-10), AvailableTo = DateTime.UtcNow.AddDays(10) },
				});
				// The player starts with no clan.
				NoClan();
			});
		}

		/// <summary>
		/// A details reply without a clan, leaving the player out of any clan on the next refresh.
		/// </summary>
		private static void NoClan()
		{
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse());
		}

		/// <summary>
		/// The player is the first participant, with myRole. Each other gets the opposite role:
		/// Clan(9, "", "clan.owner", "p2", "p3") makes p2 and p3 participants, and Clan(10, "",
		/// "clan.participant", "p1") makes p1 the owner. Name and abbreviation are built from the
		/// id, for example "Clan 9" and "C9".
		/// </summary>
		private static ClanWithParticipants Clan(long id, string slogan, string myRole, params string[] others)
		{
			var participants = new List<ClanParticipant> { new ClanParticipant { Player = new ApiPlayer { Id = global::Player.id }, RoleId = myRole, ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() } };
			foreach (string other in others)
				participants.Add(new ClanParticipant { Player = new ApiPlayer { Id = other }, RoleId = myRole == "clan.owner" ? "clan.participant" : "clan.owner", ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() });
			return new ClanWithParticipants { Id = id, Name = "Clan " + id, Abbreviation = "C" + id, Slogan = slogan, Participants = participants, ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() };
		}

		/// <summary>Brings the controller to the clan the server now gives (none, or the one written).</summary>
		private static ClanController Refreshed()
		{
			ClanController clans = MenuContext.ClanController;
			// Updating before the settings have loaded and the controller is inited would race its
			// own start-up load.
			Assert.True(RunUntil(() => ClanController.SettingsLoaded && clans.IsInited), Log);
			bool updated = false;
			// Only the success callback is given; the wait below ends when it fires.
			clans.UpdateMyClanDetails(() => updated = true, null);
			Assert.True(RunUntil(() => updated), Log);
			return clans;
		}

		[AppJob]
		public void APlayerWithoutAClanFindsClansAsksToJoinOneAndJoinsTheOneThatInvitedThem()
		{
			var service = BootMenu().Resolve<ClanService>();
			NoClan();
			ClanController clans = Refreshed();
			Assert.False(service.IsClanMember);
			ReplyHangar("v1/clan/lookup", new GetClansByNameResponse { Clans = new Collection<ApiClan> { new ApiClan { Id = 7, Name = "Iron Wolves" } } });
			ReplyHangar("clan/recommended-clans", new GetRecommendedClansResponse { Clans = new Collection<ApiClan> { new ApiClan { Id = 8, Name = "Steel Bears" } } });
			ReplyHangar("v1/clan/create-join-to-clan-request", new GetClanDetailsResponse());
			ReplyHangar("v1/player/requests", new GetPlayerRequestsToClanResponse { Requests = new List<PlayerRequestToClan> { new PlayerRequestToClan { Clan = new ApiClan { Id = 7 }, Status = ClanMembershipStatus.Pending } } });
			ReplyHangar("v1/player/invites", new GetPlayerInvitesToClanResponse { Invites = new List<PlayerInviteToClan> { new PlayerInviteToClan { Clan = new ApiClan { Id = 8 }, Status = ClanMembershipStatus.Pending } } });
			ReplyHangar("v1/player/accept-invite", new AcceptInviteToClanResponse());
			List<ApiClan> found = null, recommended = null;
			bool asked = false, joined = false;
			var updates = new List<bool>();
			// Records every flag the service raises, so the test can check that joining raised
			// true.
			service.OnClanUpdated.AddListener(updates.Add);

			clans.GetClanList(0, 10, "Iron", null, x => found = x, null);
			clans.GetRecommendedClans(null, x => recommended = x, null);
			Assert.True(RunUntil(() => found != null && recommended != null), Log);
			clans.SendJoinRequest(found[0].Id, "search", () => asked = true);
			// Two entries: the pending request to clan 7 and the pending invite from clan 8.
			Assert.True(RunUntil(() => asked && clans.RequestsAndInvites.list.Count == 2), Log);
			// Only the request counts as an active request; the invite does not.
			Assert.Equal(1, clans.GetActiveRequestsCount());

			// Written before the accept, so the details read after it name clan 8 with the player
			// as a participant; MyRole then reads Member.
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse { Clan = Clan(recommended[0].Id, "Together", "clan.participant", "p1") });
			clans.AcceptInviteToClan(recommended[0].Id, "invite", () => joined = true);

			Assert.True(RunUntil(() => joined && service.IsClanMember), Log);
			Assert.Equal(8, service.GetClanInfo.Id);
			Assert.Equal(ClanRole.Member, service.GetClanInfo.MyRole);
			Assert.Contains(true, updates);
		}

		[AppJob]
		public void AnOwnerCreatesAClanChangesItsSloganButNotItsNameWithoutMoneyActsOnMembersAndLeaves()
		{
			var service = BootMenu().Resolve<ClanService>();
			NoClan();
			Refreshed();
			ReplyHangar("v1/clan/create", new CreateClanResponse { Clan = Clan(9, "", "clan.owner", "p2", "p3") });
			ReplyHangar("v1/clan/change_properties", new ChangeClanPropertiesResponse { Clan = Clan(9, "Forward", "clan.owner", "p2", "p3") });
			ReplyHangar("v1/clan/assign_role", new AssignRoleToClanParticipantResponse());
			ReplyHangar("v1/clan/remove-participant-from-clan", new GetClanDetailsResponse());
			ReplyHangar("v1/clan/invite-player-to-clan", new GetClanDetailsResponse());
			ReplyHangar("v1/clan/requests", new GetClanRequestsOfMembershipResponse { Requests = new List<ClanRequestsOfMembership>() });
			ReplyHangar("v1/clan/invites", new GetClanInvitesOfMembershipResponse { Invites = new List<InviteToClan> { new InviteToClan { InvitedPlayer = new ApiPlayer { Id = "p4" }, Status = ClanMembershipStatus.Pending } } });
			ReplyHangar("v1/clan/leave", new GetClanDetailsResponse());
			bool created = false, changed = false, promoted = false, kicked = false, invited = false;
			ResponseError? refused = null;

			service.CreateClan(new CreateClanCommand { ClanName = "Clan 9", ClanAbbreviation = "C9", ClanSlogan = "" }, () => created = true, null);
			Assert.True(RunUntil(() => created), Log);
			MyClan clan = service.GetClanInfo;
			Assert.Equal(ClanRole.Owner, clan.MyRole);

			// The rename costs 500 hard against the 100 the player started with. The refusal
			// reaches the callback during the call, and the call returns null, with no frames
			// stepped.
			Assert.Null(clan.ChangeClanProperties(new ChangeClanPropertiesCommand { NewName = "Clan Nine" }, null, (s, code, m) => refused = code, false));
			Assert.Equal(ResponseError.Currency_Not_Enough, refused);
			clan.ChangeClanProperties(new ChangeClanPropertiesCommand { NewSlogan = "Forward" }, () => changed = true);
			Assert.True(RunUntil(() => changed), Log);
			// Read again from the service after the change; the slogan checked is the one from the
			// change reply.
			clan = service.GetClanInfo;
			Assert.Equal("Forward", clan.Slogan);

			clan.UpdateClanMemberRole("p2", ClanRole.Officer, () => promoted = true, null);
			clan.KickFromClan("p3", () => kicked = true);
			clan.SendInviteToPlayer("p4", "search", () => invited = true);
			// One entry, from the invites reply holding p4; the requests reply is empty.
			Assert.True(RunUntil(() => promoted && kicked && invited && clan.RequestsAndInvites.list.Count == 1), Log);

			// The server refuses the next kick: the caller hears it, and the clan error popup tells why
			// until its close button closes it.
			string kick = Path.Combine(AppJobs.Replies, "v1", "clan", "remove-participant-from-clan");
			// The ordinary kick reply is removed so that the 409 reply below is the one served.
			File.Delete(kick + ".bin");
			ReplyHangar("v1/clan/remove-participant-from-clan", "", 409);
			bool kickRefused = false;
			var error = (GameUI.ClanErrorPopup)Tests.Menu.PopupJobTests.Opened("clan error", () => clan.KickFromClan("p2", null, () => kickRefused = true));
			Assert.True(kickRefused);
			Assert.NotEmpty(error.transform.Find("_errorText").GetComponent<UnityEngine.UI.Text>().text);
			Tests.Menu.PopupJobTests.Click(error, "OnHideButtonClick");
			Assert.True(RunUntil(() => error == null), Log);
			// Removes the error reply once the popup has closed, so a later kick would not be
			// refused by it.
			File.Delete(kick + ".409.bin");

			// The leave reply carries no clan, so the service reports no membership afterwards.
			MenuContext.ClanController.LeaveClan(null);
			Assert.True(RunUntil(() => !service.IsClanMember), Log);
		}

		// The member list's capacity panel opens the expansion, which shows the points given of the next
		// step's; the member donates to it.
		[AppJob]
		public void AMemberDonatesToTheClanExpansionWhileTheEventRuns()
		{
			BootMenu();
			// One pack: 100 hard for 10 experience.
			var pack = new ClanExpansionPrice { Currency = "HARD", Price = 100, Experience = 10 };
			ReplyHangar("v1/clan/festival/get_info", new FestivalInfo { CurrentState = new ClanLevelProgressionStep { Exp = 0, Capacity = 30 }, NextStateRequirements = new ClanLevelProgressionStep { Exp = 100, Capacity = 40 }, ExpansionPrices = new List<ClanExpansionPrice> { pack } });
			ClanMemberCapacityIncreasePanel capacity = null;
			var screen = SocialListJobTests.ClanScreen(new GetClanDetailsResponse { Clan = Clan(10, "", "clan.participant", "p1") });
			Assert.True(RunUntil(() => (capacity = screen.GetComponentInChildren<ClanMemberCapacityIncreasePanel>()) != null), Log);
			Click.Click(capacity, "OnEventClicked");
			// The label reads current experience over the next step's requirement, 0 and 100 here.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GameUI.ClanExpansionScreenPart>() is var part && part != null
				&& part.transform.Find("_progressLabel").GetComponent<UnityEngine.UI.Text>().text == "0/100"), Log);
			ReplyHangar("v1/clan/festival/donate_funds", new FestivalInfo { CurrentState = new ClanLevelProgressionStep { Exp = 10, Capacity = 30 }, NextStateRequirements = new ClanLevelProgressionStep { Exp = 100, Capacity = 40 }, ExpansionPrices = new List<ClanExpansionPrice> { pack } });
			ClanExpansionEventService expansion = MenuContext.ClanExpansionEventService;
			bool? active = null;
			ClanExpansionEventCompositeInfo before = null, after = null;

			// Active because now lies inside the window the clan settings gave at boot.
			expansion.IsEventActive(new SimpleHolder(), x => active = x);
			expansion.GetEventInfo(new SimpleHolder(), x => before = x);
			Assert.True(RunUntil(() => active.HasValue && before != null), Log);
			Assert.True(active);
			Assert.Equal(0, before.Info.CurrentState.Exp);

			// Donates the first pack; the reply moves current experience from 0 to 10.
			expansion.Donate(before.FirstPack, (x, error) => after = x);

			Assert.True(RunUntil(() => after != null), Log);
			Assert.Equal(10, after.Info.CurrentState.Exp);

			// The screen's pack donates, completing the step: the bar fills, the level-up clip plays, and
			// the bar goes on to the next step's share.
			ReplyHangar("v1/clan/festival/donate_funds", new FestivalInfo { CurrentState = new ClanLevelProgressionStep { Exp = 10, Capacity = 40 }, NextStateRequirements = new ClanLevelProgressionStep { Exp = 200, Capacity = 50 }, ExpansionPrices = new List<ClanExpansionPrice> { pack } });
			var shown = UnityEngine.Object.FindObjectOfType<GameUI.ClanExpansionScreenPart>();
			var animation = shown.transform.Find("_animation").GetComponent<UnityEngine.Animation>();
			var bar = shown.transform.Find("_progress").GetComponent<UnityEngine.UI.Slider>();
			Click.Click(shown, "_firstPackButton.OnClicked");
			// Up to 2000 frames, since the level-up clip runs many frames.
			Assert.True(RunUntil(() => animation.IsPlaying("LevelUp"), 2000), Log);
			// 10 of 200 is 0.05, the share the bar reaches for the new step; the throbber must
			// also be hidden once the request is done.
			Assert.True(RunUntil(() => bar.value >= 0.05f && !shown.transform.Find("_firstPackButton/_throbber").gameObject.activeSelf, 2000), Log);
			Assert.Equal("10/200", shown.transform.Find("_progressLabel").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal("40", shown.transform.Find("_capacity").GetComponent<UnityEngine.UI.Text>().text);
		}

		[AppJob]
		public void GiftsToClanmatesOpenOnlyAnHourAfterJoining()
		{
			BootMenu();
			ClanWithParticipants clan = Clan(12, "", "clan.participant", "p1");
			// The player's own entry is the first participant; 30 minutes is under the 60 set in
			// the garage reply.
			clan.Participants[0].CreatedAt = DateTime.UtcNow.AddMinutes(-30);
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse { Clan = clan });
			Assert.False(Refreshed().GiftsAvailable);

			// 61 minutes passes the 60-minute mark, so gifts open.
			clan.Participants[0].CreatedAt = DateTime.UtcNow.AddMinutes(-61);
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse { Clan = clan });
			Assert.True(Refreshed().GiftsAvailable);
		}

		// The clan screen's left panel button: without a clan it opens the clan's creation, whose tag
		// and name are checked as their typing ends, which turns its OK on; its OK, the name taken
		// meanwhile, tells so, and then creates the clan. In a clan it opens the clan's settings, whose
		// edit widgets a plain member does not see.
		[AppJob]
		public void TheClanScreensLeftPanelButtonOpensTheClansCreationOrItsSettings()
		{
			BootMenu();
			var info = SocialListJobTests.ClanScreen(new GetClanDetailsResponse()).GetComponentInChildren<ClanViewPanelElementInfo>();
			GameUI.Window creation = Click.Opened("clan creation", () => { Click.Click(info, "_button._button"); return null; });
			var popup = Assert.IsType<GameUI.CreateClanPopup>(creation);
			// Both the tag and the name validate as valid.
			ReplyHangar("v1/clan/validate_properties", new ValidateClanPropertiesResponse { AbbreviationValidationResult = ClanValidationResult.Valid, NameValidationResult = ClanValidationResult.Valid });
			Assert.True(RunUntil(() => popup.OkButton != null), Log);
			// OK starts off and turns on only after both fields are valid.
			Assert.False(popup.OkButton.button.interactable);
			foreach (var (field, text) in new[] { (popup.ClanAbbrField, "IW"), (popup.ClanNameField, "Iron Wolves") })
			{
				// Each field is clicked to take focus, filled, then deactivated to end the typing,
				// which is what sends it to validation.
				Assert.True(UnityEngine.EventSystems.EventSystem.Click(field.InputText.gameObject));
				field.InputText.text = text;
				field.InputText.DeactivateInputField();
				Assert.True(RunUntil(() => field.State == ClanPropsFieldState.Valid), Log);
			}
			Assert.True(popup.OkButton.button.interactable);

			string create = Path.Combine(AppJobs.Replies, "v1", "clan", "create");
			File.Delete(create + ".bin");
			// The create fails with 409 and the name-taken code, and the error popup shows that
			// code's localized text.
			ReplyHangar("v1/clan/create", new ErrorMessage { code = nameof(ResponseError.E_EMCLANNAMETAKEN) }, 409);
			var error = Click.Opened("clan error", () => { Click.Click(popup.OkButton, "_button"); return null; });
			Assert.Equal(Game.Localization.Localization.GetText("clan/error_name_taken", false), error.transform.Find("_errorText").GetComponent<UnityEngine.UI.Text>().text);
			error.Close();
			File.Delete(create + ".409.bin");
			// With the error reply removed, the next OK creates clan 15 and the creation popup
			// closes.
			ReplyHangar("v1/clan/create", new CreateClanResponse { Clan = Clan(15, "", "clan.owner") });
			Click.Click(popup.OkButton, "_button");
			Assert.True(RunUntil(() => creation == null && MenuContext.ClanController.IsClanMember), Log);
			Assert.Equal("Clan 15", MenuContext.ClanController.MyClanInstance.Name);

			// A plain participant sees none of the six edit widgets.
			GameUI.Window settings = Settings("clan.participant", false);
			Assert.IsType<GameUI.ClanSettingsPopup>(settings);
			settings.Close();
		}

		// The clan settings the left panel's button opens to the player of the role in a clan; its edit
		// widgets and the left panel's show as the role may edit or not.
		private static GameUI.Window Settings(string role, bool editable, int minRating = 0)
		{
			ClanWithParticipants clan = Clan(14, "", role, "p1");
			clan.CandidateMinimalRating = minRating;
			// The clan screen is opened for clan 14 with the given role and minimum rating.
			var screen = SocialListJobTests.ClanScreen(new GetClanDetailsResponse { Clan = clan });
			MyClanLeftPanel panel = null;
			Assert.True(RunUntil(() => (panel = screen.GetComponentInChildren<MyClanLeftPanel>()) != null), Log);
			GameUI.Window settings = Click.Opened("clan settings", () => { Click.Click(panel, "_button._button"); return null; });
			// The inactive children are included, so hidden widgets are counted too; the panel and
			// the settings popup hold six between them.
			var widgets = panel.GetComponentsInChildren<ClanDetails.EditClanDetailsWidget>(true).Concat(settings.GetComponentsInChildren<ClanDetails.EditClanDetailsWidget>(true));
			Assert.Equal(Enumerable.Repeat(editable, 6), widgets.Select(widget => widget.gameObject.activeSelf));
			return settings;
		}

		// The clan's edit widgets, on the left panel and in the settings, show for its owner; the owner's
		// motto, typed in its popup, is checked as the typing ends, and a minimum rating typed as no
		// number keeps the clan's, which the popup's OK leaves unchanged.
		[AppJob]
		public void TheClansEditWidgetsShowForItsOwnerAndTheMottoIsCheckedAsItsTypingEnds()
		{
			BootMenu();
			// Every slogan is answered as offensive, so any typed motto gets the forbidden-motto
			// error.
			ReplyHangar("v1/clan/validate_properties", new ValidateClanPropertiesResponse { SloganValidationResult = ClanValidationResult.OFFENSIVE });
			var settings = Settings("clan.owner", true, 1200);

			var motto = Click.Opened("motto", () => { Click.Click(settings, "_editMotto.EditButton"); return null; });
			var field = motto.GetComponentInChildren<UnityEngine.UI.InputField>();
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(field.gameObject));
			field.text = "Onward";
			field.DeactivateInputField();
			Assert.True(RunUntil(() => motto.transform.Find("_inputText/ErrorText").GetComponent<UnityEngine.UI.Text>().text == Game.Localization.Localization.GetText("clan/error_motto_forbidden", false)), Log);
			motto.Close();

			var rating = Click.Opened("minimum rating", () => { Click.Click(settings, "_editMinRating.EditButton"); return null; });
			var ratingField = rating.GetComponentInChildren<UnityEngine.UI.InputField>();
			Assert.True(UnityEngine.EventSystems.EventSystem.Click(ratingField.gameObject));
			ratingField.text = "abc";
			ratingField.DeactivateInputField();
			// Text that is no number returns to the clan's minimum rating, 1200, as the typing
			// ends.
			Assert.Equal("1200", ratingField.text);
			// OK with the rating unchanged closes the popup.
			Click.Click(rating, "OnOKButtonClick");
			Assert.True(RunUntil(() => rating == null), Log);
			settings.Close();
		}

		/// <summary>
		/// Serializes a TextMessage with ProtoBuf into the envelope's Data under a fresh Guid id.
		/// CreatedAt is the given number of minutes past a fixed midnight, so a larger minutes
		/// value is a later message.
		/// </summary>
		private static ChannelMessageEnvelop ClanMessage(long clan, string sender, string text, int minutes)
		{
			var stream = new MemoryStream();
			ProtoBuf.Serializer.Serialize(stream, new TextMessage { Channel = new ClanChannel(clan), SenderId = sender, Text = text });
			return new ChannelMessageEnvelop { Id = Guid.NewGuid().ToString(), CreatedAt = new DateTime(2026, 1, 2, 0, minutes, 0, DateTimeKind.Utc), Data = stream.ToArray() };
		}

		[AppJob]
		public void AClanChatLoadsItsHistoryPublishesAMessageAndReceivesItOnTheChannel()
		{
			BootMenu();
			// The history holds one message from p2.
			ReplyHangar("v1/get_persistent_messages", new List<ChannelMessageEnvelop> { ClanMessage(11, "p2", "Hi all", 1) });
			ReplyHangar("v1/publish_chat_message", new TextMessage { Channel = new ClanChannel(11), SenderId = global::Player.id, Text = "Hello" });
			// The server hands the published message to the channel's members as a hangar event.
			ReplyHangar("v1/publish_chat_message.event", ClanMessage(11, global::Player.id, "Hello", 2));
			// The details name clan 11, the same channel the history and the replies use.
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse { Clan = Clan(11, "", "clan.participant", "p2") });
			Refreshed();
			ChatManager chats = MenuContext.ChatManager;
			Assert.True(RunUntil(() => chats.ClanChat != null && chats.ClanChat.Messages.Count == 1), Log);
			IChat chat = chats.ClanChat;
			Assert.Equal("Hi all", chat.Messages[0].Text);
			// One unread message: p2's from the history.
			Assert.Equal(1, chat.UnreadMessageCount);
			bool sent = false;
			Holder holder = null;

			// Holder starts null and is passed by reference.
			Assert.True(chat.SendMessage("Hello", c => sent = true, null, ref holder));
			Assert.True(RunUntil(() => sent), Log);

			Assert.True(RunUntil(() => chat.Messages.Count == 2), Log);
			// The newest message comes first: the player's at minute 2 is ahead of p2's at minute
			// 1.
			Assert.Equal("Hello", chat.Messages[0].Text);
			// The player's own message does not add to the unread count.
			Assert.Equal(1, chat.UnreadMessageCount);
			chat.MarkAllAsRead();
			Assert.Equal(0, chat.UnreadMessageCount);
		}

		// The network drops (the no connection popup tells so) and comes back: the clan chat loads what
		// its history gained meanwhile.
		[AppJob]
		public void AClanChatLoadsItsHistoryAgainOnceTheNetworkIsBack()
		{
			BootMenu();
			// The job starts out of any clan before joining clan 17.
			NoClan();
			Refreshed();
			ChannelMessageEnvelop first = ClanMessage(17, "p2", "Hi all", 1);
			ReplyHangar("v1/get_persistent_messages", new List<ChannelMessageEnvelop> { first });
			ReplyHangar("v1/clan/details", new GetClanDetailsResponse { Clan = Clan(17, "", "clan.participant", "p2") });
			Refreshed();
			ChatManager chats = MenuContext.ChatManager;
			Assert.True(RunUntil(() => chats.ClanChat != null && chats.ClanChat.Messages.Count == 1), Log);

			try
			{
				// Dropping the reachability is the action that must open the no connection popup.
				var lost = Click.Opened("no connection", () => { UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.NotReachable; return null; });
				// A load the drop may start has its answer before the history grows.
				RunUntil(() => false, 30);
				ReplyHangar("v1/get_persistent_messages", new List<ChannelMessageEnvelop> { first, ClanMessage(17, "p2", "Still here?", 2) });
				// Restoring the reachability is what closes the popup and loads the history again.
				UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
				Assert.True(RunUntil(() => lost == null), Log);
			}
			finally
			{
				// Reachability is static engine state, so it is restored even when an assertion
				// above fails.
				UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
			}

			Assert.True(RunUntil(() => chats.ClanChat.Messages.Count == 2), Log);
			// The message added while the network was down is now the newest.
			Assert.Equal("Still here?", chats.ClanChat.Messages[0].Text);
			// Leaves the controller with no clan when the job ends.
			NoClan();
			Refreshed();
		}
	}

	[Collection("Engine")]
	public class ClanJobProcessTests
	{
		[Fact]
		public void TheClanJobsPassInAStartOfTheirOwn()
		{
			// Runs every job of ClanJobTests in a process of its own through AppJobs; this fact
			// passes only if they pass there.
			AppJobs.RunInOwnProcess(typeof(ClanJobTests));
		}
	}
}
