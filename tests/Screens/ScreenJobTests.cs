using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.AppJobs;
using Screen = GameUI.ScreensManager.Screens;

namespace Tests.Screens
{
	// The menu's screens, run as the program joins them: the host boots the app to the Menu scene,
	// whose screens manager shows the garage; each screen loads from the host's content and runs
	// its own class on the loaded player's data.
	[Collection("Engine")]
	public class ScreenJobTests
	{
		// Each screen the menu shows, with the class that runs it (its screen class, or the part,
		// or the view MenuInstaller binds to a mediator, that shows it), how the menu shows it (a
		// click on the garage's control that opens it, or the call that shows it) and the screen it
		// is shown from. (Nothing shows ChangeEquipment or BestPilot, and DreamSquad only to a
		// player signed in to Facebook, which the stand-in never is.)
		private static readonly (Screen Screen, string Class, Action Show, Screen From)[] Shown =
		{
			(Screen.ChangeMech, "ChangeMechScreen", () => Tests.Menu.PopupJobTests.Click(Hangar(), "_changeMechButton"), Screen.Garage),
			(Screen.MechView, "MechViewScreen", null, Screen.Garage),
			(Screen.QuestsScreen, "QuestsScreenView", () => Tests.Menu.PopupJobTests.Click(Hangar(), Badged("_questListButton")), Screen.Garage),
			(Screen.MechEquip, "MechEquipScreen", () => Tests.Menu.PopupJobTests.Click(Hangar(), "_equipMechButton"), Screen.Garage),
			(Screen.Bank, "BankScreen", null, Screen.Garage),
			(Screen.BankClanmate, "BankClanmateScreen", () => MoneyController.ShowBankClanmate("mate-1", "Mate", "battle-1"), Screen.Garage),
			(Screen.Squad, "SquadScreen", () => MenuContext.DuelSquadUiService.SquadJoinOrCreate(null), Screen.Garage),
			(Screen.MatchmakingSquad, "MatchmakingSquadUI", () => UIScreen.Show(Screen.MatchmakingSquad), Screen.Squad),
			(Screen.Laboratory, "LaboratoryScreen", () => Tests.Menu.PopupJobTests.Click(Hangar(), Badged("_laboratoryButton")), Screen.Garage),
			(Screen.Clan, "ClanScreen", null, Screen.Garage),
			(Screen.PostCombat, "PostCombatView", null, Screen.Garage),
			(Screen.Matchmaking, "MatchmakingUI", PressPlay, Screen.Garage),
			(Screen.Profile, "ProfileScreen", () => Tests.Menu.PopupJobTests.Click(Hangar(), "_playerName"), Screen.Garage),
			(Screen.BankPromo, "BankPromoPart", null, Screen.Garage),
			(Screen.PermanentGacha, "PermanentGachaScreen", null, Screen.Garage),
			(Screen.BankFestival, "BankClanmateFestivalScreenPart", () => MoneyController.ShowBankClanmate("mate-1", "Mate", "battle-1", true), Screen.Garage),
			(Screen.ClanExpansion, "ClanExpansionScreenPart", null, Screen.Garage),
			(Screen.League, "LeagueScreen", () => Tests.Menu.PopupJobTests.Click(Hangar(), Badged("_leagueButton")), Screen.Garage),
			(Screen.Inbox, "InboxScreen", null, Screen.Garage),
			(Screen.Menu, "MenuScreenPart", () => Tests.Menu.PopupJobTests.Click(Hangar(), "OnMenuClick"), Screen.Garage),
			(Screen.Referrals, "ReferralScreen", null, Screen.Garage),
			(Screen.InfluenceShop, "InfluenceShopScreenPart", () => Tests.Menu.PopupJobTests.Click(Manager.GetComponentInChildren<InfluenceSubPanel>(), "PlusButton"), Screen.Garage),
			(Screen.Offers, "OffersScreen", null, Screen.Garage),
			(Screen.Duel, "DuelScreen", () => MenuContext.DuelSquadUiService.DuelJoinOrCreate(null), Screen.Garage),
			(Screen.MatchmakingDuel, "MatchmakingDuelUI", () => UIScreen.Show(Screen.MatchmakingDuel), Screen.Duel),
			(Screen.Inventory, "ShardsInventoryUIScreenPart", null, Screen.Garage),
			(Screen.LotteryList, "LotteryListView", () => Menu.Resolve<MVCS.Controller.ShowLotteryListSignal>().Dispatch(), Screen.Garage),
			(Screen.CardsLottery, "CardsLotteryView", () => ShowLottery("cards"), Screen.LotteryList),
			(Screen.WheelOfFortuneLottery, "WheelOfFortuneLotteryView", () => ShowLottery("wheel"), Screen.LotteryList),
			(Screen.MonopolyLottery, "MonopolyLotteryView", () => ShowLottery("monopoly"), Screen.LotteryList),
			(Screen.RegularChestsScreen, "RegularChestView", null, Screen.Garage),
			(Screen.BattleChestsScreen, "BattleChestView", null, Screen.Garage),
			(Screen.BuffShop, "BuffShopView", () => Tests.Menu.PopupJobTests.Click(Hangar(), "_buffButton"), Screen.Garage),
		};

