using System;
using Game.Core;
using Game.Mail;
using Game.Localization;
using Game.Utils;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace GameUI
{
    /// <summary>
    /// Hangar panel that shows one suggested next step. It recomputes on player load, item updates,
    /// preset changes, slot unlocks, mech purchase and mech switch.
    /// </summary>
    public class RecommendationUIScreenPart : BaseUIScreenPart, IMailSubscriber<ItemUpdatedMessage>, IMailSubscriber<PresetChangedMailMessage>, IMailSubscriber<GarageSlotUnlockedMailMessge>
    {
        /// <summary>
        /// SkipUpgrade means an upgrade timer is running and the button pays to finish it.
        /// OfferUpgrade covers every other suggestion. No means the panel is hidden.
        /// </summary>
        public enum State { SkipUpgrade, OfferUpgrade, No };

        [SerializeField] private ButtonForPopup _button;
        [SerializeField] private VideoAdButton _videoAdButton;
        [SerializeField] private Text _captionText;
        [SerializeField] private Text _infoText;
        [SerializeField] private GameObject _back;
        private State _state;

        /// <summary>
        /// The first server suggestion since the last refresh. It is kept so a preset change can
        /// re-run the local checks without a new server request.
        /// </summary>
        private SuggestionMessage _originalMessage;
        /// <summary>
        /// Working copy that the local checks overwrite (type, name, id, costs). Copying from
        /// _originalMessage each time keeps the stored server data unchanged.
        /// </summary>
        private readonly SuggestionMessage _item = new SuggestionMessage();

        private Holder _showAdHolder;

        private const string FreePremiumInfoTag = "OfferFreePremiumTry";
        private const string FreePremiumButtonTag = "OfferFreePremiumGet";

        private const string BuySlotTag = "OfferUpgradeBuySlot";
        private const string BuyRobotTag = "OfferUpgradeBuyRobot";
        private const string BuyWeaponTag = "OfferUpgradeBuyWeapon";
        /// <summary>
        /// Skip and offer captions share one localization key, so both states show the same
        /// heading.
        /// </summary>
        private const string MainLabelSkipTag = "OfferUpgradeMain";
        private const string MainLabelOfferTag = "OfferUpgradeMain";
        private const string BuyRobotOkTag = "OfferUpgradeBuyRobotOk";
        private const string BuyWeaponOkTag = "OfferUpgradeBuyWeaponOk";
        private const string UpgradeItemTag = "OfferUpgradeItem";
        private const string UpgradeSkipItemTag = "OfferSkipUpgradeItem";


        private const string KeyPromoteItem = "feature/promote/recommend";
        private const string KeyPromoteInProgress = "feature/promote/recommendskip";
        private const string KeyPromoteAction = "feature/promote/rankup";

        private const string VideoAdErrorTag = "videoad/error_popup";

        /// <summary>
        /// Start hidden in State.No. The server is only asked when player data is already loaded;
        /// otherwise playerLoadedEvent triggers the request later.
        /// </summary>
        protected override void OnShowActions()
        {
            base.OnShowActions();
            SubscribeToComponets();
            _state = State.No;
            Show(false);

            if (Player.isLoaded)
            {
                UpdateRecommendationFromServer();
            }
        }

        protected override void OnHideActions()
        {
            UnsubscribeFromComponets();
            // Releases any pending ad callback holder so an ad result cannot arrive after the
            // panel is hidden.
            Holder.SafeRelease(ref _showAdHolder);
            base.OnHideActions();
        }

        /// <summary>
        /// Hiding always works, but showing needs Player.isSuggestionsAvailable. When suggestions
        /// are off, the panel stays in whatever state it was in.
        /// </summary>
        private void Show(bool active)
        {
            if (Player.isSuggestionsAvailable || !active)
            {
                _back.SetActive(active);
            }
        }

        /// <summary>
        /// Called when the skip timer runs out. The skip offer is stale by then, so the panel hides
        /// until the next refresh.
        /// </summary>
        private void OnElipsed()
        {
            _state = State.No;
            Show(false);
        }

        private void UpdateRecommendationFromServer()
        {
            _state = State.No;
            Show(false);
            if (Player.serverPlayerData != null)
            {
                // Cleared so the next server reply becomes the new original. Otherwise
                // OfferUpgrade would keep reusing the old suggestion.
                _originalMessage = null;
                Player.OfferUpgrade(OfferUpgrade);
            }
        }

        /// <summary>
        /// Decides what to show, in priority order: the server's premium offer, then unequipped
        /// mech, running upgrade skip, empty slot, buying a slot, and last the server's upgrade or
        /// rank-up. The first match returns.
        /// </summary>
        private void OfferUpgrade(SuggestionMessage item)
        {
            _state = State.OfferUpgrade;

            // A re-run from MailReceived passes the stored message, so this keeps the first server
            // suggestion as the source.
            if (_originalMessage == null)
            {
                _originalMessage = item;
            }

            _item.type = _originalMessage.type;
            _item.name = _originalMessage.name;
            _item.id = _originalMessage.id;
            _item.hcCost = _originalMessage.hcCost;
            _item.scCost = _originalMessage.scCost;
            _item.rpCost = _originalMessage.rpCost;
            _item.count = _originalMessage.count;
            _item.level = _originalMessage.level;
            _item.displayLevel = _originalMessage.displayLevel;
            _item.currentMatchmakingLevel = _originalMessage.currentMatchmakingLevel;
            _item.nextMatchmakingLevel = _originalMessage.nextMatchmakingLevel;
            _item.rank = _originalMessage.rank;
            _item.analyticBundle = _originalMessage.analyticBundle;
            _item.completedQuests = _originalMessage.completedQuests;
            
            // Reset before each choice so timer, price or text left from an earlier state don't
            // stay on the button.
            _button.Reset();
            _videoAdButton.SetActive(false);

            Show(true);

            if (_item.type == "PREMIUM")
            {
                ShowInfo(string.Format(Localization.GetText(FreePremiumInfoTag, false), FontColor.GetActive(_item.count)), Localization.GetText(MainLabelOfferTag));
                _button.Set(new ButtonForPopupParameters { Text = Localization.GetText(FreePremiumButtonTag) });
            }
            else
            {
                var presetMechs = MenuContext.GaragePresetsService.GetPresetMechs(true);

                // This loop and the one below index presetMechs by slot up to MechSlotsCount, so
                // the list must have at least that many entries, with null for empty slots.
                for (var i = 0; i < Player.garage.MechSlotsCount; i++)
                {
                    var mech = presetMechs[i];
                    if (mech != null && !mech.IsFullyEquipped)
                    {
                        _item.type = "NEW_EQUIP";
                        _item.name = BuyWeaponTag;
                        _item.id = mech.Name;
                        // -1 level and costs mark a client-made suggestion that has no server
                        // price or level.
                        _item.level = -1;
                        _item.hcCost = -1;
                        _item.scCost = -1;
                        ShowInfo(string.Format(Localization.GetText(BuyWeaponTag, false), FontColor.GetActive(_item.id)), Localization.GetText(MainLabelOfferTag));
                        _button.Set(new ButtonForPopupParameters { Text = Localization.GetText(BuyWeaponOkTag) });

                        return;
                    }
                }
                
                var itemToUpgradeSkip = MenuContext.UpgradeController.CurrentUpgrade;
                if (itemToUpgradeSkip != null)
                {
                    _state = State.SkipUpgrade;

                    var labelContent = Localization.GetText(MainLabelSkipTag);
                    string infoContent;
                    if (itemToUpgradeSkip.NextUpgradeRank)
                    {
                        var levelFrom = itemToUpgradeSkip.Level;
                        // Promotion sets the level back to 1, so the target colour uses level 1 at
                        // the next rank. Example: level 10 rank 2 becomes level 1 rank 3.
                        var levelTo = 1;
                        var rankFrom = itemToUpgradeSkip.Rank;
                        var rankTo = itemToUpgradeSkip.Rank + 1;
                        var rankColorFrom = PromotionUtils.GetRecomendationRankColor(itemToUpgradeSkip.GetUpgradeType(), itemToUpgradeSkip.TypeId, levelFrom, rankFrom);
                        var rankColorTo = PromotionUtils.GetRecomendationRankColor(itemToUpgradeSkip.GetUpgradeType(), itemToUpgradeSkip.TypeId, levelTo, rankTo);
                        infoContent = string.Format(Localization.GetText(KeyPromoteInProgress, false), rankColorFrom, rankColorTo);
                    }
                    else
                    {
                        // Shows the level the item is upgrading to. Example: DisplayLevel 4 shows
                        // 5.
                        infoContent = string.Format(Localization.GetText(UpgradeSkipItemTag, false), FontColor.GetActive(itemToUpgradeSkip.Name), itemToUpgradeSkip.DisplayLevel + 1);
                    }
                    ShowInfo(infoContent, labelContent);
                    // The skip price is hard currency only; soft is 0.
                    _button.Set(new ButtonForPopupParameters { Price = new Price(0, itemToUpgradeSkip.GetUpgradeSkipHCCost()) });
                    _button.SetTimer(itemToUpgradeSkip.UpgradeRestTimeSec, OnElipsed);
                    // Only the skip state offers the ad option. Other states turn it off at line
                    // 126.
                    _videoAdButton.SetActive(true);
                    _videoAdButton.Refresh();
                    return;
                }
                else if (Player.garage.MechSlotsCount > MenuContext.GaragePresetsService.GetPresetMechsCount())
                {
                    for (var i = 0; i < Player.garage.MechSlotsCount; i++)
                    {
                        var mech = presetMechs[i];
                        if (mech == null)
                        {
                            _item.type = "NEW_MECH";
                            _item.name = BuyRobotTag;
                            _item.id = i.ToString();
                            _item.level = -1;
                            _item.hcCost = -1;
                            _item.scCost = -1;
                            break;
                        }
                    }
                    ShowInfo(Localization.GetText(_item.name, false), Localization.GetText(MainLabelOfferTag));
                    // If free mechs are available, the button uses the free-offer text instead of
                    // the buy text.
                    _button.Set(new ButtonForPopupParameters { Text = Localization.GetText(Player.garage.FreeAllMechsCount > 0 ? FreePremiumButtonTag : BuyRobotOkTag) });
                    return;
                }
                // Пытаемся увеличить количество слотов
                else if (Player.garage.MechSlotsCount < 2
                         || (_item.currentMatchmakingLevel + 1 == _item.nextMatchmakingLevel
                             && _item.currentMatchmakingLevel <= 2
                             && Player.garage.MechSlotsCount <= _item.currentMatchmakingLevel)
                         || (string.IsNullOrEmpty(_item.type) && Player.garage.MechSlotsCount < 4))
                {
                    // Costs are stored as int from the next-slot price, and the full Price is
                    // passed to the button.
                    _item.type = "OPEN_SLOT";
                    _item.hcCost = (int)Player.nextGarageSlotPrice.Get(Price.CurrencyType.HARD);
                    _item.scCost = (int)Player.nextGarageSlotPrice.Get(Price.CurrencyType.SOFT);
                    _item.name = BuySlotTag;
                    _item.level = -1;
                    ShowInfo(Localization.GetText(BuySlotTag, false), Localization.GetText(MainLabelOfferTag));
                    _button.Set(new ButtonForPopupParameters { Price = Player.nextGarageSlotPrice });
                    return;
                }
                // Пытаемся прокачать экипировку
                else if (_item.type == "UP_EQUIP")
                {
                    // The Name is taken from an EquipmentFullInfo built from the server id,
                    // replacing the raw name in _item.
                    var equip = new EquipmentFullInfo(_item.name, _item.level, _item.rank);
                    _item.name = equip.Name;
                    var content = string.Format(Localization.GetText(UpgradeItemTag, false), FontColor.GetActive(_item.name), _item.displayLevel);
                    var label = Localization.GetText(MainLabelOfferTag, true);
                    ShowInfo(content, label);
                    _button.Set(new ButtonForPopupParameters { Text = Localization.GetText("Upgrade") });
                    return;
                }
                // Пытаемся прокачать робота
                else if (_item.type == "UP_MECH")
                {
                    var mech = new MechFullInfo(_item.name, _item.level, _item.rank, string.Empty);
                    _item.name = mech.Name;
                    var content = string.Format(Localization.GetText(UpgradeItemTag, false), FontColor.GetActive(_item.name), _item.displayLevel);
                    var label = Localization.GetText(MainLabelOfferTag, true);
                    ShowInfo(content, label);
                    _button.Set(new ButtonForPopupParameters { Text = Localization.GetText("Upgrade") });
                    return;
                }
                // Пытаемся продвинуть экипировку
                else if (_item.type == "UP_RANK_EQUIP")
                {
                    var equipment = UpgradeController.FindUpgradable(UpgradeType.Equipment, _item.id);
                    // A rank-up is only shown if the item can still be upgraded and is at a rank
                    // step. Otherwise it falls through and the panel hides.
                    if (equipment.IsUpgradable && equipment.NextUpgradeRank)
                    {
                        ShowInfoRankUpdate(equipment);
                        return;
                    }
                }
                // Пытаемся продвинуть робота
                else if (_item.type == "UP_RANK_MECH")
                {
                    var mech = UpgradeController.FindUpgradable(UpgradeType.Mech, _item.id);
                    if (mech.IsUpgradable && mech.NextUpgradeRank)
                    {
                        ShowInfoRankUpdate(mech);
                        return;
                    }
                }
                
                // Если ничего не подошло, то выключаем рекоммендацию
                Show(false);
                _state = State.No;
            }
        }

        private void OnClick()
        {
            // Ignore clicks until player data is loaded.
            if (Player.serverPlayerData == null) return;

            // CurrentUpgrade is checked again because the upgrade may have ended since the panel
            // was drawn.
            if (_state == State.SkipUpgrade && MenuContext.UpgradeController.CurrentUpgrade != null)
            {
                MenuContext.CoreGameUI.ShowLoadingSplash();
                MenuContext.UpgradeController.SkipUpgrade(MenuContext.UpgradeController.CurrentUpgrade, "Hangar/quick_panel", 
                (item) =>
                {
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    // After the skip, the previous level tells whether the finished step was a
                    // rank-up. Either way the follow-up upgrade flow starts from the item that
                    // fits.
                    var prevItem = item.ClonePrevLevel();
                    if (prevItem.NextUpgradeRank)
                    {
                        MenuContext.UpgradeController.Upgrade(item, "Hangar/quick_panel");
                    }
                    else
                    {
                        MenuContext.UpgradeController.Upgrade(prevItem, "Hangar/quick_panel", true);
                    }
                },
                (status, code, message) =>
                {
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    // Validation failures show no error popup; every other failure shows the
                    // generic skip error.
                    if (code != ResponseError.ValidationFail)
                    {
                        ErrorPopup.Create(Localization.GetText("error/skip_upgrade", false));
                    }
                });
            }
            else if (_state == State.OfferUpgrade && _item != null)
            {
                if (_item.type == "PREMIUM")
                {
                    Player.GetFreePremium((item) =>
                    {
                        FreePremiumPopup.Create(_item.count);
                        // The panel is refreshed before the premium time is stored locally from
                        // the reply.
                        UpdateRecommendationFromServer();
                        Player.premiumRestTimeLong = item.premiumUntil;
                    });
                }
                else if (_item.type == "OPEN_SLOT")
                {
                    UniversalPopup.CreateOpenSlot(MenuContext.Mechs.BuyGarageSlot);
                }
                else if (_item.type == "NEW_MECH")
                {
                    // Покупаем нового робота
                        for (var i = 0; i < Player.garage.MechSlotsCount; i++)
                        {
                            var mech = MenuContext.GaragePresetsService.GetPresetMechInfoBySlot(i);
                            if (mech == null)
                            {
                                // Opens mech selection for the first empty slot. mech is always
                                // null here, so the selected mech is cleared.
                                MenuContext.CoreGameUI.ChangingGarageSlot = i;
                                MenuContext.CoreGameUI.GarageSelectedMech = mech;
                                UIScreen.Show(ScreensManager.Screens.ChangeMech);
                                return;
                            }
                        }
                }
                else if (_item.type == "NEW_EQUIP")
                {
                    for (var i = 0; i < Player.garage.MechSlotsCount; i++)
                    {
                        MechFullInfo mech = MenuContext.GaragePresetsService.GetPresetMechInfoBySlot(i);
                        if (mech != null && !mech.IsFullyEquipped)
                        {
                            MenuContext.CoreGameUI.GarageSelectedMech = mech;
                            UIScreen.Show(ScreensManager.Screens.MechEquip);
                            break;
                        }
                    }
                }
                else if (_item.type == "UP_MECH")
                {
                    MenuContext.UpgradeController.Upgrade(UpgradeType.Mech, _item.id, "Hangar/quick_panel");
                }
                else if (_item.type == "UP_EQUIP")
                {
                    MenuContext.UpgradeController.Upgrade(UpgradeType.Equipment, _item.id, "Hangar/quick_panel");
                }
                else if (_item.type == "UP_RANK_MECH")
                {
                    MenuContext.UpgradeController.Upgrade(UpgradeType.Mech, _item.id, "Hangar/quick_panel");
                }
                else if (_item.type == "UP_RANK_EQUIP")
                {
                    MenuContext.UpgradeController.Upgrade(UpgradeType.Equipment, _item.id, "Hangar/quick_panel");
                }
            }
        }

        /// <summary>
        /// Shows the ad; only when it finishes is the server asked to skip via video. The button is
        /// refreshed on both success and failure.
        /// </summary>
        public void OnSkipByAdClick()
        {
            if (MenuContext.UpgradeController.CurrentUpgrade == null)
            {
                return;
            }
            // The placement id is captured so the server call reports the same placement that was
            // shown.
            var videoPlacementId = VideoAdInGame.RecommendationProgress;
            _showAdHolder = PlayerContext.AdsService.ShowAd(
                videoPlacementId,
                () =>
                {
                    MenuContext.UpgradeController.UpgardeByVideo(MenuContext.UpgradeController.CurrentUpgrade, videoPlacementId,
                        (item) =>
                        {
                            _videoAdButton.Refresh();
                        },
                        (status, code, message) =>
                        {
                            _videoAdButton.Refresh();
                        });
                },
                (result) =>
                {
                    UniversalPopup.CreateSimple(Localization.GetText(VideoAdErrorTag, false));
                    _videoAdButton.Refresh();
                }
            );
        }

        #region ScreenPart methods

        private void ShowInfo(string infoText, string captionText)
        {
            _captionText.text = captionText;
            _infoText.text = infoText;
        }

        private void SubscribeToComponets()
        {
            Player.playerLoadedEvent += UpdateRecommendationFromServer;
            MailMessenger.Subscribe<PresetChangedMailMessage>(this);
            MailMessenger.Subscribe<ItemUpdatedMessage>(this);
            MailMessenger.Subscribe<GarageSlotUnlockedMailMessge>(this);

            if (MenuContext.Mechs != null)
            {
                MenuContext.Mechs.onMechBought += OnMechBought;
                MenuContext.Mechs.onMechSwitched += OnMechSwitched;
            }

            if (_button != null)
            {
                _button.OnClick += OnClick;
            }
        }


        private void UnsubscribeFromComponets()
        {
            Player.playerLoadedEvent -= UpdateRecommendationFromServer;
            MailMessenger.Unsubscribe<PresetChangedMailMessage>(this);
            MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);
            MailMessenger.Unsubscribe<GarageSlotUnlockedMailMessge>(this);

            if (MenuContext.Mechs != null)
            {
                MenuContext.Mechs.onMechBought -= OnMechBought;
                MenuContext.Mechs.onMechSwitched -= OnMechSwitched;
            }

            if (_button != null)
            {
                _button.OnClick -= OnClick;
            }
        }

        private void OnMechBought(MechFullInfo mech)
        {
            UpdateRecommendationFromServer();
        }

        private void OnMechSwitched(MechFullInfo mech)
        {
            UpdateRecommendationFromServer();
        }

        public void MailReceived(ItemUpdatedMessage message)
        {
            UpdateRecommendationFromServer();
        }

        /// <summary>
        /// Uses the stored server suggestion when there is one, so preset changes never send a new
        /// request.
        /// </summary>
        public void MailReceived(PresetChangedMailMessage message)
        {
            // Если UpdateRecommendationFromServer() будет сразу, то сработает быстрее, чем обновятся слоты пресета и рекомендация рассчитается неправильно
            // Лучше просто немедленно обновить все, что было при получении рекомендации с сервера.
            if (_originalMessage != null)
            {
                OfferUpgrade(_originalMessage);
            }
            else
            {
                UpdateRecommendationFromServer();
            }
        }

        private void ShowInfoRankUpdate(IUpgradableItem item)
        {
            // Same from/to rule as the skip branch: the level resets to 1 and the rank goes up by
            // one.
            var levelFrom = item.Level;
            var levelTo = 1; // Сбрасывается при промоушне
            var rankFrom = item.Rank;
            var rankTo = item.Rank + 1;
            var rankColorFrom = PromotionUtils.GetRecomendationRankColor(item.GetUpgradeType(), item.TypeId, levelFrom, rankFrom);
            var rankColorTo = PromotionUtils.GetRecomendationRankColor(item.GetUpgradeType(), item.TypeId, levelTo, rankTo);
                var content = string.Format(Localization.GetText(KeyPromoteItem, false), rankColorFrom, rankColorTo);
                ShowInfo(content, Localization.GetText(MainLabelOfferTag));
                _button.Set(new ButtonForPopupParameters { Text = Localization.GetText(KeyPromoteAction) });
        }

        public void MailReceived(GarageSlotUnlockedMailMessge message)
        {
            UpdateRecommendationFromServer();
        }

        #endregion
    }
}
