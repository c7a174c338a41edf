/*
 * Lets the player pick one of their hangar presets or buy another. When the stored preset count
 * already equals MaxPresetsInStore, Create swaps the base dialog behaviour for
 * _behaviourNoResources. Init then fills the panel with all presets and marks the active one.
 * OnShow hooks the panel's Selected and Bought events. Selecting a valid index switches the active
 * set and closes the popup. Buying tries to switch to the newest preset, then either closes with a
 * tooltip or reloads the panel.
 */
using UnityEngine;
using Game.Core;
using GameUI.Presets;
using Game.Localization;
using Game.Mail;

namespace GameUI
{
    public class PresetsChoosePopup : Window
    {
        [SerializeField]
        private PresetsChoosePanel _panel;
        [SerializeField]
        private DialogBehaviour _behaviourNoResources;

        private const string BaloonTooltipKey = "hangars/purchased_text";
        private const float BaloonTooltipDurationMilliseconds = 2000;

        public static PresetsChoosePopup Create()
        {
            PresetsChoosePopup popup = UIUtils.InstantinateElement("UI/Popups/PresetsChoosePopup").GetComponent<PresetsChoosePopup>();
            if (Player.PresetsServerData.Count == Player.PresetsServerData.MaxPresetsInStore)
            {
                popup.BaseBehaviourPrefab = popup._behaviourNoResources;
            }
            popup.Init();
            return popup;
        }

        public override void OnShow()
        {
            base.OnShow();
            _panel.Selected += OnSelected;
            _panel.Bought += OnBought;
        }

        private void OnBought()
        {
            // HangarPresetsCount - 1 is the index of the last preset. With 3 presets it switches
            // to index 2, the one just bought.
            if (MenuContext.GaragePresetsService.TryChangeSet(Player.ServerPlayerData.HangarPresetsCount - 1))
            {
                Close();

				MailMessenger.AddMessageToInbox(new BaloonTooltipMalMessage(
                    BaloonTooltipKey, BaloonTooltipDurationMilliseconds));
            }
            else
            {
                // The switch failed, so Init redraws the panel from the current player data and
                // the popup stays open.
                Init();
            }
        }

        private void OnSelected(int i)
        {
            // An invalid index is logged and ignored, and the popup stays open.
            if (!MenuContext.GaragePresetsService.CanSelectPreset(i))
            {
                Debug.LogError("Preset change failed. Unsupported index " + i + " passed");
                return;
            }
            MenuContext.GaragePresetsService.TryChangeSet(i);
            _panel.MarkSelected(i);
            Close();
        }

        public override void OnHide()
        {
            _panel.Selected -= OnSelected;
            base.OnHide();
        }

        private void Init()
        {
            _panel.Init(PresetsChoosePanel.Type.ShowAll, MenuContext.GaragePresetsService.ActivePreset, new PresetsPlayerSource(),
                PresetsChoosePanel.SinglePresetBehaviour.ShowSingle);
        }

        public void OnInfoClicked()
        {
            UniversalPopup.Create(new UniversalPopupParameters()
            {
                CaptionText = Localization.GetText("hangars/name"),
                MainText = Localization.GetText("hangars/desc"),
                HideButton = true,
                OnHideAction = null,
                DialogType = UniversalPopupParameters.PopupType.InterruptDialogs
            });
        }

    }

}