		private static Zenject.DiContainer Menu;

		private static void ShowLottery(string container)
		{
			Menu.Resolve<MVCS.Controller.ShowLotteryGachaSignal>().Dispatch(new MVCS.Controller.LotteryContainerQualifiedId("lucky", container));
		}

		private static ScreensManager Manager
		{
			get { return MenuContext.CoreGameUI.UIRoot.ScreensManager; }
		}

		internal static bool Showing(Screen screen)
		{
			return !Manager.InTransition && Manager.GetCurrentScreenType() == screen;
		}

		private static HangarViewUIScreenPart Hangar()
		{
			return Manager.currentScreen.GetComponentInChildren<HangarViewUIScreenPart>();
		}

		/// <summary>A touch on the garage's play button (the garage shown first, once the menu's screen is up), as a user starts a match.</summary>
		internal static void PressPlay()
		{
			Assert.True(RunUntil(() => MenuContext.CoreGameUI != null && Manager.currentScreen != null && !Manager.InTransition, 600), Log);
			if (!Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Tests.Menu.PopupJobTests.Click(UnityEngine.Object.FindObjectOfType<StartMatchScreenPart>(), "startMatchButton._button");
		}

		// The shown button of the garage's button with a badge (its button with the badge while it counts).
		internal static string Badged(string field)
		{
			var button = (QuestListButton)typeof(HangarViewUIScreenPart).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Hangar());
			return field + (button.Badge > 0 ? "._withBadge" : "._withoutBadge");
		}

