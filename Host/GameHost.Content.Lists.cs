// The rows, pointers, snapshots and pictures the menu's screens and popups load by path, made by the
// one builder (GameHost.Content.Builder.cs). The table gives only what the code cannot tell: a class
// the path does not name, the editor's links the jobs go through (the rows' buttons: league,
// referral, inventory, shards bank, buff, skin and influence shop rows, the news slide), the snapshot
// agent each snapshot holds (found by its tag, rendering through its camera), the duel screen's
// team blocks, and the list views' rows of items (ListRow).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public sealed partial class GameHost
	{
		// The rows and parts whose class the path's last name names.
		private static readonly string[] ListParts =
		{
			"UI/ListElements/SkinList", "UI/Snapshot/ProfileSnapshotMech", "UI/Snapshot/DreamSquadSnapshotItem",
		};

		// The league's rows of players, each a button opening its player's profile.
		private static readonly string[] LeagueRows =
		{
			"UI/ListElements/League/LeagueFriendListElement", "UI/ListElements/League/LeagueMemberListElement", "UI/ListElements/League/LeagueTopListElement",
		};

		private static void RegisterLists()
		{
			foreach (string path in ListParts)
				Popup(path, null);
			foreach (string path in LeagueRows)
				Popup(path, null, ("gameObject", new Handler("OnClick")));
			// The league list's rows open their league's details; a skin's row picks its skin.
			SetPath(Loaded<GameUI.LeagueListElement>("UI/ListElements/League/LeagueListElement"), "gameObject", new Handler("OnClick"));
			SetPath(Loaded<SkinListElement>("UI/ListElements/SkinListElement"), "gameObject", new Handler("OnItemClick"));
			// The inventory's row of a shard: its sell, buy, win and finish buttons; the shards bank's
			// row buys its product.
			Popup("UI/Shards/ShardInventoryListElement", null, ("_sellButton", new Handler("OnSellClicked")), ("_buyButton", new Handler("OnBuyClicked")),
				("_winButton", new Handler("OnWinClicked")), ("_finishButton", new Handler("OnFinishClicked")));
			SetPath(Loaded<GameUI.ShardsBankElement>("UI/Shards/ShardsShopElement"), "_buyButton", new Handler("OnPurchaseClicked"));
			// A news slide opens its news's link.
			Popup("UI/Slides/YouTubeSlide", null, ("gameObject", new Handler("OnClick")));
			// A buff's row: its buy and prolong buttons, active and not, activate it.
			foreach (string button in new[] { "_buyActiveButton", "_prolongateActiveButton", "_buyInactiveButton", "_prolongateInactiveButton" })
				SetPath(Loaded<GameUI.BuffListElement>("UI/ListElements/BuffListElement"), button, new Handler("OnBuyButtonClick"));
			// The duel popups' rows: one row holds both the mode's and the map's class.
			Build("UI/ListElements/ChangeDuelPreferencesListElement", "DuelModeListElement", ("_toggle.onValueChanged", new Handler("OnToogleValueChanged")),
				("", new Part("GameUI.DuelMapListElement", ("_toggle.onValueChanged", new Handler("OnToogleValueChanged")))));
			Build("UI/ListElements/ChangeDuelTeamLeaderListElement", "DuelChangeTeamLeaderElement");
			Build("UI/ListElements/DuelTeamInfoElement", "DuelTeamListElement");
			Build("UI/ListElements/FFAPrecombatSquadListElement", "PrecombatSquadListElement");
			// The influence shop's row buys its bundle; a referral's row opens its invitee's profile.
			Clicks(Build("UI/ListElements/InfluenceShopElement", "InfluenceShopListElement"), "OnBuyButtonClick");
			Build("UI/ListElements/ReferralListElement", "ReferralListItem", ("gameObject", new Handler("OnItemClick")));
			Build("UI/ListElements/DreamSquadListElement", "DreamSqualListItem");
			foreach (string element in new[] { "RobotInfoIcon", "RobotInfoSeparator", "RobotSlotInfoElement" })
				Build("UI/InfoElements/" + element, "GameUI.BaseInfoPanelElement");
			foreach (string pointer in new[] { "TutorialPointerElement", "TutorialPointerBattle" })
				Build("UI/InfoElements/" + pointer, "GameUI.TutorialPointerElement");
			Popup("UI/BattleModeHintPopup", "GameUI.UniversalPopup", ("_hideButton", new Handler("OnHideButtonClick")));

			// The snapshots: a canvas holding the view that takes the snapshot's settings, and under it
			// its agent.
			Build("UI/Snapshot/PostCombatSnapshotUI", "Game.Snapshot.PostCombatSnapshotScoreView", SnapshotAgent("Game.Snapshot.BattleScoreSnapshotAgent"));
			// Its header's colour sets of the free-for-all's places and its titles and colours of the
			// battle's results.
			SetPath(Loaded<Game.Snapshot.PostCombatSnapshotScoreView>("UI/Snapshot/PostCombatSnapshotUI"), "_header._resultDataBlock._ffaColors", PlaceHeaderColors());
			SetPath(Loaded<Game.Snapshot.PostCombatSnapshotScoreView>("UI/Snapshot/PostCombatSnapshotUI"), "_header._resultDataBlock._commonColors", ResultHeaderColors());
			// Its rows (each its squad mark in a panel of its own): the names' colours (the player's, its
			// team's and the enemies', which the squad marks take too), the festival's reward's, and the
			// crown in the places' colours with its place's number.
			foreach (string view in new[] { "PostCombatSnapshotFFAView", "PostCombatSnapshotTeammateView" })
			{
				Component row = Row("UI/Snapshot/" + view, "Game.Snapshot.BattleScoreTeammateView").GetComponent<Game.Snapshot.BattleScoreTeammateView>();
				SetPath(row, "_playerLineTextColor", PlayerColor);
				SetPath(row, "_friendlyTeamTextColor", FriendColor);
				SetPath(row, "_enemyTeamTextColor", EnemyColor);
				SetPath(row, "_festivalCurrencyTextColor", new Color(0, 1, 1));
				Crown(row, "_crown._winnerCrown");
				Places(row, "_crown");
			}
			Build("UI/Snapshot/ProfileSnapshotUI", "ProfileSnapshot", SnapshotAgent("Game.Snapshot.ProfileSnapshotAgent"));
			Build("UI/Snapshot/DreamSquadSnapshotUI", "DreamSquadSnapshot", SnapshotAgent("Game.Snapshot.DreamSquadSnapshotAgent"));

			// The pictures: the parameters' icons and the red skin's.
			foreach (string icon in new[] { "ch_Damage", "ch_Recharge", "ch_Reload", "ch_Shield", "ch_Speed" })
				Resources.Register("UI/Icons/Params/" + icon, (Sprite)Made(typeof(Sprite), _prefabs, icon, 0, new System.Collections.Generic.List<System.Type>()));
			Resources.Register("UI/Icons/Skins/red", new Texture2D(1, 1));

			// The inbox's list of news is a row of its slots.
			ListRow(Loaded<Game.Inbox.UI.NewsListView>("UI/Screens/Inbox"));

			// The duel screen's team blocks, by their numbers, 1 and 2, their toggles in one group
			// (the block reads the group, an object the screen's table cannot name before it is made).
			var duel = ((GameObject)Resources.Load("UI/Screens/Duel")).GetComponentInChildren<GameUI.DuelScreenPart>(true);
			Component teams = Built(BlankChild(duel.gameObject, "#teams"), "UnityEngine.UI.ToggleGroup");
			for (int team = 1; team <= 2; team++)
				SetPath(duel, "#teams#team" + team, new Part("DuelTeamBlock", ("_teamIndex", team), ("_toggle.group", teams),
					("_panelRed", new Part("ChangeIconById")), ("_panelBlue", new Part("ChangeIconById"))));
			// A selected team's title takes its side's colour (the player's blue, the other red); the duel
			// matchmaking's team headers too.
			foreach (DuelTeamBlock block in duel.GetComponentsInChildren<DuelTeamBlock>(true))
			{
				SetPath(block, "_colorTextBlue", Color.blue);
				SetPath(block, "_colorTextRed", Color.red);
			}
			foreach (MatchmakingDuelTeam team in ScreenPrefab("MatchmakingDuel").GetComponentsInChildren<MatchmakingDuelTeam>(true))
			{
				SetPath(team, "_myTeamColor", Color.blue);
				SetPath(team, "_opponentTeamColor", Color.red);
			}
		}

		// A list view as the editor lays it out: its content a row of its items, as wide as they
		// are, and its scroll position passed on to the list, which picks the item it centres.
		private static void ListRow(ScrollRect list)
		{
			list.content.gameObject.AddComponent<HorizontalLayoutGroup>();
			list.content.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			Listen(list, list.onValueChanged, new Handler("OnScroll"));
		}

		// A snapshot's canvas and its agent: found by its tag, rendering through its camera.
		private static (string, object)[] SnapshotAgent(string className)
		{
			return new (string, object)[]
			{
				("", new Part("Game.Snapshot.SnapshotCanvasScaler")),
				("#agent", new Part(className, ("gameObject.tag", "SnapshotAgent"), ("_cameras", new Part("UnityEngine.Camera")))),
			};
		}
	}
}
