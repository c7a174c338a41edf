/*
 * Lets the player browse mechs either from the shop or from their own depot and then buy, equip,
 * upgrade, promote, sell, view or reskin the selected one for the garage slot being changed. When
 * shown, it restores the static saved mode and selection, or picks depot or shop from free-mech
 * counts, then syncs the tabs and lets an optional payload force a mode and jump to a mech. Tab
 * clicks go through a coroutine that freezes and fades the screen while SwitchMode rebuilds the
 * list, picks a mech and saves state. FillMechInfo derives a ButtonsMode from the selected mech's
 * flags and sets every action button, while LockControls disables them during dragging or snapping
 * until the next fill. Item update and sale messages refresh the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Resource;
using Game.Skin;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class MechsSwitchUIScreenPart : MechInfoListUIScreenPart, IMailSubscriber<ItemUpdatedMessage>,
        IMailSubscriber<ItemSoldMessage>
    {
        /// <summary>
        /// Chooses which action button groups SwitchButtonsMode shows. With None, every group and
        /// the sale button are hidden.
        /// </summary>
        public enum ButtonsMode
        {
            None,
            SetAndUpgrade,
            SingleSetup,
            SingleBuy,
            SetAndPromote,
        }

        /// <summary>
        /// ShowMechWeight maps each value to a sprite and a localized label, and NA hides the
        /// weight image. FillMechInfo passes NA, so the image is hidden there.
        /// </summary>
        public enum MechWeightType
        {
            NA,
            Light,
            Medium,
            Heavy
        }

        /// <summary>
        /// The values double as indices of the shopDepotTab tabs (Depot is 0, Shop is 1). That is
        /// why tab indices and modes are cast into each other and why MakeTabSelected is given 0 or
        /// 1.
        /// </summary>
        public enum Mode
        {
            Depot,
            Shop,
        }


        /// <summary>
        /// SaveState writes this snapshot into a static field, so the last mode and selected index
        /// survive the screen being hidden and shown again. It is cleared on back navigation and
        /// after a mech switch.
        /// </summary>
        private class MechSwitchSavedData
        {
            public int SelectedMechIndex;
            public Mode Mode;
        }

        public BaseTabController shopDepotTab;
        [Header("Set & Upgrade Mech Group")] public GameObject setAndUpgradeButtonsGroup;
        public ShopActionButtonController setAndUpgradeMechButton;

        [Header("Set Mech Group")] public GameObject setButtonsGroup;
        public ShopActionButtonController setMechButton;

        [Header("Other")] public GameObject buyButtonsGroup;
        public GameObject upgradeButtonsGroup;
        public GameObject promoteButtonsGroup;

        public Button infoButton;
        public Button saleButton;
        public Button viewButton;
        public Button skinButton;
        public Text skinCounterText;

        public ShardsGarageBlockPanel ShardsGarageBlockPanel;

        public ShopActionButtonController[] toggleEquipmentButtons;
        public ShopActionButtonController buyMechButton;
        public ShopActionButtonController upgradeButton;
        public ShopActionButtonController promoteButton;

        public Image mechWeightImage;
        public Text mechWeightText;
        public Sprite lightMechSprite;
        public Sprite mediumMechSprite;
        public Sprite heavyMechSprite;

        public event Action<string> OnMechInShopChanged;

        /// <summary>
        /// ActivateSavedMode calls SwitchMode with force on every show, so this starting value is
        /// replaced before the list is used.
        /// </summary>
        private Mode _currentMode = Mode.Shop;
        /// <summary>
        /// FillMechInfo calls SwitchButtonsMode with force, so this cached value never causes a
        /// refresh to be skipped there.
        /// </summary>
        private ButtonsMode _currentButtonsMode = ButtonsMode.SetAndUpgrade;

        /// <summary>
        /// Read by ParsePayload after the saved mode is restored, so a "Mode" entry here overrides
        /// the restored mode.
        /// </summary>
        private Dictionary<string, string> _payload;
        /// <summary>
        /// Static, so the snapshot is shared by every instance and outlives any single showing of
        /// the screen.
        /// </summary>
        private static MechSwitchSavedData _savedState;

        /// <summary>
        /// Non-null while a tab-switch fade runs. OnTabSwitch ignores further tab clicks until the
        /// fade-in callback sets it back to null.
        /// </summary>
        private Coroutine _switchCoroutine;
        /// <summary>
        /// Localization key for the lock text. It is formatted with the mech's league score limit.
        /// </summary>
        private const string _lockedByLeagueScore = "league/lock_shop";

        /// <summary>
        /// Localization key for the promote button label.
        /// </summary>
        private static string KeyPromote = "feature/promote/rankup";

        public void SetPayload(Dictionary<string, string> payload)
        {
            _payload = payload;
        }

        /// <summary>
        /// The order matters. The mode must be restored first so the tab sync below selects the
        /// right tab, and the payload runs last so it can override both.
        /// </summary>
        protected override void OnShowActions()
        {
            base.OnShowActions();
            
            ActivateSavedMode();
            
            _updateDepotButtonTab();
            
            ParsePayload();
        }

        private void _updateDepotButtonTab()
        {
            // The first tab button is the depot tab; it is only clickable while at least one
            // vehicle is outside every preset.
            var btn = shopDepotTab.tabButtons[(int)Mode.Depot];
            btn.SetButtonInteractable(MenuContext.GaragePresetsService.GetPresetFreeMechs().Count > 0);
            
            // Selects the tab that matches the mode ActivateSavedMode chose. If this raises
            // onTabChanged, OnTabSwitch ignores it because the index equals _currentMode.
            shopDepotTab.SelectTab((int)_currentMode);
        }

        protected override void OnDoubleClick(int slot)
        {
            base.OnDoubleClick(slot);

            // Only a double-click on the already-selected slot acts. In the shop it opens the info
            // popup, but only while the info button is enabled, which LockControls prevents during
            // movement. In the depot it equips the mech directly.
            if (_selectedMechIndex == slot)
            {
                if (_currentMode == Mode.Shop)
                {
                    if (infoButton != null && infoButton.interactable)
                    {
                        OnInfoButtonClicked();
                    }
                }
                else
                {
                    SetSelectedMech();
                }
            }
        }

        protected override void OnStartDragging()
        {
            base.OnStartDragging();

            LockControls();
        }

        /// <summary>
        /// Disables buy, info, sale, upgrade and equipment-toggle buttons while the 3D list moves,
        /// so no action can target a mech that is about to change. UnlockControls re-enables
        /// toggles, info and sale. Buy and upgrade get a new state only when FillMechInfo sets them
        /// again. saleButton and toggleEquipmentButtons are used without null checks, so they must
        /// be assigned.
        /// </summary>
        private void LockControls()
        {
            if (buyMechButton != null)
            {
                buyMechButton.SetToSimpleLocked(false);
            }

            if (infoButton != null)
            {
                infoButton.interactable = false;
                // The 0.3 alpha dims the info button to show it is disabled.
                infoButton.image.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
            }

            saleButton.interactable = false;

            if (upgradeButton != null)
            {
                upgradeButton.SetToSimpleLocked(false);
            }

            for (int i = 0; i < toggleEquipmentButtons.Length; ++i)
            {
                if (toggleEquipmentButtons[i] != null)
                {
                    toggleEquipmentButtons[i].SetToSimpleLocked(false);
                }
            }
        }

        protected override void On3DListStartSnapping(Garage3DMechList list3D)
        {
            LockControls();
        }

        protected override void UpdateMechInfo()
        {
            // With no selection, FillMechInfo(null) switches the buttons to None.
            if (_selectedMech == null)
            {
                FillMechInfo(null);
                return;
            }

            // In depot mode the selected mech is fetched again from the garage by id, so the info
            // reflects current data. In the shop the cached object is used as it is.
            if (_currentMode != Mode.Shop)
            {
                _selectedMech = Player.garage.GetMechInfoById(_selectedMech.Id);
                
                // The mech is gone from the garage. Fall back to the first listed mech, or, if the
                // list is empty, force the shop and select its tab (index 1).
                if (_selectedMech == null)
                {
                    if (_mechs.Count > 0)
                    {
                        _selectedMech = _mechs[0];
                    }
                    else
                    {
                        SwitchMode(Mode.Shop, true);
                        shopDepotTab.MakeTabSelected(1);
                        return;
                    }
                }

                if (_mechsList3D != null)
                {
                    _mechsList3D.SelectMechAndSnap(_selectedMech.Id);
                }
            }

            FillMechInfo(_selectedMech);
        }

        protected override void UpdateMechsList()
        {
            // Rebuilds _mechs from the source for the current mode. The depot list is then
            // filtered, and the depot tab is enabled or disabled to match.
            switch (_currentMode)
            {
                case Mode.Shop:
                    _mechs = ShopMechsService.GetShopMechs();
                    break;
                case Mode.Depot:
                    _mechs = Player.garage.GetMechsFullInfos();
                    FilterMechsForDepot();
                    break;
            }

            UpdateTabs();
        }

        /// <summary>
        /// The depot hides the mech already in the slot being changed and every mech in the active
        /// preset. The rest are sorted by preset index, highest first, so mechs from other presets
        /// come before mechs in no preset (negative index). Example: indices 2, -1, 1 become 2, 1,
        /// -1.
        /// </summary>
        private void FilterMechsForDepot()
        {
            var slot = MenuContext.CoreGameUI.ChangingGarageSlot;
            var targetMech = MenuContext.GaragePresetsService.GetPresetMechBySlot(slot);
            
            if (targetMech != null)
                _mechs.RemoveAll(x => x.Id == targetMech.id);
                     
            _mechs.RemoveAll(x => Player.garage.GetPresetIndex(x.Id) == MenuContext.GaragePresetsService.ActivePreset);
            _mechs = _mechs.OrderByDescending(x => Player.garage.GetPresetIndex(x.Id)).ToList();
        }

        private void UpdateTabs()
        {
            // The depot tab is enabled only while CanGoToDepot holds.
            if (!CanGoToDepot())
            {
                shopDepotTab.DisableTab((int)Mode.Depot);
            }
            else
            {
                shopDepotTab.EnableTab((int)Mode.Depot);
            }
        }

        private void SwitchMode(Mode newMode)
        {
            SwitchMode(newMode, false);
        }

        private void SwitchMode(Mode newMode, bool force)
        {
            // With force the mode is rebuilt even if it is unchanged. Show and payload handling
            // rely on this to refresh the list.
            if (!force && _currentMode == newMode)
            {
                return;
            }

            _currentMode = newMode;

            if (_currentMode == Mode.Depot)
            {
                // Entering the depot posts an optional-resource message for hard and soft
                // currency. In the shop, FillMechInfo instead sends one built from the selected
                // mech's cost.
                MailMessenger.AddMessageToInbox(new OptionalResourceMailMessage(new Price.CurrencyType[] { Price.CurrencyType.HARD, Price.CurrencyType.SOFT }));
            }
            
            // Clearing the selection before rebuilding the list keeps a mech from the previous
            // mode from being carried over.
            _selectedMech = null;

            Update3DMechsList();

            if (newMode == Mode.Depot)
            {
                // In the depot, the first mech outside every preset is preferred. Because of the
                // sort order these come after mechs from other presets, so index 0 would usually
                // not be one of them.
                var presetFreeMech = _mechs.Find(x => Player.garage.GetPresetIndex(x.Id) < 0);

                if (presetFreeMech != null)
                {
                    _selectedMechIndex = _mechs.IndexOf(presetFreeMech);
                    SelectMech(_selectedMechIndex);
                }
                else
                {
                    SelectMech(0);
                }
            }
            else
            {
                SelectMech(0);
            }

            // Saving here means the next showing of the screen returns to this mode and index.
            MakeSelectedMechVisible(true);
            SaveState();
        }

        private void SwitchButtonsMode(ButtonsMode newMode, bool force)
        {
            if (!force && _currentButtonsMode == newMode)
            {
                return;
            }

            // SetAndUpgrade and SetAndPromote share the set-and-upgrade group. The upgrade and
            // promote groups below pick which variant of its second button is visible.
            setAndUpgradeButtonsGroup.SetActive(newMode == ButtonsMode.SetAndUpgrade || newMode == ButtonsMode.SetAndPromote);
            setButtonsGroup.SetActive(newMode == ButtonsMode.SingleSetup);

            // _selectedMech may be null here, e.g. for ButtonsMode.None.
            if (_selectedMech != null)
            {
                // Both set buttons get the mech's preset index, which is negative when the mech is
                // in no preset.
                setAndUpgradeMechButton.SetPreset(Player.garage.GetPresetIndex(_selectedMech.Id));
                setMechButton.SetPreset(Player.garage.GetPresetIndex(_selectedMech.Id));
            }

            buyButtonsGroup.SetActive(newMode == ButtonsMode.SingleBuy);
            upgradeButtonsGroup.SetActive(newMode == ButtonsMode.SetAndUpgrade);
            promoteButtonsGroup.SetActive(newMode == ButtonsMode.SetAndPromote);

            // The sale button appears only for modes that offer setup, only when the server
            // enables item sale, and only for a mech in no preset. Example: a mech in preset 0 has
            // index 0, so the button is hidden.
            bool active = (newMode == ButtonsMode.SetAndUpgrade || newMode == ButtonsMode.SetAndPromote || newMode == ButtonsMode.SingleSetup) &&
                          Player.serverCustomParamsData.itemsSaleEnabled;
            if (_selectedMech != null && Player.garage.GetPresetIndex(_selectedMech.Id) < 0)
            {
                saleButton.gameObject.SetActive(active);
            }
            else
            {
                saleButton.gameObject.SetActive(false);
            }
        }

        protected override void SubscribeToComponets()
        {
            // Each subscription here is undone in UnsubscribeFromComponets.
            base.SubscribeToComponets();

            if (shopDepotTab != null)
            {
                shopDepotTab.onTabChanged += OnTabSwitch;
            }

            MenuContext.Mechs.onMechSwitched += OnMechSwitched;

            MailMessenger.Subscribe<ItemUpdatedMessage>(this);
            MailMessenger.Subscribe<ItemSoldMessage>(this);
        }

        protected override void UnsubscribeFromComponets()
        {
            base.UnsubscribeFromComponets();

            if (shopDepotTab != null)
            {
                shopDepotTab.onTabChanged -= OnTabSwitch;
            }

            // MenuContext.Mechs is null-checked only on the way out, so unsubscribing still works
            // if it is already gone.
            if (MenuContext.Mechs != null)
            {
                MenuContext.Mechs.onMechSwitched -= OnMechSwitched;
            }

            MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);
            MailMessenger.Unsubscribe<ItemSoldMessage>(this);
        }

        public void OnBackClick()
        {
            // Clearing the snapshot makes the next opening choose its mode from
            // ShouldOpenDepotOnStartup again.
            ClearSavedState();
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }

        public void OnInfoButtonClicked()
        {
            // Expects a selected mech. Callers reach it through the info button or a double-click
            // on the selected slot.
            UniversalPopup.CreateSimple(_selectedMech.Name, _selectedMech.Description, null);
        }

        public void OnSellButtonClicked()
        {
            // Passing true to CanSell gates the sale popup. The popup is given the item type and
            // the mech id.
            if (_selectedMech.CanSell(true))
            {
                SalePopup.Create(UpgradeType.mech, _selectedMech.Id);
            }
        }

        public void OnMechViewClick()
        {
            UIScreen.Show(ScreensManager.Screens.MechView, null);
        }

        public void OnMechAssignClick()
        {
            SetSelectedMech();
        }

        public void OnMechBuyClick()
        {
            BuySelectedMech();
        }

        public void OnMechUpgradeClick()
        {
            UpgradeOrSkipSelectedMech();
        }

        public void OnMechInfoClick()
        {
        }

        private void ParsePayload()
        {
            string payloadValue;
            // The "Mode" value must be the exact name of a Mode member, because Enum.Parse throws
            // on any other text.
            if (_payload == null || !_payload.TryGetValue("Mode", out payloadValue)) return;

            var sortByMode = (Mode)Enum.Parse(typeof(Mode), payloadValue);
            SwitchMode(sortByMode, true);

            // An optional "Currency" entry jumps to a mech priced in that currency. The code
            // averages the list indices of every mech whose cost has a positive amount of it.
            // Example: matches at indices 1, 4 and 6 give 11 / 3 = 3 with integer division, so
            // mech 3 is selected.
            if (!_payload.TryGetValue("Currency", out payloadValue)) return;

            var index = 0;
            var count = 0;

            for (int i = 0; i < _mechs.Count; i++)
            {
                long money;
                if (!_mechs[i].Cost.Money.TryGetValue(Price.CurrencyTypeByString(payloadValue), out money)) continue;
                if (money <= 0) continue;

                index += i;
                count++;
            }

            if (count > 0)
            {
                SwitchMech(index / count, true);
            }
        }

        private IEnumerator Switch(int tabIdx)
        {
            // Touch input stays off from the freeze until the fade-in finishes, so the list cannot
            // be dragged while it is rebuilt.
            touchInput.gameObject.SetActive(false);

            yield return StartCoroutine(MenuContext.CoreGameUI.UIRoot.FadeInOutController.FreezeScreen());

            MenuContext.CoreGameUI.UIRoot.FadeInOutController.StartFadeOut(
                () =>
                {
                    // The mode switches while the screen is fully faded out, which hides the list
                    // rebuild. The cast relies on tab order matching the Mode values.
                    SwitchMode((Mode)tabIdx);

                    MenuContext.CoreGameUI.UIRoot.FadeInOutController.StartFadeIn(
                        () =>
                        {
                            touchInput.gameObject.SetActive(true);
                            _switchCoroutine = null;
                        });
                });
        }

        private void OnTabSwitch(int tabIdx)
        {
            // Ignores clicks while a switch is running and clicks on the current tab.
            if (_switchCoroutine != null || tabIdx == (int)_currentMode)
                return;

            _switchCoroutine = StartCoroutine(Switch(tabIdx));
        }

        protected override void FillMechInfo(MechFullInfo mech)
        {
            base.FillMechInfo(mech);

            UnlockControls();

            // The shards panel is hidden on every fill and set up again only in the shop-price
            // branch below.
            ShardsGarageBlockPanel.Disable();

            if (mech == null)
            {
                SwitchButtonsMode(ButtonsMode.None, true);

                return;
            }

            // The checks run in order of priority. A new, unowned mech is bought (SingleBuy);
            // otherwise a non-upgradable one is only set up (SingleSetup); otherwise a pending
            // rank-up shows promote (SetAndPromote); and anything left gets SetAndUpgrade.
            ButtonsMode buttonsMode = ButtonsMode.SetAndUpgrade;

            if (_selectedMech.IsNew)
            {
                buttonsMode = ButtonsMode.SingleBuy;
            }
            else if (!_selectedMech.IsUpgradable)
            {
                buttonsMode = ButtonsMode.SingleSetup;
            }
            else if (_selectedMech.NextUpgradeRank)
            {
                buttonsMode = ButtonsMode.SetAndPromote;
            }

            ShowMechWeight(MechWeightType.NA);
            SwitchButtonsMode(buttonsMode, true);

            // The upgrade button reflects the next level. Example: if the next level needs player
            // level 12 and the player is level 10, it is locked with "NeedLvl" formatted with 12.
            // Otherwise a running upgrade shows a timer with the hard-currency skip cost and the
            // remaining seconds, and an idle one shows the Upgrade label.
            if (buttonsMode == ButtonsMode.SetAndUpgrade && upgradeButton != null && upgradeButton.gameObject.activeInHierarchy)
            {
                MechFullInfo nextLevel = mech.CloneNextLevel() as MechFullInfo;

                if (nextLevel.MinPlayerLevel > Player.level)
                {
                    upgradeButton.SetToLockedState(string.Format(Localization.GetText("NeedLvl"), nextLevel.MinPlayerLevel));
                }
                else if (_selectedMech.IsUpgrading)
                {
                    upgradeButton.SetToTimerState(mech.GetUpgradeSkipHCCost(), Price.CurrencyType.HARD, mech.UpgradeRestTimeSec);
                }
                else if (_selectedMech.IsUpgradable)
                {
                    upgradeButton.SetToSimpleState(Localization.GetText("Upgrade"));
                }
            }

            // The promote button shows the same timer while an upgrade runs, and otherwise the
            // promote label.
            if (buttonsMode == ButtonsMode.SetAndPromote && promoteButton != null && promoteButton.gameObject.activeInHierarchy)
            {
                if (_selectedMech.IsUpgrading)
                {
                    promoteButton.SetToTimerState(mech.GetUpgradeSkipHCCost(), Price.CurrencyType.HARD, mech.UpgradeRestTimeSec);
                }
                else
                {
                    promoteButton.SetToSimpleState(Localization.GetText(KeyPromote));
                }
            }

            // The buy button is set up in every buttons mode, even when its group is hidden. It is
            // locked by player level first and then by league. Example: with a limit of 500 and a
            // score of 600, it is still locked while the player is not qualified.
            if (buyMechButton != null)
            {
                if (_selectedMech.MinPlayerLevel > Player.level)
                {
                    buyMechButton.SetToLockedState(string.Format(Localization.GetText("NeedLvl"), _selectedMech.MinPlayerLevel));
                    OptionalResourceMessagesUtils.SendDefaultOptionalResources();
                }
                else if (_selectedMech.LeagueScoreLimit > 0 &&
                         (MenuContext.LeagueManager.PlayerScore < _selectedMech.LeagueScoreLimit ||
                          !MenuContext.LeagueManager.PlayerIsQualified))
                {
                    buyMechButton.SetToLockedState(string.Format(Localization.GetText(_lockedByLeagueScore),
                        _selectedMech.LeagueScoreLimit));
                    OptionalResourceMessagesUtils.SendDefaultOptionalResources();
                }
                else
                {
                    buyMechButton.SetToPriceState(Localization.GetText("Buy"),
                        _selectedMech.Cost);
                    
                    // Shard setup and the price-based resource message happen only in the shop.
                    // OnMechInShopChanged fires in both modes when the price is shown.
                    if (_currentMode == Mode.Shop)
                    {
                        ShardsGarageBlockPanel.Setup(_selectedMech.Cost, _selectedMech.TypeId);
                        _selectedMech.Cost.SendOptionalResourceMailMessage(_selectedMech.TypeId);
                    }

                    OnMechInShopChanged.SafeInvoke(_selectedMech.TypeId);
                }
            }

            SetupSkinButton(mech);
        }

        /// <summary>
        /// Reverses LockControls for the equipment toggles, the info button and the sale button.
        /// </summary>
        private void UnlockControls()
        {
            for (int i = 0; i < toggleEquipmentButtons.Length; ++i)
            {
                if (toggleEquipmentButtons[i] != null)
                {
                    toggleEquipmentButtons[i].SetToSimpleLocked(true);
                }
            }

            if (infoButton != null)
            {
                infoButton.interactable = true;
                infoButton.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            saleButton.interactable = true;
        }

        private void ShowMechWeight(MechWeightType weightType)
        {
            // The image is activated first so the three weight cases show it, and the NA case then
            // hides it again.
            mechWeightImage.gameObject.SetActive(true);
            switch (weightType)
            {
                case MechWeightType.NA:
                    mechWeightImage.gameObject.SetActive(false);
                    break;
                case MechWeightType.Light:
                    mechWeightImage.sprite = lightMechSprite;
                    mechWeightText.text = Localization.GetText("light");
                    break;
                case MechWeightType.Medium:
                    mechWeightImage.sprite = mediumMechSprite;
                    mechWeightText.text = Localization.GetText("medium");
                    break;
                case MechWeightType.Heavy:
                    mechWeightImage.sprite = heavyMechSprite;
                    mechWeightText.text = Localization.GetText("heavy");
                    break;
                default:
                    break;
            }
        }

        protected override void SaveState()
        {
            base.SaveState();

            // A new object replaces the old one, so the previous snapshot is not changed.
            _savedState = new MechSwitchSavedData
            {
                SelectedMechIndex = _selectedMechIndex,
                Mode = _currentMode
            };
        }

        protected override void ClearSavedState()
        {
            base.ClearSavedState();
            _savedState = null;
        }

        protected override void ActivateSavedMode()
        {
            if (_savedState != null)
            {
                MechSwitchSavedData savedData = _savedState;
                // With saved data, the forced switch first selects its own default mech, and then
                // the saved index overrides that choice.
                SwitchMode(savedData.Mode, true);
                SelectMech(savedData.SelectedMechIndex);
                MakeSelectedMechVisible(true);
            }
            else if (ShouldOpenDepotOnStartup())
            {
                SwitchMode(Mode.Depot, true);
                shopDepotTab.MakeTabSelected(0);
            }
            else
            {
                SwitchMode(Mode.Shop, true);
                shopDepotTab.MakeTabSelected(1);
            }
        }

        /// <summary>
        /// With presets available, the depot is reachable when any mech is preset-free or sits in
        /// another preset. ShouldOpenDepotOnStartup opens it automatically only in the first case.
        /// Without presets, both use FreeAllMechsCount.
        /// </summary>
        private bool CanGoToDepot()
        {
            if (Player.PresetsServerData.Available)
            {
                return Player.garage.PresetFreeMechsCount > 0 || MenuContext.GaragePresetsService.HasMechsInOtherPresets();
            }
            return Player.garage.FreeAllMechsCount > 0;
        }

        private bool ShouldOpenDepotOnStartup()
        {
            if (Player.PresetsServerData.Available)
            {
                return Player.garage.PresetFreeMechsCount > 0;
            }
            return Player.garage.FreeAllMechsCount > 0;
        }

        private void OnMechSwitched(MechFullInfo mech)
        {
            // Stores this screen's selection rather than the mech passed in, drops the snapshot,
            // and returns to the Garage screen.
            MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;
            ClearSavedState();
            UIScreen.Show(ScreensManager.Screens.Garage, null);
        }

        private void BuySelectedMech()
        {
            // Buying needs a garage slot being changed (index 0 or above), a selection, and a mech
            // that is not yet owned.
            if (MenuContext.CoreGameUI.ChangingGarageSlot < 0)
            {
                return;
            }

            if (_selectedMech == null)
            {
                return;
            }

            if (!_selectedMech.IsNew)
            {
                return;
            }

            // The button stays locked during the purchase. The first callback unlocks it again if
            // the button still exists.
            buyMechButton.SetToSimpleLocked(false);

            // The current screen type name is passed as a string to BuyMech.
            MenuContext.Mechs.BuyMech(_selectedMech, MenuContext.CoreGameUI.ChangingGarageSlot, MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString(), () =>
            {
                if (buyMechButton != null)
                {
                    buyMechButton.SetToSimpleLocked(true);
                }
            }, null);
        }

        private void SetSelectedMech()
        {
            // The same slot and selection guards as buying apply. The selection is recorded before
            // EquipMech is called.
            if (MenuContext.CoreGameUI.ChangingGarageSlot < 0)
            {
                return;
            }

            if (_selectedMech == null)
            {
                return;
            }

            MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;
            MenuContext.Mechs.EquipMech(_selectedMech, MenuContext.CoreGameUI.ChangingGarageSlot);
        }

        private void UpgradeOrSkipSelectedMech()
        {
            if (_selectedMech == null)
            {
                return;
            }

            // Upgrade and skip are both handled by the shared helper, with "mech_switch" as the
            // source tag.
            BaseUIScreenPartUtils.OnUpgradeButtonClicked(_selectedMech, "mech_switch");
        }

        private void SetupSkinButton(MechFullInfo mech)
        {
            // In the shop, or when skins are off, only the view button is shown.
            if (_currentMode == Mode.Shop || !Player.skinsEnabled)
            {
                skinButton.gameObject.SetActive(false);
                viewButton.gameObject.SetActive(true);

                return;
            }

            // The skin button appears if any in-shop skin of this mech type exists in the skin
            // resources, or if the mech has more than one acquired skin. Otherwise the view button
            // takes its place.
            List<SkinTypeMessage> skins = SkinAdapter.GetSkins(mech.TypeId);
            bool hasInshopSkin = false;

            foreach (SkinTypeMessage skin in skins)
            {
                if (!skin.inShop) continue;
                var skinIndex = ResourceProvider<ISkin>.instance.GetIndex(AbstractFullInfo.FullSkinId(_selectedMech.TypeId, skin.id));

                if (skinIndex != -1)
                {
                    hasInshopSkin = true;

                    break;
                }
            }

            bool hasSkin = hasInshopSkin || (mech.AcquiredSkins != null && mech.AcquiredSkins.Count > 1);
            skinButton.gameObject.SetActive(hasSkin);
            viewButton.gameObject.SetActive(!hasSkin);

            if (hasSkin)
            {
                int count = 0;
                bool listIsNull = mech.AcquiredSkins == null;

                foreach (SkinTypeMessage skin in skins)
                {
                    // Counts skins that are in the shop, equal to the mech's current SkinId, or in
                    // its acquired list, and skips any others.
                    if (!skin.inShop && !mech.SkinId.Equals(AbstractFullInfo.FullSkinId(mech.TypeId, skin.id)))
                    {
                        if (listIsNull || mech.AcquiredSkins.Find(s => s.Equals(skin.id)) == null)
                        {
                            continue;
                        }
                    }


                    int skinItemsCount = 0;
                    var skinIndex = ResourceProvider<ISkin>.instance.GetIndex(AbstractFullInfo.FullSkinId(mech.TypeId, skin.id));

                    // A counted skin must also resolve in the skin resources (index not -1).
                    if (skinIndex != -1)
                    {
                        skinItemsCount++;
                    }

                    if (skinItemsCount > 0)
                    {
                        count++;
                    }
                }

                // Shows one less than the count. Example: three qualifying skins display "2".
                skinCounterText.text = (count - 1).ToString();
            }
        }

        public void MailReceived(ItemUpdatedMessage message)
        {
            // Only updates to mech items trigger a refresh.
            if (message.Item == null || !(message.Item is MechFullInfo))
            {
                return;
            }

            RefreshMechsInfo();
        }
        public void MailReceived(ItemSoldMessage message)
        {
            // After a mech sale the list is refreshed and the 3D list snaps to the saved index,
            // clamped to the last entry. Example: saved index 5 with 5 mechs left selects index 4.
            // This needs a saved snapshot, which SwitchMode writes, and a non-empty list.
            if (message.type == UpgradeType.mech)
            {
                RefreshMechsInfo();
                int index = Mathf.Min(_savedState.SelectedMechIndex, _mechs.Count - 1);
                
                _mechsList3D.SelectMechAndSnap(_mechs[index].Id);
            }
        }
    }
}