		// The views of the current screen that MenuInstaller binds but that have no mediator.
		private static IEnumerable<Solvovel.App.MVCS.Mediation.IView> Unmediated()
		{
			var binder = Menu.Resolve<Solvovel.App.MVCS.Mediation.IMediationBinder>();
			var mediators = (System.Collections.IDictionary)binder.GetType().GetField("_activeMeditors", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(binder);
			return Manager.currentScreen.GetComponentsInChildren<Solvovel.App.MVCS.Mediation.IView>(true).Where(view => !mediators.Contains(view));
		}

		private static string Exceptions(int from)
		{
			return string.Join("\n", AppJobs.Host.Log.Skip(from).Where(l => l.StartsWith("Exception")));
		}

		// The player's garage as shipped, with a mech in each of two hangar slots, a lottery and the
		// permanent gacha running, and the chests on; the lottery's three kinds of containers and
		// the permanent gacha's one; a quest of each kind and an active buff; a squad and a duel the
		// player creates and leaves; the matchmaking queue, which the player joins and leaves.
		private static void Replies()
		{
			var garage = Tests.Menu.ShopJobTests.ShippedGarage();
			garage.fullPlayer.mechs.Add(new BattleMechs.Client.Message.MechMessage { hangarSlot = 0, id = "mech-1", itemId = global::Host.GameHost.MechType, level = 1, rank = 1 });
			garage.fullPlayer.mechs.Add(new BattleMechs.Client.Message.MechMessage { hangarSlot = 1, id = "mech-2", itemId = global::Host.GameHost.MechType, level = 1, rank = 1 });
			garage.fullPlayer.hangarSlotsCount = 2;
			foreach (string preset in new[] { "LOTTERY", "PERMANENT_GACHA" })
				garage.customParamsMessage.GarageBadgesSettings.GarageBadgeMessages.Add(new BattleMechs.Client.Message.Gacha.GarageBadgeMessage
				{
					Id = preset == "LOTTERY" ? "lucky" : "permanent",
					GachaPresetType = preset,
					DateRangeWithId = new BattleMechs.Client.Message.DateRangeWithId { id = preset, fromTime = 0, toTime = long.MaxValue / 2 },
				});
			// The lottery's tokens, a roll's price.
			garage.fullPlayer.festivalMoney = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithLong> { new BattleMechs.Client.Message.IdWithLong { id = "token", value = 10 } };
			garage.customParamsMessage.RegularChestsEnabled = true;
			garage.customParamsMessage.BattleChestsEnabled = true;
			Reply("garagewithtypes2", garage);
			var price = new BattleMechs.Client.Message.IdWithLong { id = "token", value = 10 };
			// Each container's rewards: soft currency, one lap of them on the monopoly board, and the
			// items its roll shows.
			Func<BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage>> rewards = () => new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage>
			{
				new BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage { Id = "r1", Rarity = "RARE", ContentItemInfo = new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "CURRENCY", Id = "SOFT", Value = 100 } },
				new BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage { Id = "r2", Rarity = "SELDOM", ContentItemInfo = new BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo { Type = "CURRENCY", Id = "SOFT", Value = 200 } },
			};
			Func<string, string, string, BattleMechs.Client.Message.Gacha.GachaContainerSettings> container = (id, view, chest) => new BattleMechs.Client.Message.Gacha.GachaContainerSettings
			{
				Id = id, GachaViewType = view, ChestType = chest, OpenPrice = price, Rewards = rewards(),
				Items = new List<BattleMechs.Client.Message.RewardItemMessage> { new BattleMechs.Client.Message.RewardItemMessage { chestId = "r1", deltaSoft = 100 } },
				Monopoly = new BattleMechs.Client.Message.Gacha.MonopolyContainerSettings { CurrentPosition = 0, LapRewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage> { rewards()[0] } },
			};
			Reply("gacha/container/list/LOTTERY", new BattleMechs.Client.Message.Gacha.GachaClientSettings
			{
				Gachas = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.GachaContainerSettings> { container("cards", "CARDS", null), container("wheel", "WHEEL_OF_FORTUNE", null), container("monopoly", "MONOPOLY", null) },
			});
			// The monopoly's roll moves one step on, to the second card.
			var moved = container("monopoly", "MONOPOLY", null);
			moved.Monopoly.CurrentPosition = 1;
			Reply("gacha/container/open", new BattleMechs.Client.Message.PlayerRewardMessage { Rewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.Reward.GachaRewardMessage> { rewards()[1] }, OverrideContainer = moved });
			Reply("gacha/container/list/PERMANENT_GACHA", new BattleMechs.Client.Message.Gacha.GachaClientSettings
			{
				Gachas = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Gacha.GachaContainerSettings> { container("bronze", null, "BRONZE"), container("silver", null, "SILVER"), container("golden", null, "GOLDEN") },
				PermaGachaBonusSettings = new BattleMechs.Client.Message.Gacha.PermaGachaBonusSettings(),
			});
			Reply("quest/list", new BattleMechs.Client.Message.QuestList { quests = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.QuestInfo>(Quests.Select(Quest)) });
			Reply("buff/shop", new BattleMechs.Client.Message.Buff.BuffsInfoMessage
			{
				BuffInfos = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Buff.BuffInfo> { new BattleMechs.Client.Message.Buff.BuffInfo { Id = "armor", Classifier = "armor", Type = "ARMOR", Kind = "SMALL", Prices = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithLong> { new BattleMechs.Client.Message.IdWithLong { id = "HARD", value = 50 } } } },
				PlayerBuffs = new BattleMechs.Client.Message.Buff.PlayerBuffInfoMessage { ActiveBuffs = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Buff.ActiveBuff> { new BattleMechs.Client.Message.Buff.ActiveBuff { id = "armor", Classifier = "armor", ActiveTill = long.MaxValue / 2 } } },
			});
			Reply("chest/regular/status", new BattleMechs.Client.Message.Chest.RegularChestStatusMessage
			{
				ChestRewardMessages = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.ChestRewardMessage>(),
				RegularChestInfoLite = new BattleMechs.Client.Message.Chest.RegularChestInfoLite { CurrentCount = 1, Capacity = 3, ServerDeltaTime = 600 },
			});
			Reply("chest/battle/status", new BattleMechs.Client.Message.Chest.BattleChestStatusMessage
			{
				CurrentHonor = 30,
				BattleChestInfoMessages = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleChestInfoMessage>
				{
					new BattleMechs.Client.Message.Chest.BattleChestInfoMessage { LeagueType = "BRONZE", RequiredHonor = 50, Status = "OPEN" },
				},
				ChestRewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleChestRewardMessage>(),
				HonorRewards = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.BattleHonorRewardInfo>(),
			});
			var squad = new BattleMechs.Client.Api.V1.Squads2.Squad
			{
				Slots = new List<BattleMechs.Client.Api.V1.Squads2.Squad.Slot> { new BattleMechs.Client.Api.V1.Squads2.Squad.OnlineMember { PlayerId = "standin-player-1" } },
			};
			ReplyHangar("squads-v2/create", new BattleMechs.Client.Api.V1.Squads2.CreateSquadResponse { SquadId = "squad-1", State = squad });
			ReplyHangar("squads-v2/get", new BattleMechs.Client.Api.V1.Squads2.GetSquadResponse { State = squad });
			ReplyHangar("squads-v2/leave", "");
			ReplyHangar("squads-v2/leave-matchmaking", "");
			ReplyHangar("v1/duels/create", new BattleMechs.Client.Api.V1.Duels.CreateDuelResponse
			{
				DuelId = "duel-1",
				State = new BattleMechs.Client.Api.V1.Duels.Duel { Team1 = new BattleMechs.Client.Api.V1.Duels.DuelTeam(), Team2 = new BattleMechs.Client.Api.V1.Duels.DuelTeam(), DuelPreferences = new BattleMechs.Client.Api.V1.Duels.DuelPreferences() },
			});
			ReplyHangar("v1/duels/leave", "");
			ReplyHangar("v1/duels/unready", "");
			ReplyHangar("matchmaking/join", new BattleMechs.Client.Api.V1.Matchmaking2.JoinMatchmakingResponse { MillisTillEstimatedMatchingFinish = 1000 });
			ReplyHangar("matchmaking/leave", "");
			// The player's profile, with a damage record, and its clan data, with last week's
			// activity points.
			Reply("player/viewinfo/standin-player-1", new BattleMechs.Client.Message.PlayerViewMessage { name = "Pilot", tag = "PILOT", level = 2, damageRecord = 12345,
				mechs = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.MechViewMessage> { new BattleMechs.Client.Message.MechViewMessage { typeId = global::Host.GameHost.MechType, level = 1, rank = 1, equipments = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithType>() } } });
			ReplyHangar("v1/player/get-player-info", new BattleMechs.Client.Api.V1.Clans.GetPlayersResponse { Players = new List<BattleMechs.Client.Api.V1.Clans.PlayerProfile>
			{
				new BattleMechs.Client.Api.V1.Clans.PlayerProfile { Player = new BattleMechs.Client.Api.V1.Players.Player { Id = "standin-player-1", Name = "Pilot", Level = 2, ActivityScores = new BattleMechs.Client.Api.V1.Server.ActivityScores { PreviousWeekScores = 321 } } },
			} });
		}

