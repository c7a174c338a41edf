/*
 * Shows the player's active buffs from MenuContext.BuffShopService. When the list is non-empty,
 * the active panel shows up to _maxActiveBuffsCount icons and the total count; when it is empty,
 * the inactive panel shows instead. The view rebuilds on enable and whenever the service raises
 * OnStatusUpdated, and stops listening on disable. Create places a new instance under a parent and
 * can switch it to a compact variant with a limit of two and no labels. OnAddClick closes the chat
 * and opens the buff shop screen.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Buff;
using Game.Core;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Buffs
{
    public class BattleBuffsView : MonoBehaviour
    {
        [SerializeField] private GameObject _activePanel;

        [SerializeField] private RectTransform _activeBuffsContainer;
        /// <summary>
        /// Default limit on the number of icons drawn. The small variant lowers it to 2 at runtime.
        /// </summary>
        [SerializeField] private int _maxActiveBuffsCount = 3;

        [SerializeField] private GameObject _inactivePanel;
        [SerializeField] private GameObject _countExceeded;
        [SerializeField] private Text _count;
        [SerializeField] private GameObject _labelActive;
        [SerializeField] private GameObject _labelInactive;

        private List<BuffInfo> _activeBuffs;

        private const string PrefabPath = "UI/Popups/Buffs/BuffsForBattleBlock";

        public static void Create(Transform transfrom, bool small = false)
        {
            var view = UIUtils.InstantinateElement(PrefabPath).GetComponent<BattleBuffsView>();
            view.transform.SetParent(transfrom, false);

            if (small)
            {
                // Runs after instantiation, so OnEnable may already have refreshed using the
                // default limit of 3; it refreshes again once the limit drops to 2.
                view.SetupSmallVariant();
            }
        }

        public void OnAddClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.chatUiManager.Close();
            GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.BuffShop);
        }

        private void OnEnable()
        {
            MenuContext.BuffShopService.OnStatusUpdated += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            // Only the unsubscribe checks for a null service. OnEnable subscribes and refreshes
            // without that check.
            if (MenuContext.BuffShopService != null)
            {
                MenuContext.BuffShopService.OnStatusUpdated -= Refresh;
            }
        }

        private void Refresh()
        {
            _activeBuffs = MenuContext.BuffShopService.ActiveBuffs;

            // A null list returns early, so the panels and icons keep their previous state.
            if (_activeBuffs == null)
            {
                return;
            }

            _activePanel.TrySetActive(_activeBuffs.Count > 0);
            _inactivePanel.TrySetActive(_activeBuffs.Count <= 0);

            if (_activeBuffs.Count > 0)
                SetupActivePanel();
        }

        private void SetupActivePanel()
        {
            // Removing the old icons first stops repeated refreshes from piling up duplicates.
            ClearList();

            // Example: 5 buffs with a limit of 3 shows the exceeded marker, the count text "5",
            // and icons for the first 3 buffs in list order.
            _countExceeded.TrySetActive(_activeBuffs.Count > _maxActiveBuffsCount);
            _count.TrySetText(_activeBuffs.Count.ToString());

            var count = Math.Min(_activeBuffs.Count, _maxActiveBuffsCount);

            for (var i = 0; i < count; i++)
            {
                var buff = _activeBuffs[i];

                var element = BattleBuffElement.Create(buff.GetIconId());
                element.transform.SetParent(_activeBuffsContainer.transform, false);
            }
        }

        private void ClearList()
        {
            _activeBuffsContainer.sizeDelta = Vector2.zero;
            // Destroy is deferred to the end of the frame, so the old icons stay as children
            // alongside the new ones until then.
            foreach (RectTransform child in _activeBuffsContainer)
            {
                Destroy(child.gameObject);
            }
        }

        private void SetupSmallVariant()
        {
            // Lowering the limit and then calling Refresh rebuilds the list with at most two
            // icons.
            _maxActiveBuffsCount = 2;
            _labelActive.TrySetActive(false);
            _labelInactive.TrySetActive(false);
            Refresh();
        }
    }
}
