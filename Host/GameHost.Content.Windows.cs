// The menu's windows and rows that the screens built in GameHost.Content.Screens.cs and .Popups.cs
// show, made by the one builder (GameHost.Content.Builder.cs) and added to those screens once they
// are built: the post-combat rows of the players and its rewards panel (its animation and reward
// buttons), the offers (the garage's offers button and its presenters, the offer views each offer's
// template picks, the views of its items and the views' look-up tables, the balloon the UI root
// holds), the garage's inbox button with its marker, the inbox's arrows, toggles and tiles, the
// laboratory's research rows, the presets popup's buttons and the infinite lists' scrollbars. The
// table gives only what the code cannot tell: the classes, the editor's links and the values the
// jobs need.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Screens = GameUI.ScreensManager.Screens;

namespace Host
{
	public sealed partial class GameHost
	{
		private static void RegisterWindows()
		{
			RegisterPostCombatRows();
			RegisterOffers();
			RegisterInbox();
			RegisterResearch();
			RegisterPresets();
			// Every infinite list's scrollbar (the clan, squad, duel and chat lists'), its handle on its
			// sliding area, passes its value on to its list as it is dragged.
			foreach (ScrollbarInfinite bar in _prefabs.GetComponentsInChildren<ScrollbarInfinite>(true))
			{
				Set(bar, "m_HandleRect", BlankChild(BlankChild(bar.gameObject, "Sliding Area"), "Handle").GetComponent<RectTransform>());
				Listen(bar, bar.onValueChanged, new Handler("OnValueChanged"));
			}
		}

		private static void RegisterPostCombatRows()
		{
			// The post-combat team tabs add a row for each player; a free-for-all lists them in one.
			var postCombat = OnScreen<MVCS.View.PostCombat.PostCombatView>(Screens.PostCombat);
			GameObject teamRow = Row("UI/PostCombat/PostCombatTeamMemberElement", "MVCS.View.PostCombat.PostCombatTeamMemberElement");
			// A player's clan info icon shows the player's clan details.
			SetPath(teamRow.GetComponent<MVCS.View.PostCombat.PostCombatTeamMemberElement>(), "_clanInfoIcon", new Handler("ShowClanMemberInfoDialog"));
			// A player's squad mark in its team's colour: the player's team's or the enemies'.
			SetPath(teamRow.GetComponent<MVCS.View.PostCombat.PostCombatTeamMemberElement>(), "_squadAllyColor", FriendColor);
			SetPath(teamRow.GetComponent<MVCS.View.PostCombat.PostCombatTeamMemberElement>(), "_squadEnemyColor", EnemyColor);
			SetPath(postCombat, "FriendlyTeamInfoPanel.defaultInfoElementPrefab", teamRow);
			SetPath(postCombat, "EnemyTeamInfoPanel.defaultInfoElementPrefab", teamRow);
			SetPath(postCombat, "PlayersListInfoPanel.defaultInfoElementPrefab", Row("UI/PostCombat/PostCombatPlayerListElement", "MVCS.View.PostCombat.PostCombatPlayerListElement"));
			// A free-for-all row: its name in the player's or the enemies' colour, its crown in the
			// places' colours and its place's number.
			var playerRow = postCombat.PlayersListInfoPanel.defaultInfoElementPrefab.GetComponent<MVCS.View.PostCombat.PostCombatPlayerListElement>();
			SetPath(playerRow, "_myColor", PlayerColor);
			SetPath(playerRow, "_enemyColor", EnemyColor);
			Crown(playerRow, "_crown._winnerCrown");
			Places(playerRow, "_crown");
			// The rewards panel's animation, played as it shows: its stats panel appears, then its rewards.
			var panel = postCombat.GetComponentInChildren<MVCS.View.Chest.Widgets.BattleRewardWidget>(true);
			Set(panel.GetComponent<Animator>() ?? panel.gameObject.AddComponent<Animator>(), "m_DefaultClips",
				new System.Collections.Generic.List<AnimationClip> { Clip("Appear", "OnStatesPanelAppeared", "OnRewardsPanelAppeared") });
			// The match's rewards are buttons; the silver and gold ones, which premium boosts, offer it.
			foreach (var reward in postCombat.GetComponentsInChildren<MVCS.View.Chest.Widgets.BattleRewardCurrencyWidget>(true))
			{
				Set(reward, "_canBeBoosted", reward.name != "#keysReward");
				Listen(reward, reward.gameObject, new Handler("OnClick"));
			}
		}

