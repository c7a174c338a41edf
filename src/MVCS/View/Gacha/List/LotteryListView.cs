/*
 * Screen part for the lottery list. Back, social-link and set-widget clicks become parameterless
 * signals, and selection changes in a shared SelectGroup become OnSetSelected carrying the
 * selected renderer's settings. Each container renderer the data group sets up is registered for
 * disposal with this view and given the same SelectGroup, so the renderers share a single
 * selection. SetData fills the group and selects the first item, and SelectContainer selects an
 * item by container id.
 */
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using strange.extensions.signal.impl;

using GameUI;
using UnityEngine.Events;
using System.Collections.Generic;

using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using MVCS.View.Gacha.List.Widgets;

namespace MVCS.View.Gacha.List
{
    public class LotteryListView : ScreenPartView
    {
        public readonly Signal OnBackButtonClick = new Signal();
        public readonly Signal OnReadMoreButtonClick = new Signal();
        public readonly Signal OnSetButtonClick= new Signal();
        public readonly Signal<GachaContainerSettings> OnSetSelected = new Signal<GachaContainerSettings>();

        /// <summary>
        /// One group shared by every container renderer, so selecting one item goes through the
        /// same group as all the others.
        /// </summary>
        private readonly SelectGroup<GachaContainerItemRenderer> _selectGroup = new SelectGroup<GachaContainerItemRenderer>();

        ButtonLinks BackButton {
            get { return _.RequireLinks<ButtonLinks>("#backButton"); }
        }

        private LotteryListWidget SetWidget {
            get { return _.RequireLinks<LotteryListWidget>("#setWidget"); }
        }

        private SocialButton SnButtons {
            get {
                return _.RequireComponent<SocialButton>("#linkButtons");
            }
        }

        private GachaContainerDataGroup SetsDataGroup {
            get { return _.RequireLinks<GachaContainerDataGroup>("#itemsDataGroup"); }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            BackButton.OnClick
                .MapListener(OnBackButtonClick.Dispatch)
                .DisposeWith(this);

            SnButtons.OnClick
                .MapListener(OnReadMoreButtonClick.Dispatch)
                .DisposeWith(this);

            SetWidget.OnClick
                .MapListener(OnSetButtonClick.Dispatch)
                .DisposeWith(this);

            _selectGroup.OnSelect.MapListener(x =>
                {
                    OnSetSelected.Dispatch(x.Data);
                })
                .DisposeWith(this);
            
            // The set widget is disposed together with this view.
            SetWidget.DisposeWith(this);

            // Set up here, before any SetData call, so each renderer receives the SelectGroup that
            // its OnInitialize registers with.
            SetsDataGroup.SetupItem(InitSetItem);
        }

        public void SetData(List<GachaContainerSettings> data)
        {
            SetsDataGroup.SetData(data);
            // Selects the first renderer, if there is one, to make it the initial selection.
            SetsDataGroup.Items.GetSafe(0).May(_selectGroup.Select);
        }

        public void SetLink(ExternalLinks linkSettings)
        {
            SnButtons.Setup(linkSettings);
        }

        void InitSetItem(GachaContainerItemRenderer item)
        {
            item.DisposeWith(this);
            item.SelectGroup = _selectGroup;
        }
        

        public void SetupSetView(GachaContainerSettings settings)
        {
            SetWidget.Setup(settings);
        }

        public void SelectContainer(string lastSelectedContainerId) {
            // Matches on the renderer's settings Id. If no renderer matches, nothing is selected
            // and the current selection stays.
            var selectedSet = SetsDataGroup.Items
                
                    .Find(x => x.Data.Id == lastSelectedContainerId);
            
            selectedSet.May(_selectGroup.Select);
        }
    }
}
