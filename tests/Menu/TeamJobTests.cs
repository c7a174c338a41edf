using System;
using System.IO;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Game.Core;
using MVCS.Controller;
using MVCS.Services.Happenings;
using MVCS.View.PostCombat;
using Xunit;
using Zenject;
using static Tests.AppJobs;
using Duels = BattleMechs.Client.Api.V1.Duels;
using Squads = BattleMechs.Client.Api.V1.Squads2;

namespace Tests.Menu
{
	// The team and progress jobs of the menu, run as the program joins them (see MenuJobTests):
	// the host boots the app to the Menu scene, the job comes from its container, and the stand-in
	// server answers with the replies written here before the one start of this process.
	[Collection("Engine")]
	public class TeamJobTests
	{
		/// <summary>
		/// Shard ids used both in the garage reply and in the tests' checks. Mech shards are held
		/// at exactly their price (50 of 50), so collecting them buys the mech and leaves 0.
		/// </summary>
		private const string MechShard = "shard_mech";
		/// <summary>
		/// Tank shards are held below their price (30 of 80), so collecting them must end at once
		/// without a purchase.
		/// </summary>
		private const string TankShard = "shard_tank";
		/// <summary>
		/// Cannon shards are held at their price (20 of 20), so collecting them adds the equipment
		/// and leaves 0.
		/// </summary>
		private const string CannonShard = "shard_cannon";

		/// <summary>
		/// Writes all five reply sets before the app boots, so every job meets the same server
		/// whichever routes it uses.
		/// </summary>
		private static DiContainer BootMenu()
		{
			return AppJobs.BootMenu(() =>
			{
				GarageReplies();
				CollectReplies();
				UpdateEquipmentReplies();
				SquadAndDuelReplies();
				HappeningReplies();
			});
		}