		private static void RegisterInbox()
		{
			// The garage's inbox button, with its marker (its hint shows when a fetch ends).
			EntryButton(OnScreen<GameUI.HangarViewUIScreenPart>(Screens.Garage), "InboxButton", "Game.Inbox.UI.InboxEntryPoint", ("", new Part("Game.Inbox.UI.InboxMarker", ("_hint", Hidden))));
			// The inbox's last slide: its tile (the support's), shown in every language, a click on
			// it passing its id to the slide.
			Component slide = Resources.Load<GameObject>("UI/Inbox/SlideWithTiles").GetComponent<Game.Inbox.UI.SlideWithTiles>();
			var tiles = (Game.Inbox.UI.TileSwitch)ValueAt(slide, "_switch");
			foreach (string tile in new[] { "support" })
			{
				SetPath(tiles, "_toggles", new Part("Game.Inbox.UI.TileToggle", ("_id", tile)));
				Component toggle = tiles.GetComponentsInChildren<Game.Inbox.UI.TileToggle>(true).Last();
				Listen(slide, ValueAt(toggle, "_onTileClick"), new Handler("OnClick"));
				Listen(toggle, toggle.gameObject, new Handler("OnTileClick"));
				var rules = (IList)ValueAt(tiles, "_tilesShowRules._rules");
				rules.Add(Serialized(rules.GetType().GetGenericArguments()[0], ("tileId", (object)tile), ("rule", global::Game.Inbox.UI.TileShowRule.HIDE_NEVER), ("exceptions", new System.Collections.Generic.List<string>())));
			}
			// A news of the "ToBattle" template: its button goes to the matchmaking, the slide opens
			// its news's link.
			Clicks(Popup("UI/Slides/ToBattleSlide", null, ("gameObject", new Handler("OnClick"))), "GoToMatching");
			// The inbox's arrows go to the slide before and after; a toggle of its switch, to its slide.
			var inbox = OnScreen<Game.Inbox.UI.InboxView>(Screens.Inbox);
			SetPath(inbox, "_lftButton", new Handler("OnLftButtonClick"));
			SetPath(inbox, "_rhtButton", new Handler("OnRhtButtonClick"));
			SetPath(Resources.Load<GameObject>("UI/Inbox/NewsToggle").GetComponent<Game.Inbox.UI.NewsToggle>(), "gameObject", new Handler("OnClick"));
		}

		private static void RegisterPresets()
		{
			// The presets popup's buttons, one a preset the store holds: a click picks it, and the
			// buy view of the one for sale offers to buy it.
			var panel = (Component)ValueAt(Resources.Load<GameObject>("UI/Popups/PresetsChoosePopup").GetComponent<GameUI.PresetsChoosePopup>(), "_panel");
			SetPath(panel, "_buttons", Enumerable.Range(0, 3).Select(i => new Part("GameUI.Presets.PresetsChooseButton")).ToArray());
			foreach (Component button in (Array)ValueAt(panel, "_buttons"))
			{
				Listen(button, button.gameObject, new Handler("OnSelected"));
				var buy = (Component)ValueAt(button, "_buyState");
				Listen(buy, buy.gameObject, new Handler("OnBuyClicked"));
			}
			// The profile's presets row: a button for each preset with mechs, a click showing its mechs.
			SetPath(OnScreen<GameUI.ProfileScreenPart>(Screens.Profile), "_presetsPanel._buttons",
				Enumerable.Repeat(new Part("GameUI.Presets.BasePresetsChooseButton", ("gameObject", new Handler("OnSelected"))), 3).ToArray());
		}

