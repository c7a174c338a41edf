using System;
using BattleMechs.Client.Message;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// Lists festival rewards: the player's reward history, or every reward of an "open all" roll,
    /// most valuable first as the caller sorted them.
    /// </summary>
    public class FestivalHistoryPopup : Window
    {
        [SerializeField]
        private RectTransform _grid;

        private Collection<RewardItemMessage> _rewards;

        private const string HistoryPrefabPath = "UI/Popups/FestivalHistoryPopup";
        private const string OpenAllPrefabPath = "UI/Popups/FestivalOpenAllPopup";
        private const string ListElementPrefabPath = "UI/ListElements/FestivalHistoryElement";

        public static FestivalHistoryPopup CreateHistory(Collection<RewardItemMessage> rewards)
        {
            return Create(HistoryPrefabPath, rewards);
        }

        /// <summary>
        /// onClose runs when the popup closes, however it is closed.
        /// </summary>
        public static FestivalHistoryPopup CreateOpenAll(Collection<RewardItemMessage> rewards, Action onClose)
        {
            var popup = Create(OpenAllPrefabPath, rewards);
            popup.Bind(null, null, null, onClose);
            return popup;
        }

        private static FestivalHistoryPopup Create(string prefabPath, Collection<RewardItemMessage> rewards)
        {
            var popup = UIUtils.InstantinateElement(prefabPath).GetComponent<FestivalHistoryPopup>();
            // The caller may clear its own collection right after this call, so a copy is kept.
            popup._rewards = new Collection<RewardItemMessage>(rewards);
            return popup;
        }

        public override void OnShow()
        {
            foreach (var reward in _rewards)
            {
                var element = UIUtils.InstantinateElement(ListElementPrefabPath).GetComponent<FestivalHistoryElement>();
                element.transform.SetParent(_grid, false);
                element.Setup(reward);
            }
        }
    }
}
