/*
 * Inspector-wired view for the post-combat screen. Serialized fields group the header, tab,
 * bottom-bar, color and loading references. The battle-chest and result-background widgets are
 * resolved by path string on each access. The click methods only dispatch matching signals, which
 * the mediator maps to its handlers. The tabs widget is created together with the view.
 */
namespace MVCS.View.PostCombat
{
	using Game.Core;
	using Game.Localization;
	using MVCS.View.Chest.Widgets;
	using GameUI;
	using strange.extensions.signal.impl;
	using UnityEngine;
	using UnityEngine.UI;

	public class PostCombatView : ScreenPartView
	{
		/// <summary>
		/// Localization key for the back-to-hangar label, also used by the mediator's error popup
		/// and the duel bottom bar.
		/// </summary>
		public const string KeyToHangar = "toHangar";

		[Header("Header")]
		public PostCombatHeaderWidget HeaderWidget;

		[Header("Tabs")]
		public BaseTabController ModeTabController;

		[Header("Tabs: Player")]
		public PostCombatPlayerTabWidget PersonalStatsPanel;

		[Header("Tabs: Rewards")]
		public GameObject RewardsInfoGroup;

		[Header("Tabs: Team")]
		public GameObject TeamInfoGroup;
		public BaseInfoPanel FriendlyTeamInfoPanel;
		public BaseInfoPanel EnemyTeamInfoPanel;
		public PostCombatTeamPanelHeader FriendlyTeamHeader;
		public PostCombatTeamPanelHeader EnemyTeamHeader;
		public PostCombatTeamPanelHeader FFATeamPanelHeader;

		[Header("Tabs: PlayersList")]
		public GameObject PlayersListGroup;
		public BaseInfoPanel PlayersListInfoPanel;

		[Header("Bottom: Hints")]
		public GameObject HintPanel;
		public Text HintText;
		
		[Header("Bottom: Share")]
		public Button ShareButton;

		[Header("Bottom: Back Button")]
		public SimpleButtonWithLoading BackButton;
		public Text BackButtonText;
		public QuestListButton ChatButton;

		[Header("Bottom: Chat")]
		public float MinOffsetBetweenChatAndButton = 15;

		[Header("Bottom: Premium")]
		public Button SkipAnimationButton;

		[Header("Bottom: Go to Battle")]
		public SimpleButtonWithLoading GoToBattleButton;

		[Header("Colors")]
		public Color PlayerLineTextColor;
		public Color FriendlyTeamTextColor;
		public Color EnemyTeamTextColor;
		public LeagueIconCollection LeagueColors;
		
		[Header("Loading")]
		public GameObject LoadingSymbolObject;

		/// <summary>
		/// Duel scenarios assign and initialize this in Start; their team-tab updates then call
		/// FillValues on it.
		/// </summary>
		public PostCombatTeamTabWidgetBase TeamTabWidget;
		public PostCombatBottomWidget BottomWidget;
		public PostCombatTabsWidget TabsWidget = new PostCombatTabsWidget();

		public PostCombatBattleChestsTabWidget BattleChestsWidget { get { return _.GetComponent<PostCombatBattleChestsTabWidget>("#battleChestsTab"); } }
		public BattleResultBackgroundWidget BattleResultBackgroundWidget { get { return _.GetComponent<BattleResultBackgroundWidget>("#battleResultBackgroundWidget"); } }

		/// <summary>
		/// Hidden from the inspector and raised only by the click methods below; the mediator
		/// subscribes to them.
		/// </summary>
		[HideInInspector] public readonly Signal OnSkipAnimation = new Signal();
		[HideInInspector] public readonly Signal OnBack = new Signal();
		[HideInInspector] public readonly Signal OnGetPremium = new Signal();
		[HideInInspector] public readonly Signal OnVideoAd = new Signal();
		[HideInInspector] public readonly Signal OnShare = new Signal();
		[HideInInspector] public readonly Signal OnChatBgClicked = new Signal();

		/// <summary>
		/// Passed by the mediator into the share snapshot.
		/// </summary>
		public bool IsSquadMatch { get; set; }

		public void OnBackButtonClicked()
		{
			OnBack.Dispatch();
		}

		public void OnSkipAnimationButtonClicked()
		{
			OnSkipAnimation.Dispatch();
		}

		public void OnGetPremiumButtonClicked()
		{
			OnGetPremium.Dispatch();
		}

		public void OnVideoAdButtonClick()
		{
			OnVideoAd.Dispatch();
		}

		public void OnShareButtonClick()
		{
			OnShare.Dispatch();
		}

		public void OnChatBackgroundClick()
		{
			OnChatBgClicked.Dispatch();
		}
	}
}