		// The offers: the garage's button to the offers screen (its badge counting the unread
		// offers) and the garage's parts that show the offers' popups and place their balloon; the
		// view of an offer of each template the offers screen (and the purchase's confirmation) looks
		// up, holding a view of each of its items in its place: one full size (template 1), two
		// halves (2-2); each item's view by its kind (a currency, a mech, an equipment, premium or
		// shards), a currency's by its type.
		private static void RegisterOffers()
		{
			var garage = OnScreen<GameUI.UIScreen>(Screens.Garage);
			EntryButton(OnScreen<GameUI.HangarViewUIScreenPart>(Screens.Garage), "OffersButton", "Game.Offers.UI.OffersEntryPoint");
			SetPath(garage, "_childParts", new Part("Game.Offers.UI.OffersPopupPresenter"));
			SetPath(garage, "_childParts", new Part("Game.Offers.UI.OfferTooltipPresenter"));

			// An item's view is a button (a mech's or an equipment's shows its info); the offers'
			// scrolling marks those it shows.
			var full = new Part("Game.Offers.UI.FullSizeOfferItemCommonView", ("gameObject", new Handler("OnClick")));
			var half = new Part("Game.Offers.UI.HalfSizeOfferItemCommonView", ("gameObject", new Handler("OnClick")));
			SetPath(OnScreen<Game.Offers.UI.OffersView>(Screens.Offers), "_scrollRect.onValueChanged", new Handler("OnScroll"));
			LookUps("UI/Offers/OfferViewOriginalLookUpTable", Template("1", "UI/Offers/OfferViewFullSize", full), Template("2-2", "UI/Offers/OfferViewHalves", half, half));
			LookUps("UI/Offers/OfferItemGroupViewOriginalLookUpTable", new (string, object)[] { ("Template", "2-2"),
				("Original", Build("UI/Offers/OfferItemGroupViewHalves", "Game.Offers.UI.OfferItemGroupView", ("_itemViews", half), ("_itemViews", half)).gameObject) });
			var items = ((global::Game.Offers.OfferItemType[])Enum.GetValues(typeof(global::Game.Offers.OfferItemType)))
				.Select(type => new (string, object)[] { ("OfferItemType", type), ("OfferItemViewOriginal", Popup("UI/Offers/" + type + "OfferItemView", null).gameObject) }).ToArray();
			// The shards' item view has its info button.
			Clicks(Resources.Load<GameObject>("UI/Offers/ShardsOfferItemView").GetComponent<Game.Offers.UI.ShardsOfferItemView>(), "OnInfoCLick");
			LookUps("UI/Offers/FullSizeOfferItemCommonViewConfig", items);
			LookUps("UI/Offers/HalfSizeOfferItemCommonViewConfig", items);
			LookUps("UI/Offers/CurrencyOfferItemViewConfig", new[] { "GOLD", "SILVER" }.Select(type => new (string, object)[] { ("CurrencyType", type) }).ToArray());
			// A price in gold or silver shows its currency's picture.
			LookUps("UI/Offers/PriceViewConfig", new[] { "GOLD", "SILVER" }.Select(type => new (string, object)[] { ("CurrencyType", type) }).ToArray());
			// Each offers popup shows its title and description as texts, its banners as pictures by their ids.
			foreach (string path in new[] { global::Game.Offers.UI.OffersPopupPresenter.OldOffersPopupPath, global::Game.Offers.UI.OffersPopupPresenter.NewOffersPopupPath })
			{
				Component popup = Loaded<global::Game.Offers.UI.OffersPopup>(path);
				foreach (string field in new[] { "_titleViewDelegates", "_descriptionViewDelegates" })
					SetPath(popup, field, new[] { new Part("GameUI.Tools.StringViewDelegates.TextStringViewDelegate") });
				foreach (string field in new[] { "_headerBannerViewDelegates", "_mainBannerViewDelegates" })
					SetPath(popup, field, new[] { new Part("GameUI.Tools.StringViewDelegates.IdToIconStringViewDelegate") });
			}
		}

