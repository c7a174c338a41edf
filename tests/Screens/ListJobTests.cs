using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;
using Duels = BattleMechs.Client.Api.V1.Duels;
using Screen = GameUI.ScreensManager.Screens;

namespace Tests.Screens
{
	// The rows, pointers and snapshots the menu's screens and popups load by path, run as the program
	// joins them: the host boots the app to the menu with the replies written here (a garage whose
	// walker and gun are bought with shards, the walker's all held and the gun's sold in the store,
	// with the tutorial on), and each screen, opened as the menu opens it, lists the rows of its
	// replies, each row's buttons reaching their jobs by a click.
	[Collection("Engine")]
	public class ListJobTests
	{
		private const string Me = "standin-player-1";

		private static BattleMechs.Client.Api.V1.Players.Player Pilot(string id, int level)
		{
			return new BattleMechs.Client.Api.V1.Players.Player { Id = id, Name = "Pilot " + id, Level = level, ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores() };
		}

		private static ScoreboardEntry Entry(string id, long scores, DivisionInfo division)
		{
			return new ScoreboardEntry { Player = Pilot(id, 3), Scores = scores, Division = division };
		}

		// A player of the legend league, with its trophies.
		private static ScoreboardEntry Legend(string id, long scores)
		{
			ScoreboardEntry entry = Entry(id, scores, null);
			entry.LegendaryTrophies = 3;
			return entry;
		}

		private static Collection<IdWithLong> Shards(string shard)
		{
			return new Collection<IdWithLong> { new IdWithLong { id = shard, value = 40 } };
		}

