/*
 * Popup window for a retargeting bonus. Create instantiates the prefab and sets its Model, and it
 * logs and returns null if the prefab or its component is missing. OnShow sets the currency icon
 * and amount from the model. OnHide first settles the inbox entry and then hides the window. It
 * registers the transaction through the service when the model has transaction info. Otherwise it
 * only asks the service to remove the read inbox entry.
 */
using Game.Core;
using Game.Inbox;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class RetargetingBonusPopup : Window
    {
        private const string PrefabPath = "UI/Popups/RetargetingBonusPopup";

        [SerializeField] private Text _startBonus;
        [SerializeField] private Image _iconCurrency;

        public RetargetingBonusNotification Model { get; private set; }

        public static RetargetingBonusPopup Create(RetargetingBonusNotification model)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath);
            if (popup == null)
            {
                Debug.LogFormat("[RetargetingBonusPresentPopup] Could'nt create popup at address: {0}", PrefabPath);
                return null;
            }

            var component = popup.GetComponent<RetargetingBonusPopup>();
            if (component == null)
            {
                Debug.LogFormat("[RetargetingBonusPresentPopup] no component of instantiated prefab: {0}", PrefabPath);
                return null;
            }

            // OnShow reads Model, so the popup relies on being shown after this assignment.
            component.Model = model;
            return component;
        }
        
        public override void OnShow()
        {
            base.OnShow();
            ChangeIconById.Change(Model.CurrencyType, _iconCurrency.gameObject);
            _startBonus.text = Model.CurrencyValue;
        }

        public override void OnHide()
        {
            // The entry is settled before base.OnHide runs.
            RegisterTransaction();
            base.OnHide();
        }

        private void RegisterTransaction()
        {
            // A missing model or missing transaction info skips registration and only tries to
            // remove the entry.
            if (Model == null || !Model.CorrectTransactionInfo)
            {
                RemoveFromInbox();
                return;
            }

            MenuContext.RetargetingBonusNotificationService.RegisterTransactionAndRemoveInbox(
                Model.ProfileServerInboxId,
                Model.Payload,
                Model.Signature,
                Model.Id);
        }

        protected void RemoveFromInbox()
        {
            // Nothing is removed when there is no model or its record has no notification.
            if (Model == null || Model.Notification == null)
            {
                return;
            }
            MenuContext.RetargetingBonusNotificationService.RemoveReadInbox(Model.Id);
        }
    }
}
