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

		/// <summary>The tutorial hint a new player's matchmaking wait shows on a keyboard device.</summary>
		public const string TutorialHintPc = "UI/Matchmaking/TutorialHintPc";

		/// <summary>The tutorial hint the wait shows on a touch device, where the server's custom params say so.</summary>
		public const string TutorialHintMobile = "UI/Matchmaking/TutorialHintMobile";

		/// <summary>The id of the festival's currency, the resource panel's festival row's.</summary>
		public const string FestivalCurrency = "FEST";

		/// <summary>The product that sells the festival's currency, as the bank's definition lists it.</summary>
		public const string FestivalProduct = "fest_100";

		private static void RegisterScreens()
		{
			// The resource panels: the panel a screen's settings instantiate, and its rows, each shown
			// by its own check: the player's level (no plus), the research points, gold, silver,
			// influence, a shard the screen names (an optional row, shown by the screen's message) and
			// the festival's currency (while the permanent festival takes it).
			GameObject panel = Build("UI/ResourcePanel", "ResourcePanel").gameObject;
			var currencies = new[]
			{
				SubPanel("UI/ResourcePanel/Experience", "GameUI.ExperienceSubPanel", false),
				SubPanel("UI/ResourcePanel/WP", "GameUI.WPSubPanel"),
				SubPanel("UI/ResourcePanel/Gold", "GameUI.GoldSubPanel"),
				SubPanel("UI/ResourcePanel/Silver", "GameUI.SilverSubPanel"),
				SubPanel("UI/ResourcePanel/Influence", "GameUI.InfluenceSubPanel"),
				SubPanel("UI/ResourcePanel/Shards", "GameUI.ShardsSubPanel", true, true),
				SubPanel("UI/ResourcePanel/Festival", "GameUI.FestivalSubPanel", true, false, ("currencyId", FestivalCurrency),
					("happeningPresets", new List<MVCS.Services.Happenings.HappeningPreset.Type> { MVCS.Services.Happenings.HappeningPreset.Type.Permanent })),
			};
			var resources = ("_resourcePanelSettings", (object)new Part("ResourcePanelSettings", ("PanelPrefab", panel), ("SubPanels", currencies)));
			// The festival screen's own: the same rows, its festival row optional, shown by the
			// screen's message naming the festival's currency.
			var festivalRows = currencies.Select(row => row.SubPanelPrefab.GetComponent<GameUI.FestivalSubPanel>() == null ? row
				: new SubPanelSettings { SubPanelPrefab = row.SubPanelPrefab, WithPlusBtn = row.WithPlusBtn, IsOptional = true }).ToArray();
			var festivalResources = ("_resourcePanelSettings", (object)new Part("ResourcePanelSettings", ("PanelPrefab", panel), ("SubPanels", festivalRows)));
			var generic = ("_resourcePanelSettings", (object)new Part("GenericResourcePanelSettings", ("PanelPrefab", Build("UI/GenericResourcePanel", "GenericResourcesPanel").gameObject),
				("SubPanelPrefab", SubPanel("UI/ResourcePanel/Generic", "GameUI.GenericCurrencySubPanel").SubPanelPrefab)));

			// The monopoly lottery's dice, a 3D object its widget copies and renders.
			Component dice = Build("UI/Gacha/Dice", "MVCS.View.Gacha.Lottery.Widgets.DiceController");
			// Its angle for each face (1 to 6), which turns that face the same way as it lands; its
			// spin's and hop's curves, blank as a new asset holds them.
			SetPath(dice, "_angleByEdge", new[] { Vector3.zero, new Vector3(0, 0, -90), new Vector3(0, 90, 0), new Vector3(0, -90, 0), new Vector3(0, 0, 90), new Vector3(0, 180, 0) });
			SetPath(dice, "_animationProperties._spinSpeed", new AnimationCurve());
			SetPath(dice, "_animationProperties._hopHeight", new AnimationCurve());
			// The controls the garage puts over its mechs' slots, each a button.
			Component slotControl = Build("UI/Garage/MechSlotControl", "GameUI.MechSlotFollowingControl", ("mech3DList", null), ("gameObject", new Handler("OnClick")));

			// The tutorial hints a new player's wait shows, on a keyboard device and on a touch one (each a
			// blank object of its own, which the matchmaking view puts under itself), and the view's
			// background picture, which it blurs under a hint; its cancel label's button leaves the wait.
			Prefab(TutorialHintPc);
			Prefab(TutorialHintMobile);
			var matchmaking = new (string, object)[] { ("_tutorialHintPc", TutorialHintPc), ("_tutorialHintMobile", TutorialHintMobile), ("_background.texture", new Texture2D(16, 9)),
				("_cancelText", new Handler("OnClickCancel")) };

			var screens = new Dictionary<Screens, (string Class, (string Field, object Value)[] Values)>
			{
				{ Screens.Garage, ("GameUI.GarageScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.HangarViewUIScreenPart", ("_equipButtonPrefab", slotControl), ("_openSlotButtonPrefab", slotControl), ("_fillSlotButtonPrefab", slotControl), ("_slotNamePrefab", slotControl),
					// The hangar's panels of the chests and its lottery banner.
					("#chestsInfoPanel", new Part("MVCS.View.Chest.ChestsInfoPanelView")), ("#battleChestsInfoPanel", new Part("MVCS.View.Chest.Battle.BattleChestsInfoPanelView")), ("#lotteryBanner", new Part("GameUI.Hangar.LotteryBanners.LotteryBannerView", ("#container", new Part("UnityEngine.CanvasGroup")))),
					// Its buttons: change and equip the mech, the quests, laboratory and league (each
					// with and without a badge), the buff shop, the player's name (the profile), the
					// promo panel's offers and its drone.
					("_changeMechButton", new Handler("OnMechSwitchClick")), ("_equipMechButton", new Handler("OnMechEquipClick")),
					("_questListButton._withoutBadge", new Handler("OnQuestsClick")), ("_questListButton._withBadge", new Handler("OnQuestsClick")),
					("_laboratoryButton._withoutBadge", new Handler("OnLabClick")), ("_laboratoryButton._withBadge", new Handler("OnLabClick")),
					("_leagueButton._withoutBadge", new Handler("OnLeagueButtonClick")), ("_leagueButton._withBadge", new Handler("OnLeagueButtonClick")),
					("_buffButton", new Handler("OnBuffShopButtonClick")), ("_playerName", new Handler("OnProfileClick")), ("_promoPanel._spMech", new Handler("OnPromoClick")),
					("_promoPanel._spDron", new Handler("OnPromoClick")), ("_promoPanel._spNoContent", new Handler("OnPromoClick")), ("_promoPanel._promoMech", new Handler("OnPromoClick")),
					("_promoPanel._dron", new Handler("OnDronClick"))), resources }) },
				{ Screens.ChangeMech, ("GameUI.ChangeMechScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.MechsSwitchUIScreenPart", ("shopDepotTab.tabButtons", Tabs(2)),
					// Its buttons: assign the mech (with or without its upgrade beside), buy, upgrade or
					// promote it, its info, sale, view (the skins' button when it has skins) and shards.
					("setAndUpgradeMechButton._baseButton", new Handler("OnMechAssignClick")), ("setMechButton._baseButton", new Handler("OnMechAssignClick")),
					("buyMechButton._baseButton", new Handler("OnMechBuyClick")), ("upgradeButton._baseButton", new Handler("OnMechUpgradeClick")),
					("promoteButton._baseButton", new Handler("OnMechUpgradeClick")), ("infoButton", new Handler("OnInfoButtonClicked")), ("saleButton", new Handler("OnSellButtonClicked")),
					("viewButton", new Handler("OnMechViewClick")), ("skinButton", new Handler("OnMechViewClick")), ShardsBlock()), resources }) },
				{ Screens.MechView, ("GameUI.MechViewScreen", new[] { Scene3D(MechView3D), ChildPart("GameUI.MechViewUIScreenPart", ("_btnBuySkin", new Handler("OnBuySkinClick")), ("_btnEquipSkin", new Handler("OnEquipSkinClick")),
					("_btnShareSnapshot", new Handler("OnShareButtonClick")), ("_btnShowPanel", new Handler("OnShowSkinsClick")), ("_btnHidePanel", new Handler("OnShowSkinsClick"))) }) },
				{ Screens.QuestsScreen, ("MVCS.View.Quests.QuestsScreenView", new (string, object)[0]) },
				{ Screens.MechEquip, ("GameUI.MechEquipScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.EquipSlotsUIScreenPart"), resources }) },
				{ Screens.ChangeEquipment, ("GameUI.ChangeEquipmentScreen", new[] { Scene3D(Garage3D), ChildPart("GameUI.WeaponEquipUIScreenPart", ("saleButton", new Handler("OnSellButtonClicked")), ("infoButton", new Handler("OnInfoButtonClicked")),
					("buyButton._baseButton", new Handler("OnBuyButtonClicked")), ("upgradeButton._baseButton", new Handler("OnUpgradeButtonClicked")),
					("promoteButton._baseButton", new Handler("OnUpgradeButtonClicked")), ShardsBlock(),
					// The equip buttons of its two button groups (alone, and beside the upgrade).
					("toggleEquipmentButtons", new[] { new Part("GameUI.ShopActionButtonController"), new Part("GameUI.ShopActionButtonController") })), resources }) },
				{ Screens.Bank, ("GameUI.BankScreen", new[] { ChildPart("GameUI.BankScreenPart"), resources }) },
				{ Screens.BankClanmate, ("GameUI.BankClanmateScreen", new[] { ChildPart("GameUI.BankClanmateScreenPart") }) },
				{ Screens.Squad, ("GameUI.SquadScreen", new[] { ChildPart("SquadUI") }) },
				{ Screens.Laboratory, ("GameUI.LaboratoryScreen", new[] { ChildPart("GameUI.LaboratoryUIScreenPart"), resources }) },
				{ Screens.Clan, ("GameUI.ClanScreen", new[] { ChildPart("ClanScreenPart") }) },
				{ Screens.PostCombat, ("MVCS.View.PostCombat.PostCombatScreen", new[] { ChildPart("MVCS.View.PostCombat.PostCombatView", ("ModeTabController.tabButtons", Tabs(4)), ("RewardsInfoGroup", Hidden), ("RewardsInfoGroup#battleChestsTab", null),
					// The player's tab plays a clip of the kind of its player and result, which ends with
					// its AnimationFinished event; its win count opens the win bonus.
					("PersonalStatsPanel", new Part("MVCS.View.PostCombat.PostCombatPlayerTabWidget", ("", new Part("UnityEngine.Animation", new[] { "Normal", "Premium", "LittlePremium" }
						.SelectMany(kind => new[] { kind + "Win", kind + "Lose" }).Select(clip => ("clip", (object)new AnimationClip { name = clip, length = 1,
							events = new[] { new AnimationEvent { functionName = "AnimationFinished" } } })).ToArray())), ("winCountPanel", new Handler("OnWinBonusClick")))),
					// Its header's and its chests background's colour sets of the free-for-all's places, and
					// their titles and colours of the battle's results.
					("HeaderWidget._resultDataBlock._ffaColors", PlaceHeaderColors()), ("HeaderWidget._resultDataBlock._commonColors", ResultHeaderColors()),
					("#battleResultBackgroundWidget#chestBackground#glow", new Part("MVCS.View.PostCombat.PostCombatHeaderResultData", ("_ffaColors", PlaceHeaderColors()), ("_commonColors", ResultHeaderColors()))),
					// The colours of its rows' names: the player's, its team's and the enemies'.
					("PlayerLineTextColor", PlayerColor), ("FriendlyTeamTextColor", FriendColor), ("EnemyTeamTextColor", EnemyColor),
					// Its skip, share, back and video buttons (the video doubling the match's reward).
					("SkipAnimationButton", new Handler("OnSkipAnimationButtonClicked")), ("ShareButton", new Handler("OnShareButtonClick")), ("BackButton._button", new Handler("OnBackButtonClicked")),
					("BottomWidget._videoAdButton._button", new Handler("OnVideoAdButtonClick")), ("BottomWidget._videoAdButton._placement", VideoAdInGame.PostcombatDoubleReward)) }) },
				{ Screens.Matchmaking, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingUI", matchmaking)) }) },
				{ Screens.Profile, ("GameUI.ProfileScreen", new[] { ChildPart("GameUI.ProfileScreenPart", ("_btnShare", new Handler("OnShareButtonClick")), ("_id", new Handler("CopyPlayerIDToClipboard")),
					// The mech list's arrows move it back and forward.
					("_leftArrow", new Handler("Move", false)), ("_rightArrow", new Handler("Move", true))) }) },
				{ Screens.BankPromo, ("GameUI.BankScreen", new[] { ChildPart("GameUI.BankPromoPart"), resources }) },
				{ Screens.MatchmakingSquad, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingSquadUI", matchmaking)) }) },
				{ Screens.PermanentGacha, ("GameUI.PermanentGachaScreen", new[] { ChildPart("GameUI.FestivalScreenPart", ("_inventoryButton", new Handler("OnInventoryButtonClick")), ("_socialButton", new Handler("OnInfoButtonClick")),
					// Its roll's buttons: one more chest, all the currency buys, buying the currency, the
					// super game's chests (its progress shows the super game) and a chest by a video (the
					// gacha's video placement).
					("_oneButton", new Handler("OnOpenChestButtonClick", false)), ("_allInButton", new Handler("OnOpenChestButtonClick", true)),
					("_buyCurrencyButton", new Handler("OnBuyFestivalCurrencyButtonClick")), ("_superGameButton", new Handler("OnOpenChestButtonClick", false)),
					("_superGameProgress", new Handler("OnSuperGameProgressClick")), ("_videoAdButton._button", new Handler("OnOpenBronzeChestByVideoClick")),
					("_videoAdButton._placement", VideoAdInGame.GachaOpenChest), ("_skipRollButton", new Handler("OnSkipRollButtonClick"))), festivalResources }) },
				{ Screens.BankFestival, ("GameUI.BankClanmateScreen", new[] { ChildPart("GameUI.BankClanmateFestivalScreenPart") }) },
				{ Screens.ClanExpansion, ("GameUI.UIScreen", new[] { ChildPart("GameUI.ClanExpansionScreenPart") }) },
				{ Screens.League, ("GameUI.LeagueScreen", new[] { ChildPart("GameUI.LeagueScreenPart", ("_modeTabController.tabButtons", Tabs(3)),
					// Each tab's error panel refreshes it; the player's division header shows its range of
					// scores and the player's progress to its end.
					("_myPanel", new Part("GameUI.LeagueMyTab", ("_mainPanel", new Part("GameUI.LeagueMyPanel", ("_myHeader._rangeFormat", "{0} - {1}"), ("_myHeader._progressFormat", "{0}/{1}"))),
						("_errorPanel", new Handler("OnRefreshButtonClick")))),
					("_friendsPanel", new Part("LeagueFriendsTab", ("_errorPanel", new Handler("OnRefreshButtonClick")))),
					("_topPanel", new Part("LeagueTopTab", ("_errorPanel", new Handler("OnRefreshButtonClick"))))) }) },
				{ Screens.Inbox, ("GameUI.InboxScreen", new[] { ("#inbox", (object)new Part("Game.Inbox.UI.InboxView", ("_newsListView", new Part("Game.Inbox.UI.NewsListViewConfig", ("_prefabPath", NewsSlot), ("", new Part("Game.Inbox.UI.NewsListView")))),
					("_newsSwitch._togglePrefabPath", "UI/Inbox/NewsToggle"))) }) },
				{ Screens.Menu, ("GameUI.UIScreen", new[] { ChildPart("GameUI.MenuScreenPart", ("_soundToggle.onValueChanged", new Handler("ChangeSound")),
					("_musicToggle.onValueChanged", new Handler("ChangeMusic")), ("_lockTargetToggle.onValueChanged", new Handler("ChangeLockTarget")),
					// Its buttons: the player's name changes it, the id copies it, Facebook, the game
					// network (Google Play's; Game Center's blocks), referrals, settings, terms, support
					// (its label's button) and quit.
					("_nameText", new Handler("ClickName")), ("_idText", new Handler("ClickCopyToClipboard")), ("_facebookLoginButton", new Handler("ClickFacebook")),
					("_socialNetworkButton", new Handler("ClickConnectGameNetworkGPGS")), ("_gcConnectedBlock", new Handler("ClickConnectGameNetworkGC")),
					("_gcDisconnectedBlock", new Handler("ClickConnectGameNetworkGC")), ("_referralButton", new Handler("ClickReferrals")), ("_settingsButton", new Handler("ClickSettings")),
					("_termsButton", new Handler("ClickTerms")), ("_supportButtonText", new Handler("ClickSupport")), ("_quitButton", new Handler("ClickQuitGame"))) }) },
				{ Screens.DreamSquad, ("GameUI.DreamSquadScreen", new[] { ChildPart("GameUI.DreamSquadScreenPart") }) },
				{ Screens.Referrals, ("GameUI.ReferralScreen", new[] { ChildPart("GameUI.ReferralScreenPart") }) },
				{ Screens.InfluenceShop, ("GameUI.UIScreen", new[] { ChildPart("GameUI.InfluenceShopScreenPart") }) },
				{ Screens.Offers, ("Game.Offers.UI.OffersScreen", new (string, object)[0]) },
				{ Screens.Duel, ("GameUI.DuelScreen", new[] { ChildPart("GameUI.DuelScreenPart") }) },
				{ Screens.MatchmakingDuel, ("GameUI.MatchmakingScreen", new[] { ("_matchmakingUI", (object)new Part("MatchmakingDuelUI", matchmaking)) }) },
				{ Screens.Inventory, ("GameUI.UIScreen", new[] { ChildPart("GameUI.ShardsInventoryUIScreenPart", ("_chestButton", new Handler("OpenChestClicked"))), ChildPart("GameUI.ShardsInventoryListUIScreenPart") }) },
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
			// A buff's row shows its price.
			SetPath(Loaded<GameUI.BuffListElement>("UI/ListElements/BuffListElement"), "_prices", new[] { new Part("UnityEngine.UI.Text") });
			// The buff shop shows the count of the active buffs.
			SetPath(Loaded<MVCS.View.Buffs.BuffShopView>("UI/Screens/BuffShop"), "_activeBuffsCount", new[] { new Part("UnityEngine.UI.Text") });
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

		// The buttons of a row of tabs, each with its index (from the first), its click its own.
		private static Part[] Tabs(int count, int first = 0)
		{
			var tabs = new Part[count];
			for (int i = 0; i < count; i++)
				tabs[i] = new Part("GameUI.BaseTabButton", ("index", first + i), ("gameObject", new Handler("OnClick")));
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

		// A currency row of a resource panel (with its values), its plus button linked to its click
		// handler; an optional row shows when the screen's message names its currency.
		private static SubPanelSettings SubPanel(string path, string className, bool plus = true, bool optional = false, params (string Field, object Value)[] values)
		{
			GameObject row = Build(path, className, values.Prepend(("PlusButton.onClick", (object)new Handler("OnPlusClick"))).ToArray()).gameObject;
			return new SubPanelSettings { SubPanelPrefab = row, WithPlusBtn = plus, IsOptional = optional };
		}

		// The shards' block of an item's screen: its click opens the inventory.
		private static (string, object) ShardsBlock()
		{
			return ("ShardsGarageBlockPanel", new Part("GameUI.ShardsGarageBlockPanel", ("gameObject", new Handler("OnInventoryButtonClicked"))));
		}

		/// <summary>The parts of the UI root's container the screens take: the play button starts the match, the recommendation's video skips its upgrade.</summary>
		private static void ContainerParts(GameObject parts)
		{
			Built(parts.GetComponentInChildren<GameUI.StartMatchScreenPart>(true).gameObject, "GameUI.StartMatchScreenPart", ("startMatchButton._button", new Handler("OnStartButtonClick")));
			Built(parts.GetComponentInChildren<GameUI.RecommendationUIScreenPart>(true).gameObject, "GameUI.RecommendationUIScreenPart", ("_videoAdButton._button", new Handler("OnSkipByAdClick")),
				("_videoAdButton._placement", VideoAdInGame.RecommendationProgress));
		}

		// The screens' buttons that no field of their parts holds (their back buttons, the league
		// panels' questions, the festival's chests, ...), once every part is built: a button for each
		// handler, named after it; and the buttons whose handler is another object's than their own
		// part's (the equip screen's equip buttons, the post-combat chests tab's video and skip); the
		// video buttons of the post-combat chests tab and of the regular chests, each for its placement.
		private static void RegisterScreenButtons()
		{
			var buttons = new (Screens Screen, Type Part, string[] Methods)[]
			{
				(Screens.Garage, typeof(GameUI.HangarViewUIScreenPart), new[] { "OnMenuClick", "OnPremiumClick" }),
				(Screens.ChangeMech, typeof(GameUI.MechsSwitchUIScreenPart), new[] { "OnBackClick", "OnMechInfoClick" }),
				(Screens.MechView, typeof(GameUI.MechViewUIScreenPart), new[] { "OnBackClick" }),
				(Screens.ChangeEquipment, typeof(GameUI.WeaponEquipUIScreenPart), new[] { "OnBackButtonClicked", "OnLeftArrowClicked", "OnRightArrowClicked" }),
				(Screens.Bank, typeof(GameUI.BankScreenPart), new[] { "OnBackButtonClick" }),
				(Screens.PermanentGacha, typeof(GameUI.FestivalScreenPart), new[] { "OnBackButtonClick", "OnHistoryButtonClick", "OnOpenBronzeChestButtonClick", "OnOpenSilverChestButtonClick", "OnOpenGoldenChestButtonClick" }),
				(Screens.InfluenceShop, typeof(GameUI.InfluenceShopScreenPart), new[] { "OnBackButtonClick" }),
				(Screens.Laboratory, typeof(GameUI.LaboratoryUIScreenPart), new[] { "OnHangarButtonClicked" }),
				(Screens.Laboratory, typeof(GameUI.LaboratoryResearchUIScreenPart), new[] { "OnQuestionClick" }),
				(Screens.League, typeof(GameUI.LeagueMyPanel), new[] { "OnQuestionClick" }),
				(Screens.League, typeof(GameUI.LeagueQualificationPanel), new[] { "OnGoBattleClick", "OnQuestionClick" }),
				(Screens.League, typeof(GameUI.LeagueSeasonEndPanel), new[] { "OnGoBattleClick", "OnQuestionClick" }),
				(Screens.Menu, typeof(GameUI.MenuScreenPart), new[] { "ClickAbout", "OnBackButtonClick" }),
				(Screens.Referrals, typeof(GameUI.ReferralScreenPart), new[] { "OnBackButtonClick", "OnBuyButtonClick" }),
				(Screens.Inventory, typeof(GameUI.ShardsInventoryUIScreenPart), new[] { "HelpButtonClicked", "HangarClicked" }),
			};
			foreach (var button in buttons)
				Clicks(Resources.Load<GameObject>("UI/Screens/" + button.Screen).GetComponentInChildren(button.Part, true), button.Methods);
			var equip = OnScreen<GameUI.WeaponEquipUIScreenPart>(Screens.ChangeEquipment);
			EquipButtonGroups(equip);
			foreach (GameUI.ShopActionButtonController toggle in equip.toggleEquipmentButtons)
				Listen(equip, toggle.BaseButton, new Handler("OnToggleEquipButtonClicked"));
			var postCombat = OnScreen<MVCS.View.PostCombat.PostCombatView>(Screens.PostCombat);
			var chests = postCombat.GetComponentInChildren<MVCS.View.PostCombat.PostCombatBattleChestsTabWidget>(true);
			Listen(chests, chests.GetComponentInChildren<VideoAdButton>(true).BaseButton, new Handler("OnVideoAdButtonClick"));
			Set(chests.GetComponentInChildren<VideoAdButton>(true), "_placement", VideoAdInGame.PostcombatBattleChestTabReward);
			Set(OnScreen<MVCS.View.Chest.RegularChestView>(Screens.RegularChestsScreen).GetComponentInChildren<VideoAdButton>(true), "_placement", VideoAdInGame.RegularChestSkip);
			SetPath(postCombat, "RewardsInfoGroup#battleChestsTab#skipAnimationButton", new Handler("OnSkipAnimationButtonClicked"));
		}

		// The equip screen's buttons, each inside the group its mode shows (the equip buttons alone
		// and beside the upgrade, the buy, the upgrade, the promotion), tagged as the buttons the
		// screen locks while its list moves and unlocks after.
		private static void EquipButtonGroups(GameUI.WeaponEquipUIScreenPart equip)
		{
			var groups = new (GameUI.ShopActionButtonController Button, GameObject Group)[]
			{
				(equip.toggleEquipmentButtons[0], equip.setButtonsGroup), (equip.toggleEquipmentButtons[1], equip.setAndUpgradeButtonsGroup),
				(equip.buyButton, equip.buyButtonsGroup), (equip.upgradeButton, equip.upgradeButtonGroup), (equip.promoteButton, equip.promoteButtonGroup),
			};
			foreach (var group in groups)
			{
				group.Button.transform.SetParent(group.Group.transform, false);
				group.Button.gameObject.tag = (string)ValueAt(equip, "_lockableButtonTag");
			}
		}
	}
}