		private static void Replies()
		{
			GarageMessage garage = Tests.Menu.ShopJobTests.ShippedGarage();
			garage.customParamsMessage.tutorialQuestsEnabled = true;
			garage.types.mechTypes.Add(new MechFullTypeMessage { id = global::Host.GameHost.MechType, level = 1, rank = 1, fmPrice = new Collection<IdWithLong>(), shardPrice = Shards("shard_walker") });
			garage.types.equipmentTypes.Add(new EquipmentFullTypeMessage { id = "gun", level = 1, rank = 1, shardPrice = Shards("shard_gun") });
			garage.fullPlayer.Shards = Shards("shard_walker");
			garage.customParamsMessage.ShardsInfoMessage = new ShardsInfoMessage { List = new Collection<ShardInfoMessage>
			{
				new ShardInfoMessage { Id = "shard_walker", SellPriceSoft = 10, SkuList = new Collection<string>() },
				new ShardInfoMessage { Id = "shard_gun", SellPriceSoft = 10, SkuList = new Collection<string> { "shards_gun" } },
			} };
			garage.products.productsLite = new Collection<ProductLiteMessage> { new ProductLiteMessage { sku = "shards_gun", productType = "SHARDS", amount = 10, price = 1.99 } };
			// Two presets bought, each with a walker in its hangar.
			garage.fullPlayer.HangarPresetsCount = 2;
			garage.customParamsMessage.HangarPresetsConfig.HangarPresetsMaxCount = 2;
			garage.fullPlayer.mechs = new Collection<MechMessage>(new[] { 0, 1 }.Select(preset => new MechMessage { id = "walker-p" + preset, itemId = global::Host.GameHost.MechType, level = 1, rank = 1, presetIndex = preset }));
			Reply("garagewithtypes2", garage);
			// The walker its shards buy.
			Reply("mech/buy", new MechBuyMessage { mechMessage = new MechMessage { id = "walker-2", itemId = global::Host.GameHost.MechType, level = 1, rank = 1 } });
			Reply("equipment/all", new Collection<Equipment>());
			// A tutorial quest leading to the rename popup's OK; a YouTube quest with its link, whose
			// click the server takes.
			Reply("quest/list", new QuestList
			{
				quests = new Collection<QuestInfo>
				{
					new QuestInfo { id = "rename", name = "Rename", description = "Rename", target = 1, labels = new Collection<string>(), highlights = new Collection<TutorialHighlights> { new TutorialHighlights { elementId = "NICKNAME_CHANGE" } } },
					new QuestInfo { id = "youtube", name = "Subscribe", description = "", tab = "BONUS", target = 1, link = "https://youtube.example/channel", labels = new Collection<string> { "YOUTUBE_QUEST" }, highlights = new Collection<TutorialHighlights>() },
				},
			});
			Reply("quest/clicklink", new BeanWithId());
			var bronze = new DivisionInfo { League = "BRONZE", Number = 1, ScoresStart = 0, ScoresEnd = 100 };
			// The next division's rewards: silver, gold and research points.
			ReplyHangar("leagues/GetDivisions", new List<DivisionInfo> { bronze, new DivisionInfo { League = "SILVER", Number = 1, ScoresStart = 100, ScoresEnd = 200, RewardSoft = 2500, RewardHard = 25, RewardWp = 7 } });
			ReplyHangar("leagues/GetCurrentDivisionScoreboard", new DivisionScoreboard { Scoreboard = new List<ScoreboardEntry> { Entry(Me, 10, bronze), Entry("p2", 40, bronze) } });
			ReplyHangar("leagues/GetTopPlayersScoreboard", new DivisionScoreboard { Scoreboard = new List<ScoreboardEntry> { Legend("ace", 9000), Legend("p3", 8000) } });
			ReplyHangar("referral/list", new ReferralInfoMessage
			{
				Invitees = new Collection<Referral> { new Referral { Invitee = Pilot("r1", 4), Influence = 5, Store = "facebook" }, new Referral { Invitee = Pilot("r2", 6), Influence = 7 } },
			});
			ReplyHangar("v1/duels/create", new Duels.CreateDuelResponse
			{
				DuelId = "duel-1",
				State = new Duels.Duel
				{
					MasterId = Me,
					Team1 = new Duels.DuelTeam { LeaderId = Me, Slots = new List<Duels.DuelTeam.Slot> { new Duels.DuelTeam.OnlineMember { PlayerId = Me } } },
					Team2 = new Duels.DuelTeam { LeaderId = "p2", Slots = new List<Duels.DuelTeam.Slot> { new Duels.DuelTeam.OnlineMember { PlayerId = "p2" } } },
					DuelPreferences = new Duels.DuelPreferences(),
				},
			});
			ReplyHangar("v1/player/get-player-info", new BattleMechs.Client.Api.V1.Clans.GetPlayersResponse
			{
				Players = new List<BattleMechs.Client.Api.V1.Clans.PlayerProfile> { new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = Pilot(Me, 2) }, new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = Pilot("p2", 5) } },
			});
			Reply("player/viewinfo/" + Me, new PlayerViewMessage { name = "Pilot", tag = "PILOT", level = 2,
				mechs = new Collection<MechViewMessage>(new[] { 0, 1 }.Select(preset => new MechViewMessage { typeId = global::Host.GameHost.MechType, level = 1, rank = 1, PresetIndex = preset, equipments = new Collection<IdWithType>() })) });
		}

		private static ScreensManager Manager
		{
			get { return MenuContext.CoreGameUI.UIRoot.ScreensManager; }
		}

		// The menu, showing the screen the opener shows.
		private static void Open(Screen screen, System.Action opener = null)
		{
			BootMenu(Replies);
			if (MenuContext.CoreGameUI != null && !ScreenJobTests.Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Garage)), Log);
			(opener ?? (() => UIScreen.Show(screen)))();
			Assert.True(RunUntil(() => ScreenJobTests.Showing(screen)), Log);
		}

		// The texts of the rows of the type under the object, each row's joined.
		internal static string[] Rows<T>(Component under) where T : Component
		{
			return under.GetComponentsInChildren<T>().Select(row => string.Join(" ", row.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text))).ToArray();
		}

		// The popup of the type a click on the control opens, closed once checked.
		private static T Opened<T>(Component control, System.Action<T> check) where T : Window
		{
			var popup = (T)Tests.Menu.PopupJobTests.Opened(typeof(T).Name, () => { MenuWindowJobTests.Click(control); return null; });
			check(popup);
			popup.Close();
			Assert.True(RunUntil(() => popup == null && Manager.currentScreen.gameObject.activeInHierarchy), Log);
			return popup;
		}

		private static string Exceptions(int from)
		{
			return string.Join("\n", AppJobs.Host.Log.Skip(from).Where(l => l.StartsWith("Exception")));
		}

		// The league screen lists the player's division, with its range of scores, the player's
		// progress and the next division's rewards, and its top tab the top players.
		[AppJob]
		public void TheLeagueScreenListsTheDivisionAndTheTopPlayers()
		{
			Open(Screen.League);
			LeagueMyPanel my = null;
			Assert.True(RunUntil(() => (my = Manager.currentScreen.GetComponentInChildren<LeagueMyPanel>()) != null && my.GetComponentsInChildren<LeagueMemberListElement>().Length == 2), Log);
			Assert.Contains("Pilot p2", Rows<LeagueMemberListElement>(my)[0]);
			string[] header = my.GetComponentInChildren<LeagueHeaderElement>().GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text).ToArray();
			Assert.Contains("0 - 100", header);
			Assert.Contains("10/100", header);
			string[] rewards = my.GetComponentInChildren<LeagueChallengeElement>().GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text).ToArray();
			foreach (int reward in new[] { 2500, 25, 7 })
				Assert.Contains(UIUtils.GetFormattedStringForMoney(reward), rewards);
			// A player's row opens the player's profile.
			Opened<ClanPlayerBasePopup>(my.GetComponentsInChildren<LeagueMemberListElement>()[0], profile => Assert.Equal("p2", profile.ClanPlayer.Player.Id));

			MenuWindowJobTests.Click(Manager.currentScreen.GetComponentInChildren<BaseTabController>().tabButtons[2]);

			LeagueTopPanel top = null;
			Assert.True(RunUntil(() => (top = Manager.currentScreen.GetComponentInChildren<LeagueTopPanel>()) != null && top.GetComponentsInChildren<LeagueTopListElement>().Length == 2), Log);
			Assert.Contains("Pilot ace", Rows<LeagueTopListElement>(top)[0]);
		}

		// The referral screen lists the invitees of the server's referral list; an invitee's row of
		// the player's store opens the invitee's profile.
		[AppJob]
		public void TheReferralScreenListsTheInviteesWhoseRowsOpenTheirProfiles()
		{
			Open(Screen.Referrals);

			string[] rows = Rows<ReferralListItem>(Manager.currentScreen);

			Assert.Equal(2, rows.Length);
			Assert.Contains("Pilot r2", rows[1]);
			Opened<ClanPlayerBasePopup>(Manager.currentScreen.GetComponentsInChildren<ReferralListItem>()[0], profile => Assert.Equal("r1", profile.ClanPlayer.Player.Id));
		}

		// The inventory lists a row for each thing bought with shards: the gun's sells its shards and
		// buys more in the shards bank, whose row's purchase ends unpaid at the store; the walker's,
		// its shards all held, buys the walker.
		[AppJob]
		public void TheInventoryListsTheThingsBoughtWithShardsWhoseRowsSellBuyAndFinish()
		{
			// Once the store has told the gun's shards' product.
			BootMenu(Replies);
			Assert.True(RunUntil(() => PlayerContext.ShardsService.IsShardPurchaseable("shard_gun")), Log);
			Open(Screen.Inventory);

			var rows = Manager.currentScreen.GetComponentsInChildren<ShardInventoryListElement>();
			Assert.Equal(2, rows.Length);
			System.Func<int, string, Component> button = (row, name) => rows[row].GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == name);
			Opened<ShardsSellPopup>(button(1, "_sellButton"), sell => { });
			var ends = new Tests.Menu.PurchaseEnds();
			Opened<ShardsBankPopup>(button(1, "_buyButton"), bank =>
			{
				Tests.Menu.PopupJobTests.Click(bank.GetComponentInChildren<ShardsBankElement>(), "_buyButton");
				Assert.True(RunUntil(() => ends.Results.Count == 1), Log);
				Assert.Equal(MoneyController.PurchaseResult.Canceled, ends.Results[0]);
			});
			Opened<ShardsRobotPurchasedPopup>(button(0, "_finishButton"), bought => Assert.NotNull(Player.garage.GetMechInfoById("walker-2")));
		}

		// The YouTube quest's subscribe button, on the quests screen, opens its link once the server
		// has taken the click.
		[AppJob]
		public void TheYouTubeQuestsSubscribeButtonOpensItsLink()
		{
			Open(Screen.QuestsScreen);
			YoutubeQuestListElement row = null;
			Assert.True(RunUntil(() => (row = Manager.currentScreen.GetComponentInChildren<YoutubeQuestListElement>()) != null), Log);

			Tests.Menu.PopupJobTests.Click(row, "_subscribeButton");

			Assert.True(RunUntil(() => Application.OpenedUrls.Contains("https://youtube.example/channel")), Log);
		}

		// The duel the player creates shows its two teams in their six slots, a member in each team
		// once the members' profiles come.
		[AppJob]
		public void TheDuelScreenListsAMemberOfEachTeam()
		{
			Open(Screen.Duel, () => MenuContext.DuelSquadUiService.DuelJoinOrCreate(null));

			var blocks = Manager.currentScreen.GetComponentsInChildren<DuelTeamBlock>();
			Assert.Equal(2, blocks.Length);
			Assert.True(RunUntil(() => Rows<DuelTeamListElement>(blocks[1]).Count(row => row.Contains("Pilot p2")) == 1), Log);
			Assert.Equal(6, Rows<DuelTeamListElement>(blocks[1]).Length);
			Assert.Equal(1, Rows<DuelTeamListElement>(blocks[0]).Count(row => row.Contains("Pilot " + Me)));
		}

		// The rename popup's OK, where the tutorial quest leads, shows the tutorial's pointer.
		[AppJob]
		public void TheTutorialPointerShowsOnTheRenamePopupsOk()
		{
			BootMenu(Replies);
			Assert.True(RunUntil(() => MenuContext.TutorialQuests != null && MenuContext.TutorialQuests.NeedArrowForId("NICKNAME_CHANGE")), Log);

			ChangeNicknamePopup popup = ChangeNicknamePopup.Create();

			Assert.True(RunUntil(() => popup.GetComponentInChildren<TutorialPointerElement>() != null), Log);
			var ok = popup.GetComponentsInChildren<TutorialTarget>().Single();
			Assert.Same(ok.transform.parent, popup.GetComponentInChildren<TutorialPointerElement>().transform.parent);
			popup.Close();
		}

		// The profile's preset buttons show each preset's mechs; its share button makes the profile's
		// snapshot: its agent gives its view the player's profile and renders it.
		[AppJob]
		public void TheProfilesPresetButtonsSwitchItsMechsAndItsShareMakesItsSnapshot()
		{
			Open(Screen.Profile, () => UIScreen.Show(Screen.Profile, new Dictionary<string, string> { { "player_id", Player.id } }));
			var part = Manager.currentScreen.GetComponentInChildren<ProfileScreenPart>();
			Assert.True(RunUntil(() => Rows<UnityEngine.UI.Text>(part).Contains("Pilot")), Log);
			System.Func<int[]> presets = () => part.transform.Find("_mechsPanel").GetComponentsInChildren<ProfileMechListElement>().Select(mech => mech.Mech.PresetIndex).ToArray();
			Assert.True(RunUntil(() => presets().SequenceEqual(new[] { 0 })), Log);
			int from = AppJobs.Host.Log.Count;

			MenuWindowJobTests.Click(part.GetComponentsInChildren<GameUI.Presets.BasePresetsChooseButton>()[1]);

			Assert.True(RunUntil(() => presets().SequenceEqual(new[] { 1 })), Log);
			var made = new SnapshotMade<ProfileSnapshot>();

			Tests.Menu.PopupJobTests.Click(part, "_btnShare");

			// The snapshot is destroyed once rendered.
			Assert.True(RunUntil(() => made.Held && made.View == null), Log);
			Assert.Equal("Pilot", ((Game.Snapshot.ProfileSnapshotSettings)made.Settings).ProfileData.name);
			Assert.True(Exceptions(from) == "", Exceptions(from));
		}
	}

	/// <summary>
	/// The settings a snapshot's agent gives the view of the snapshot (the mail its view takes), and
	/// the view of the class the snapshot holds then; what is given runs with that view as it is
	/// drawn (the settings taken, at the end of the frame, before the agent renders it).
	/// </summary>
	internal sealed class SnapshotMade<T> : Game.Mail.IMailSubscriber<Game.Snapshot.SnapshotSettingsChanged> where T : Component
	{
		public Game.Snapshot.SnapshotSettings Settings;
		public T View;
		public bool Held;
		private readonly System.Action<T> _drawn;

		public SnapshotMade(System.Action<T> drawn = null)
		{
			_drawn = drawn;
			Game.Mail.MailMessenger.Subscribe(this);
		}

		public void MailReceived(Game.Snapshot.SnapshotSettingsChanged message)
		{
			Settings = message.Settings;
			View = Object.FindObjectOfType<T>();
			Held = View != null;
			Game.Mail.MailMessenger.Unsubscribe(this);
			T view = View;
			if (_drawn != null && Held)
				Game.Core.ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() => _drawn(view));
		}
	}

	[Collection("Engine")]
	public class ListJobProcessTests
	{
		[Fact]
		public void TheListJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(ListJobTests));
		}
	}
}
