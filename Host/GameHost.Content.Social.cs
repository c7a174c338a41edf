// The social content, made by the one builder (GameHost.Content.Builder.cs): the panels the clan
// screen's tabs show (loaded by the paths its tabs list), the rows of the clan, squad, duel and chat
// lists (each list's row, the class its list casts to), the squad screen's member slots, the squad
// and duel screens' accordions over their invite lists, the squad leadership popup's rows, the clan
// expansion's capacity rows and the clan chat that the chat part opens. The screens and popups are
// built already; this adds the parts the code cannot tell: a row a list copies, the paths a tab
// shows, an editor's link of a button to its handler.
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		private const string ClanPanels = "UI/Clan/";

		// The clan chat panel the chat part opens (a prefab its field refers to).
		private static GameObject _clanChat;

		private static void RegisterSocial()
		{
			// The clan screen's panels: the left panel of a player without a clan and of a member, and
			// the lists, each with its rows (a row's click is its header's).
			Build(ClanPanels + "ClanViewPanelElementInfo", "ClanViewPanelElementInfo");
			Build(ClanPanels + "MyClanLeftPanel", "MyClanLeftPanel");
			Component clanRow = Row("ClanFilterListElement", true);
			Build(ClanPanels + "ClanViewPanelRecommendedClans", "ClanViewPanelRecommendedClans", ("_clanList", Listing(clanRow)), ("_searchResult", Listing(clanRow)),
				("_searchButton", new Handler("OnPanelButtonClick")));
			Component members = Build(ClanPanels + "ClanViewPanelMemberList", "ClanViewPanelMemberList", ("_clanList", Listing(Row("ClanMemberListElement", true))), ("_capacityPanel", Hidden));
			Build(ClanPanels + "ClanViewPanelInviteRequestList", "ClanViewPanelInviteRequestList", ("ClanInviteRequestListElementPrefab", Row("ClanInviteRequestListElement", true)),
				("PlayerInviteRequestListElementPrefab", Row("PlayerInviteRequestListElement", true)));
			Component ratingRow = Row("ClanListElement", true);
			Build(ClanPanels + "ClanViewPanelClanList", "ClanViewPanelClanList", ("_clanList", Listing(ratingRow)), ("_searchResult", Listing(ratingRow)),
				("_searchButton", new Handler("OnPanelButtonClick")), ("_clearSearchButton", new Handler("OnCancelButtonClick")));
			Component memberRow = Row("ClanMemberListElement", true), searchRow = Row("SearchPlayerListElement", true);
			Build(ClanPanels + "ClanViewPanelPlayerList", "ClanViewPanelPlayerList", ("_clanList", Listing(memberRow)), ("_searchResult", Listing(searchRow)),
				("ClanMemberListElementPrefab", memberRow), ("SearchPlayerListElementPrefab", searchRow), ("_searchButton", new Handler("OnPanelButtonClick")));

			// The clan screen: its two rows of tabs (the no-clan tabs 0 and 1, the member tabs 2 to 5)
			// and the panels each tab shows.
			Built(ScreenPrefab("Clan").GetComponentInChildren<ClanScreenPart>(true).gameObject, "ClanScreenPart",
				("_noClanTabController.tabButtons", Tabs(2)), ("_clanMemberTabController.tabButtons", Tabs(4, 2)),
				("_noClan_ClanListPrefabs", ClanPanelPaths("ClanViewPanelElementInfo", "ClanViewPanelRecommendedClans")),
				("_noClan_RequestsPrefabs", ClanPanelPaths("ClanViewPanelElementInfo", "ClanViewPanelInviteRequestList")),
				("_myClanPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelMemberList")),
				("_clanRatingPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelClanList")),
				("_clanInvitationsPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelInviteRequestList")),
				("_searchPlayersPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelPlayerList")));

			// The member list's capacity panel, shown while the clan expansion runs, opens the expansion
			// screen, whose info button shows the capacity steps, a row each.
			Clicks(members.GetComponentInChildren<ClanMemberCapacityIncreasePanel>(true), "OnEventClicked");
			Clicks(ScreenPrefab("ClanExpansion").GetComponentInChildren<GameUI.ClanExpansionScreenPart>(true), "OnInfoButtonClick");
			Built((GameObject)Resources.Load("UI/Popups/ClanExpansionInfoPopup"), "GameUI.ClanExpansionInfoPopup",
				("_elementPrefab", Row("ClanSizeListElement", false, ("_bg", new Part("UnityEngine.CanvasGroup")), ("_myBg", Hidden))));

			// The squad screen: a slot for each member in its places (the leader's slot changes the
			// leader), and the list of players to invite under its accordion; the duel screen's list.
			Component squad = ScreenPrefab("Squad").GetComponentInChildren<SquadUI>(true);
			Component slot = Row("GameUI.SquadInfoElement", false, ("_changeLeaderButton", new Handler("ShowChangeLeadershipDialog")));
			Built(squad.gameObject, "SquadUI", Accordion(Row("SquadListElement", false)).Append(("_teamInfoElementPrefab", (object)slot))
				.Append(("_emptyPlacesForTeamInfoElements", (object)Enumerable.Range(0, 3).Select(i => BlankChild(squad.gameObject, "place" + i)).ToArray())).ToArray());
			Built(ScreenPrefab("Duel").GetComponentInChildren<GameUI.DuelScreenPart>(true).gameObject, "GameUI.DuelScreenPart", Accordion(Row("DuelListElement", false)));

			// The squad leadership popup: a radio row for each member, in its toggle group.
			Built(((GameObject)Resources.Load("UI/Popups/ChangeSquadLeadershipPopup")), "GameUI.ChangeSquadLeadershipPopup",
				("_toggleGroup", new Part("UnityEngine.UI.ToggleGroup")), ("_slotPrefab", Row("ChangeSquadLeadershipListElement", false)));

			// The clan chat: its messages' list (a message sized by its layout element) and its send
			// button. It holds no Animation (whose clips' events would end its showing and hiding), so
			// it shows and hides at once.
			_clanChat = Row("ChatUI", false, ("_messageList", Listing(Row("ChatMessageElement", false, ("", new Part("UnityEngine.UI.LayoutElement"))))), ("_sendButton", new Handler("SendMessage"))).gameObject;
			UnityEngine.Object.DestroyImmediate(_clanChat.GetComponent<Animation>());

			// The dream squad quest's call button shows the dream squad.
			SetPath(((GameObject)Resources.Load("UI/ListElements/DreamSquadQuestListElement")).GetComponent<GameUI.DreamSquadQuestListElement>(), "_callButton", new Handler("OnShareButtonClick"));
		}

		/// <summary>The clan chat part of the UI root: its button (with and without a badge) opens the clan chat.</summary>
		private static void ChatPart(GameObject parts)
		{
			Built(parts.GetComponentInChildren<ChatScreenPart>(true).gameObject, "ChatScreenPart", ("_hangar\u0421hatPrefab", _clanChat),
				("_clanChatButton._withoutBadge", new Handler("OpenChat")), ("_clanChatButton._withBadge", new Handler("OpenChat")));
		}

		private static GameObject ScreenPrefab(string name)
		{
			return (GameObject)Resources.Load("UI/Screens/" + name);
		}

		// A row (or another part) a list's field refers to: a UI prefab holding the class, with its
		// values; a clickable row's header a button linked to its click.
		private static Component Row(string className, bool clickable, params (string Field, object Value)[] values)
		{
			GameObject go = Child(_prefabs, className);
			go.AddComponent<RectTransform>();
			Component row = Built(go, className, values);
			return clickable ? Clicks(row, "OnHeaderClick") : row;
		}

		// A vertical scrolling list, taller than a row, whose rows are copies of the row; its scrolling
		// loads the rows it shows.
		private static Part Listing(Component row)
		{
			return new Part("DynamicScrollableList", ("", new Part("DynamicScrollableListData", ("ElementPrefab", row))), ("horizontal", false),
				("transform.sizeDelta", new Vector2(400, 600)), ("onValueChanged", new Handler("OnValueChanged")));
		}

		// The invite list of the squad and duel screens: its rows, and the accordion's buttons over it,
		// one for each way of filling it, in the order of their values.
		private static (string, object)[] Accordion(Component row)
		{
			return new[] { GameUI.PlayerList.FillingStrategy.Friends, GameUI.PlayerList.FillingStrategy.ClanMembers, GameUI.PlayerList.FillingStrategy.History }
				.Select(strategy => ("_accordeon._accordeonButtons", (object)new Part("GameUI.AccordionButton", ("fillingStrategy", strategy), ("toggleComponent.onValueChanged", new Handler("OnToggleValueChanged")))))
				.Append(("_friendList", (object)Listing(row))).ToArray();
		}

		private static string[] ClanPanelPaths(params string[] panels)
		{
			return panels.Select(panel => ClanPanels + panel).ToArray();
		}
	}
}
