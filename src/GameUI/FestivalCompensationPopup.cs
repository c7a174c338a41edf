/*
 * Builds the festival compensation popup from a prefab. Create stores the rewards, the spent
 * currency and the notification id. OnShow fills the money label and adds one list element per
 * reward under the grid. OnHide clears the inbox notification by that id. Create must run before
 * the window shows, because OnShow reads the fields that Create sets.
 */
using BattleMechs.Client.Message;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Shows what a finished festival's leftover currency was exchanged for; closing it removes
    /// the inbox notification that announced the compensation.
    /// </summary>
    public class FestivalCompensationPopup : Window
    {
        [SerializeField]
        private RectTransform _grid;

        [SerializeField]
        private Text _currencyValue;

        private Collection<RewardItemMessage> _rewards;
        private int _spentCurrency;
        private string _notificationId;

        private const string PrefabPath = "UI/Popups/FestivalCompensationPopup";
        private const string ListElementPrefabPath = "UI/ListElements/FestivalHistoryElement";

        public static FestivalCompensationPopup Create(Collection<RewardItemMessage> rewards, int spentCurrency, string notificationId)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<FestivalCompensationPopup>();
            popup._rewards = rewards;
            popup._spentCurrency = spentCurrency;
            popup._notificationId = notificationId;
            return popup;
        }

        public override void OnShow()
        {
            _currencyValue.text = UIUtils.GetFormattedStringForMoney(_spentCurrency);
            foreach (var reward in _rewards)
            {
                var element = UIUtils.InstantinateElement(ListElementPrefabPath).GetComponent<FestivalHistoryElement>();
                // Passing false keeps the element's local values, so the grid places it rather
                // than its former world position.
                element.transform.SetParent(_grid, false);
                element.Setup(reward);
            }
        }

        public override void OnHide()
        {
            MenuContext.FestivalPopupsNotificationService.RemoveReadInbox(_notificationId);
        }
    }
}
