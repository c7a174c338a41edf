/*
 * Drives the equip panel for one slot of the garage-selected mech. It lists either the player's
 * free equipment (Depot) or shop equipment (Shop) in equipmentsListView, and it switches the
 * action buttons and stat panel to match the selected item. On show it subscribes to tab, list,
 * slot and mail events, refreshes the 3D background, reads mode, slot and scroll position from a
 * static payload, and picks a tab. On hide it unsubscribes and writes position and mode back.
 * Scroll and focus animations lock the tagged buttons until they end, and the equipment list is
 * also served through IDataProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Shards;
using static Price;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class WeaponEquipUIScreenPart : BaseUIScreenPart, IMailSubscriber<ItemUpdatedMessage>, IDataProvider, IMailSubscriber<ItemSoldMessage>
	{
		/// <summary>
		/// Chooses which button groups SwitchButtonsMode shows. The sale button can appear in every
		/// mode except SingleBuy.
		/// </summary>
		public enum ButtonsMode
		{
			SetAndUpgrade,
			SingleSetup,
			SingleBuy,
			SetAndPromote
		}

		/// <summary>
		/// The values double as weaponListTabs indices, so Depot is tab 0 and Shop is tab 1.
		/// Undefined means no tab has been chosen yet, and InitScreen resolves it.
		/// </summary>
		public enum Mode
		{
			Depot,
			Shop,
			Undefined
		}

		public Garage3DMechListSettings settings;
		public BaseInfoPanel equipmentInfoPanel;
		[SerializeField]
		private ItemNameAndLevelBlock _equipInfoUi;
		public BaseTabController weaponListTabs;
		public GameObject setAndUpgradeButtonsGroup;
		public GameObject setButtonsGroup;
		public GameObject buyButtonsGroup;
		public GameObject upgradeButtonGroup;
		public GameObject promoteButtonGroup;
		public Button saleButton;
		public ShopActionButtonController[] toggleEquipmentButtons;
		public ShopActionButtonController upgradeButton;
		public ShopActionButtonController promoteButton;
		public ShopActionButtonController buyButton;
		public Button infoButton;
		public Sprite equipSprite;
		public Sprite unequipSprite;
		public EquipmentsListView equipmentsListView;
		public ShardsGarageBlockPanel ShardsGarageBlockPanel;
		[SerializeField]
		private string _lockableButtonTag = "LockableButton";
		private List<ShopActionButtonController> _buttonsToLock;
		/// <summary>
		/// This is the mech slot being edited, taken from the payload "Slot" key. If that key is
		/// absent it keeps its previous value, which starts at 0.
		/// </summary>
		private int _selectedEquipmentSlot;
		/// <summary>
		/// Holds the saved scroll position, applied to the list at the end of InitScreen.
		/// </summary>
		private float _parsedNormalizedPosition;
		private EquipmentFullInfo _selectedEquipment;
		private static string KeyPromote = "feature/promote/rankup";
		protected List<EquipmentFullInfo> _equipments;
		protected Garage3DMechList _mechsList3D;
		/// <summary>
		/// Starts as Undefined, so the first InitScreen picks Depot when free equipment exists and
		/// Shop otherwise.
		/// </summary>
		private Mode _currentMode = Mode.Undefined;
		/// <summary>
		/// Holds the last item whose stats were drawn. SwitchButtonsMode reads its IsEquipped, so
		/// FillEquipmentInfoPanel must run before SwitchButtonsMode.
		/// </summary>
		protected EquipmentFullInfo _alreadySelectedItem;
		private ButtonsMode _currentButtonsMode;
		/// <summary>
		/// Non-null while a tab-switch fade runs, and tab changes are ignored until the fade-in
		/// callback clears it.
		/// </summary>
		private Coroutine _switchCoroutine;
		private bool _uiLocked;
		/// <summary>
		/// True only while UpdateEquipmentUIList repopulates the list, so a selection change raised
		/// during that update plays no switch sound.
		/// </summary>
		private bool _muteItemSelectedEventSound;
		private const string _lockedByLeagueScore = "league/lock_shop";
		/// <summary>
		/// Static, so the payload and the list position and mode written on hide survive between
		/// openings of this screen. It starts empty until SetPayload receives a non-null payload.
		/// </summary>
		private static Dictionary<string, string> _lastPayload = new Dictionary<string, string>();

		/// <summary>
		/// The scroll is reset to 0 and the inspector settings are re-applied on every attach.
		/// </summary>
		public virtual void AttachMechList(Garage3DMechList list)
		{
			_mechsList3D = list;
			_mechsList3D.ApplySettings(settings);
			_mechsList3D.scrollValue = 0f;
		}

		/// <summary>
		/// A second call does nothing, since the reference is already null.
		/// </summary>
		public virtual void DetachMechList()
		{
			if (_mechsList3D != null)
			{
				_mechsList3D.mechs = null;
				_mechsList3D = null;
			}
		}

		/// <summary>
		/// A null payload keeps the previous dictionary, so the last mode, slot and position
		/// survive. The stored dictionary is the caller's own object, and OnHideActions later
		/// writes into it.
		/// </summary>
		public void SetPayload(Dictionary<string, string> payload)
		{
			if (payload != null)
			{
				_lastPayload = payload;
			}
		}

		/// <summary>
		/// An unknown mode name leaves _currentMode unchanged because TryParseSafe is used. Slot
		/// and Position use int.Parse and float.Parse, which throw on malformed text. Position is
		/// written with the current culture and float.Parse also reads with it, so the round trip
		/// agrees within one culture.
		/// </summary>
		private void ParsePayload()
		{
			string modeText;
			if (_lastPayload.TryGetValue("Mode", out modeText))
			{
				Mode result;
				if (EnumExtensions.TryParseSafe(modeText, out result))
				{
					_currentMode = result;
				}
			}
			string slotText;
			if (_lastPayload.TryGetValue("Slot", out slotText))
			{
				_selectedEquipmentSlot = int.Parse(slotText);
			}
			string positionText;
			if (_lastPayload.TryGetValue("Position", out positionText))
			{
				_parsedNormalizedPosition = float.Parse(positionText);
			}
		}

		/// <summary>
		/// The Depot tab is enabled only when the slot has free equipment, and a saved Depot mode
		/// without any falls back to Undefined. Example: saved Mode=Depot with no free items
		/// disables tab 0, makes the mode Undefined, then runs SwitchMode(Shop, true) and selects
		/// tab 1. SwitchMode is forced so the list rebuilds even when the mode is unchanged.
		/// </summary>
		private void InitScreen()
		{
			MechFullInfo garageSelectedMech = MenuContext.CoreGameUI.GarageSelectedMech;
			int slotFlags = (int)garageSelectedMech.GetSlotFlags(_selectedEquipmentSlot);
			List<EquipmentFullInfo> freeEquipment = Player.equipment.GetFreeEquipment(garageSelectedMech.Id, _selectedEquipmentSlot, slotFlags);
			bool hasFreeEquipment = freeEquipment.Count > 0;
			if (!hasFreeEquipment)
			{
				weaponListTabs.DisableTab((int)Mode.Depot);
				if (_currentMode == Mode.Depot)
				{
					_currentMode = Mode.Undefined;
				}
			}
			else
			{
				weaponListTabs.EnableTab((int)Mode.Depot);
			}
			if (_currentMode == Mode.Undefined)
			{
				if (hasFreeEquipment)
				{
					weaponListTabs.EnableTab((int)Mode.Depot);
					SwitchMode(Mode.Depot, true);
					weaponListTabs.SelectTab((int)Mode.Depot);
				}
				else
				{
					SwitchMode(Mode.Shop, true);
					weaponListTabs.SelectTab((int)Mode.Shop);
				}
			}
			else
			{
				weaponListTabs.EnableTab((int)_currentMode);
				SwitchMode(_currentMode, true);
				weaponListTabs.SelectTab((int)_currentMode);
			}
			// The scroll is restored after the list has been refilled, so it applies to the new
			// items.
			equipmentsListView.horizontalNormalizedPosition = _parsedNormalizedPosition;
		}

		/// <summary>
		/// The payload must be parsed before InitScreen reads mode, slot and position. _uiLocked is
		/// not reset on hide, so a panel that hid while locked relocks the tagged buttons here.
		/// </summary>
		protected override void OnShowActions()
		{
			base.OnShowActions();
			if (_uiLocked)
			{
				lockUnlockButtons(true);
			}
			SubscribeToEvents();
			Refresh3DBackground();
			ParsePayload();
			InitScreen();
		}

		/// <summary>
		/// Saves the scroll and mode into the static payload, so the next show reopens on the same
		/// tab and place unless SetPayload supplies another dictionary.
		/// </summary>
		protected override void OnHideActions()
		{
			base.OnHideActions();
			UnSubscribeFromEvents();
			_lastPayload["Position"] = equipmentsListView.horizontalNormalizedPosition.ToString(CultureInfo.CurrentCulture.NumberFormat);
			_lastPayload["Mode"] = _currentMode.ToString();
		}

		private void SubscribeToEvents()
		{
			weaponListTabs.onTabChanged += OnWeaponListTabChanged;
			equipmentsListView.onSelectedItemChanged += OnSelectedItemChanged;
			equipmentsListView.onFocusLaunched += OnFocusLaunched;
			equipmentsListView.onFocusFinished += OnFocusFinished;
			equipmentsListView.onFocusCanceled += OnFocusCanceled;
			equipmentsListView.onScrollLaunched += OnScrollLaunched;
			equipmentsListView.onScrollFinished += OnScrollFinished;
			equipmentsListView.onSelectedItemDoubleClick += OnSelectedItemDoubleClick;
			MenuContext.Equipments.onSlotItemChanged += OnSlotItemChanged;
			MailMessenger.Subscribe<ItemUpdatedMessage>(this);
			MailMessenger.Subscribe<ItemSoldMessage>(this);
		}

		private void UnSubscribeFromEvents()
		{
			weaponListTabs.onTabChanged -= OnWeaponListTabChanged;
			equipmentsListView.onSelectedItemChanged -= OnSelectedItemChanged;
			equipmentsListView.onFocusLaunched -= OnFocusLaunched;
			equipmentsListView.onFocusFinished -= OnFocusFinished;
			equipmentsListView.onFocusCanceled -= OnFocusCanceled;
			equipmentsListView.onScrollLaunched -= OnScrollLaunched;
			equipmentsListView.onScrollFinished -= OnScrollFinished;
			equipmentsListView.onSelectedItemDoubleClick -= OnSelectedItemDoubleClick;
			if (MenuContext.Equipments != null)
			{
				MenuContext.Equipments.onSlotItemChanged -= OnSlotItemChanged;
			}
			MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);
			MailMessenger.Unsubscribe<ItemSoldMessage>(this);
		}

		/// <summary>
		/// Focus and scroll animations lock the buttons when they start; finishing or cancelling
		/// unlocks them.
		/// </summary>
		private void OnFocusLaunched()
		{
			LockUi();
		}

		private void OnFocusFinished()
		{
			UnlockUi();
		}

		private void OnFocusCanceled()
		{
			UnlockUi();
		}

		private void OnScrollLaunched()
		{
			LockUi();
		}

		private void OnScrollFinished()
		{
			UnlockUi();
		}

		/// <summary>
		/// An index of -1 means nothing is selected and is ignored. Otherwise the selected view's
		/// data becomes _selectedEquipment and is redrawn.
		/// </summary>
		private void OnSelectedItemChanged()
		{
			int selectedItemIndex = equipmentsListView.SelectedItemIndex;
			if (selectedItemIndex == -1)
			{
				return;
			}
			if (UISoundsController.instance != null && !_muteItemSelectedEventSound)
			{
				UISoundsController.instance.PlaySound(UISounds.WarehouseModulesSwitch);
			}
			_selectedEquipment = equipmentsListView.Items[equipmentsListView.SelectedItemIndex].Data;
			FillEquipmentInfo(_selectedEquipment);
		}

		/// <summary>
		/// In Shop a double-click opens the description popup; in Depot it equips the selected item
		/// into the current slot.
		/// </summary>
		private void OnSelectedItemDoubleClick()
		{
			if (_currentMode == Mode.Shop)
			{
				OnInfoButtonClicked();
			}
			else
			{
				MenuContext.Equipments.EquipItemInSlot(MenuContext.CoreGameUI.GarageSelectedMech.Id, _selectedEquipmentSlot, _selectedEquipment);
			}
		}

		/// <summary>
		/// Unity's bool conversion skips this when no 3D list is attached or the list was
		/// destroyed. The list then shows the preset mechs and snaps to the garage-selected one.
		/// </summary>
		private void Refresh3DBackground()
		{
			if (_mechsList3D)
			{
				_mechsList3D.mechs = MenuContext.GaragePresetsService.GetPresetMechs(false);
				_mechsList3D.SelectMechAndSnap(MenuContext.CoreGameUI.GarageSelectedMech.Id);
			}
		}

		/// <summary>
		/// Undefined matches no case and leaves _equipments as it was.
		/// </summary>
		protected virtual void UpdateEquipmentList()
		{
			switch (_currentMode)
			{
			case Mode.Shop:
				_equipments = EquipmentAdapter.GetShopEquipment(MenuContext.CoreGameUI.GarageSelectedMech.GetSlotFlags(_selectedEquipmentSlot));
				break;
			case Mode.Depot:
				_equipments = Player.equipment.GetFreeEquipment(MenuContext.CoreGameUI.GarageSelectedMech.Id, _selectedEquipmentSlot, (int)MenuContext.CoreGameUI.GarageSelectedMech.GetSlotFlags(_selectedEquipmentSlot));
				break;
			}
		}

		/// <summary>
		/// With keepItemIndex the old selection is clamped to the new last index. Example:
		/// selection 5 after a sale that leaves 4 items becomes min(5, 3) = 3, and an empty list
		/// gives min(i, -1) = -1. Without keepItemIndex the selection goes to 0.
		/// </summary>
		protected virtual void UpdateEquipmentUIList(bool keepItemIndex)
		{
			UpdateEquipmentList();
			int selectedIndex = (!keepItemIndex) ? 0 : Mathf.Min(equipmentsListView.SelectedItemIndex, _equipments.Count - 1);
			_muteItemSelectedEventSound = true;
			equipmentsListView.UpdateItems(_equipments, selectedIndex);
			_muteItemSelectedEventSound = false;
		}

		/// <summary>
		/// Entering Shop posts an OptionalResourceMailMessage for hard and soft currency. After the
		/// rebuild, _selectedEquipment is read from _equipments at the list view's new selection
		/// index.
		/// </summary>
		private void SwitchMode(Mode newMode, bool forceUpdate)
		{
			if (_currentMode != newMode || forceUpdate)
			{
				_currentMode = newMode;
				if (_currentMode == Mode.Shop)
				{
					MailMessenger.AddMessageToInbox(new OptionalResourceMailMessage(CurrencyType.HARD, CurrencyType.SOFT));
				}
				UpdateEquipmentUIList(false);
				_selectedEquipment = null;
				int selectedItemIndex = equipmentsListView.SelectedItemIndex;
				if (selectedItemIndex != -1)
				{
					_selectedEquipment = _equipments[selectedItemIndex];
				}
				FillEquipmentInfo(_selectedEquipment);
			}
		}

		/// <summary>
		/// This overload always forces, so FillEquipmentInfo reapplies the groups and the sale
		/// button even when the mode is unchanged but the item differs.
		/// </summary>
		private void SwitchButtonsMode(ButtonsMode newMode)
		{
			SwitchButtonsMode(newMode, true);
		}

		private void SwitchButtonsMode(ButtonsMode newMode, bool force)
		{
			if (force || _currentButtonsMode != newMode)
			{
				// The sale button needs a mode other than SingleBuy, sales enabled in the server
				// params, and an unequipped _alreadySelectedItem.
				setAndUpgradeButtonsGroup.SetActive(newMode == ButtonsMode.SetAndUpgrade || newMode == ButtonsMode.SetAndPromote);
				setButtonsGroup.SetActive(newMode == ButtonsMode.SingleSetup);
				buyButtonsGroup.SetActive(newMode == ButtonsMode.SingleBuy);
				upgradeButtonGroup.SetActive(newMode == ButtonsMode.SetAndUpgrade);
				promoteButtonGroup.SetActive(newMode == ButtonsMode.SetAndPromote);
				saleButton.gameObject.SetActive((newMode == ButtonsMode.SetAndUpgrade || newMode == ButtonsMode.SetAndPromote || newMode == ButtonsMode.SingleSetup) && Player.serverCustomParamsData.itemsSaleEnabled && !_alreadySelectedItem.IsEquipped);
			}
		}

		/// <summary>
		/// Each toggle button reads Unequip for an equipped item and Equip otherwise. When the UI
		/// is locked, the lock is re-applied after relabelling.
		/// </summary>
		private void SetEquipButtonToUnequip(bool setUnequip)
		{
			foreach (ShopActionButtonController shopActionButtonController in toggleEquipmentButtons)
			{
				shopActionButtonController.SetToSimpleState(Localization.GetText((!setUnequip) ? "Equip" : "Unequip"));
				shopActionButtonController.SetBaseIcon((!setUnequip) ? equipSprite : unequipSprite);
				if (_uiLocked)
				{
					shopActionButtonController.SetToSimpleLocked(false);
				}
			}
		}

		/// <summary>
		/// LockUi and UnlockUi act only on a real state change, so repeated scroll or focus events
		/// do not rescan the scene.
		/// </summary>
		private void LockUi()
		{
			if (!_uiLocked)
			{
				_uiLocked = true;
				lockUnlockButtons(true);
			}
		}

		private void UnlockUi()
		{
			if (_uiLocked)
			{
				_uiLocked = false;
				lockUnlockButtons(false);
			}
		}

		/// <summary>
		/// SetToSimpleLocked takes the inverse flag here: false locks and true unlocks. The tagged
		/// list is rebuilt by a scene search on every call, and the info button is dimmed to 0.3
		/// alpha while locked.
		/// </summary>
		private void lockUnlockButtons(bool lockButtons)
		{
			_buttonsToLock = new List<ShopActionButtonController>();
			foreach (GameObject taggedObject in GameObject.FindGameObjectsWithTag(_lockableButtonTag))
			{
				ShopActionButtonController button = taggedObject.GetComponent<ShopActionButtonController>();
				if (button != null)
				{
					_buttonsToLock.Add(button);
				}
			}
			foreach (ShopActionButtonController item in _buttonsToLock)
			{
				item.SetToSimpleLocked(!lockButtons);
			}
			if (infoButton != null)
			{
				infoButton.interactable = !lockButtons;
				infoButton.image.color = new Color(1f, 1f, 1f, (!lockButtons) ? 1f : 0.3f);
			}
			if (saleButton != null)
			{
				saleButton.interactable = !lockButtons;
			}
		}

		/// <summary>
		/// Freezes the screen and fades out, then switches the list while hidden and fades back in.
		/// _switchCoroutine is cleared only in the fade-in callback. Passing false to SwitchMode is
		/// enough because OnWeaponListTabChanged already checked that the tab differs from the
		/// mode.
		/// </summary>
		private IEnumerator Switch(int tabIdx)
		{
			yield return StartCoroutine(MenuContext.CoreGameUI.UIRoot.FadeInOutController.FreezeScreen());
			MenuContext.CoreGameUI.UIRoot.FadeInOutController.StartFadeOut(delegate
			{
				SwitchMode((Mode)tabIdx, false);
				MenuContext.CoreGameUI.UIRoot.FadeInOutController.StartFadeIn(delegate
				{
					_switchCoroutine = null;
				});
			});
		}

		private void OnWeaponListTabChanged(int tabIdx)
		{
			if (_switchCoroutine == null && tabIdx != (int)_currentMode)
			{
				_switchCoroutine = StartCoroutine(Switch(tabIdx));
			}
		}

		/// <summary>
		/// mech is looked up by the event's mechId, but UpdateMech refreshes the garage-selected
		/// mech. When the new info arrives, the looked-up mech gets the item locally and its cached
		/// instance is destroyed. The 3D background is then refreshed and the screen returns to the
		/// previous one.
		/// </summary>
		private void OnSlotItemChanged(string mechId, int slotIdx, EquipmentFullInfo newItem)
		{
			MechFullInfo mech = Player.garage.GetMechInfoById(mechId);
			MenuContext.Mechs.UpdateMech(MenuContext.CoreGameUI.GarageSelectedMech.Id, delegate(MechFullInfo newMechInfo)
			{
				MenuContext.CoreGameUI.GarageSelectedMech = newMechInfo;
				if (mech != null)
				{
					mech.LocalSetEquipmentInSlot(slotIdx, newItem);
					MechsInstancesCache.instance.DestroyCache(mech);
				}
				Refresh3DBackground();
				MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
			});
		}

		/// <summary>
		/// Only EquipmentFullInfo items are handled: the stored entry and its list view are
		/// replaced, then the selection is redrawn.
		/// </summary>
		public void MailReceived(ItemUpdatedMessage message)
		{
			EquipmentFullInfo equipmentFullInfo = message.Item as EquipmentFullInfo;
			if (equipmentFullInfo != null)
			{
				RefreshItemInfo(equipmentFullInfo);
				RefreshSelectedItemInfo();
			}
		}

		/// <summary>
		/// Only equipment sales seen in Depot mode rebuild the list, keeping the clamped selection
		/// and redrawing it when one remains.
		/// </summary>
		public void MailReceived(ItemSoldMessage message)
		{
			if (message.type == UpgradeType.EQUIPMENT && _currentMode == Mode.Depot)
			{
				UpdateEquipmentUIList(true);
				if (equipmentsListView.SelectedItemIndex != -1)
				{
					_selectedEquipment = _equipments[equipmentsListView.SelectedItemIndex];
					FillEquipmentInfo(_selectedEquipment);
				}
			}
		}

		/// <summary>
		/// Matches by Id in both the data list and the list views; an Id found in neither is
		/// ignored.
		/// </summary>
		private void RefreshItemInfo(EquipmentFullInfo efi)
		{
			int index = _equipments.FindIndex((EquipmentFullInfo e) => e.Id == efi.Id);
			if (index >= 0)
			{
				_equipments[index] = efi;
			}
			EquipmentView equipmentView = equipmentsListView.Items.Find((EquipmentView e) => e.Data.Id == efi.Id);
			if (equipmentView != null)
			{
				equipmentView.Data = efi;
			}
		}

		/// <summary>
		/// Owned items, those not IsNew, are re-read from Player.equipment by Id; shop items keep
		/// their current object.
		/// </summary>
		private void RefreshSelectedItemInfo()
		{
			if (!_selectedEquipment.IsNew)
			{
				_selectedEquipment = Player.equipment.GetEquipmentById(_selectedEquipment.Id);
				RefreshItemInfo(_selectedEquipment);
			}
			FillEquipmentInfo(_selectedEquipment);
		}

		/// <summary>
		/// Each call appends one icon-and-value row created from the RobotInfoElement prefab path.
		/// </summary>
		protected virtual void AddEquipmentInfo(string iconPath, string paramValue)
		{
			BaseInfoPanelElement baseInfoPanelElement = equipmentInfoPanel.AddElement("UI/InfoElements/RobotInfoElement");
			baseInfoPanelElement.SetImage(iconPath);
			baseInfoPanelElement.SetText(paramValue);
		}

		/// <summary>
		/// The button mode is chosen in this order: an unowned item gets SingleBuy; an upgradable
		/// item with NextUpgradeRank true gets SetAndPromote; an upgradable or currently upgrading
		/// item gets SetAndUpgrade; any other gets SingleSetup.
		/// </summary>
		protected virtual void FillEquipmentInfo(EquipmentFullInfo equipment)
		{
			if (_equipInfoUi != null)
			{
				_equipInfoUi.Set(equipment);
			}
			FillEquipmentInfoPanel(equipment);
			FillShardsInfoPanel(equipment);
			SetEquipButtonToUnequip(equipment.IsEquipped);
			if (equipment.IsNew)
			{
				SwitchButtonsMode(ButtonsMode.SingleBuy);
				if (buyButton != null)
				{
					// Buy is locked first by player level, then by league. A positive
					// LeagueScoreLimit needs both the score and qualification. Example: with limit
					// 500, score 600 and no qualification, the button stays locked.
					if (equipment.MinPlayerLevel > Player.level)
					{
						buyButton.SetToLockedState(string.Format(Localization.GetText("NeedLvl"), equipment.MinPlayerLevel));
					}
					else if (equipment.LeagueScoreLimit > 0 && (MenuContext.LeagueManager.PlayerScore < equipment.LeagueScoreLimit || !MenuContext.LeagueManager.PlayerIsQualified))
					{
						buyButton.SetToLockedState(string.Format(Localization.GetText("league/lock_shop"), equipment.LeagueScoreLimit));
					}
					else
					{
						buyButton.SetToPriceState(Localization.GetText("Buy"), equipment.Cost);
						// Only in Shop mode does a buyable item send its optional-resource mail
						// for its cost.
						if (_currentMode == Mode.Shop)
						{
							equipment.Cost.SendOptionalResourceMailMessage(equipment.TypeId);
						}
					}
					if (_uiLocked)
					{
						buyButton.SetToSimpleLocked(false);
					}
				}
			}
			else if (equipment.IsUpgradable && equipment.NextUpgradeRank)
			{
				SwitchButtonsMode(ButtonsMode.SetAndPromote);
				if (MenuContext.UpgradeController.IsUpgrading(equipment))
				{
					// While upgrading, the button shows the hard-currency skip cost and the
					// remaining seconds.
					promoteButton.SetToTimerState(equipment.GetUpgradeSkipHCCost(), CurrencyType.HARD, equipment.UpgradeRestTimeSec);
				}
				else
				{
					promoteButton.SetToSimpleState(Localization.GetText(KeyPromote));
				}
			}
			else if (equipment.IsUpgradable || MenuContext.UpgradeController.IsUpgrading(equipment))
			{
				SwitchButtonsMode(ButtonsMode.SetAndUpgrade);
				if (upgradeButton != null)
				{
					if (MenuContext.UpgradeController.IsUpgrading(equipment))
					{
						upgradeButton.SetToTimerState(equipment.GetUpgradeSkipHCCost(), CurrencyType.HARD, equipment.UpgradeRestTimeSec);
					}
					else if (equipment.IsUpgradable)
					{
						// The level requirement is checked on a clone at the next level, the level
						// the upgrade would produce.
						IUpgradableItem upgradableItem = equipment.CloneNextLevel();
						if (upgradableItem.MinPlayerLevel > Player.level)
						{
							upgradeButton.SetToLockedState(string.Format(Localization.GetText("NeedLvl"), upgradableItem.MinPlayerLevel));
						}
						else
						{
							upgradeButton.SetToSimpleState(Localization.GetText("Upgrade"));
						}
					}
					if (_uiLocked)
					{
						upgradeButton.SetToSimpleLocked(false);
					}
				}
			}
			else
			{
				SwitchButtonsMode(ButtonsMode.SingleSetup);
			}
		}

		/// <summary>
		/// The rebuild is skipped when the same reference arrives again. RefreshItemInfo swaps in
		/// new objects, so updated data passes this check. A CommonWeapon shows three weapon stats;
		/// other types show shield HP, plus the regen rate only when it is above 0.
		/// </summary>
		private void FillEquipmentInfoPanel(EquipmentFullInfo selectedItem)
		{
			if (!(_alreadySelectedItem == selectedItem))
			{
				_alreadySelectedItem = selectedItem;
				equipmentInfoPanel.Clear();
				if (selectedItem.displayType == EquipmentFullInfo.EquipmentDisplayType.CommonWeapon)
				{
					AddEquipmentInfo("UI/Icons/Params/ch_Damage", UIUtils.GetStringForBigValues(selectedItem.GetMaxDamage(), UIUtils.RoundRule.Ceiling));
					AddEquipmentInfo("UI/Icons/Params/ch_Recharge", UIUtils.GetStringForBigValues(selectedItem.GetReloadTime(), UIUtils.RoundRule.Ceiling));
					AddEquipmentInfo("UI/Icons/Params/ch_Reload", UIUtils.GetStringForBigValues(selectedItem.GetMaxRange(), UIUtils.RoundRule.Ceiling));
				}
				else
				{
					AddEquipmentInfo("UI/Icons/Params/ch_Shield", UIUtils.GetStringForBigValues(selectedItem.ShieldHp, UIUtils.RoundRule.Ceiling));
					float shieldRegenRate = selectedItem.ShieldRegenRate;
					if (shieldRegenRate > 0f)
					{
						AddEquipmentInfo("UI/Icons/Params/ch_Recharge", UIUtils.GetStringForBigValues(shieldRegenRate, UIUtils.RoundRule.Ceiling));
					}
				}
			}
		}

		/// <summary>
		/// The shards block is set up only for unowned items whose cost includes shards; every
		/// other case disables it.
		/// </summary>
		private void FillShardsInfoPanel(EquipmentFullInfo equipment)
		{
			if (equipment.IsNew)
			{
				Price cost = equipment.Cost;
				if (cost.HasShards())
				{
					ShardsGarageBlockPanel.Setup(equipment.Cost, equipment.TypeId);
					return;
				}
			}
			ShardsGarageBlockPanel.Disable();
		}

		/// <summary>
		/// The arrows focus the list on the item after or before the selected one; FocusOn keeps
		/// within the list.
		/// </summary>
		public void OnRightArrowClicked()
		{
			equipmentsListView.FocusOn(equipmentsListView.SelectedItemIndex + 1, true);
		}

		public void OnLeftArrowClicked()
		{
			equipmentsListView.FocusOn(equipmentsListView.SelectedItemIndex - 1, true);
		}

		public void OnBackButtonClicked()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
		}

		public void OnUpgradeButtonClicked()
		{
			if (_selectedEquipment != null)
			{
				BaseUIScreenPartUtils.OnUpgradeButtonClicked(_selectedEquipment, "mech_switch");
			}
		}

		/// <summary>
		/// Locks the buy button while the purchase runs, and the callback unlocks it if the button
		/// still exists.
		/// </summary>
		public void OnBuyButtonClicked()
		{
			buyButton.SetToSimpleLocked(false);
			MenuContext.Equipments.BuyItem(MenuContext.CoreGameUI.GarageSelectedMech.Id, _selectedEquipmentSlot, _selectedEquipment, "weapon_equip_screen", delegate
			{
				if (buyButton != null)
				{
					buyButton.SetToSimpleLocked(true);
				}
			});
		}

		public void OnToggleEquipButtonClicked()
		{
			MenuContext.Equipments.ToggleItemInSlot(MenuContext.CoreGameUI.GarageSelectedMech.Id, _selectedEquipmentSlot, _selectedEquipment);
		}

		public void OnInfoButtonClicked()
		{
			UniversalPopup.CreateSimple(_selectedEquipment.Name, _selectedEquipment.Description, null);
		}

		/// <summary>
		/// CanSell gates the sale popup; nothing happens for an item that cannot be sold.
		/// </summary>
		public void OnSellButtonClicked()
		{
			if (_selectedEquipment.CanSell())
			{
				SalePopup.Create(UpgradeType.EQUIPMENT, _selectedEquipment.Id);
			}
		}

		public void RegisterDataUpdatedCallback(Action onDataUpdated)
		{
		}

		/// <summary>
		/// Returns null when no list has been loaded or the index is out of range. Otherwise the
		/// item is wrapped with its index.
		/// </summary>
		public BaseListElementData GetData(int index)
		{
			if (_equipments == null)
			{
				return null;
			}
			if (!IsDataPresent(index)) return null;
			return new WeaponEquipmentListElement.Data(_equipments[index], index);
		}

		public bool IsDataPresent(int index)
		{
			return index < _equipments.Count && index >= 0;
		}

		/// <summary>
		/// Reports that no more data can be loaded, without invoking finished.
		/// </summary>
		public bool TryToLoadMoreData(int sign, int start, Action finished)
		{
			return false;
		}
	}
}
