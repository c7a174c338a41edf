// The menu's screens, each loaded by ScreensManager from UI/Screens/ by its name (UIScreen reads
// its screen type from that name), built by the one builder (GameHost.Content.Builder.cs). The
// table gives only what the code cannot tell: the screen's class where the name does not give it,
// the parts it holds (_childParts, the views MenuInstaller binds to mediators), its 3D scene and
// its resource panel, and the editor's links the jobs go through.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Screens = GameUI.ScreensManager.Screens;

namespace Host
{
	public sealed partial class GameHost
	{
		// The 3D scenes of the screens with a 3D view, under UI/Screens/ by their names.
		private const string Garage3D = "Garage3D";
		private const string MechView3D = "MechView3D";
		private const string MechSlot = "Garage/MechSlot";
		private const string NewsSlot = "UI/Inbox/NewsSlot";

		private static void RegisterScreens()
		{
			// The resource panels: the panel a screen's settings instantiate, and its currency rows.
			GameObject panel = Build("UI/ResourcePanel", "ResourcePanel").gameObject;
			var currencies = new[]
			{
				SubPanel("UI/ResourcePanel/Gold", "GameUI.GoldSubPanel"),
				SubPanel("UI/ResourcePanel/Silver", "GameUI.SilverSubPanel"),
			};
			var resources = ("_resourcePanelSettings", (object)new Part("ResourcePanelSettings", ("PanelPrefab", panel), ("SubPanels", currencies)));
			var generic = ("_resourcePanelSettings", (object)new Part("GenericResourcePanelSettings", ("PanelPrefab", Build("UI/GenericResourcePanel", "GenericResourcesPanel").gameObject),
				("SubPanelPrefab", SubPanel("UI/ResourcePanel/Generic", "GameUI.GenericCurrencySubPanel").SubPanelPrefab)));

			// The monopoly lottery's dice, a 3D object its widget copies and renders.
			Component dice = Build("UI/Gacha/Dice", "MVCS.View.Gacha.Lottery.Widgets.DiceController");
			// The controls the garage puts over its mechs' slots.
			Component slotControl = Build("UI/Garage/MechSlotControl", "GameUI.MechSlotFollowingControl", ("mech3DList", null));

			var screens = new Dictionary<Screens, (string Class, (string Field, object Value)[] Values)>
			{
				{ Screens.Garage, ("GameUI.GarageScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.HangarViewUIScreenPart", ("_equipButtonPrefab", slotControl), ("_openSlotButtonPrefab", slotControl), ("_fillSlotButtonPrefab", slotControl), ("_slotNamePrefab", slotControl),
					// The hangar's panels of the chests and its lottery banner.
					("#chestsInfoPanel", new Part("MVCS.View.Chest.ChestsInfoPanelView")), ("#battleChestsInfoPanel", new Part("MVCS.View.Chest.Battle.BattleChestsInfoPanelView")), ("#lotteryBanner", new Part("GameUI.Hangar.LotteryBanners.LotteryBannerView", ("#container", new Part("UnityEngine.CanvasGroup"))))), resources }) },
				{ Screens.ChangeMech, ("GameUI.ChangeMechScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.MechsSwitchUIScreenPart", ("shopDepotTab.tabButtons", Tabs(2))), resources }) },
				{ Screens.MechView, ("GameUI.MechViewScreen", new[] { Scene3D(MechView3D), ChildPart("GameUI.MechViewUIScreenPart") }) },
				{ Screens.QuestsScreen, ("MVCS.View.Quests.QuestsScreenView", new (string, object)[0]) },
				{ Screens.MechEquip, ("GameUI.MechEquipScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.EquipSlotsUIScreenPart"), resources }) },
				{ Screens.ChangeEquipment, ("GameUI.ChangeEquipmentScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.WeaponEquipUIScreenPart"), resources }) },
				{ Screens.Bank, ("GameUI.BankScreen", new[] { ChildPart("GameUI.BankScreenPart"), resources }) },
				{ Screens.BankClanmate, ("GameUI.BankClanmateScreen", new[] { ChildPart("GameUI.BankClanmateScreenPart") }) },
				{ Screens.Squad, ("GameUI.SquadScreen", new[] { ChildPart("SquadUI") }) },
				{ Screens.Laboratory, ("GameUI.LaboratoryScreen", new[] { ChildPart("GameUI.LaboratoryUIScreenPart"), resources }) },
				{ Screens.Clan, ("GameUI.ClanScreen", new[] { ChildPart("ClanScreenPart") }) },
				{ Screens.PostCombat, ("MVCS.View.PostCombat.PostCombatScreen", new[] { ChildPart("MVCS.View.PostCombat.PostCombatView", ("ModeTabController.tabButtons", Tabs(4)), ("RewardsInfoGroup", Hidden), ("RewardsInfoGroup#battleChestsTab", null),
					// The player's tab plays a clip of the kind of its player and result.
					("PersonalStatsPanel", new Part("MVCS.View.PostCombat.PostCombatPlayerTabWidget", ("", new Part("UnityEngine.Animation", new[] { "Normal", "Premium", "LittlePremium" }
						.SelectMany(kind => new[] { kind + "Win", kind + "Lose" }).Select(clip => ("clip", (object)new AnimationClip { name = clip, length = 1 })).ToArray()))))) }) },
				{ Screens.Matchmaking, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingUI")) }) },
				{ Screens.Profile, ("GameUI.ProfileScreen", new[] { ChildPart("GameUI.ProfileScreenPart") }) },
				{ Screens.BankPromo, ("GameUI.BankScreen", new[] { ChildPart("GameUI.BankPromoPart"), resources }) },
				{ Screens.MatchmakingSquad, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingSquadUI")) }) },
				{ Screens.PermanentGacha, ("GameUI.PermanentGachaScreen", new[] { ChildPart("GameUI.FestivalScreenPart"), resources }) },
				{ Screens.BankFestival, ("GameUI.BankClanmateScreen", new[] { ChildPart("GameUI.BankClanmateFestivalScreenPart") }) },
				{ Screens.ClanExpansion, ("GameUI.UIScreen", new[] { ChildPart("GameUI.ClanExpansionScreenPart") }) },
				{ Screens.League, ("GameUI.LeagueScreen", new[] { ChildPart("GameUI.LeagueScreenPart", ("_modeTabController.tabButtons", Tabs(3)),
					("_myPanel", new Part("GameUI.LeagueMyTab", ("_mainPanel", new Part("GameUI.LeagueMyPanel")))), ("_friendsPanel", new Part("LeagueFriendsTab")), ("_topPanel", new Part("LeagueTopTab"))) }) },
				{ Screens.Inbox, ("GameUI.InboxScreen", new[] { ("#inbox", (object)new Part("Game.Inbox.UI.InboxView", ("_newsListView", new Part("Game.Inbox.UI.NewsListViewConfig", ("_prefabPath", NewsSlot), ("", new Part("Game.Inbox.UI.NewsListView")))),
					("_newsSwitch._togglePrefabPath", "UI/Inbox/NewsToggle"))) }) },
				{ Screens.Menu, ("GameUI.UIScreen", new[] { ChildPart("GameUI.MenuScreenPart", ("_soundToggle.onValueChanged", new Handler("ChangeSound")),
					("_musicToggle.onValueChanged", new Handler("ChangeMusic")), ("_lockTargetToggle.onValueChanged", new Handler("ChangeLockTarget"))) }) },
				{ Screens.DreamSquad, ("GameUI.DreamSquadScreen", new[] { ChildPart("GameUI.DreamSquadScreenPart") }) },
				{ Screens.Referrals, ("GameUI.ReferralScreen", new[] { ChildPart("GameUI.ReferralScreenPart") }) },
				{ Screens.InfluenceShop, ("GameUI.UIScreen", new[] { ChildPart("GameUI.InfluenceShopScreenPart") }) },
				{ Screens.Offers, ("Game.Offers.UI.OffersScreen", new (string, object)[0]) },
				{ Screens.Duel, ("GameUI.DuelScreen", new[] { ChildPart("GameUI.DuelScreenPart") }) },
				{ Screens.MatchmakingDuel, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingDuelUI")) }) },
				{ Screens.Inventory, ("GameUI.UIScreen", new[] { ChildPart("GameUI.ShardsInventoryUIScreenPart"), ChildPart("GameUI.ShardsInventoryListUIScreenPart") }) },
				{ Screens.CardsLottery, ("MVCS.View.Gacha.LuckyGachaScreen", new[] { ChildPart("MVCS.View.Gacha.Lottery.CardsLotteryView", Cards()), generic }) },
				{ Screens.LotteryList, ("GameUI.UIScreen", new[] { ChildPart("MVCS.View.Gacha.List.LotteryListView") }) },
				{ Screens.WheelOfFortuneLottery, ("MVCS.View.Gacha.LuckyGachaScreen", new[] { ChildPart("MVCS.View.Gacha.Lottery.WheelOfFortuneLotteryView", Cards()), generic }) },
				{ Screens.RegularChestsScreen, ("GameUI.UIScreen", new[] { ChildPart("MVCS.View.Chest.RegularChestView") }) },
				{ Screens.BattleChestsScreen, ("GameUI.UIScreen", new[] { ChildPart("MVCS.View.Chest.Battle.BattleChestView") }) },
				{ Screens.MonopolyLottery, ("MVCS.View.Gacha.LuckyGachaScreen", new[] { ChildPart("MVCS.View.Gacha.Lottery.MonopolyLotteryView", Cards(("#itemsDataGroup#content#item", new Part("MVCS.View.Gacha.Lottery.Widgets.MonopolyGachaItemRenderer")),
					("#lapProgress#inProgressState#content", new Part("MVCS.View.Gacha.Lottery.Widgets.LapProgress.LapProgressItem")),
					("#middleView#dice-widget", new Part("MVCS.View.Gacha.Lottery.Widgets.DiceWidget", ("_diceController", dice))))), generic }) },
				{ Screens.BuffShop, ("GameUI.UIScreen", new[] { ChildPart("MVCS.View.Buffs.BuffShopView", ("_modes._buttons", Buttons<MVCS.Model.BuffShopMode>("MVCS.View.Gacha.Buffs.Widgets.BuffShopModeButton", "_mode")), ("_filters._buttons", Buttons<MVCS.Model.BuffShopFilter>("MVCS.View.Gacha.Buffs.Widgets.BuffShopFilterButton", "_filter"))), resources }) },
			};
			foreach (Screens screen in Enum.GetValues(typeof(Screens)))
			{
				(string Class, (string, object)[] Values) entry;
				if (!screens.TryGetValue(screen, out entry))
					entry = ("GameUI.UIScreen", new (string, object)[0]);
				// A screen without a resource panel holds no settings for one.
				var values = new List<(string, object)> { ("_resourcePanelSettings", null) };
				values.AddRange(entry.Values);
				Build("UI/Screens/" + screen, entry.Class, values.ToArray());
			}
			// The rows the screens' info panels add.
			foreach (string element in new[] { "BankInfoElement", "BankSCInfoElement", "BankPremiumInfoElement", "BankClanProductInfoElement", "BankClanPremiumInfoElement" })
				Build("UI/InfoElements/" + element, "GameUI.BankInfoElement");
			Build("UI/InfoElements/RobotInfoElement", "GameUI.BaseInfoPanelElement");
			// The rows of the screens' lists, each holding the class it is named after.
			foreach (string element in new[] { "PrecombatSquadListElement", "BuffListElement", "SkinListElement", "FestivalHistoryElement", "ClanMemberListElementSingle", "ClanListElementSingle",
				"DreamSquadQuestListElement", "FacebookQuestListElement", "FestivalQuestListElement", "PaymentQuestListElement", "TutorialQuestListElement" })
				Build("UI/ListElements/" + element, ClassNamed(element).FullName);
			// The quest rows named otherwise: the common one is the base row.
			Build("UI/ListElements/CommonQuestListElement", "GameUI.BaseQuestListElement");
			Build("UI/ListElements/YouTubeQuestListElement", "GameUI.YoutubeQuestListElement");

			// The inbox's slots of news, the last one a slide of offer tiles.
			Build(NewsSlot, "Game.Inbox.UI.NewsSlot", ("_slideWithTilesPrefabPath", "UI/Inbox/SlideWithTiles"), ("_slideTemplatesPath", "UI/Slides"));
			Build("UI/Inbox/SlideWithTiles", "Game.Inbox.UI.SlideWithTiles", ("_switch", new Part("Game.Inbox.UI.TileSwitch")));
			Build("UI/Inbox/NewsToggle", "Game.Inbox.UI.NewsToggle");
			// The block of the buffs for the next battle the squad and matchmaking screens show.
			Build("UI/Popups/Buffs/BuffsForBattleBlock", "MVCS.View.Buffs.BattleBuffsView");
			Build("UI/Popups/Buffs/BattleBuffElement", "MVCS.View.Buffs.BattleBuffElement");

			// The garage's 3D list of mechs, a slot (a prefab by path) for each, showing the player's
			// mechs as their hangar models (the hangar mech provider lists the host's mech); the first
			// mech is in the centre slot of its 15, near which the slots hold models.
			Build("HangarMechs/" + MechType, "HangarMech", ("_id", MechType));
			Build(MechSlot, "GameUI.Garage3DSlot");
			Build("UI/Screens/" + Garage3D, "GameUI.GarageUI3DScreen", ("MechList.slotPrefab", MechSlot), ("MechList.slotsOffset", 7));
			Build("UI/Screens/" + MechView3D, "GameUI.MechViewUI3DScreen");
		}

		// A part of a screen: a child in its list of parts.
		private static (string, object) ChildPart(string className, params (string Field, object Value)[] values)
		{
			return ("_childParts", new Part(className, values));
		}

		// The buttons of a row of tabs, each with its index (from the first).
		private static Part[] Tabs(int count, int first = 0)
		{
			var tabs = new Part[count];
			for (int i = 0; i < count; i++)
				tabs[i] = new Part("GameUI.BaseTabButton", ("index", first + i));
			return tabs;
		}

		// A lottery's board of cards: a place for each card the group of its rewards puts there
		// (as many as a lottery has), with the view's other values.
		private static (string, object)[] Cards(params (string, object)[] values)
		{
			return Enumerable.Range(0, 12).Select(i => ("#itemsDataGroup#place" + i, (object)null)).Concat(values).ToArray();
		}

		// A button for each value of an enum, each with its value.
		private static Part[] Buttons<T>(string className, string field)
		{
			return Enum.GetValues(typeof(T)).Cast<object>().Select(value => new Part(className, (field, value))).ToArray();
		}

		private static (string, object) Scene3D(string name)
		{
			return ("_3DSceneName", name);
		}

		// A currency row of a resource panel, with its plus button linked to its click handler.
		private static SubPanelSettings SubPanel(string path, string className)
		{
			GameObject row = Build(path, className, ("PlusButton.onClick", new Handler("OnPlusClick"))).gameObject;
			return new SubPanelSettings { SubPanelPrefab = row, WithPlusBtn = true };
		}
	}
}
