/*
 * Unity view of the regular-chest screen. It exposes four signals that the mediator listens to and
 * methods the mediator calls to push chest data, the centred chest, the league division and a
 * per-frame countdown. Each child-element property resolves its element by a "#" key on every
 * read, without caching. On registration it sets the localized header and hint and forwards the
 * back button to OnBack. It also installs a setup callback so that each chest item renderer
 * forwards its three signals to this view's signals and is disposed with it.
 */
namespace MVCS.View.Chest {
    using System;
    using BattleMechs.Client.Message;
    using Game.Localization;
    using GameUI;
    using Solvovel.App.Components.Links;
    using Solvovel.App.Components.Links.Common;
    using Solvovel.App.Utils.DisposableManagement;
    using Solvovel.App.Utils.Extensions;
    using Widgets;
    using strange.extensions.signal.impl;
    using UnityEngine;
    using UnityEngine.UI;

    public class RegularChestView : ScreenPartView
    {
        /// <summary>
        /// A serialized league colour set. It is handed to every chest item renderer and used to
        /// colour the league widget.
        /// </summary>
        [SerializeField]
        private LeagueIconCollection _colors;

        [HideInInspector]
        public readonly Signal OnBack = new Signal();

        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnOpenRegularChests = new Signal<ChestRewardMessageWrapper>();

        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnOpenChestRewardDetails = new Signal<ChestRewardMessageWrapper>();

        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnShowVideoAd = new Signal<ChestRewardMessageWrapper>();

        //------
        private Text HeaderText {
            get {
                return _.GetComponent<Text>("#header");
            }
        }

        //------
        private Text TooltipText {
            get {
                return _.GetComponent<Text>("#helpText");
            }
        }

        //------
        private ButtonLinks BackButton {
            get {
                return _.RequireLinks<ButtonLinks>("#backButton");
            }
        }

        //------
        private LeagueDescriptionWidget LeagueInfo {
            get {
                return _.GetComponent<LeagueDescriptionWidget>("#leagueWidget");
            }
        }

        //------
        private ChestContainerDataGroup ChestContainerDataGroup {
            get {
                return _.RequireLinks<ChestContainerDataGroup>("#chestDataGroup");
            }
        }

        //------
        private ScrollRect ScrollRect {
            // Uses the same "#chestDataGroup" key as ChestContainerDataGroup, so the scroll rect
            // and the data group are looked up under one element.
            get {
                return _.GetComponent<ScrollRect>("#chestDataGroup");
            }
        }

        //------
        private HorizontalScrollrectPageSwitcher PageSwitcherLeft {
            get {
                return _.GetComponent<HorizontalScrollrectPageSwitcher>("#leftArrow");
            }
        }

        //------
        private HorizontalScrollrectPageSwitcher PageSwitcherRight {
            get {
                return _.GetComponent<HorizontalScrollrectPageSwitcher>("#rightArrow");
            }
        }

        //------
        protected override void OnRegister() {
            base.OnRegister();
            HeaderText.TrySetText(Localization.GetText("regular_chests/title"));
            TooltipText.TrySetText(Localization.GetText("regular_chests/hint_text"));
            BackButton.OnClick.MapListener(OnBack.Dispatch).DisposeWith(this);
            // Registers SetupChestItem as the setup callback for chest renderers, so wiring
            // happens per item instead of here.
            ChestContainerDataGroup.SetupItem(SetupChestItem);
        }

        //------
        private void SetupChestItem(ChestContainerItemRenderer item) {
            // The colour set must reach each item before its data is shown, because label and
            // league colours are read from it.
            item.SetLeagueColorCollection(_colors);
            item.OnOpenRegularChests.MapListener<ChestRewardMessageWrapper>(OnOpenRegularChests.Dispatch).DisposeWith(this);
            item.OnOpenRewardDetails.MapListener<ChestRewardMessageWrapper>(OnOpenChestRewardDetails.Dispatch).DisposeWith(this);
            item.OnShowVideoAd.MapListener<ChestRewardMessageWrapper>(OnShowVideoAd.Dispatch).DisposeWith(this);
            // The renderer itself is also disposed together with this view, along with its signal
            // mappings.
            item.DisposeWith(this);
        }

        //------
        public void SetChestsData(Collection<ChestRewardMessageWrapper> chestsData) {
            ChestContainerDataGroup.SetData(chestsData);
            // Both arrows get the same count taken from the chest list, so with 5 chests each
            // switcher is given 5 for the shared scroll rect.
            PageSwitcherLeft.SetPageCount(chestsData.Count, ScrollRect);
            PageSwitcherRight.SetPageCount(chestsData.Count, ScrollRect);
        }

        //------
        public void CenterOnChest(int index) {
            ChestContainerDataGroup.CenterOn(index);
        }

        //------
        public void SetLeagueData(IdWithLong division) {
            if (division != null) {
                // The division's value is cast to int and passed as both the second and the third
                // argument of SetLeague.
                int divisionId = (int)division.value;
                LeagueInfo.gameObject.SetActive(true);
                LeagueInfo.SetLeague(division.id, divisionId, divisionId, _colors.GetColor(division.id));
                LeagueInfo.SetHeader(Localization.Localize("regular_chests/your_league"));
            } else {
                // A null division hides the whole league widget instead of showing partial data.
                LeagueInfo.gameObject.SetActive(false);
            }
        }

        public void SetDeltaTimeNewChest(float chestDeltaTime)
        {
            // Every renderer currently in Items gets the same delta on each call, which the
            // mediator makes once per frame.
            ChestContainerDataGroup.Items.ForEach( chestRenderer => chestRenderer.SetDeltaTime(chestDeltaTime) );
        }
    }
}
