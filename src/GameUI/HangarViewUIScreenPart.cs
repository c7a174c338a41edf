/*
 * Runs the garage hangar screen: it shows the mechs of the current garage preset in a 3D list,
 * floats per-slot buttons and name labels over that list, and shows or hides the side buttons
 * (quests, laboratory, clan, league, squad, buff shop, news, offers, gacha, promo). Activate hooks
 * player events, clan settings and most mail messages, then refreshes every button from current
 * state; Deactivate removes those hooks and releases any pending squad request. Mail handlers and
 * player events re-run the same Refresh and Show…IfNeeded methods, so each button's state comes
 * from one method whichever path triggers it. Every Update3DMechsList call destroys and rebuilds
 * all slot buttons and labels, and scrolling the 3D list repositions them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Festivals;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using Game.Mail;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Defines;


namespace GameUI
{
	/// <summary>
	/// Implements one IMailSubscriber per message it reacts to; all except
	/// GarageSlotUnlockedMailMessge are subscribed in Activate, which is handled through
	/// SubscribeToComponets instead.
	/// </summary>
	public class HangarViewUIScreenPart : MechsListViewUIScreenPart,

		IMailSubscriber<ProposalMailMessage>,
		IMailSubscriber<ItemUpdatedMessage>,
		IMailSubscriber<DronMailMessage>,
		IMailSubscriber<RewardMailMessage>,
		IMailSubscriber<BadgeUpdatedMessage>,
		IMailSubscriber<FestivalUpdatedMailMessage>,
		IMailSubscriber<LeagueSeasonRewardMessage>,
		IMailSubscriber<Game.Offers.OfferManagerStateChanged>,
		IMailSubscriber<Game.Offers.OfferCollectionUpdated>,
		IMailSubscriber<HappeningsUpdatedMessage>,
		IMailSubscriber<PresetChangedMailMessage>,
		IMailSubscriber<GarageSlotUnlockedMailMessge>
	{
		/// <summary>
		/// Prefabs instantiated per slot by AddSlotFolloingControl; the instances are parented to
		/// _addSlotButtonPivot, or to this transform when that reference is null.
		/// </summary>
		[Header("Bottom elements")]
		[SerializeField] GameObject _equipButtonPrefab;
		[SerializeField] GameObject _openSlotButtonPrefab;
		[SerializeField] GameObject _fillSlotButtonPrefab;
		[SerializeField] GameObject _slotNamePrefab;
		[SerializeField] Button _changeMechButton;
		[SerializeField] Button _equipMechButton;
		[SerializeField] Transform _addSlotButtonPivot;

		[Header("Top elements")]
		[SerializeField] Text _playerName;

		[Header("Left side elements")]
		[SerializeField] QuestListButton _questListButton;
		[SerializeField] QuestListButton _laboratoryButton;
		[SerializeField] PromoPanel _promoPanel;
		[SerializeField] GameObject _squadButton;
		[SerializeField] Transform _gachaEntryPointsContainer;
		[SerializeField] GameObject _offersButton;

		[Header("Right side elements")]
		[SerializeField] QuestListButton _clanButton;
		[SerializeField] QuestListButton _leagueButton;
		/// <summary>
		/// Given as movementRestrictionRect to both slot buttons and slot name labels.
		/// </summary>
		[SerializeField] RectTransform _namesRestrictionArea;
		[SerializeField] GameObject _newsButton;
		[SerializeField] GameObject _buffButton;
		[SerializeField] Text _activeBuffs;


		/// <summary>
		/// Instantiated slot controls are kept so they can be destroyed on rebuild and repositioned
		/// when the 3D list scrolls.
		/// </summary>
		List<MechSlotFollowingControl> _slotButtons = new List<MechSlotFollowingControl>();
		List<MechSlotFollowingControl> _slotTexts = new List<MechSlotFollowingControl>();
		/// <summary>
		/// Set on show and cleared by OnMechSelected, so only the first selection after showing
		/// passes true to MakeSelectedMechVisible.
		/// </summary>
		bool _instantMechSelection;

		/// <summary>
		/// Held while a squad join-or-create request runs; released by that request's callback or
		/// by Deactivate, whichever comes first.
		/// </summary>
		Holder _squadHolder;

		/// <summary>
		/// Filled once in Awake, including inactive children, so hidden entry points are still
		/// updated by RefreshGachaButtons.
		/// </summary>
		List<FestivalEntryPoint> _gachaEntryPoints;

		// cached locales
		const string BuyRobot = "BuyRobot";
		const string ChooseRobot = "ChooseRobot";
		const string QuestsOnMaintenance = "QuestsOnMaintenance";

		// for analytics
		const string PremiumPopupSource = "Garage";

		/// <summary>
		/// Passed to ChangeIconById to pick the open-slot price icon: "hc" when the price includes
		/// hard currency, otherwise "sc".
		/// </summary>
		const string HardCurrencyIconTag = "hc";
		const string SoftCurrencyIconTag = "sc";

		#region LIFECYCLE

		/// <summary>
		/// The player name is written only here, so a later name change is not shown until the
		/// object is recreated.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			FetchTutorial();

			_playerName.text = Player.name;

			var points = _gachaEntryPointsContainer.GetComponentsInChildren<FestivalEntryPoint>(true);
			_gachaEntryPoints = new List<FestivalEntryPoint>(points);
		}

		/// <summary>
		/// The flag is set before either branch so the OnMechSelected reached from
		/// SelectFirstNonEmpty moves the camera instantly; with a mech already selected it is
		/// reselected by its garage slot index through the base implementation, skipping this
		/// class's SelectMech override.
		/// </summary>
		protected override void OnShowActions()
		{
			base.OnShowActions();
			_instantMechSelection = true;
			if (_selectedMech == null)
			{
				SelectFirstNonEmpty();
				return;
			}
			base.SelectMech(_selectedMech.GarageSlotIndex);
		}

		/// <summary>
		/// BadgesUpdateService.Update is called before its lab, quest and clan badge values are
		/// read, and OnClanSettingsChanged is invoked directly with the current settings so the
		/// clan button is correct without waiting for a change event.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			Player.playerLoadedEvent += OnPlayerLoaded;
			Player.playerLevelUpEvent += OnPlayerLevelUpEvent;
			Player.playerParamsChangedEvent += OnPlayerParamsCnanged;
			MenuContext.ClanController.OnClanSettingsChanged += OnClanSettingsChanged;

			MailMessenger.Subscribe<ProposalMailMessage>(this);
			MailMessenger.Subscribe<ItemUpdatedMessage>(this);
			MailMessenger.Subscribe<DronMailMessage>(this);
			MailMessenger.Subscribe<RewardMailMessage>(this);
			MailMessenger.Subscribe<BadgeUpdatedMessage>(this);
			MailMessenger.Subscribe<FestivalUpdatedMailMessage>(this);
			MailMessenger.Subscribe<LeagueSeasonRewardMessage>(this);
			MailMessenger.Subscribe<Game.Offers.OfferManagerStateChanged>(this);
			MailMessenger.Subscribe<Game.Offers.OfferCollectionUpdated>(this);
			MailMessenger.Subscribe<HappeningsUpdatedMessage>(this);
			MailMessenger.Subscribe<PresetChangedMailMessage>(this);

			MenuContext.BadgesUpdateService.Update();
			RefreshLaboratoryButton(MenuContext.BadgesUpdateService.labBadge);
			RefreshQuestButton(MenuContext.BadgesUpdateService.questBadge);
			RefreshClanButton(MenuContext.BadgesUpdateService.clanBadge);
			RefreshStarterPackButton(MenuContext.PromoController.CurrentPromo);
			RefreshDronButton();
			RefreshNewsButton();
			RefreshGachaButtons();
			RefreshOffersButton();

			OnClanSettingsChanged(ClanController.ClanSettings);
			ShowSquadButtonIfNeeded();
			ShowLeagueButtonIfNeeded();
			ShowBuffShopButtonIfNeeded();
		}

		/// <summary>
		/// Clan controller and buff shop service are null-checked because the screen may deactivate
		/// after they are gone; the buff shop handler is removed here although it was added in
		/// ShowBuffShopButtonIfNeeded. base.Deactivate runs last, after this class has removed its
		/// own hooks.
		/// </summary>
		public override void Deactivate()
		{
			Player.playerLoadedEvent -= OnPlayerLoaded;
			Player.playerLevelUpEvent -= OnPlayerLevelUpEvent;
			Player.playerParamsChangedEvent -= OnPlayerParamsCnanged;

			if (MenuContext.ClanController != null)
				MenuContext.ClanController.OnClanSettingsChanged -= OnClanSettingsChanged;
			if (MenuContext.BuffShopService != null)
				MenuContext.BuffShopService.OnStatusUpdated -= BuffShopStatusUpdated;

			MailMessenger.Unsubscribe<ProposalMailMessage>(this);
			MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);
			MailMessenger.Unsubscribe<DronMailMessage>(this);
			MailMessenger.Unsubscribe<RewardMailMessage>(this);
			MailMessenger.Unsubscribe<BadgeUpdatedMessage>(this);
			MailMessenger.Unsubscribe<FestivalUpdatedMailMessage>(this);
			MailMessenger.Unsubscribe<LeagueSeasonRewardMessage>(this);
			MailMessenger.Unsubscribe<Game.Offers.OfferManagerStateChanged>(this);
			MailMessenger.Unsubscribe<Game.Offers.OfferCollectionUpdated>(this);
			MailMessenger.Unsubscribe<HappeningsUpdatedMessage>(this);
			MailMessenger.Unsubscribe<PresetChangedMailMessage>(this);

			Holder.SafeRelease(ref _squadHolder);

			base.Deactivate();
		}
		#endregion

		#region IMailSubscriber
		public void MailReceived(ProposalMailMessage mailMessage)
		{
			RefreshStarterPackButton(mailMessage.Promo);
		}

		public void MailReceived(DronMailMessage mailMessage)
		{
			RefreshDronButton();
		}

		/// <summary>
		/// Only a reward whose ProposalName matches the current drone's type refreshes the drone
		/// button; with no current drone the message is ignored.
		/// </summary>
		public void MailReceived(RewardMailMessage mailMessage)
		{
			var dron = MenuContext.DronController.CurrentDron;
			if (dron != null && mailMessage.ProposalName == dron.Info.dronType)
			{
				RefreshDronButton();
			}
		}

		/// <summary>
		/// Badge IDs other than Lab, Quest and Clan fall through the switch and change nothing.
		/// </summary>
		public void MailReceived(BadgeUpdatedMessage mailMessage)
		{
			var value = mailMessage.value;
			switch (mailMessage.badgeID)
			{
				case BadgeID.Lab:
					RefreshLaboratoryButton(value);
					break;
				case BadgeID.Quest:
					RefreshQuestButton(value);
					break;
				case BadgeID.Clan:
					RefreshClanButton(value);
					break;
			}
		}

		public void MailReceived(HappeningsUpdatedMessage message)
		{
			RefreshGachaButtons();
		}

		public void MailReceived(FestivalUpdatedMailMessage mailMessage)
		{
			RefreshGachaButtons();
		}

		public void MailReceived(LeagueSeasonRewardMessage mailMessage)
		{
			UpdateLeagueBadge();
		}

		public void MailReceived(Game.Offers.OfferManagerStateChanged message)
		{
			RefreshOffersButton();
		}
		public void MailReceived(Game.Offers.OfferCollectionUpdated message)
		{
			RefreshOffersButton();
		}

		/// <summary>
		/// The list is reloaded from the new preset before reselecting, so selection is resolved
		/// against the new mechs.
		/// </summary>
		public void MailReceived(PresetChangedMailMessage message)
		{
			UpdateMechsList();
			SelectFirstNonEmpty();
		}

		/// <summary>
		/// Keeps the mech whose GarageSlotIndex equals the previous index, otherwise takes the
		/// first non-null valid mech, otherwise null. Example: previous 2 and mechs [A(slot 0),
		/// null, C(slot 2)] gives C and index 2. With no match and no valid mech the index becomes
		/// IndexOf(null), the position of the first empty slot, or -1 when there is none; an empty
		/// list gives null and index 0.
		/// </summary>
		void SelectFirstNonEmpty()
		{
			var previous = _selectedMechIndex;
			var newMech = _mechs.Find(x => x != null && x.GarageSlotIndex == previous);
			if (newMech == null)
				_selectedMech = _mechs.Count == 0 ? null : _mechs.FirstOrDefault(x => x != null && x.IsValid);
			else
				_selectedMech = newMech;
			_selectedMechIndex = _mechs.Count == 0 ? 0 : _mechs.IndexOf(_selectedMech);

			MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;

			Update3DMechsList();
			// -1 tells the 3D list that no slot is selected.
			if (_selectedMech == null)
				_mechsList3D.SetSlotSelected(-1);
			else
				_mechsList3D.SetSlotSelected(_selectedMech.GarageSlotIndex);

			OnMechSelected();
		}

		/// <summary>
		/// Non-mech items are ignored. The cached 3D instance for the mech is destroyed so it is
		/// rebuilt from the new data, and only the first entry with an equal Id is replaced; when
		/// none matches the list is unchanged but still pushed to the 3D list and refreshed.
		/// </summary>
		public void MailReceived(ItemUpdatedMessage message)
		{
			MechFullInfo newMech = message.Item as MechFullInfo;
			if (newMech == null)
				return;
			MechsInstancesCache.instance.DestroyCache(newMech);

			for (int i = 0; i < _mechs.Count; i++)
			{
				if (_mechs[i] == null)
					continue;
				if (_mechs[i].Id.Equals(newMech.Id))
				{
					_mechs[i] = newMech;
					break;
				}
			}
			_mechsList3D.mechs = _mechs;
			Update3DMechsList();
		}
		#endregion

		public void OnMenuClick()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Menu);
		}

		public void OnMechSwitchClick()
		{
			// The change-mech screen reads ChangingGarageSlot, so it must be set before the screen
			// is shown.
			MenuContext.CoreGameUI.ChangingGarageSlot = _selectedMechIndex;
			Show(ScreensManager.Screens.ChangeMech);
		}

		public void OnMechEquipClick()
		{
			Show(ScreensManager.Screens.MechEquip);
		}

		/// <summary>
		/// When DuelAvailable is false a loading splash covers the squad join-or-create request and
		/// its callback releases the holder and hides the splash; when it is true the mode
		/// selection popup opens instead.
		/// </summary>
		public void OnSquadButtonClick()
		{
			if (!Player.DuelAvailable)
			{
				MenuContext.CoreGameUI.ShowLoadingSplash();

				_squadHolder = MenuContext.DuelSquadUiService.SquadJoinOrCreate(() =>
				{
					Holder.SafeRelease(ref _squadHolder);
					MenuContext.CoreGameUI.HideLoadingSplash();
				});

			}
			else
			{
				SelectModePopup.Create();
			}
		}

		public void OnLeagueButtonClick()
		{
			Show(ScreensManager.Screens.League);
		}

		public void OnBuffShopButtonClick()
		{
			Show(ScreensManager.Screens.BuffShop);
		}

		public void OnClanClick()
		{
			Show(ScreensManager.Screens.Clan);
		}

		public void OnPremiumClick()
		{
			PremiumPopup.Create(PremiumPopupSource);
		}

		public void OnLabClick()
		{
			AnalyticsUtils.WorkshopLogin();
			Show(ScreensManager.Screens.Laboratory);
		}

		public void OnProfileClick()
		{
			var parameters = new Dictionary<string, string>();
			parameters.Add("player_id", Player.id);
			Show(ScreensManager.Screens.Profile, parameters);
		}

		public void OnQuestsClick()
		{
			if (MenuContext.QuestsManager.QuestButtonAccessible)
			{
				AnalyticsUtils.QuestsLogin();
				Show(ScreensManager.Screens.QuestsScreen);
			}
			else
				ErrorPopup.Create(Localization.GetText(QuestsOnMaintenance, false), onOk: null);
		}

		public void OnPromoClick()
		{
			if (_promoPanel.Promo == null) return;

			var promo = _promoPanel.Promo;
			// A countdown of exactly -1 is let through, as is any positive value; every other
			// value at or below zero makes the click do nothing.
			if (promo.GetCountdown() <= 0f && promo.GetCountdown() != -1f) return;

			// Promo types not listed here open nothing.
			switch (_promoPanel.Promo.Info.type)
			{
				case "MECH_CONTENT":
					MechStarterPopup.Create(_promoPanel.Promo);
					break;
				case "NO_CONTENT":
					DronStarterPopup.Create(_promoPanel.Promo);
					break;
				case "DRON_GOLDMINER":
					DronSalePopup.Create(_promoPanel.Promo);
					break;
				case "WR_BIRTHDAY_OFFER":
					Show(ScreensManager.Screens.BankPromo);
					break;
			}
		}

		public void OnDronClick()
		{
			// Only a current drone of type DRON_GOLDMINER opens the drone popup; other drones do
			// nothing on click.
			if (_promoPanel.DronMessage != null)
			{
				if (_promoPanel.DronMessage.Info.dronType == "DRON_GOLDMINER")
				{
					DronPopup.Create(_promoPanel.DronMessage);
				}
			}
		}

		public void OnGachaClick()
		{

			// The permanent gacha screen opens only when the permanent-preset happening lookup
			// combined through May evaluates to true.
			var happening = MenuContext.Happenings.GetHappeningByPreset<IHappening>(HappeningPreset.Type.Permanent)
							.May(x => x.IsActive());

			if (happening)
			{
				Show(ScreensManager.Screens.PermanentGacha);
			}
		}

		#region IUIScreen

		protected override void UpdateMechsList()
		{
			_mechs = MenuContext.GaragePresetsService.GetPresetMechs(true);
		}

		/// <summary>
		/// rightConstrainExtent is 1 when another garage slot can be bought and 0 otherwise. After
		/// the base update all slot buttons and labels are rebuilt, so their state always follows
		/// the latest mech list.
		/// </summary>
		protected override void Update3DMechsList()
		{
			base.Update3DMechsList();
			if (_mechsList3D != null)
				_mechsList3D.rightConstrainExtent = Player.isNextGarageSlotAvailable ? 1 : 0;

			RefreshSlotTextsAndButtons();
			RefreshSelectedMechButtons();
		}

		/// <summary>
		/// GarageSelectedMech is mirrored to CoreGameUI here as well as in SelectMech, so other
		/// screens see the selection whichever path set it.
		/// </summary>
		protected override void OnMechSelected()
		{
			MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;
			MakeSelectedMechVisible(_instantMechSelection);
			_instantMechSelection = false;

			RefreshEquipButtonColor();
			RefreshSelectedMechButtons();
		}

		protected override void OnClick(int slot)
		{
			SelectMech(slot);
			base.OnClick(slot);
		}

		/// <summary>
		/// A double click opens equipment only for the slot already selected; a double click on
		/// another slot does nothing.
		/// </summary>
		protected override void OnDoubleClick(int slot)
		{
			if (_selectedMechIndex == slot)
			{
				OnMechEquipClick();
			}
		}

		protected override void SelectMech(int index)
		{
			base.SelectMech(index);
			MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;
		}

		protected override void OnSingleClick(int slot) { /*Instant gestures handling disabled*/ }
		/// <summary>
		/// Each following control recomputes its screen position from the scrolled 3D list.
		/// </summary>
		protected override void On3DListScrollValueChanged(Garage3DMechList list3D)
		{
			foreach (var slotButton in _slotButtons)
			{
				slotButton.RefreshPos();
			}
			foreach (var slotText in _slotTexts)
			{
				slotText.RefreshPos();
			}
		}

		#endregion

		/// <summary>
		/// The garage-slot-unlocked subscription follows component subscription rather than
		/// Activate and Deactivate.
		/// </summary>
		protected override void SubscribeToComponets()
		{
			base.SubscribeToComponets();
			MailMessenger.Subscribe<GarageSlotUnlockedMailMessge>(this);
		}

		protected override void UnsubscribeFromComponets()
		{
			base.UnsubscribeFromComponets();
			MailMessenger.Unsubscribe<GarageSlotUnlockedMailMessge>(this);
		}

		/// <summary>
		/// Example: with platoonAvailableSince 6 a level 5 player has the squad button hidden;
		/// without server params it is always hidden.
		/// </summary>
		void ShowSquadButtonIfNeeded()
		{
			var serverConstants = Player.serverCustomParamsData;
			bool activateSquad = serverConstants != null && Player.level >= serverConstants.platoonAvailableSince;
			_squadButton.SetActive(activateSquad);
		}

		/// <summary>
		/// The badge is refreshed only when the league is available; a hidden button keeps its
		/// previous badge value.
		/// </summary>
		void ShowLeagueButtonIfNeeded()
		{
			var activateLeague = MenuContext.LeagueManager.IsLeagueAvailable();
			if (activateLeague)
			{
				_leagueButton.gameObject.SetActive(true);
				_leagueButton.Accessible = true;
				UpdateLeagueBadge();
			}
			else
			{
				_leagueButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows 1 while a season reward is waiting, otherwise 0.
		/// </summary>
		void UpdateLeagueBadge()
		{
			_leagueButton.Badge = MenuContext.LeagueManager.HasSeasonReward() ? 1 : 0;
		}

		/// <summary>
		/// The handler is removed before it may be added, so the repeated calls from Activate,
		/// player load and level up never register it twice. While the shop is unavailable no
		/// handler stays attached.
		/// </summary>
		void ShowBuffShopButtonIfNeeded()
		{
			MenuContext.BuffShopService.OnStatusUpdated -= BuffShopStatusUpdated;
			_buffButton.SetActive(MenuContext.BuffShopService.IsAvailable);
			if (MenuContext.BuffShopService.IsAvailable)
			{
				MenuContext.BuffShopService.OnStatusUpdated += BuffShopStatusUpdated;
			}
		}

		/// <summary>
		/// The active buff count is only written when the service raises OnStatusUpdated.
		/// </summary>
		void BuffShopStatusUpdated()
		{
			_activeBuffs.text = MenuContext.BuffShopService.Active.Count.ToString();
		}

		#region Tutorial

		void FetchTutorial()
		{
			// Starts the quest list request from Awake; its result is not used by this screen.
			MenuContext.QuestsManager.List(false).Catch(error =>
			{
				(error as RestClient.ResourceException).May(x =>
				{
				});
			});
		}

		#endregion

		/// <summary>
		/// Example: MinClanParticipantLevel 10 and player level 9 hides the clan button; null
		/// settings hide it too.
		/// </summary>
		private void OnClanSettingsChanged(GetClanSettingsResponse clanSettings)
		{
			if (clanSettings != null && Player.level >= clanSettings.MinClanParticipantLevel)
			{
				_clanButton.gameObject.SetActive(true);
				_clanButton.Accessible = true;

				if (MenuContext.BadgesUpdateService != null)
					RefreshClanButton(MenuContext.BadgesUpdateService.clanBadge);
			}
			else
			{
				_clanButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sets the equip button to its active color state only when a mech is selected and the
		/// button exists.
		/// </summary>
		void RefreshEquipButtonColor()
		{
			if (_selectedMech != null)
				if(_equipMechButton != null)
					GUITool.SetButtonColorState(ref _equipMechButton, true);
		}

		void RefreshSelectedMechButtons()
		{
			_changeMechButton.TrySetActive(_selectedMech != null);
			_equipMechButton.TrySetActive(_selectedMech != null);
		}

		#region Screen Callbacks
		/// <summary>
		/// A freshly loaded player can change garage slots and level-gated features, so the slot
		/// controls and those buttons are re-evaluated.
		/// </summary>
		void OnPlayerLoaded()
		{
			Update3DMechsList();
			ShowSquadButtonIfNeeded();
			ShowLeagueButtonIfNeeded();
			ShowBuffShopButtonIfNeeded();
		}

		/// <summary>
		/// Level-gated buttons are re-checked and badges updated before the quest and lab buttons
		/// read their counts.
		/// </summary>
		void OnPlayerLevelUpEvent()
		{
			ShowSquadButtonIfNeeded();
			ShowLeagueButtonIfNeeded();
			ShowBuffShopButtonIfNeeded();
			MenuContext.BadgesUpdateService.Update();
			OnClanSettingsChanged(ClanController.ClanSettings);
			RefreshQuestButton(MenuContext.BadgesUpdateService.questBadge);
			RefreshLaboratoryButton(MenuContext.BadgesUpdateService.labBadge);
			RefreshNewsButton();
		}

		void OnPlayerParamsCnanged()
		{
			RefreshGachaButtons();
		}
		#endregion

		#region Slot buttons & texts adding
		/// <summary>
		/// Instantiates a slot control and binds it to the 3D list and slot index. When the garage
		/// has more slots than preset mechs the text becomes ChooseRobot if free mechs exist, else
		/// BuyRobot; otherwise the prefab's text is kept. Parenting uses worldPositionStays false
		/// and precedes RefreshPos so the position is computed in the parent's space.
		/// </summary>
		MechSlotFollowingControl AddSlotFolloingControl(GameObject prefab, int slotIdx,
			MechSlotFollowingControl.Positions position, List<MechSlotFollowingControl> controlsList)
		{
			var btn = Instantiate(prefab, Vector3.zero, Quaternion.identity);
			var slotControl = btn.GetComponent<MechSlotFollowingControl>();
			slotControl.mech3DList = _mechsList3D;
			slotControl.slotNumber = slotIdx;
			slotControl.slotPointPosition = position;

			if (Player.garage.MechSlotsCount > MenuContext.GaragePresetsService.GetPresetMechsCount())
			{
				if (Player.garage.FreeAllMechsCount > 0)
				{
					slotControl.text = Localization.GetText(ChooseRobot);
				}
				else
				{
					slotControl.text = Localization.GetText(BuyRobot);
				}
			}

			btn.transform.SetParent(_addSlotButtonPivot ?? transform, false);
			slotControl.RefreshPos();

			if (controlsList != null)
			{
				controlsList.Add(slotControl);
			}

			return slotControl;
		}

		void ClearSlotButtons()
		{
			foreach (var albc in _slotButtons)
			{
				if (albc != null)
					Destroy(albc.gameObject);
			}
			_slotButtons.Clear();
		}

		MechSlotFollowingControl AddSlotButton(GameObject prefab, int slotIdx)
		{
			// The restriction rect is set after the first positioning, so RefreshPos runs again to
			// apply it.
			var addButton = AddSlotFolloingControl(prefab, slotIdx,
				MechSlotFollowingControl.Positions.SlotButton, _slotButtons);
			addButton.movementRestrictionRect = _namesRestrictionArea;
			addButton.RefreshPos();

			return addButton;
		}

		/// <summary>
		/// Both lists are cleared first so repeated calls never stack duplicate controls.
		/// </summary>
		void RefreshSlotTextsAndButtons()
		{
			// Add slot button
			ClearSlotButtons();
			ClearSlotTexts();
			// The open-slot button appears only when another slot can be bought and every existing
			// slot holds a mech; it sits at index MechSlotsCount, one past the last slot. Example:
			// 3 slots and 3 preset mechs put it at slot 3.
			if (Player.isNextGarageSlotAvailable && MenuContext.GaragePresetsService.GetPresetMechsCount() >= Player.garage.MechSlotsCount)
			{
				var slotButton = AddSlotButton(_openSlotButtonPrefab, Player.garage.MechSlotsCount);
				// The splash is shown before the purchase popup opens.
				slotButton.onClick += (slotIdx, mech) =>
				{
					MenuContext.CoreGameUI.ShowLoadingSplash();
					AddGarageSlot();
				};
				slotButton.price = Player.nextGarageSlotPrice.ToPriceViewString();

				var tag = Player.nextGarageSlotPrice.Has(Price.CurrencyType.HARD) ? HardCurrencyIconTag : SoftCurrencyIconTag;
				ChangeIconById.Change(tag, slotButton.priceIcon.gameObject);
			}

			var mechsInPreset = MenuContext.GaragePresetsService.GetPresetMechs(true);
			for (var i = 0; i < mechsInPreset.Count; i++)
			{
				var mech = mechsInPreset[i];

				// An empty slot gets a fill button, a mech that is not fully equipped gets an
				// equip button, and a fully equipped mech gets none.
				if (mech == null)
				{
					// Fill button
					AddSlotButton(_fillSlotButtonPrefab, i).onClick += (slotIdx, m) =>
						{
							MenuContext.CoreGameUI.ChangingGarageSlot = slotIdx;
							Show(ScreensManager.Screens.ChangeMech);
						};
				}
				else if (!mech.IsFullyEquipped)
				{
					// Equip button
					AddSlotButton(_equipButtonPrefab, i).onClick += (slotIdx, m) =>
						{
							MenuContext.CoreGameUI.GarageSelectedMech = m;
							Show(ScreensManager.Screens.MechEquip);
						};
				}

				if (mech != null)
				{
					var slotText = AddSlotText(_slotNamePrefab, i);
					slotText.UpdateFromMechFullInfo(mech);
					// Moving the label to the first sibling draws it behind the slot buttons under
					// the same parent.
					slotText.GetComponent<RectTransform>().SetAsFirstSibling();
				}

			}
		}

		void RefreshClanButton(int counter)
		{
			_clanButton.Badge = counter;
		}

		void RefreshLaboratoryButton(int counter)
		{
			// The button needs both visible and accessible flags to be shown; the badge count is
			// still written when it is hidden.
			_laboratoryButton.Accessible = Laboratory.LaboratoryButtonVisible && Laboratory.LaboratoryButtonAccessible;
			_laboratoryButton.gameObject.SetActive(_laboratoryButton.Accessible);
			_laboratoryButton.Badge = counter;
		}

		void RefreshQuestButton(int count)
		{
			// Same rule as the laboratory button: hidden unless both visible and accessible.
			_questListButton.Accessible = MenuContext.QuestsManager.QuestsButtonVisible && MenuContext.QuestsManager.QuestButtonAccessible;
			_questListButton.gameObject.SetActive(_questListButton.Accessible);
			_questListButton.Badge = count;
		}

		void RefreshStarterPackButton(PromoController.Promo promo)
		{
			_promoPanel.Promo = promo;
		}

		void RefreshDronButton()
		{
			_promoPanel.DronMessage = MenuContext.DronController.CurrentDron;
		}

		void RefreshGachaButtons()
		{
			_gachaEntryPoints.ForEach(x => x.UpdateState());
		}

		void RefreshNewsButton()
		{
			_newsButton.SetActive(Player.NewsAvailable);
		}

		void RefreshOffersButton()
		{
			var manager = MenuContext.OfferManager;
			// Hidden when there is no offer manager or it finds no offers to show.
			var visible = manager != null && manager.FindOffersToShow().Count > 0;
			_offersButton.SetActive(visible);
		}

		void ClearSlotTexts()
		{
			foreach (var albc in _slotTexts)
			{
				if (albc != null)
					Destroy(albc.gameObject);
			}
			_slotTexts.Clear();
		}

		MechSlotFollowingControl AddSlotText(GameObject prefab, int slotIdx)
		{
			var slotControl = AddSlotFolloingControl(prefab, slotIdx,
				MechSlotFollowingControl.Positions.SlotName, _slotTexts);
			slotControl.movementRestrictionRect = _namesRestrictionArea;
			slotControl.RefreshPos();

			return slotControl;
		}
		#endregion

		#region GarageAddSlot

		void AddGarageSlot()
		{
			// BuyGarageSlot is passed to the open-slot popup as its action.
			UniversalPopup.CreateOpenSlot(MenuContext.Mechs.BuyGarageSlot);
		}

		/// <summary>
		/// Rebuilds slot controls so the new slot gets its fill or open-slot button.
		/// </summary>
		public void MailReceived(GarageSlotUnlockedMailMessge message)
		{
			RefreshSlotTextsAndButtons();
		}
		#endregion
	}
}
