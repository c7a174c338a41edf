/*
 * Battle-chest info panel that shows the current chest type's icon and honor progress toward the
 * next chest. On register it resolves its children through a link node rooted at its own
 * transform. It forwards clicks on the open button as the OnOpenBattleChestsScreen signal and
 * draws from whatever summary SetData has stored by then. SetData itself only stores the message.
 */
using Game.Common;
using Game.Core;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Chest.Battle
{
    public class BattleChestsInfoPanelView : UnityView
    {
        [HideInInspector] public readonly Signal OnOpenBattleChestsScreen = new Signal();

        private ButtonLinks _openBattleChestsScreenButtonLink;
        private BattleMechs.Client.Message.Chest.BattleChestInfoLite _data;

        private ChangeIconById _chestIcon;
        private ProgressBarWidget _progressBarWidget;

        protected override void OnRegister()
        {
            base.OnRegister();

            // Rooting the link node here must come before the "#..." lookups below, which resolve
            // relative to this transform.
            _.SetRoot(transform);

            // RequireLinks is used for the button, while the icon and progress bar are fetched
            // with GetComponent from the link node.
            _openBattleChestsScreenButtonLink = _.RequireLinks<ButtonLinks>("#openBattleChestsButton");
            _openBattleChestsScreenButtonLink.OnClick.MapListener(OnOpenBattleChestsScreen.Dispatch)
                .DisposeWith(this);

            _chestIcon = _.GetComponent<ChangeIconById>("#openBattleChestsButton");
            _progressBarWidget = _.GetComponent<ProgressBarWidget>("#progressBarWidget");

            SetView();
        }

        protected override void OnRemove()
        {
            base.OnRemove();
            // Releases listeners registered with DisposeWith(this), including the button click
            // mapping.
            this.DisposeBy();
        }

        public void SetData(BattleMechs.Client.Message.Chest.BattleChestInfoLite chestStatus)
        {
            _data = chestStatus;
        }

        /// <summary>
        /// This is the only place the icon and bar are drawn, and it runs only from OnRegister. A
        /// null summary leaves both untouched.
        /// </summary>
        private void SetView()
        {
            if (_data == null)
            {
                return;
            }

            ChangeIconById.Change(_data.ChestType, _chestIcon.gameObject);
            // The bar gets the current honor and the honor needed for the next chest, for example
            // 40 of 100.
            _progressBarWidget.SetValue(_data.CurrentHonor, _data.NextChestHonor);
        }

        private readonly LinkNode _ = new LinkNode();
    }
}
