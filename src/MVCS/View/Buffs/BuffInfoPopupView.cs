/*
 * Popup that describes one buff. It shows the buff's icon and type tint, plus a localized hint
 * whose key is built from the buff's Kind, and its close button raises OnCloseClick.
 */
using System;
using BattleMechs.Client.Message.Buff;
using Game.Localization;
using GameUI;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;

namespace MVCS.View.Buffs
{
    public class BuffInfoPopupView : WindowView
    {
        public readonly strange.extensions.signal.impl.Signal
            OnCloseClick = new strange.extensions.signal.impl.Signal();

        [SerializeField] private Button _closeButton;
        [SerializeField] private GameObject _icon;
        [SerializeField] private TintSwitcher _color;
        [SerializeField] private Text _hint;

        private const string PrefabPath = "UI/Popups/BuffInfoPopup";

        /// <summary>
        /// SetData formats this with buff.Kind to build the localization key, so a Kind of X looks
        /// up "buffs/infoWindow/X".
        /// </summary>
        private const string DescriptionTagPrefix = "buffs/infoWindow/{0}";

        public static void Create()
        {
            var view = UIUtils.InstantinateElement(PrefabPath).GetComponent<BuffInfoPopupView>();
        }

        /// <summary>
        /// The close listener is tied to this view through DisposeWith, so no matching removal is
        /// written.
        /// </summary>
        protected override void OnRegister()
        {
            _closeButton.onClick.MapListener(OnCloseClick.Dispatch).DisposeWith(this);
        }
        
        public void SetData(BuffInfo buff)
        {
            ChangeIconById.Change(buff.GetIconId(), _icon);
            _color.SetTint(buff.Type);

            _hint.TrySetText(Localization.GetText(string.Format(DescriptionTagPrefix, buff.Kind)));
        }
    }
}
