/*
 * Informational buff shop popup that holds no data. Create instantiates the prefab, and on
 * register both the close and OK buttons raise the same OnCloseClick signal, leaving the listener
 * to close it.
 */
using GameUI;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Buffs
{
    public class BuffShopDetailsPopupView : WindowView
    {
        public readonly strange.extensions.signal.impl.Signal
            OnCloseClick = new strange.extensions.signal.impl.Signal();

        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _okButton;

        private const string PrefabPath = "UI/Popups/BuffShopDetailsPopup";

        public static void Create()
        {
            UIUtils.InstantinateElement(PrefabPath);
        }

        protected override void OnRegister()
        {
            // Both buttons raise one signal, so listeners cannot tell a close from an OK.
            _closeButton.onClick.MapListener(OnCloseClick.Dispatch).DisposeWith(this);
            _okButton.onClick.MapListener(OnCloseClick.Dispatch).DisposeWith(this);
        }
    }
}
