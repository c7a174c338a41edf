/*
 * Shows a table that sets each level of an item's current rank beside the levels of its next rank,
 * and lets the player start the promotion from there. CreatePromotionPopup stores the item and
 * source. OnShow fills the rows from server balance data, which also yields the bonus and the next
 * rank used in the header and description, and then prices the OK button as PromotionPopup does.
 * Close hands back to PromotionPopup for the same item, unless a promotion succeeded or was handed
 * off, since both clear _selectedItem first. A waiting flag blocks Close while a server request is
 * pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using Game.Utils;
using Game.Localization;
using Game.Core;

namespace GameUI
{
    public class PromotionStatsListPopup : Window
    {
        #region Constants
        private const string AnalyticsSourceKey = "promo-stats/";
        private const string KeyTitleMech = "feature/promote/tablerobot";
        private const string KeyTitleEquip = "feature/promote/tableweapon";
        private const string BonusStringFormat = "+{0}%";
        #endregion Constants

        #region Serialized
#pragma warning disable 0649
        [SerializeField] private Text _title;
        [SerializeField] private Text _description;
        [SerializeField] private ItemNameAndLevelBlock _current;
        [SerializeField] private ItemNameAndLevelBlock _next;
        [SerializeField] private Text _bonusValueText;

        [SerializeField] private Transform _container;
        [SerializeField] private PromoStatsVisualizer _sample;

		[SerializeField] private ShopActionButtonController _okButton;
        [SerializeField] private Animator _waitForserverResponseAnimation;
#pragma warning restore
        #endregion Serialized

        #region Fields
        public static void CreatePromotionPopup(IUpgradableItem item, string source)
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/PromotionsLevelList").GetComponent<PromotionStatsListPopup>();
            popup._selectedItem = item;
            popup._source = source;
        }

        private IUpgradableItem _selectedItem;
        private string _source;
        /// <summary>
        /// Placeholder text. OnShow formats it only after a Fill method has replaced it with the
        /// computed bonus.
        /// </summary>
        private string _bonus = "??";
        private bool _waitForServerResponse;
        /// <summary>
        /// Taken from the rank of the top next-rank balance entry, not computed as the item's Rank
        /// + 1.
        /// </summary>
        private int _nextRank;
        #endregion Fields

        #region Window
        public override void OnShow()
        {
            string descr = string.Empty;

            // Only the equipment upgrade type takes this branch, and every other type is read as a
            // mech.
            if (_selectedItem.GetUpgradeType() == UpgradeType.UPGRADE_TYPE_EQUIPMENT)
            {
                _title.text = Localization.GetText(KeyTitleEquip, true);
                descr = Localization.GetText(PromotionPopup.KeyEquipDescription);
                FillEquipInfo();
            }
            else
            {
                _title.text = Localization.GetText(KeyTitleMech, true);
                descr = Localization.GetText(PromotionPopup.KeyMechDescription);
                FillMechInfo();
            }

            // _bonus is used twice: wrapped as "+{0}%" and colourized for the header, and
            // unwrapped in the description.
            string bonus = string.Format(BonusStringFormat, _bonus);
            _bonusValueText.text = PromotionUtils.GetRankNameColorizedString(_selectedItem.Rank + 1, bonus);

            string name = Localization.GetText(PromotionPopup.KeyMK, true) + _nextRank;
            string resultingText = string.Format(descr, name, _bonus);
            _description.text = resultingText;

            float time = _selectedItem.UpgradeTime;
            // Same pricing rules as PromotionPopup, but no time text is shown in this window.
            if (time < float.Epsilon)
            {
				_okButton.SetToPriceState(Localization.GetText(PromotionPopup.KeyPromote, true), _selectedItem.FastUpgradeHCCost, Price.CurrencyType.HARD);
            }
			else
			{
				if (_selectedItem.UpgradeHCCost > 0)
				{
					_okButton.SetToPriceState(Localization.GetText(PromotionPopup.KeyPromote, true), _selectedItem.UpgradeHCCost, Price.CurrencyType.HARD);
				}
				else
				{
					_okButton.SetToPriceState(Localization.GetText(PromotionPopup.KeyPromote, true), _selectedItem.UpgradeSCCost, Price.CurrencyType.SOFT);
				}
			}
        }

        public override void Close()
        {
            if (_waitForServerResponse)
            {
                return;
            }
            base.Close();
            // The window returns to PromotionPopup only while an item is still held.
            if (_selectedItem != null)
            {
                PromotionPopup.CreatePromotionPopup(_selectedItem, _source);
            }
        }
        #endregion Window

        #region Public
        public void TryPromoteItem()
        {
            if(_selectedItem == null)
            {
                Close();
                return;
            }
            // Set before branching. The hand-off branch clears it again at once so that its Close
            // goes through.
            WaitForServerResponse(true);
            var source = AnalyticsSourceKey + _source;
            if (_selectedItem.UpgradeTime < float.Epsilon)
            {
                MenuContext.UpgradeController.FastUpgrade(_selectedItem, source, OnSkipUpgradeSuccess, OnSkipUpgradeError);
            }
            else if (MenuContext.UpgradeController.HasOtherUpgrade(_selectedItem))
            {
                // The item is kept in a local and the field is cleared before Close, so Close does
                // not reopen PromotionPopup.
                var item = _selectedItem;
                _selectedItem = null;
                WaitForServerResponse(false);
                Close();
                MenuContext.UpgradeController.UpgradeFast(item);
            }
            else
            {
                // Unlike PromotionPopup, this window does not block the OK button during the
                // request. Only the waiting flag and the animation change.
                MenuContext.UpgradeController.StartUpgrade(_selectedItem, source, OnSkipUpgradeSuccess, OnSkipUpgradeError, OnCancel);
            }
        }
        #endregion Public

        #region Private
        private void FillMechInfo()
        {
            string itemId = _selectedItem.TypeId;
            int currentRankValue = _selectedItem.Rank;
            int nextRankValue = _selectedItem.Rank + 1;
            // Collects every balance entry for this type at the current rank and sorts them by
            // level, so the last entry is the top level.
            List<MechBalance> currentList = ApplicationContext.ServerBalanceService.GetMechDataByPredicate((MechBalance mb) =>
            {
                return mb.TypeId == itemId && mb.Rank == currentRankValue;
            });
            currentList.Sort((balance, balance1) => balance.Level.CompareTo(balance1.Level));

            List<MechBalance> nextList = ApplicationContext.ServerBalanceService.GetMechDataByPredicate((MechBalance mb) =>
            {
                return mb.TypeId == itemId && mb.Rank == nextRankValue;
            });
            nextList.Sort((balance, balance1) => balance.Level.CompareTo(balance1.Level));

            //during synchronization the case may happen when item has 1 level item on 0 rank but 3 on rank 1
            //simpliest solution if many happens some day - reconsider approach to data representation
            for (int i = 0; i < nextList.Count; ++i)
            {
                // Aligns the current list to the end of the next list. With 1 current and 3 next
                // entries, currentIndex runs -2, -1, 0, so the first two rows get an empty cell
                // and the last row pairs the only current entry with the third next entry.
                int currentIndex = currentList.Count - nextList.Count + i;
                // Each row adds two cells to _container in order, the current level first and then
                // the next level.
                var go = Instantiate(_sample, _container).GetComponent<PromoStatsVisualizer>();
                if(currentIndex >= 0 && currentIndex < currentList.Count)
                {
                    go.SetMech(currentList[currentIndex]);
                }
                else
                {
                    go.SetEmpty();
                }
                go = Instantiate(_sample, _container).GetComponent<PromoStatsVisualizer>();
                go.SetMech(nextList[i]);
            }
            // The template is hidden after cloning so it does not appear as an extra cell.
            _sample.gameObject.SetActive(false);

            // If either list is empty, the index here becomes -1 and the lookup throws. Otherwise
            // the top levels of both ranks are compared for the bonus.
            MechBalance topCurrentBalance = currentList[currentList.Count - 1];
            MechBalance topNextBalance = nextList[nextList.Count - 1];

            _current.Set(topCurrentBalance);
            _next.Set(topNextBalance);

            _bonus = PromotionUtils.GetMechBonus(topCurrentBalance, topNextBalance);
            _nextRank = topNextBalance.Rank;
        }

        /// <summary>
        /// Same row pairing and top-level logic as FillMechInfo, applied to equipment balance
        /// entries.
        /// </summary>
        private void FillEquipInfo()
        {
            string itemId = _selectedItem.TypeId;
            int currentRankValue = _selectedItem.Rank;
            int nextRankValue = _selectedItem.Rank + 1;
            List<EquipBalance> currentList = ApplicationContext.ServerBalanceService.GetEquipDataByPredicate((EquipBalance mb) =>
            {
                return mb.TypeId == itemId && mb.Rank == currentRankValue;
            });
            currentList.Sort((balance, balance1) => balance.Level.CompareTo(balance1.Level));

            List<EquipBalance> nextList = ApplicationContext.ServerBalanceService.GetEquipDataByPredicate((EquipBalance mb) =>
            {
                return mb.TypeId == itemId && mb.Rank == nextRankValue;
            });
            nextList.Sort((balance, balance1) => balance.Level.CompareTo(balance1.Level));

            //during synchronization the case may happen when item has 1 level item on 0 rank but 3 on rank 1
            //simpliest solution if many happens some day - reconsider approach to data representation
            for (int i = 0; i < nextList.Count; ++i)
            {
                int currentIndex = currentList.Count - nextList.Count + i;
                var go = Instantiate(_sample, _container).GetComponent<PromoStatsVisualizer>();
                if (currentIndex >= 0 && currentIndex < currentList.Count)
                {
                    go.SetEquip(currentList[currentIndex]);
                }
                else
                {
                    go.SetEmpty();
                }
                go = Instantiate(_sample, _container).GetComponent<PromoStatsVisualizer>();
                go.SetEquip(nextList[i]);
            }
            _sample.gameObject.SetActive(false);

            EquipBalance topCurrentBalance = currentList[currentList.Count - 1];
            EquipBalance topNextBalance = nextList[nextList.Count - 1];

            _current.Set(topCurrentBalance);
            _next.Set(topNextBalance);

            _bonus = PromotionUtils.GetEquipBonus(topCurrentBalance, topNextBalance);
            _nextRank = topNextBalance.Rank;
        }

        private void WaitForServerResponse(bool isWait)
        {
            _waitForServerResponse = isWait;
            _waitForserverResponseAnimation.gameObject.SetActive(isWait);
        }
        private void OnSkipUpgradeSuccess(IUpgradableItem item)
        {
            WaitForServerResponse(false);
            // Clearing the item before Close stops Close from reopening PromotionPopup after a
            // successful promotion.
            _selectedItem = null;
            Close();
        }

        private void OnSkipUpgradeError(int status, ResponseError code, ErrorMessage message)
        {
            WaitForServerResponse(false);
            // A not-enough-money error shows no popup, while any other failure shows the shared
            // skip-upgrade error. The table stays open.
            if (code == ResponseError.Error_not_enough_money) return;
            ErrorPopup.Create(Localization.GetText(PromotionPopup.KeySkipUpgradeError));
        }
        private void OnCancel()
        {
            // Cancelling only lifts the wait. The window stays open with the item still selected.
            WaitForServerResponse(false);
        }
        #endregion Private
    }
}
