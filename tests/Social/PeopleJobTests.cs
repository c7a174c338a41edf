/*
 * Drives the social features end to end. Each test boots the app into the menu with all canned
 * replies written, then calls a manager, service or the player. It pumps the engine with RunUntil
 * until a success callback, a failure callback or a state change arrives, and passes Log as the
 * failure message so a timeout shows the run's log. Reply writes answers for the main server
 * routes, and ReplyHangar writes them for the hangar client's routes. BootMenu must come first in
 * every test. PeopleJobProcessTests runs the whole class through AppJobs.RunInOwnProcess.
 */
using System.Collections.Generic;
using System.IO;
using BattleMechs.Client.Api.V1.Squads2;
using Game.Core;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Social
{
	// The people jobs (squads, duels, friends, profiles, leagues, quests, the tutorial, the
	// laboratory, drones and promos), run as the program joins them: the host boots the app to the
	// Menu scene and the loaded player, the job goes through the managers and services the player
	// context holds, and the stand-in server answers with the replies written here.
	[Collection("Engine")]
	public class PeopleJobTests
	{
		/// <summary>The player of the shipped login reply.</summary>
		private const string Me = "standin-player-1";

		/// <summary>
		/// Every reply any test here needs is written in the one callback given to
		/// AppJobs.BootMenu. Each test therefore boots with the same full set, whichever routes it
		/// uses. The tutorial reply is the only one written inline, and it makes the returned
		/// player level 2.
		/// </summary>
		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				SquadReplies();
				DuelReplies();
				FriendReplies();
				ProfileReplies();
				LeagueReplies();
				QuestReplies();
				Reply("player/finishtutorial", new BattleMechs.Client.Message.FullPlayer { name = "Pilot", level = 2 });
				LabReplies();
				DroneAndPromoReplies();
			});
		}

		/// <summary>
		/// Once the server lets the player out of a squad or duel, the hangar client leaves its
		/// server and joins the current one again: true when it has done so.
		/// </summary>
		private static System.Func<bool> HangarRejoinedAfterALeave()
		{
			// The returned closure captures left, which latches. It turns true the first time the
			// hangar client is seen in a state other than READY and then stays true. So the check
			// passes only on a READY seen after that. Each call makes a new flag, so each wait
			// starts fresh.
			bool left = false;
			return () =>
			{
				// For example, the states READY, then any other state, then READY give false,
				// false, true. A client that never leaves READY never passes.
				left |= ApplicationContext.HangarClient.State != HangarClientState.READY;
				return left && ApplicationContext.HangarClient.State == HangarClientState.READY;
			};
		}

		/// <summary>Writes hangar replies that carry no data (an empty message).</summary>
		private static void NoDataHangarReplies(params string[] routes)
		{
			foreach (string route in routes)
				ReplyHangar(route, new BattleMechs.Client.Api.V1.Inbox.GetInboxResponse());
		}

		private static Squad SquadOf(params string[] players)
		{
			// Slots starts empty and gets one OnlineMember per id in the order given, so the first
			// id becomes the first slot.
			var squad = new Squad { Slots = new List<Squad.Slot>() };
			foreach (string player in players)
				squad.Slots.Add(new Squad.OnlineMember { PlayerId = player });
			return squad;
		}

		private static BattleMechs.Client.Api.V1.Clans.PlayerProfile Profile(string id)
		{
			return new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = new BattleMechs.Client.Api.V1.Players.Player { Id = id, Name = id } };
		}

		private static void SquadReplies()
		{
			// Slot order differs between the replies: the player is first after create and second
			// after accept-invite, which matches the squad test's leader checks.
			ReplyHangar("squads-v2/create", new CreateSquadResponse { SquadId = "squad-1", State = SquadOf(Me) });
			ReplyHangar("squads-v2/accept-invite", new JoinSquadResponse { State = SquadOf("p2", Me) });
			ReplyHangar("squads-v2/get", new GetSquadResponse { State = SquadOf(Me, "p2") });
			// Answers player-info lookups with profiles for the player and p2, the two ids that
			// the squad replies hold.
			ReplyHangar("v1/player/get-player-info", new BattleMechs.Client.Api.V1.Clans.GetPlayersResponse
			{
				Players = new List<BattleMechs.Client.Api.V1.Clans.PlayerProfile> { Profile(Me), Profile("p2") },
			});
			NoDataHangarReplies("squads-v2/invite", "squads-v2/kick", "squads-v2/change-leader", "squads-v2/leave");
		}

		private static BattleMechs.Client.Api.V1.Duels.Duel DuelOf(string master, string opponent)
		{
			// Team1 is always led by the master and holds only the master. Team2 starts empty and
			// gets the opponent as its leader and only member when one is given.
			var duel = new BattleMechs.Client.Api.V1.Duels.Duel
			{
				MasterId = master,
				Team1 = new BattleMechs.Client.Api.V1.Duels.DuelTeam { LeaderId = master, Slots = new List<BattleMechs.Client.Api.V1.Duels.DuelTeam.Slot> { new BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember { PlayerId = master } } },
				Team2 = new BattleMechs.Client.Api.V1.Duels.DuelTeam { Slots = new List<BattleMechs.Client.Api.V1.Duels.DuelTeam.Slot>() },
			};
			if (opponent != null)
			{
				duel.Team2.LeaderId = opponent;
				duel.Team2.Slots.Add(new BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember { PlayerId = opponent });
			}
			return duel;
		}

		private static void DuelReplies()
		{
			// create makes the player master with no opponent yet. accept-opponent-invite puts the
			// player as Team2's leader under p2, which the duel test sees as the TeamLeader role.
			ReplyHangar("v1/duels/create", new BattleMechs.Client.Api.V1.Duels.CreateDuelResponse { DuelId = "duel-1", State = DuelOf(Me, null) });
			ReplyHangar("v1/duels/accept-opponent-invite", new BattleMechs.Client.Api.V1.Duels.JoinDuelResponse { State = DuelOf("p2", Me) });
			NoDataHangarReplies("v1/duels/invite-opponent", "v1/duels/ready", "v1/duels/leave");
		}

		[AppJob]
		public void ADuelIsCreatedAnOpponentInvitedAnInviteAcceptedTheTeamSetReadyAndLeft()
		{
			BootMenu();
			DuelManager duels = PlayerContext.DuelManager;
			bool created = false, invited = false, joined = false, ready = false;
			int failures = 0;

			// Every failure callback bumps one counter. Each wait ends on success or on the first
			// failure, and the final check for zero catches a failure from any step.
			duels.CreateDuel(() => created = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => created || failures > 0), Log);
			// HasValidDuel is read from the DuelManager type itself, not from the instance.
			Assert.True(DuelManager.HasValidDuel);
			Assert.Equal(DuelInfo.Role.DuelMaster, duels.Duel.MyRole);
			// A new duel has an empty Team2, so its master can still add an opponent.
			Assert.True(duels.Duel.CanAddOpponent);
			duels.SendOpponentInvite("p2", BattleMechs.Client.Api.V1.Duels.Relation.Friend, () => invited = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => invited || failures > 0), Log);

			duels.AcceptOpponentInvite("duel-2", () => joined = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => joined || failures > 0), Log);
			// The accept reply's state sets no id, and duel-2 appears only as the argument to
			// AcceptOpponentInvite.
			Assert.Equal("duel-2", duels.Duel.Id);
			Assert.Equal(DuelInfo.Role.TeamLeader, duels.Duel.MyRole);
			Assert.True(duels.CanSetReadyFlag);
			duels.SetReadyFlag(() => ready = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => ready || failures > 0), Log);

			// LeaveDuel takes no callbacks and clears the duel before returning. The hangar
			// client's leave and rejoin come later and are waited for separately.
			duels.LeaveDuel();
			Assert.False(DuelManager.HasValidDuel);
			Assert.True(RunUntil(HangarRejoinedAfterALeave()), Log);
			Assert.Equal(0, failures);
		}

		private static void FriendReplies()
		{
			// p4 comes back as a teammate from the last games, and it is the only player in that
			// list.
			ReplyHangar("v1/player/players-from-last-games", new BattleMechs.Client.Api.V1.Clans.GetPlayersFromLastGamesResponse
			{
				Players = new List<BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle>
				{
					new BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle { Player = Profile("p4").Player, Teammate = true },
				},
			});
		}

		[AppJob]
		public void NoFriendsAreListedWithoutASignInAndTheLastGamesPlayersAre()
		{
			BootMenu();
			Dictionary<string, SocialFriendInfo> friends = null;

			// The run sets up no sign-in provider, so the friends call finishes with an empty
			// dictionary and zero active providers.
			MenuContext.FriendsManager.ForceGetFriends(f => friends = f);
			Assert.True(RunUntil(() => friends != null), Log);
			Assert.Empty(friends);
			Assert.Equal(0, MenuContext.FriendsManager.GetActiveProvidersCount());
			Assert.False(MenuContext.FriendsManager.HasFriends());

			// The squad and duel screens' history list asks for the last games' players so.
			BattleMechs.Client.Api.V1.Clans.GetPlayersFromLastGamesResponse last = null;
			// The failure callback is null, so this wait can end only on success.
			BattleMechs.Client.RestApiClient.ClanResource.GetPlayersFromLastGames(r => last = r, null);
			Assert.True(RunUntil(() => last != null), Log);
			Assert.Equal("p4", Assert.Single(last.Players).Player.Id);
		}

		private static void ProfileReplies()
		{
			// This route answers the profile view of p2 only. The player's own name is not touched
			// by it.
			Reply("player/viewinfo/p2", new BattleMechs.Client.Message.PlayerViewMessage { name = "Wingman", level = 7, CountryFlag = "DE" });
			Reply("player/renameuniq", new BattleMechs.Client.Message.RenameResponse());
			// The country route gets an empty file under Replies rather than a serialized message,
			// so it answers with an empty body.
			File.WriteAllText(Path.Combine(Replies, "player", "country-flag.xml"), "");
		}

		[AppJob]
		public void AProfileIsViewedThePlayerRenamedAndACountrySet()
		{
			BootMenu();
			BattleMechs.Client.Message.PlayerViewMessage viewed = null;

			MenuContext.ProfileService.LoadProfileData("p2", v => viewed = v, null);
			Assert.True(RunUntil(() => viewed != null), Log);
			Assert.Equal("Wingman", viewed.name);
			Assert.Equal(7, viewed.level);

			bool renamed = false, countrySet = false;
			// Waits out the player request the menu started while booting, before SetName sends
			// its own request.
			Assert.True(RunUntil(() => !Player.waitResponse), Log);
			Player.SetName("Ace", () => renamed = true, null);
			Assert.True(RunUntil(() => renamed), Log);
			// The rename reply carries no name, so Player.name holds the name the test sent.
			Assert.Equal("Ace", Player.name);

			// The menu screen's country widget sets the country so.
			BattleMechs.Client.RestApiClient.PlayerResource.SetCountry("FR", () => countrySet = true, null);
			Assert.True(RunUntil(() => countrySet), Log);
		}

		private static void LeagueReplies()
		{
			// One bronze division covering scores 0 to 100, shared by the divisions list and by
			// both entries on the current scoreboard.
			var bronze = new BattleMechs.Client.Api.V1.Leagues.DivisionInfo { League = "BRONZE", Number = 1, ScoresStart = 0, ScoresEnd = 100 };
			ReplyHangar("leagues/GetDivisions", new List<BattleMechs.Client.Api.V1.Leagues.DivisionInfo> { bronze });
			// The current scoreboard lists the player with 10 and p2 with 40. The test finds p2 at
			// index 0 and the player only through FindPlayerInScoreboard.
			ReplyHangar("leagues/GetCurrentDivisionScoreboard", new BattleMechs.Client.Api.V1.Leagues.DivisionScoreboard
			{
				Scoreboard = new List<BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry>
				{
					new BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry { Player = Profile(Me).Player, Scores = 10, Division = bronze },
					new BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry { Player = Profile("p2").Player, Scores = 40, Division = bronze },
				},
			});
			ReplyHangar("leagues/GetTopPlayersScoreboard", new BattleMechs.Client.Api.V1.Leagues.DivisionScoreboard
			{
				Scoreboard = new List<BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry>
				{
					new BattleMechs.Client.Api.V1.Leagues.ScoreboardEntry { Player = Profile("champion").Player, Scores = 9000 },
				},
			});
			// The season end carries a 20 hard reward from the player's previous SILVER division,
			// together with a signed transaction.
			ReplyHangar("leagues/GetEndSeasonTransaction", new BattleMechs.Client.Api.V1.Leagues.EndSeasonTransaction
			{
				PreviousSeasonDivision = new BattleMechs.Client.Api.V1.Leagues.DivisionInfo { League = "SILVER", Number = 2, RewardHard = 20 },
				Transaction = new BattleMechs.Client.Api.V1.Leagues.SeasonRewardTransaction { RewardHard = 20, Payload = "season", Signature = "signed" },
				CurrentSeasonEndAt = System.DateTime.UtcNow.AddDays(3),
			});
			// Registering the reward answers with a wallet of 520 hard currency, which the league
			// test reads back.
			Reply("transaction/register", new BattleMechs.Client.Message.VerifyPurchaseResponse { hardCount = 520 });
		}

		[AppJob]
		public void LeagueDivisionsAndScoreboardsAreShownAndTheEndOfSeasonRewardTaken()
		{
			BootMenu();
			LeagueManager leagues = MenuContext.LeagueManager;
			Assert.True(leagues.IsLeagueAvailable());
			// The season's end was asked for when the player loaded; it carries last season's reward.
			Assert.True(RunUntil(() => leagues.HasSeasonReward()), Log);
			Assert.Equal("SILVER", leagues.EndSeasonTransaction.PreviousSeasonDivision.League);

			List<BattleMechs.Client.Api.V1.Leagues.DivisionInfo> divisions = null;
			BattleMechs.Client.Api.V1.Leagues.DivisionScoreboard current = null, top = null;
			leagues.GetDivisions(d => divisions = d, null);
			leagues.GetCurrentDivisionScoreboard(b => current = b, null);
			leagues.GetTopDivisionScoreboard(b => top = b, null);
			Assert.True(RunUntil(() => divisions != null && current != null && top != null), Log);
			// leagues.Divisions holds what GetDivisions received: the single BRONZE entry.
			Assert.Equal("BRONZE", Assert.Single(leagues.Divisions).League);
			Assert.Equal("p2", current.Scoreboard[0].Player.Id);
			Assert.Equal(10, leagues.FindPlayerInScoreboard(Me, current).Scores);
			Assert.Equal("champion", Assert.Single(top.Scoreboard).Player.Id);

			// RegisterSeasonReward takes no callbacks. The wait is on HasSeasonReward turning
			// false, after which the hard count equals the 520 from the transaction/register
			// reply.
			leagues.RegisterSeasonReward();
			Assert.True(RunUntil(() => !leagues.HasSeasonReward()), Log);
			Assert.Equal(520, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));
		}

		private static BattleMechs.Client.Message.QuestInfo Quest(string id, long current)
		{
			// Every quest needs 3 and rewards 5 hard currency, and current sets its progress. So
			// Quest("won", 3) is already complete, and the others start at 0.
			return new BattleMechs.Client.Message.QuestInfo
			{
				id = id,
				name = id,
				description = "Win " + id,
				current = current,
				target = 3,
				labels = new BattleMechs.Client.Message.Collection<string>(),
				reward = new BattleMechs.Client.Message.QuestRewardMessage
				{
					Rewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo>
					{
						new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "CURRENCY", Id = "HARD", Value = 5 },
					},
				},
			};
		}

		private static void QuestReplies()
		{
			// The list holds one complete quest and two at zero, with freeSkips starting at 2.
			Reply("quest/list", new BattleMechs.Client.Message.QuestList
			{
				freeSkips = 2,
				quests = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.QuestInfo> { Quest("won", 3), Quest("unread", 0), Quest("hard", 0) },
			});
			// mark-as-read answers with the unread quest now carrying firstReadTime 1000.
			var read = Quest("unread", 0);
			read.firstReadTime = 1000;
			Reply("quest/mark-as-read", read);
			// skip answers with one free skip left, a hard balance of 100, and easy as the quest
			// that replaces the skipped one.
			Reply("quest/skip", new BattleMechs.Client.Message.QuestEndResult
			{
				freeSkips = 1,
				hardMoney = 100,
				quests = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.QuestInfo> { Quest("easy", 0) },
			});
			// finish answers with an empty replacement list and a wallet update of 105 hard.
			Reply("quest/finish", new BattleMechs.Client.Message.QuestEndResult
			{
				freeSkips = 1,
				quests = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.QuestInfo>(),
				WalletUpdateMessage = new BattleMechs.Client.Message.VerifyPurchaseResponse { hardCount = 105 },
			});
		}

		[AppJob]
		public void QuestsAreListedOneMarkedReadOneSkippedAndOneFinished()
		{
			BootMenu();
			QuestsManager quests = MenuContext.QuestsManager;
			List<BattleMechs.Client.Message.QuestInfo> listed = null;
			// A list asked for while another is on its way is answered by that one.
			quests.OnListUpdated += l => listed = listed ?? l;
			quests.List(true);
			Assert.True(RunUntil(() => listed != null), Log);
			Assert.Equal(3, listed.Count);
			Assert.Equal(2, quests.FreeSkips);
			// won has current equal to its target of 3, so it counts as completed.
			Assert.True(quests.isCompleted("won"));

			BattleMechs.Client.Message.QuestInfo read = null;
			List<BattleMechs.Client.Message.QuestInfo> replacing = null;
			quests.MarkAsRead("unread", q => read = q, null);
			quests.skip("hard", l => replacing = l, null);
			Assert.True(RunUntil(() => read != null && replacing != null), Log);
			Assert.Equal(1000, read.firstReadTime);
			Assert.Equal("easy", Assert.Single(replacing).id);
			// The skip reply's hardMoney of 100 becomes the wallet's hard count.
			Assert.Equal(100, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));

			// The finish applies its wallet update, shows its reward popup over the menu's current
			// screen and removes the quest before the success callback runs.
			Assert.True(RunUntil(() => MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null), Log);
			BattleMechs.Client.Message.QuestInfo finished = null;
			List<BattleMechs.Client.Message.QuestInfo> left = null;
			// A second handler records the list sent after the finish. The first handler ignores
			// it because listed is already set.
			quests.OnListUpdated += l => left = l;
			quests.finish("won", q => finished = q, null);
			Assert.True(RunUntil(() => finished != null), Log);
			Assert.Equal("won", finished.id);
			Assert.Equal(105, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD));
			// left is the list raised by OnListUpdated after the finish, and won is no longer in
			// it.
			Assert.DoesNotContain(left, q => q.id == "won");
		}

		[AppJob]
		public void TheTutorialIsFinishedAndThePlayerComesBackFromTheServer()
		{
			BootMenu();
			bool finished = false;

			Player.FinishTutorial(() => finished = true, null);

			Assert.True(RunUntil(() => finished), Log);
			// The level of 2 comes from the finishtutorial reply and replaces the player's level.
			Assert.Equal(2, Player.level);
		}

		[AppJob]
		public void ThePlayerIsReloadedFromTheGarageWithoutItsTypes()
		{
			BootMenu();
			// The player's requests go one at a time: the menu's own load finishes first.
			Assert.True(RunUntil(() => !Player.waitResponse), Log);
			bool loaded = false, failed = false;

			Player.Load(() => loaded = true, f => failed = true);

			Assert.True(RunUntil(() => loaded || failed), Log);
			Assert.True(loaded);
			// Level is 1 here, because the tutorial reply's level 2 applies only to
			// player/finishtutorial.
			Assert.Equal(1, Player.level);
		}

		private static BattleMechs.Client.Message.ResearchInfo Research(long id, float remaining)
		{
			// rpReward is 50 for every research, and remaining is the time left on it.
			return new BattleMechs.Client.Message.ResearchInfo { id = id, remainingTime = remaining, rpReward = 50 };
		}

		private static BattleMechs.Client.Message.LaboratoryMessage Lab(long soft, long rp, params BattleMechs.Client.Message.ResearchInfo[] researches)
		{
			return new BattleMechs.Client.Message.LaboratoryMessage
			{
				soft = soft,
				rp = rp,
				slotsCount = 2,
				researches = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.ResearchInfo>(researches),
			};
		}

		private static void LabReplies()
		{
			// The lab replies move soft from 1000 to 900 to 800 and rp from 0 to 50. Add brings in
			// research 8, boost sets research 7's remaining time to 0, and absorb drops research
			// 7. These match the wallet checks in the laboratory test.
			Reply("lab/get", Lab(1000, 0, Research(7, 60000)));
			Reply("lab/addsimple", Lab(900, 0, Research(7, 60000), Research(8, 90000)));
			Reply("lab/boost", Lab(800, 0, Research(7, 0), Research(8, 90000)));
			Reply("lab/absorb", Lab(800, 50, Research(8, 90000)));
		}

		[AppJob]
		public void TheLaboratoryIsFetchedAResearchAddedBoostedAndAbsorbed()
		{
			BootMenu();
			LaboratoryService lab = MenuContext.LaboratoryService;
			BattleMechs.Client.Message.LaboratoryMessage state = null;

			lab.List(l => state = l, null);
			Assert.True(RunUntil(() => state != null), Log);
			Assert.Equal(7, Assert.Single(lab.laboratoryState.researches).id);

			state = null;
			lab.AddSimple(100, l => state = l, null, "laboratory");
			Assert.True(RunUntil(() => state != null), Log);
			Assert.Equal(2, lab.laboratoryState.researches.Count);
			Assert.Equal(900, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.SOFT));

			state = null;
			lab.AddBoost(7, l => state = l, null, "laboratory");
			Assert.True(RunUntil(() => state != null), Log);
			// researches[0] is research 7, whose remaining time the boost reply set to 0.
			Assert.Equal(0, lab.laboratoryState.researches[0].remainingTime);
			Assert.Equal(800, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.SOFT));

			state = null;
			lab.AbsorbResearch(7, l => state = l, null);
			Assert.True(RunUntil(() => state != null), Log);
			Assert.Equal(8, Assert.Single(lab.laboratoryState.researches).id);
			// The absorb reply's rp of 50 shows up in the wallet as the WP currency.
			Assert.Equal(50, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.WP));
			// prevLaboratoryState keeps the state from before the absorb, which still held two
			// researches.
			Assert.Equal(2, lab.prevLaboratoryState.researches.Count);
		}

		private static void DroneAndPromoReplies()
		{
			// endTime and nextRewardTime are set a quarter of long.MaxValue ahead, so the drone is
			// still running when its state is checked.
			Reply("dron/active", new BattleMechs.Client.Message.AllDronsInfoMessage
			{
				drons = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.DronInfoMessage>
				{
					new BattleMechs.Client.Message.DronInfoMessage { id = "d1", dronType = DronController.DRON_GOLDMINER_ID, hardPerPeriod = 3, endTime = long.MaxValue / 4, nextRewardTime = long.MaxValue / 4, rewardsLeft = 5 },
				},
			});
			// The promo has SP_DRON_TYPE, is marked isPromo, has playerStartShow 1 and sells
			// dron_pack.
			Reply("proposal/active", new BattleMechs.Client.Message.AllProposalsMessage
			{
				proposals = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.ProposalMessage>
				{
					new BattleMechs.Client.Message.ProposalMessage { id = "promo-1", ppId = "pp-1", type = PromoController.SP_DRON_TYPE, isPromo = true, playerStartShow = 1, sku = "dron_pack" },
				},
			});
		}

		[AppJob]
		public void TheActiveDroneAndPromoComeFromTheServer()
		{
			BootMenu();
			bool promosSynced = false;

			// DronController.Sync takes no callback, so the wait also checks that CurrentDron has
			// been set.
			MenuContext.DronController.Sync();
			MenuContext.PromoController.Sync(() => promosSynced = true, null);

			Assert.True(RunUntil(() => promosSynced && MenuContext.DronController.CurrentDron != null), Log);
			Assert.Equal("d1", MenuContext.DronController.CurrentDron.Info.id);
			Assert.Equal(DronController.DronState.IN_FIND, MenuContext.DronController.CurrentDron.State);
			Assert.Equal("promo-1", MenuContext.PromoController.CurrentPromo.Info.id);
			Assert.Equal(PromoController.PromoState.ACTIVE, MenuContext.PromoController.CurrentPromo.State);
		}

		[AppJob]
		public void AnInviteTheServerRefusesLeavesThePlayerOutOfTheDuel()
		{
			BootMenu();
			DuelManager duels = PlayerContext.DuelManager;
			int status = 0;
			bool joined = false;

			// BootMenu's callback writes no reply for accepting a mate invite, and this call fails
			// with status 404, which the failure callback records.
			duels.AcceptMateInvite("duel-gone", 1, () => joined = true, (s, c, m) => status = s);

			Assert.True(RunUntil(() => status != 0 || joined), Log);
			Assert.Equal(404, status);
			// The refused invite leaves no duel behind.
			Assert.False(DuelManager.HasValidDuel);
		}

		[AppJob]
		public void ASquadIsCreatedJoinedLedKickedAndLeft()
		{
			BootMenu();
			ISquadManager squads = PlayerContext.SquadManager;
			int changed = 0, failures = 0;
			// Counts squad updates. Create only counts as done once its callback has run and at
			// least one update has arrived.
			squads.OnSquadUpdated += () => changed++;
			bool created = false;

			squads.Create(() => created = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => (created && changed > 0) || failures > 0), Log);
			Assert.True(SquadManager.HasActiveSquad);
			Assert.Equal("squad-1", squads.Squad.SquadID);
			Assert.True(squads.Squad.IsLeader(Player.id));

			bool invited = false, led = false, kicked = false;
			// The invite, leader change and kick are sent together with no wait between them. All
			// three answer with empty bodies, and the wait ends when all three succeed or any one
			// fails.
			squads.Invite("p2", Relation.Friend, () => invited = true, (s, c, m) => failures++);
			squads.Squad.ChangeLeader("p2", () => led = true, (s, c, m) => failures++);
			squads.Squad.Kick("p3", () => kicked = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => (invited && led && kicked) || failures > 0), Log);

			bool joined = false;
			squads.Join("squad-2", () => joined = true, (s, c, m) => failures++);
			Assert.True(RunUntil(() => joined || failures > 0), Log);
			// The join reply's state sets no id, and squad-2 appears only as the argument to Join.
			Assert.Equal("squad-2", squads.Squad.SquadID);
			Assert.False(squads.Squad.IsLeader(Player.id));

			bool left = false;
			// Unlike the other calls, Leave's failure callback takes no arguments.
			squads.Leave(() => left = true, () => failures++);
			Assert.True(RunUntil(() => left || failures > 0), Log);
			Assert.Equal(0, failures);
			Assert.False(SquadManager.HasActiveSquad);
			Assert.True(RunUntil(HangarRejoinedAfterALeave()), Log);
		}
	}

	[Collection("Engine")]
	public class PeopleJobProcessTests
	{
		[Fact]
		public void ThePeopleJobsPassInAStartOfTheirOwn()
		{
			// Hands the PeopleJobTests type to AppJobs.RunInOwnProcess, which runs its AppJob
			// methods in a process separate from this test run.
			AppJobs.RunInOwnProcess(typeof(PeopleJobTests));
		}
	}
}
