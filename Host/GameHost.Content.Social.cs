// The social content, made by the one builder (GameHost.Content.Builder.cs): the panels the clan
// screen's tabs show (loaded by the paths its tabs list), the rows of the clan, squad, duel and chat
// lists (each list's row, the class its list casts to), the squad screen's member slots, the squad
// and duel screens' accordions over their invite lists, the squad leadership popup's rows, the clan
// expansion's capacity rows, the clan chat that the chat part opens and the squad and duel chats their
// chat buttons open. The screens and popups are built already; this adds the parts the code cannot
// tell: a row a list copies, the paths a tab shows, an editor's link of a button to its handler, and
// a value a job needs (the roles an edit widget shows for, the expansion's progress format).
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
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
			Build(ClanPanels + "ClanViewPanelRecommendedClans", "ClanViewPanelRecommendedClans", Search("_clanNotFoundStatePanel", ("_clanList", Listing(clanRow)), ("_searchResult", Listing(clanRow))));
			// The member list: its capacity and event panels show while the clan expansion runs; its
			// search shortcut finds players and its add button opens the expansion.
			Component members = Clicks(Build(ClanPanels + "ClanViewPanelMemberList", "ClanViewPanelMemberList", ("_clanList", Listing(Row("ClanMemberListElement", true))), ("_capacityPanel", Hidden),
				("_eventPanel", Hidden), ("_searchPlayersShortcut", new Handler("OnFindPlayerButtonClick"))), "OnAddClanMembersButtonClick");
			Build(ClanPanels + "ClanViewPanelInviteRequestList", "ClanViewPanelInviteRequestList", ("ClanInviteRequestListElementPrefab", Row("ClanInviteRequestListElement", true)),
				("PlayerInviteRequestListElementPrefab", Row("PlayerInviteRequestListElement", true)));
			Component ratingRow = Row("ClanListElement", true);
			Build(ClanPanels + "ClanViewPanelClanList", "ClanViewPanelClanList", Search("_clanNotFoundStatePanel", ("_clanList", Listing(ratingRow)), ("_searchResult", Listing(ratingRow))));
			Component memberRow = Row("ClanMemberListElement", true), searchRow = Row("SearchPlayerListElement", true);
			Build(ClanPanels + "ClanViewPanelPlayerList", "ClanViewPanelPlayerList", Search("_playerNotFoundStatePanel", ("_clanList", Listing(memberRow)), ("_searchResult", Listing(searchRow)),
				("ClanMemberListElementPrefab", memberRow), ("SearchPlayerListElementPrefab", searchRow)));

			// The clan screen: its two rows of tabs (the no-clan tabs 0 and 1, the member tabs 2 to 5)
			// and the panels each tab shows, and its back button.
			Clicks(Built(ScreenPrefab("Clan").GetComponentInChildren<ClanScreenPart>(true).gameObject, "ClanScreenPart",
				("_noClanTabController.tabButtons", Tabs(2)), ("_clanMemberTabController.tabButtons", Tabs(4, 2)),
				("_noClan_ClanListPrefabs", ClanPanelPaths("ClanViewPanelElementInfo", "ClanViewPanelRecommendedClans")),
				("_noClan_RequestsPrefabs", ClanPanelPaths("ClanViewPanelElementInfo", "ClanViewPanelInviteRequestList")),
				("_myClanPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelMemberList")),
				("_clanRatingPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelClanList")),
				("_clanInvitationsPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelInviteRequestList")),
				("_searchPlayersPrefabs", ClanPanelPaths("MyClanLeftPanel", "ClanViewPanelPlayerList"))), "OnBackButtonClicked");

			// The member list's capacity and event panels, shown while the clan expansion runs, open the
			// expansion screen, whose info button shows the capacity steps, a row each, whose pack
			// buttons donate and whose buy panel opens the bank.
			Clicks(members.GetComponentInChildren<ClanMemberCapacityIncreasePanel>(true), "OnEventClicked");
			Clicks(members.GetComponentInChildren<ClanEventPanel>(true), "OnEventClicked");
			Component expansion = Clicks(ScreenPrefab("ClanExpansion").GetComponentInChildren<GameUI.ClanExpansionScreenPart>(true), "OnInfoButtonClick");
			SetPath(expansion, "_buyCurrencyPanel", new Handler("OnBuyCurrencyButtonClick"));
			// Its progress label shows the points given of the next step's, as the left panel's member count ("{0}/{1}").
			SetPath(expansion, "_counterFormat", "{0}/{1}");
			// Its level-up clip, which its animation plays when a donation completes a step.
			AnimationClip levelUp = new AnimationClip { name = "LevelUp", length = 1 };
			((Animation)ValueAt(expansion, "_animation")).clip = levelUp;
			SetPath(expansion, "_animationClip", levelUp);
			foreach (ClanExpansionDonateButton pack in expansion.GetComponentsInChildren<ClanExpansionDonateButton>(true))
				Clicks(pack, "OnClicked");
			Built((GameObject)Resources.Load("UI/Popups/ClanExpansionInfoPopup"), "GameUI.ClanExpansionInfoPopup",
				("_elementPrefab", Row("ClanSizeListElement", false, ("_bg", new Part("UnityEngine.CanvasGroup")), ("_myBg", Hidden))));

			// The squad screen: a slot for each member in its places (the leader's slot changes the
			// leader, a member's kick button kicks, a click on a slot shows its player or invites), the
			// list of players to invite under its accordion (a row's button invites, a click on the row
			// shows the player), its go to battle, change leadership and leave buttons.
			Component squad = ScreenPrefab("Squad").GetComponentInChildren<SquadUI>(true);
			Component slot = Clicks(Row("GameUI.SquadInfoElement", false, ("_changeLeaderButton", new Handler("ShowChangeLeadershipDialog")), ("_kickButton", new Handler("OnKickButtonClick"))), "OnPanelClick");
			Component squadRow = Clicks(Row("SquadListElement", false, ("_addPlayerIcon", new Handler("OnAddPlayerClick"))), "OnRowClicked");
			Clicks(Built(squad.gameObject, "SquadUI", Accordion(squadRow, ("_teamInfoElementPrefab", slot),
				("_emptyPlacesForTeamInfoElements", Enumerable.Range(0, 3).Select(i => BlankChild(squad.gameObject, "place" + i)).ToArray()),
				("_gotoBattleButton._gotoBattleButton", new Handler("StartMatchmaking")))), "OnChangeLeadershipButtonClick", "OnLeaveSquadButtonClick");
			// The duel screen: its list (a row's buttons invite the player as a mate or as the opponents'
			// leader, a click on the row shows the player), its go to battle, change map, change leader
			// and leave buttons; its team blocks (GameHost.Content.Lists.cs): a block's toggle selects
			// its team and its button invites a player by id.
			Component duelRow = Clicks(Row("DuelListElement", false, ("_addMate", new Handler("OnAddMateClick")), ("_addOpponent", new Handler("OnAddOpponentLeaderClick"))), "OnRowClicked");
			Component duel = Clicks(Built(ScreenPrefab("Duel").GetComponentInChildren<GameUI.DuelScreenPart>(true).gameObject, "GameUI.DuelScreenPart", Accordion(duelRow,
				("_gotoBattleButton._gotoBattleButton", new Handler("OnGoToBattleClick")), ("_changeMap", new Handler("OnChangeMapButtonClick")),
				("_changeMapTouchZone", new Handler("OnChangeMapButtonClick")), ("_changeLeader", new Handler("OnChangeTeamLeaderClick")))), "OnLeaveDuelButtonClick");
			foreach (DuelTeamBlock block in duel.GetComponentsInChildren<DuelTeamBlock>(true))
			{
				SetPath(block, "_toggle.onValueChanged", new Handler("OnToggleValueChanged"));
				SetPath(block, "_inviteByIdButton", new Handler("OnInviteByIdClick"));
			}

			// The squad leadership popup: a radio row for each member, in its toggle group.
			Built(((GameObject)Resources.Load("UI/Popups/ChangeSquadLeadershipPopup")), "GameUI.ChangeSquadLeadershipPopup",
				("_toggleGroup", new Part("UnityEngine.UI.ToggleGroup")), ("_slotPrefab", Row("ChangeSquadLeadershipListElement", false)));

			// The chats: the clan chat, and the squad's and the duel's, which their screens' chat
			// buttons open in the screens' chat window, each closed by its close button; a message's
			// sender and text are its buttons.
			Component message = Row("ChatMessageElement", false, ("", new Part("UnityEngine.UI.LayoutElement")), ("_senderNameLabel", new Handler("OnHeaderClick")),
				("_messageText", new Handler("OnMessageClick")));
			// A player's message's text and sender, a system message's and an admin's, each its colour.
			SetPath(message, "_messageTextColor", Color.white);
			SetPath(message, "_systemMessageTextColor", Color.yellow);
			SetPath(message, "_adminMessageTextColor", Color.red);
			_clanChat = Chat("ChatUI", message);
			ChatButton(squad, Chat("SquadChatUI", message));
			ChatButton(duel, Chat("DuelChatUI", message));

			// The dream squad quest's call button shows the dream squad.
			SetPath(((GameObject)Resources.Load("UI/ListElements/DreamSquadQuestListElement")).GetComponent<GameUI.DreamSquadQuestListElement>(), "_callButton", new Handler("OnShareButtonClick"));

			// The clan's edit widgets (the left panel's name and slogan, the settings' details, motto,
			// minimum rating and hiding) show for the roles above a member, whose changes the clan code
			// sends (as the slogan's popup does).
			foreach (string path in new[] { ClanPanels + "MyClanLeftPanel", "UI/Popups/ClanSettingsPopup" })
				foreach (ClanDetails.EditClanDetailsWidget widget in ((GameObject)Resources.Load(path)).GetComponentsInChildren<ClanDetails.EditClanDetailsWidget>(true))
					SetPath(widget, "_allowedRoles", new List<ClanRole> { ClanRole.Officer, ClanRole.Admin, ClanRole.Owner });

			// The slogan's field holds its placeholder, which the field hides while it shows an error.
			SetPath(Loaded<GameUI.EditClanSloganPopup>("UI/Popups/EditClanSloganPopup"), "_inputText.InputText.placeholder", new Part("UnityEngine.UI.Text"));

			// The clan creation's (and rename's) tag and name fields, each checked as its typing ends;
			// the name field checks a name.
			var creation = Loaded<GameUI.CreateClanPopup>("UI/Popups/CreateClanPopup");
			SetPath(creation, "_clanNameField._type", Enum.Parse(typeof(ClanPropertiesInputField).GetNestedType("ClanPropertyType", System.Reflection.BindingFlags.NonPublic), "Name"));
			foreach (string field in new[] { "_clanAbbrField", "_clanNameField" })
				SetPath(ValueAt(creation, field), "InputText.onEndEdit", new Handler("EndEdit"));

			// The other social controls of the prefabs built already.
			foreach (var link in SocialLinks)
				LinkControl(((GameObject)Resources.Load(link.Path)).GetComponentInChildren(link.Class, true), link.Control, link.Method);
		}

		// The editor's links of social controls on prefabs the other content builds: the prefab, the
		// class holding the handler, the field of the control (its button, or its event) and the
		// handler; no field: a button of its own.
		private static readonly (string Path, Type Class, string Control, string Method)[] SocialLinks =
		{
			// The garage's clan and squad buttons; with the duel on, the squad button's mode popup
			// creates a squad or a duel.
			("UI/Screens/Garage", typeof(GameUI.HangarViewUIScreenPart), "_clanButton._withoutBadge", "OnClanClick"),
			("UI/Screens/Garage", typeof(GameUI.HangarViewUIScreenPart), "_clanButton._withBadge", "OnClanClick"),
			("UI/Screens/Garage", typeof(GameUI.HangarViewUIScreenPart), "_squadButton", "OnSquadButtonClick"),
			("UI/Popups/SelectionModePopup", typeof(GameUI.SelectModePopup), null, "OnCreateSquadClick"),
			("UI/Popups/SelectionModePopup", typeof(GameUI.SelectModePopup), null, "OnCreateDuelClick"),
			// The clan screen's left panel buttons (a member's opens the clan's settings, the no-clan
			// one creates a clan, as the screen sets them), each linked as the popups' buttons are.
			(ClanPanels + "MyClanLeftPanel", typeof(GameUI.ButtonForPopup), "_button", "OnClickButton"),
			(ClanPanels + "ClanViewPanelElementInfo", typeof(GameUI.ButtonForPopup), "_button", "OnClickButton"),
			// The clan's settings: hiding it from the recommended clans, its slogan (checked as its typing
			// ends) and its minimal rating.
			("UI/Popups/ClanSettingsPopup", typeof(GameUI.ClanSettingsPopup), "_hideInRecommendedClansToggle.onValueChanged", "OnHideInRecommendedToggleChanged"),
			("UI/Popups/EditClanSloganPopup", typeof(GameUI.EditClanSloganPopup), "_inputText.InputText.onValueChanged", "OnValueChanged"),
			("UI/Popups/EditClanSloganPopup", typeof(GameUI.EditClanSloganPopup), "_inputText.InputText.onEndEdit", "OnEndEdit"),
			("UI/Popups/SetMinRatingPopup", typeof(SetMinRatingPopup), "_ratingInput.onEndEdit", "OnEndEdit"),
			// The ids a clan's and a player's rows and the profile show copy them.
			("UI/ListElements/ClanListElementSingle", typeof(ClanListElementSingle), "ClanIdLabel", "CopyClanIDToClipboard"),
			("UI/ListElements/ClanMemberListElementSingle", typeof(ClanMemberListElementSingle), "BattleTag", "CopyPlayerIDToClipboard"),
			("UI/Screens/Profile", typeof(GameUI.ProfileScreenPart), "_copyClanIDButton", "CopyClanIDToClipboard"),
			// The back buttons of the screens buying for a clanmate.
			("UI/Screens/BankClanmate", typeof(GameUI.BankClanmateBaseScreenPart), null, "OnBackButtonClick"),
			("UI/Screens/BankFestival", typeof(GameUI.BankClanmateBaseScreenPart), null, "OnBackButtonClick"),
			// The duel's rows of its teams (a member's kick, a click showing the player), of its leader
			// change and its popups: the preferences' select, the leader change, the invite by id.
			("UI/ListElements/DuelTeamInfoElement", typeof(DuelTeamListElement), "_kickButton", "OnKickClick"),
			("UI/ListElements/DuelTeamInfoElement", typeof(DuelTeamListElement), null, "OnSlotClick"),
			("UI/ListElements/ChangeDuelTeamLeaderListElement", typeof(DuelChangeTeamLeaderElement), "_toggle.onValueChanged", "OnToggledChange"),
			("UI/Popups/DuelChangePreferencesPopup", typeof(GameUI.DuelChangePreferencesPopup), "_selectBtn", "OnSelectMapClick"),
			("UI/Popups/ChangeDuelTeamLeaderPopup", typeof(GameUI.DuelChangeTeamLeaderPopup), "_changeText", "OnChangeClick"),
			("UI/Popups/DuelIDInvitePopup", typeof(GameUI.DuelInviteByIdPopup), "_input.onValueChanged", "OnInputValueChanged"),
			("UI/Popups/DuelIDInvitePopup", typeof(GameUI.DuelInviteByIdPopup), "_inviteButton", "OnInviteClick"),
			// The dream squad: its share and back buttons, a member's slot picking a friend in the
			// friends popup (its find, refresh and select buttons); the Facebook quest's connect button.
			("UI/Screens/DreamSquad", typeof(GameUI.DreamSquadScreenPart), "_shareButton", "OnFbButtonClick"),
			("UI/Screens/DreamSquad", typeof(GameUI.DreamSquadScreenPart), null, "OnBackButtonClick"),
			("UI/ListElements/DreamSquadListElement", typeof(DreamSqualListItem), null, "OnItemClick"),
			("UI/Popups/FBFriendsListPopup", typeof(GameUI.InvitableFriendsListPopup), "_selectBtn", "OnSelectClick"),
			("UI/Popups/FBFriendsListPopup", typeof(GameUI.InvitableFriendsListPopup), null, "OnFindClick"),
			("UI/Popups/FBFriendsListPopup", typeof(GameUI.InvitableFriendsListPopup), null, "OnRefreshClick"),
			("UI/ListElements/FacebookQuestListElement", typeof(GameUI.FacebookQuestListElement), "_networkButton", "ConnectToFacebook"),
			// The post-combat screen's background under an open chat closes the chat.
			("UI/Screens/PostCombat", typeof(MVCS.View.PostCombat.PostCombatView), null, "OnChatBackgroundClick"),
		};

		// A chat panel of the class: its messages' list, its send button and its close button. It holds
		// no Animation (whose clips' events would end its showing and hiding), so it shows and hides at once.
		private static GameObject Chat(string className, Component message)
		{
			GameObject chat = Clicks(Row(className, false, ("_messageList", Listing(message)), ("_sendButton", new Handler("SendMessage"))), "Hide").gameObject;
			UnityEngine.Object.DestroyImmediate(chat.GetComponent<Animation>());
			return chat;
		}

		// A lobby screen's chat button: its click opens the lobby's chat in the screens' chat window.
		private static void ChatButton(Component screen, GameObject chat)
		{
			Component button = Clicks((Component)ValueAt(screen, "_chatButton"), "OpenChat");
			SetPath(button, "_chatPrefab", chat);
			SetPath(button, "_chatWindow", null);
		}

		/// <summary>
		/// The chats of the UI root: the screens' chat window, where the lobbies' chat buttons open
		/// their chats (and which a buffs block closes), and the clan chat part, whose button (with and without a badge) opens the clan chat.
		/// </summary>
		private static void ChatPart(GameObject parts)
		{
			SetPath(parts.transform.parent.GetComponentInChildren<GameUI.ScreensManager>(true), "_chatUiManager", new Part("ChatUIManager"));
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
		// one for each way of filling it, in the order of their values; then the screen's other values.
		private static (string, object)[] Accordion(Component row, params (string Field, object Value)[] values)
		{
			return new[] { GameUI.PlayerList.FillingStrategy.Friends, GameUI.PlayerList.FillingStrategy.ClanMembers, GameUI.PlayerList.FillingStrategy.History }
				.Select(strategy => ("_accordeon._accordeonButtons", (object)new Part("GameUI.AccordionButton", ("fillingStrategy", strategy), ("toggleComponent.onValueChanged", new Handler("OnToggleValueChanged")))))
				.Append(("_friendList", (object)Listing(row))).Concat(values).ToArray();
		}

		// A clan panel's search: its search button, its clear button (shown once a text is typed),
		// typing in its field, and its nothing-found panel's change button; then the panel's other values.
		private static (string, object)[] Search(string notFoundPanel, params (string Field, object Value)[] values)
		{
			return new (string, object)[] { ("_searchButton", new Handler("OnPanelButtonClick")), ("_clearSearchButton", new Handler("OnCancelButtonClick")), ("_clearSearchButton", Hidden),
				("_searchInput.onValueChanged", new Handler("OnInputChange")), (notFoundPanel + "#changeButton", new Handler("OnChangeButtonClick")) }.Concat(values).ToArray();
		}

		private static string[] ClanPanelPaths(params string[] panels)
		{
			return panels.Select(panel => ClanPanels + panel).ToArray();
		}
	}
}