		// The balloon over the screens (it outlives their changes, hiding on those its list does not
		// keep), floating to the mount point the garage's tooltip presenter sets and back: its
		// button linked to its click, its tween's curve from start to target.
		private static void Balloon(GameObject uiRoot)
		{
			Built(BlankChild(uiRoot, "BaloonTooltip"), "Game.Offers.UI.BaloonTooltip", ("_button", new Handler("OnTransitionButtonClick")),
				("_tweeningBehaviour._curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1))));
		}

		// An offer's view for a template, in its placeholder (which measures its own rect), with its
		// items' views and its buy button.
		private static (string, object)[] Template(string template, string path, params Part[] views)
		{
			var values = new (string, object)[] { ("_template", template), ("_buyButton", new Handler("OnBuyButtonClick")) };
			Component placeholder = Build(path, "Game.Offers.UI.OfferViewPlaceholder", ("_offerView", new Part("Game.Offers.UI.OfferView", values.Concat(views.Select(view => ("_views", (object)view))).ToArray())));
			SetPath(placeholder, "_rectTransform", placeholder.transform);
			return new (string, object)[] { ("Template", template), ("Original", placeholder.gameObject) };
		}

		// The look-up table (_lookUpTable) of the config at the path: an entry of each of the values given.
		private static void LookUps(string path, params (string Field, object Value)[][] entries)
		{
			Component config = Resources.Load<GameObject>(path).GetComponents<MonoBehaviour>().First(c => c.GetType().Assembly == Game);
			Type type = MemberOf(config.GetType(), "_lookUpTable").Type;
			Type entry = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList table = type.IsArray ? (IList)Array.CreateInstance(entry, entries.Length) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < entries.Length; i++)
			{
				// An entry as the prefab holds it (its other fields filled from their types).
				object made = Made(entry, _prefabs, "", 0, new System.Collections.Generic.List<Type>());
				foreach (var value in entries[i])
					Set(made, value.Field, value.Value);
				if (type.IsArray)
					table[i] = made;
				else
					table.Add(made);
			}
			Set(config, "_lookUpTable", table);
		}

		// The laboratory's research part: its six slots and the premium one, each a row holding a
		// child for each of its states in the order of their numbers (the row shows the child of its
		// state, fading from one to the next), each a button; the progress bar's four prizes with
		// their three states; the click lock the rows report their clicks to; the effects' flying
		// text, a prefab they copy.
		private static void RegisterResearch()
		{
			string[] states = { "ResearchReadyElement", "ResearchInprogressElement", "ResearchWaitingElement", "ResearchLockedElement", "ResearchAvailableElement", "ResearchOpenElement" };
			Func<int, Part[]> slots = count => Enumerable.Range(0, count).Select(i => new Part("GameUI.CommonResearchElement", ("researchId", i), ("maxStates", states.Length), ("_childElement", null))).ToArray();
			SetPath(OnScreen<GameUI.UIScreen>(Screens.Laboratory), "_childParts", new Part("GameUI.LaboratoryResearchUIScreenPart",
				("commonElements", slots(6)), ("premiumElements", slots(1)), ("barElements", Enumerable.Range(0, 4).Select(i => new Part("GameUI.ProgressBarPrizeElement", ("position", i))).ToArray())));
			var research = OnScreen<GameUI.LaboratoryResearchUIScreenPart>(Screens.Laboratory);
			foreach (GameUI.CommonResearchElement slot in research.commonElements.Concat(research.premiumElements))
				for (int i = 0; i < states.Length; i++)
				{
					Component state = Built(BlankChild(slot.gameObject, states[i]), "GameUI." + states[i], ("parent", slot), ("isPremium", research.premiumElements.Contains(slot)), ("", new Part("UnityEngine.CanvasGroup")));
					state.transform.SetSiblingIndex(i);
					Listen(state, state.gameObject, new Handler("OnClick"));
				}
			foreach (GameUI.ProgressBarPrizeElement prize in research.barElements)
				prize.states = Enumerable.Range(0, 3).Select(i => BlankChild(prize.gameObject, "state" + i)).ToArray();
			Built(BlankChild(research.gameObject, "ClickDisabler"), "ClickDisabler");
			GameObject flyout = Child(_prefabs, "FlyoutText");
			flyout.AddComponent<RectTransform>();
			SetPath(research, "effects.flyoutText", Built(flyout, "FlyoutText").gameObject);
		}

		// A row of a post-combat tab or of its snapshot, its squad marker in a panel of its own (the
		// row hides the panel for a player in no squad).
		private static GameObject Row(string path, string className)
		{
			Component row = Build(path, className);
			SetPath(row, "_squadMemberIcon", Built(BlankChild(BlankChild(row.gameObject, "squad"), "icon"), "UnityEngine.UI.Image"));
			return row.gameObject;
		}

		// A button holding the class under the part, its click linked to the class's OnClick.
		private static Component EntryButton(Component under, string name, string className, params (string Field, object Value)[] values)
		{
			Component entry = Built(BlankChild(under.gameObject, name), className, values);
			Listen(entry, entry.gameObject, new Handler("OnClick"));
			return entry;
		}

		// The component of the type in the built screen.
		private static T OnScreen<T>(Screens screen) where T : Component
		{
			return Resources.Load<GameObject>("UI/Screens/" + screen).GetComponentInChildren<T>(true);
		}
	}
}