		// The player's garage as shipped, at the server's time now, with a mech type bought with 50
		// shards (50 of them held), one bought with 80 (30 held), a cannon bought with 20 (20 held)
		// and a lottery running.
		private static void GarageReplies()
		{
			GarageMessage garage;
			// The shipped garage is read as the base and only the fields below are changed on top
			// of it.
			using (var stream = File.OpenRead(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml")))
				garage = (GarageMessage)new XmlSerializer(typeof(GarageMessage)).Deserialize(stream);
			// The server time is set to now, which falls inside the lottery badge's range of 0 to
			// long.MaxValue / 2 added below.
			garage.timeMessage.millis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			garage.customParamsMessage.ShardsFeatureEnabled = true;
			garage.types.mechTypes.Add(new MechFullTypeMessage
			{
				id = "scout", level = 1, rank = 1, inShop = true,
				shardPrice = new Collection<IdWithLong> { new IdWithLong { id = MechShard, value = 50 } },
			});
			garage.types.mechTypes.Add(new MechFullTypeMessage
			{
				id = "tank", level = 1, rank = 1, inShop = true,
				shardPrice = new Collection<IdWithLong> { new IdWithLong { id = TankShard, value = 80 } },
			});
			garage.types.equipmentTypes.Add(new EquipmentFullTypeMessage
			{
				id = "cannon", level = 1, rank = 1, inShop = true,
				shardPrice = new Collection<IdWithLong> { new IdWithLong { id = CannonShard, value = 20 } },
			});
			// Holdings set against the prices above: 50 mech, 20 cannon and 30 tank shards.
			garage.fullPlayer.Shards.Add(new IdWithLong { id = MechShard, value = 50 });
			garage.fullPlayer.Shards.Add(new IdWithLong { id = CannonShard, value = 20 });
			garage.fullPlayer.Shards.Add(new IdWithLong { id = TankShard, value = 30 });
			garage.customParamsMessage.GarageBadgesSettings.GarageBadgeMessages.Add(new GarageBadgeMessage
			{
				Id = "lucky",
				GachaPresetType = "LOTTERY",
				DateRangeWithId = new DateRangeWithId { id = "lucky", fromTime = 0, toTime = long.MaxValue / 2 },
			});
			// Written under the shipped garage's own route, so this edited garage is answered in
			// place of the shipped one.
			Reply("garagewithtypes2", garage);
		}

		private static void CollectReplies()
		{
			// The bought mech's id is scout-1, which the mech collect job waits for in the
			// player's mechs.
			Reply("mech/buy", new MechBuyMessage { mechMessage = new MechMessage { id = "scout-1", itemId = "scout", level = 1, rank = 1 } });
			// Adding equipment answers only the new id, and the client then fetches the item on
			// the get route for that id. The equipment collect job expects cannon-1 in the
			// player's equipment.
			Reply("equipment/add", new BeanWithId { id = "cannon-1" });
			Reply("equipment/get/cannon-1", new Equipment { id = "cannon-1", itemId = "cannon", level = 1, rank = 1 });
		}

		private static void UpdateEquipmentReplies()
		{
			// One mech and one gun mounted on it. The update job expects exactly this one
			// equipment entry, gun-1, and walker-1 among the mechs.
			Reply("mech/all", new MechMessageList { mechs = new Collection<MechMessage> { new MechMessage { id = "walker-1", itemId = "walker", level = 1, rank = 1 } } });
			Reply("equipment/all", new Collection<Equipment> { new Equipment { id = "gun-1", itemId = "gun", level = 1, rank = 1, mechId = "walker-1" } });
		}

		// Over the hangar server: a squad and a duel, each still in the game that just ended; the
		// squad's rejoin and leave go through, the duel's rejoin is refused. The squad's get gives
		// a squad no longer in a game, the player's slot still in one.
		private static void SquadAndDuelReplies()
		{
			// The squad and the duel share this room, so both are created already in game-1.
			var inGame = new BattleMechs.Client.Api.V1.Matchmaking2.GameRoomInfo { GameId = "game-1" };
			ReplyHangar("squads-v2/create", new Squads.CreateSquadResponse
			{
				SquadId = "squad-1",
				State = new Squads.Squad
				{
					Slots = new System.Collections.Generic.List<Squads.Squad.Slot> { new Squads.Squad.OnlineMember { PlayerId = "leader" } },
					InGame = inGame,
				},
			});
			// Code 0 writes the ".bin" reply, so an empty body answers the rejoin and the leave as
			// done.
			ReplyHangar("squads-v2/rejoin-after-battle", "");
			ReplyHangar("squads-v2/leave", "");
			ReplyHangar("squads-v2/get", new Squads.GetSquadResponse
			{
				State = new Squads.Squad
				{
					Slots = new System.Collections.Generic.List<Squads.Squad.Slot> { new Squads.Squad.OnlineMember { PlayerId = "standin-player-1", InGame = true } },
				},
			});
			ReplyHangar("v1/duels/create", new Duels.CreateDuelResponse
			{
				DuelId = "duel-1",
				State = new Duels.Duel
				{
					Team1 = new Duels.DuelTeam(),
					Team2 = new Duels.DuelTeam(),
					InGame = inGame,
				},
			});
			// Code 409 writes "rejoin-after-battle.409.bin", so the duel's rejoin fails with that
			// status, which its job checks.
			ReplyHangar("v1/duels/rejoin-after-battle", "", 409);
		}

		// The festivals, the rare drops of the running lottery (whose containers the garage's banner
		// loads), and one festival's reward history.
		private static void HappeningReplies()
		{
			Reply("gacha/container/list/LOTTERY", new GachaClientSettings { Gachas = new Collection<GachaContainerSettings>() });
			Reply("happening/festivals-info", new System.Collections.Generic.List<BattleMechs.Client.Message.Festival.FestivalInfoMessage>
			{
				new BattleMechs.Client.Message.Festival.FestivalInfoMessage { Id = new DateRangeWithId { id = "fest-1", fromTime = 0, toTime = long.MaxValue / 2 } },
			});
			// Two rare-drop lists are given, but only LOTTERY has a running badge in the garage.
			// The winners job therefore expects Ace under the lottery and nothing under the
			// permanent preset.
			Reply("gacha/raredrop/list", new AllRareDropMessage
			{
				List = new Collection<RareItemsDropMessage>
				{
					new RareItemsDropMessage { Id = "LOTTERY", list = new Collection<DropItem> { new DropItem { nickname = "Ace" } } },
					new RareItemsDropMessage { Id = "PERMANENT_GACHA", list = new Collection<DropItem> { new DropItem { nickname = "Gone" } } },
				},
			});
			// The rewards are 40 hard and 2500 soft, and the compensation job checks their sum,
			// 2540. No reply exists for "hist-missing".
			Reply("gacha/history/hist-7", new AllRewardMessage
			{
				items = new Collection<RewardItemMessage> { new RewardItemMessage { deltaHard = 40 }, new RewardItemMessage { deltaSoft = 2500 } },
			});
		}

		[AppJob]
		public void ASquadRejoinsAfterItsBattleAndLeaves()
		{
			DiContainer container = BootMenu();
			var squads = container.Resolve<MVCS.Services.Player.ISquadService>();
			bool created = false, rejoined = false;
			// The fail callback is null, and the job counts as failed here only if the creation
			// never completes.
			PlayerContext.SquadManager.Create(() => created = true, null);
			Assert.True(RunUntil(() => created), Log);
			Assert.True(squads.HasActive);

			// A second refresh started before the first returns, as two squad-changed notices start
			// them: its answer is taken too.
			bool refreshed = false;
			// The first refresh has no callback. The job passes only if the second one's
			// completion is still called while the first is in flight.
			PlayerContext.SquadManager.Squad.Refresh();
			PlayerContext.SquadManager.Squad.Refresh(() => refreshed = true);
			Assert.True(RunUntil(() => refreshed), Log);

			squads.Rejoin(() => rejoined = true, (status, error, message) => Assert.Fail("rejoin refused: " + status));
			Assert.True(RunUntil(() => rejoined), Log);

			// HasActive is checked with no frame stepped, so leaving must clear the active squad
			// at once.
			squads.Leave();
			Assert.False(squads.HasActive);
		}

		// A squad saved before a restart, with the game the player was in, is joined again: its
		// rejoin after that battle sends the saved game, and its screen shows, whose leave button
		// leaves it (the hangar connection is made again).
		[AppJob]
		public void ASquadSavedBeforeARestartIsJoinedAgainAndRejoinsItsSavedGame()
		{
			BootMenu();
			var screens = MenuContext.CoreGameUI.UIRoot.ScreensManager;
			string route = GameServer.StandInServer.HangarPrefix + "squads-v2/rejoin-after-battle";
			// Drops any body recorded earlier on this route. The later TryGetValue then finds only
			// the request this rejoin sends.
			AppJobs.Host.Server.Received.TryRemove(route, out _);
			UnityEngine.PlayerPrefs.SetString(SquadManager._lastSquadIdKey, "squad-2");
			// The game key ends with the saved squad id, so squad-2 is tied to game-2. The job
			// expects game-2 as the GameId in the protobuf request that is sent.
			UnityEngine.PlayerPrefs.SetString(SquadManager._lastGameIdKey + "squad-2", "game-2");
			RejoinResult? result = null;

			PlayerContext.SquadManager.RejoinAfterReboot(x => result = x);

			Assert.True(RunUntil(() => result != null), Log);
			Assert.Equal(RejoinResult.Success, result);
			byte[] sent = null;
			Assert.True(RunUntil(() => AppJobs.Host.Server.Received.TryGetValue(route, out sent)), Log);
			Assert.Equal("game-2", ProtoBuf.Serializer.Deserialize<Squads.RejoinSquadAfterBattleRequest>(new MemoryStream(sent)).GameId);

			Assert.True(RunUntil(() => !screens.InTransition && screens.GetCurrentScreenType() == GameUI.ScreensManager.Screens.Squad), Log);
			screens.currentScreen.GetComponentInChildren<SquadUI>().OnLeaveSquadButtonClick();
			Assert.False(SquadManager.HasActiveSquad);
			// && waits first for the hangar client to disconnect, and only then for it to connect
			// again.
			Assert.True(RunUntil(() => !ApplicationContext.HangarClient.Connected) && RunUntil(() => ApplicationContext.HangarClient.Connected), Log);
		}

		[AppJob]
		public void ADuelRejoinTheServerRefusesReportsItsCode()
		{
			DiContainer container = BootMenu();
			var duels = container.Resolve<MVCS.Services.Duel.IDuelService>();
			bool created = false, rejoined = false;
			// A status of 0 means no refusal has arrived yet, since the server's status is 409.
			int refused = 0;
			PlayerContext.DuelManager.CreateDuel(() => created = true, null);
			Assert.True(RunUntil(() => created), Log);
			Assert.True(duels.HasActive);

			duels.Rejoin(() => rejoined = true, (status, error, message) => refused = status);

			Assert.True(RunUntil(() => refused != 0), Log);
			Assert.Equal(409, refused);
			Assert.False(rejoined);
			// A refused rejoin must leave the duel active.
			Assert.True(duels.HasActive);
		}

		[AppJob]
		public void TheFestivalsComeFromTheServerWhenTheMenuAsks()
		{
			DiContainer container = BootMenu();
			var happenings = container.Resolve<IHappeningService>();

			container.Resolve<RequireFetchFestivalInfos>().Dispatch();

			Assert.True(RunUntil(() => happenings.GetFestivalInfoById("fest-1") != null), Log);
		}

		[AppJob]
		public void TheWinnersLogShowsTheRareDropsOfRunningHappeningsOnly()
		{
			DiContainer container = BootMenu();
			var winners = container.Resolve<IWinnersLogSerivce>();

			Assert.True(RunUntil(() => winners.HasNext(HappeningPreset.Type.Lottery)), Log);
			Assert.Equal("Ace", winners.GetNext(HappeningPreset.Type.Lottery).Drop.nickname);
			Assert.False(winners.HasNext(HappeningPreset.Type.Permanent));
		}

		[AppJob]
		public void AFestivalCompensationIsTheRewardsOfItsHistoryEntry()
		{
			DiContainer container = BootMenu();
			var compensation = container.Resolve<ICompensationService>();
			AllRewardMessage rewards = null;
			Exception missing = null;

			compensation.FetchFestivalCompensation("fest-1", "hist-7").Then(x => rewards = x);
			// Both fetches run together. The second has no written reply, and it must reach Catch
			// as a PAGE_NOT_FOUND ResourceException.
			compensation.FetchFestivalCompensation("fest-1", "hist-missing").Then(x => Assert.Fail("no history")).Catch(e => missing = e);

			Assert.True(RunUntil(() => rewards != null && missing != null), Log);
			Assert.Equal(2540, rewards.items[0].deltaHard + rewards.items[1].deltaSoft);
			Assert.Equal(ResponseError.PAGE_NOT_FOUND, Assert.IsType<RestClient.ResourceException>(missing).Code);
		}

		// The match just left is the last match info as its logger keeps it (the logger of a bot match
		// whose result the server has not given yet); the screen waits for it, and leaving the
		// screen forgets the match.
		[AppJob]
		public void ThePostCombatScreenWaitsForTheResultOfTheMatchJustLeft()
		{
			BootMenu();
			// One Step is needed before the new logger becomes the match storage's last match
			// info.
			var logger = new UnityEngine.GameObject("Logger").AddComponent<Game.Logger.BotKOHLogger>();
			AppJobs.Host.Step();
			Assert.Same(logger, ApplicationContext.MatchStorage.LastMatchInfo);
			var screens = MenuContext.CoreGameUI.UIRoot.ScreensManager;

			GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.PostCombat);

			Assert.True(RunUntil(() => !screens.InTransition && screens.GetCurrentScreenType() == GameUI.ScreensManager.Screens.PostCombat), Log);
			var view = screens.currentScreen.GetComponentInChildren<PostCombatView>();
			Assert.True(view.LoadingSymbolObject.activeSelf, Log);
			Assert.IsType<PostCombatTeamTabWidget>(view.TeamTabWidget);

			// Leaving through the back button must clear the last match info.
			Tests.Menu.PopupJobTests.Click(view, "BackButton._button");

			Assert.Null(ApplicationContext.MatchStorage.LastMatchInfo);
		}

		[AppJob]
		public void CollectingAMechShardBuysTheMechAndWithdrawsItsShards()
		{
			DiContainer container = BootMenu();
			var shard = PlayerContext.ShardsService.GetShardInfo(MechShard);
			// Before collecting, the wallet holds the garage's 50 mech shards as generic currency.
			Assert.Equal(50, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(MechShard)));

			// (The command's completion runs when the purchased-mech popup closes.)
			container.Resolve<CollectShardedEntitySignal>().Dispatch(shard, "test", () => { });

			Assert.True(RunUntil(() => Player.ServerPlayerData.mechs.Exists(x => x.id == "scout-1")), Log);
			Assert.True(RunUntil(() => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(MechShard)) == 0), Log);
		}