		// The quests the server gives, by the label of their kind (none: a common one; TUTORIAL: one
		// with the tutorial's highlights), in the bonus tab, with the class of the row listing each.
		private static readonly (string Label, string Row)[] Quests =
		{
			(null, "BaseQuestListElement"), ("TUTORIAL", "TutorialQuestListElement"), ("LINK_FB", "FacebookQuestListElement"),
			("BIRTHDAY_QUEST", "FestivalQuestListElement"), ("DREAM_SQUAD", "DreamSquadQuestListElement"),
			("PAYMENT_QUEST", "PaymentQuestListElement"), ("YOUTUBE_QUEST", "YoutubeQuestListElement"),
		};

		private static BattleMechs.Client.Message.QuestInfo Quest((string Label, string Row) kind)
		{
			bool tutorial = kind.Label == "TUTORIAL";
			return new BattleMechs.Client.Message.QuestInfo
			{
				id = "quest-" + kind.Row, name = "Quest " + kind.Row, description = "", tab = "BONUS", target = 3, firstReadTime = 1, duration = 1000,
				labels = new BattleMechs.Client.Message.Collection<string>(kind.Label == null || tutorial ? new string[0] : new[] { kind.Label }),
				highlights = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.TutorialHighlights>(tutorial ? new[] { new BattleMechs.Client.Message.TutorialHighlights { elementId = "quest-target" } } : new BattleMechs.Client.Message.TutorialHighlights[0]),
			};
		}

		[AppJob]
		public void EachScreenRunsItsOwnClassAndBackReturnsToTheScreenBefore()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Assert.IsType<GarageScreen>(Manager.currentScreen);
			Assert.Empty(Unmediated());
			Assert.Equal("", Exceptions(0));
			var failed = new List<string>();
			var open = new Stack<(Screen Screen, Screen Before)>();
			for (int i = 0; i < Shown.Length; i++)
			{
				var shown = Shown[i];
				int from = AppJobs.Host.Log.Count;
				Screen before = open.Count > 0 ? open.Peek().Screen : Screen.Garage;
				(shown.Show ?? (() => UIScreen.Show(shown.Screen)))();
				if (!RunUntil(() => Showing(shown.Screen)))
					failed.Add(shown.Screen + ": not shown");
				else if (!Manager.currentScreen.GetComponentsInChildren<MonoBehaviour>(true).Any(c => c.GetType().Name == shown.Class))
					failed.Add(shown.Screen + ": no " + shown.Class);
				else
					failed.AddRange(Unmediated().Select(view => shown.Screen + ": no mediator for " + view));
				open.Push((shown.Screen, before));
				// Back (Escape, as the back button does) from each screen the next is not shown from.
				Screen next = i + 1 < Shown.Length ? Shown[i + 1].From : Screen.Garage;
				while (open.Count > 0 && open.Peek().Screen != next)
				{
					var back = open.Pop();
					Input.PressKey(KeyCode.Escape);
					if (!RunUntil(() => Showing(back.Before)))
						failed.Add(back.Screen + ": back did not return to " + back.Before);
				}
				if (Exceptions(from) != "")
					failed.Add(shown.Screen + ": " + Exceptions(from));
			}
			Assert.True(failed.Count == 0, string.Join("\n", failed));
		}