		[AppJob]
		public void CollectingAnEquipmentShardAddsTheItemAndWithdrawsItsShards()
		{
			DiContainer container = BootMenu();

			container.Resolve<CollectShardedEntitySignal>().Dispatch(PlayerContext.ShardsService.GetShardInfo(CannonShard), "test", () => { });

			Assert.True(RunUntil(() => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(CannonShard)) == 0), Log);
			Assert.Contains(Player.ServerPlayerData.equipment, x => x.id == "cannon-1");
		}

		[AppJob]
		public void CollectingWithTooFewShardsEndsAtOnceAndKeepsThem()
		{
			DiContainer container = BootMenu();
			bool completed = false;

			container.Resolve<CollectShardedEntitySignal>().Dispatch(PlayerContext.ShardsService.GetShardInfo(TankShard), "test", () => completed = true);

			// Checked with no frame stepped, so the too-few-shards path calls its completion
			// synchronously and keeps all 30 shards.
			Assert.True(completed);
			Assert.Equal(30, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(TankShard)));
			Assert.DoesNotContain(Player.ServerPlayerData.mechs, x => x.itemId == "tank");
		}

		[AppJob]
		public void UpdatingTheEquipmentLoadsTheGarageThenTheEquipment()
		{
			DiContainer container = BootMenu();

			// The reply to mech/all must arrive as well, since walker-1 comes only from that
			// route.
			container.Resolve<UpdateEquipmentSignal>().Dispatch();

			Assert.True(RunUntil(() => Player.ServerPlayerData.equipment != null && Player.ServerPlayerData.equipment.Count == 1), Log);
			Assert.Equal("gun-1", Player.ServerPlayerData.equipment[0].id);
			Assert.Contains(Player.ServerPlayerData.mechs, x => x.id == "walker-1");
		}
	}

	[Collection("Engine")]
	public class TeamJobProcessTests
	{
		[Fact]
		public void TheTeamJobsPassInAStartOfTheirOwn()
		{
			// All jobs of TeamJobTests run together in a separate process, each from its own boot.
			AppJobs.RunInOwnProcess(typeof(TeamJobTests));
		}
	}
}