		// The quests screen, as the garage opens it, lists the server's quests with the row of each
		// one's kind, showing its name.
		[AppJob]
		public void TheQuestsScreenListsAQuestOfEachKindByName()
		{
			FromTheGarage(() =>
			{
				UIScreen.Show(Screen.QuestsScreen);

				Func<BaseQuestListElement[]> rows = () => Manager.currentScreen.GetComponentsInChildren<BaseQuestListElement>();
				Assert.True(RunUntil(() => Showing(Screen.QuestsScreen) && rows().Length == Quests.Length), Log);
				foreach (var kind in Quests)
				{
					var row = rows().Single(r => r.Quest.id == "quest-" + kind.Row);
					Assert.Equal(kind.Row, row.GetType().Name);
					Assert.Contains(row.GetComponentsInChildren<UnityEngine.UI.Text>(true), text => text.text == "Quest " + kind.Row);
				}
			});
		}

		// The wait for players, as the garage's play button starts it, once the queue has joined: its
		// Cancel goes back to the garage, and the matchmaking stops.
		[AppJob]
		public void TheWaitsCancelGoesBackToTheGarageAndStopsTheMatchmaking()
		{
			Menu = BootMenu(Replies);
			PressPlay();
			MatchMakingController matchmaking = MenuContext.MatchmakingController;
			Assert.True(RunUntil(() => Showing(Screen.Matchmaking) && matchmaking.State == MatchmakerState.Joined), Log);

			Tests.Menu.PopupJobTests.Click(Manager.currentScreen.GetComponentInChildren<MatchmakingUI>(), "_cancelText");

			Assert.True(RunUntil(() => Showing(Screen.Garage) && matchmaking.State == MatchmakerState.Idle), Log);
		}

		// Boots to the garage and runs the job there; no exception is logged meanwhile, and back
		// returns to the garage.
		private static void FromTheGarage(Action job)
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			int from = AppJobs.Host.Log.Count;
			job();
			Assert.Equal("", Exceptions(from));
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
		}

		// The profile, as the garage's player name opens it, shows the player's activity points from
		// the player's clan data, not the damage record.
		[AppJob]
		public void TheProfileShowsThePlayersActivityPoints()
		{
			FromTheGarage(() =>
			{
				Tests.Menu.PopupJobTests.Click(Hangar(), "_playerName");

				Assert.True(RunUntil(() => Showing(Screen.Profile) && Manager.currentScreen.GetComponentInChildren<ProfileScreenPart>().transform.Find("_name").GetComponent<UnityEngine.UI.Text>().text == "Pilot"), Log);
				Func<string> activity = () => Manager.currentScreen.GetComponentInChildren<ProfileScreenPart>().transform.Find("_activityPoints").GetComponent<UnityEngine.UI.Text>().text;
				Assert.True(RunUntil(() => activity().EndsWith("321")), activity() + "\n" + Log);
			});
		}

		// The squad screen, as the garage's squad button opens it, shows the player's active buff.
		[AppJob]
		public void TheSquadScreenShowsTheActiveBuff()
		{
			FromTheGarage(() =>
			{
				MenuContext.DuelSquadUiService.SquadJoinOrCreate(null);

				Assert.True(RunUntil(() => Showing(Screen.Squad) && Manager.currentScreen.GetComponentInChildren<MVCS.View.Buffs.BattleBuffElement>() != null), Log);
				Assert.Single(Manager.currentScreen.GetComponentsInChildren<MVCS.View.Buffs.BattleBuffElement>());
			});
		}

		// The monopoly lottery, opened from its container in the lottery list, shows its cards' backs in
		// their rarity's colour; its roll throws the dice, which lands on the face of the server's move,
		// and the chip moves on to the card won, which the reward popup shows in its rarity's glow.
		[AppJob]
		public void AMonopolyRollLandsTheDiceOnItsFaceAndMovesTheChip()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			int from = AppJobs.Host.Log.Count;
			Menu.Resolve<MVCS.Controller.ShowLotteryListSignal>().Dispatch();
			Assert.True(RunUntil(() => Showing(Screen.LotteryList)), Log);
			var list = Manager.currentScreen.GetComponentInChildren<MVCS.View.Gacha.List.LotteryListView>();
			Func<Component, string, Transform[]> named = (under, name) => under.GetComponentsInChildren<Transform>().Where(t => t.name == name).ToArray();
			Assert.True(EventSystem.Click(named(list, "#normal")[2].gameObject));
			Assert.True(EventSystem.Click(named(list, "#setWidget")[0].Find("#button").gameObject));

			Assert.True(RunUntil(() => Showing(Screen.MonopolyLottery)), Log);
			var view = Manager.currentScreen.GetComponentInChildren<MVCS.View.Gacha.Lottery.MonopolyLotteryView>();
			Assert.Equal(new[] { "RARE", "SELDOM" }.Select(global::Host.GameHost.RarityColor), named(view, "#rarityBack").Select(back => back.GetComponent<WWR.UI.Components.TintSwitcher>()).Where(back => back != null)
				.Select(back => back.GetComponent<UnityEngine.UI.Image>().color));
			Func<string> steps = () => named(view, "#stepToFinish")[0].Find("#value").GetComponent<UnityEngine.UI.Text>().text;
			Assert.Equal("2", steps());

			Assert.True(EventSystem.Click(named(view, "#roll-button")[0].gameObject));

			GenericRewardPopup reward = null;
			Assert.True(RunUntil(() => (reward = UnityEngine.Object.FindObjectOfType<GenericRewardPopup>()) != null), Log);
			// The dice landed on the face of the one step, turned as that face lands.
			var dice = UnityEngine.Object.FindObjectsOfType<MVCS.View.Gacha.Lottery.Widgets.DiceController>().Single();
			Assert.True(Vector3.Angle(dice.GetComponentsInChildren<Transform>().Single(t => t.name == "_rotataionTransform").rotation * Vector3.right, Vector3.right) < 1);
			Assert.Equal("1", steps());
			var marker = named(view, "#positionMarker").Where(t => t.parent.name == "#normalCardState").Select(t => t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
			Assert.Equal(new[] { Animator.StringToHash("fade-out"), Animator.StringToHash("fade-in") }, marker);
			Assert.Equal(global::Host.GameHost.RarityColor("SELDOM"), reward.transform.Find("_glowImage").GetComponent<UnityEngine.UI.Image>().color);
			Tests.Menu.PopupJobTests.Click(reward, "#confirmButton");
			Assert.True(RunUntil(() => reward == null && named(view, "#roll-button").Length == 1), Log);
			Assert.Equal("", Exceptions(from));
			// Its reset's popup, whose reset request fails, closes.
			var reset = Tests.Menu.PopupJobTests.Opened("reset", () => { Assert.True(EventSystem.Click(named(view, "#resetMainAvailableButton")[0].gameObject)); return null; });
			Assert.True(EventSystem.Click(named(reset, "#refreshButton")[0].gameObject));
			Assert.True(RunUntil(() => reset == null), Log);
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Showing(Screen.LotteryList)), Log);
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
		}

		// The garage's 3D scene shows a model of each of the player's two mechs.
		[AppJob]
		public void TheGarageShowsAModelOfEachMech()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);

			Func<Garage3DSlot[]> shown = () => UnityEngine.Object.FindObjectsOfType<Garage3DSlot>().Where(slot => slot.mechInstance != null && slot.mechInstance.root.gameObject.activeInHierarchy).ToArray();
			Assert.True(RunUntil(() => shown().Length == 2), shown().Length + "\n" + Log);
		}

		// An update of a mech whose id and type id run together as those of a shown mech ("mech-1w"
		// and "alker", "mech-1" and "walker") leaves the shown mech's model in its slot.
		[AppJob]
		public void AnUpdateOfAnotherMechKeepsTheShownMechsModel()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Func<Garage3DSlot[]> shown = () => UnityEngine.Object.FindObjectsOfType<Garage3DSlot>().Where(slot => slot.mechInstance != null && slot.mechInstance.root.gameObject.activeInHierarchy).ToArray();
			Assert.True(RunUntil(() => shown().Length == 2), Log);
			var models = shown().ToDictionary(slot => slot, slot => slot.mechInstance);

			Game.Mail.ItemUpdatedMessage.Send(new MechFullInfo(new BattleMechs.Client.Message.MechMessage { id = "mech-1w", itemId = "alker", level = 1, rank = 1 }));
			EngineLoop.Step();

			foreach (var model in models)
			{
				Assert.Same(model.Value, model.Key.mechInstance);
				Assert.True(model.Value.root != null);
			}
		}

		// A garage slot given a target size scales the mech it loads to that height: a model 1 m
		// high, in a slot of 2 m, is 2 m high once the list puts its mechs in again.
		[AppJob]
		public void AGarageSlotScalesItsMechToItsTargetHeight()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Garage3DSlot slot = null;
			Assert.True(RunUntil(() => (slot = UnityEngine.Object.FindObjectsOfType<Garage3DSlot>().FirstOrDefault(s => s.mechInstance != null)) != null), Log);
			var body = new GameObject("body");
			body.transform.SetParent(slot.mechInstance.root, false);
			var model = body.AddComponent<SkinnedMeshRenderer>();
			model.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
			model.sharedMaterial = new Material(Shader.Find("Standard"));
			global::Host.GameHost.Set(slot, "_targetMechSize", 2f);

			var list = UnityEngine.Object.FindObjectOfType<Garage3DMechList>();
			list.mechs = list.mechs;

			Assert.True(RunUntil(() => slot.mechInstance != null), Log);
			Assert.Same(body.transform.parent, slot.mechInstance.root);
			Assert.Equal(2f, model.bounds.size.y, 3);
			global::Host.GameHost.Set(slot, "_targetMechSize", 0f);
			list.mechs = list.mechs;
		}

		// A garage mech list given the garage's settings with a mech z shift, as a screen attaching
		// it gives them, puts its slot points at the shifted spawn points of its slots.
		[AppJob]
		public void AGarageMechListPutsItsSlotPointsAtTheShiftedSpawnPoints()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Garage3DMechList list = UnityEngine.Object.Instantiate(((GameObject)Resources.Load("UI/Screens/Garage3D")).GetComponent<GarageUI3DScreen>().MechList);
			Garage3DMechListSettings settings = UnityEngine.Object.Instantiate(Hangar().settings);
			settings.mechZshift = 1.5f;

			list.ApplySettings(settings);

			Garage3DSlot[] slots = list.bgRootTransform.GetComponentsInChildren<Garage3DSlot>(true);
			Assert.True(Vector3.Distance(slots[7].spawnPoint, list.GetSlotSpawnPoint(0)) < 0.001f, slots[7].spawnPoint + " " + list.GetSlotSpawnPoint(0));
			UnityEngine.Object.Destroy(list.gameObject);
			UnityEngine.Object.Destroy(settings.gameObject);
			EngineLoop.Step();
		}

		// A garage mech list with no background root set keeps its slots under itself.
		[AppJob]
		public void AGarageMechListWithoutABackgroundRootKeepsItsSlotsUnderItself()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Garage3DMechList prefab = ((GameObject)Resources.Load("UI/Screens/Garage3D")).GetComponent<GarageUI3DScreen>().MechList;
			Transform root = prefab.bgRootTransform;
			prefab.bgRootTransform = null;
			Garage3DMechList list;
			try
			{
				list = UnityEngine.Object.Instantiate(prefab);
			}
			finally
			{
				prefab.bgRootTransform = root;
			}

			Assert.Same(list.transform, list.bgRootTransform);
			Assert.Equal(15, list.GetComponentsInChildren<Garage3DSlot>(true).Length);
			UnityEngine.Object.Destroy(list.gameObject);
			EngineLoop.Step();
		}

		// The garage's resource panel shows the player's level, research points and influence; the
		// research points' plus opens the laboratory. The bank, as the plus of the gold row opens it,
		// shows its resource panel: a row for each of its currencies with the wallet's count, in place
		// of the garage's panel.
		[AppJob]
		public void TheResourcePanelsShowThePlayersCountersAndTheirPlusesOpenTheirScreens()
		{
			Menu = BootMenu(Replies);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Func<BaseSubPanel, string> count = row => ((UnityEngine.UI.Text)typeof(BaseSubPanel).GetField("Count", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(row)).text;
			Assert.Equal(Player.level.ToString(), count(Manager.GetComponentInChildren<ExperienceSubPanel>()));
			Assert.Equal(UIUtils.GetStringForResourcePanel(MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.WP)), count(Manager.GetComponentInChildren<WPSubPanel>()));
			Assert.Equal(UIUtils.GetStringForResourcePanel(MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.INFLUENCE)), count(Manager.GetComponentInChildren<InfluenceSubPanel>()));

			Tests.Menu.PopupJobTests.Click(Manager.GetComponentInChildren<WPSubPanel>(), "PlusButton");

			Assert.True(RunUntil(() => Showing(Screen.Laboratory)), Log);
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
			Tests.Menu.PopupJobTests.Click(Manager.GetComponentInChildren<GoldSubPanel>(), "PlusButton");

			Assert.True(RunUntil(() => Showing(Screen.Bank)), Log);
			var panel = Manager.GetComponentsInChildren<ResourcePanel>().Single();
			var gold = panel.GetComponentInChildren<GoldSubPanel>();
			Assert.Equal(UIUtils.GetStringForResourcePanel(MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD)), gold.GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.NotNull(panel.GetComponentInChildren<SilverSubPanel>());
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => Showing(Screen.Garage)), Log);
		}
	}

	// The settings of the menu's screen: its music toggle is saved, and the next start's music
	// reads it (the menu scene is built again, its music controller new, as a new start builds it).
	[Collection("Engine")]
	public class MenuSettingsJobTests
	{
		[AppJob]
		public void TheMusicToggleIsSavedAndReadByTheNextStart()
		{
			BootMenu(() => { });
			Assert.True(RunUntil(() => ScreenJobTests.Showing(ScreensManager.Screens.Garage)), Log);
			UIScreen.Show(ScreensManager.Screens.Menu);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(ScreensManager.Screens.Menu)), Log);
			Assert.True(MusicToggle().isOn);

			MusicToggle().isOn = false;

			Assert.False(MusicController.instance.isMusicEnabled);
			Assert.Contains("MusicController", System.IO.File.ReadAllText(System.IO.Path.Combine(AppJobs.Host.DataPath, "playerprefs.json")));
			UnityEngine.Object.Destroy(MusicController.instance.gameObject);
			AppJobs.Host.Step();
			UnityEngine.SceneManagement.SceneManager.LoadScene(global::Host.GameHost.MenuScene);
			Assert.True(RunUntil(() => MusicController.instance != null && MenuContext.CoreGameUI != null && ScreenJobTests.Showing(ScreensManager.Screens.Garage)), Log);
			Assert.False(MusicController.instance.isMusicEnabled);
			UIScreen.Show(ScreensManager.Screens.Menu);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(ScreensManager.Screens.Menu)), Log);
			Assert.False(MusicToggle().isOn);
		}

		private static UnityEngine.UI.Toggle MusicToggle()
		{
			var part = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.GetComponentInChildren<MenuScreenPart>();
			return (UnityEngine.UI.Toggle)typeof(MenuScreenPart).GetField("_musicToggle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(part);
		}
	}

	// The chests are on, but the server has no chests' status at the start; a resumed app asks for
	// it again, and the garage's chests panel gets it.
	[Collection("Engine")]
	public class ChestResumeJobTests
	{
		[AppJob]
		public void AResumedAppAsksTheChestsStatusAgain()
		{
			var garage = Tests.Menu.ShopJobTests.ShippedGarage();
			garage.customParamsMessage.RegularChestsEnabled = true;
			var chests = BootMenu(() => Reply("garagewithtypes2", garage)).Resolve<MVCS.Services.Chests.IChestService>();
			Assert.True(RunUntil(() => ScreenJobTests.Showing(ScreensManager.Screens.Garage) && !MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.GetComponentInChildren<MVCS.View.Chest.ChestsInfoPanelView>(true).gameObject.activeSelf), Log);
			Reply("chest/regular/status", new BattleMechs.Client.Message.Chest.RegularChestStatusMessage
			{
				ChestRewardMessages = new BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.Chest.ChestRewardMessage>(),
				RegularChestInfoLite = new BattleMechs.Client.Message.Chest.RegularChestInfoLite { CurrentCount = 2, Capacity = 3, ServerDeltaTime = 600000 },
			});

			EngineLoop.Pause(true);
			EngineLoop.Pause(false);

			Assert.True(RunUntil(() => chests.NextChestDelta > 500), Log);
		}
	}

	[Collection("Engine")]
	public class ChestResumeJobProcessTests
	{
		[Fact]
		public void TheChestResumeJobPassesInAStartOfItsOwn()
		{
			AppJobs.RunInOwnProcess(typeof(ChestResumeJobTests));
		}
	}

	[Collection("Engine")]
	public class MenuSettingsJobProcessTests
	{
		[Fact]
		public void TheMenuSettingsJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MenuSettingsJobTests));
		}
	}

	[Collection("Engine")]
	public class ScreenJobProcessTests
	{
		[Fact]
		public void TheScreenJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(ScreenJobTests));
		}
	}
}
