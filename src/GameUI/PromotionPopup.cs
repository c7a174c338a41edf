/*
 * Shows a confirmation for promoting a mech or a piece of equipment to the next rank, and starts
 * the promotion. CreatePromotionPopup only stores the item and the analytics source. OnShow then
 * fills the title, description and current/next blocks according to the item type, and prices the
 * OK button from the item's costs and upgrade time. TryPromoteItem chooses between an instant fast
 * upgrade, a hand-off when another upgrade is already running, and a timed upgrade. A server
 * request sets a waiting flag that makes Close do nothing until the success, error or cancel
 * callback clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Utils;
using Game.Localization;
using BattleMechs.Client.Message;
using BattleMechs.Client;

namespace GameUI
{
    public class PromotionPopup : Window
    {
        #region Constants
        /// <summary>
        /// Prefixed to the caller's source for upgrade analytics, so a source "shop" is sent as
        /// "promo/shop".
        /// </summary>
        private const string AnalyticsSourceKey = "promo/";
        /// <summary>
        /// The public keys are also read by PromotionStatsListPopup, so both windows show the same
        /// texts.
        /// </summary>
        public const string KeyMK = "feature/promote/postfix";
        private const string KeyMechTitle = "feature/promote/titilerobot";
        public const string KeyMechDescription = "feature/promote/textrobot";
        private const string KeyEquipTitle = "feature/promote/titileweapon";
        public const string KeyEquipDescription = "feature/promote/textweapon";
        public const string KeyPromote = "feature/promote/rankup";
        public const string KeySkipUpgradeError = "error/skip_upgrade";
        private const string KeyTime = "hangar/upgrade_time";
        private const string KeyInstant = "feature/promote/instant";
        #endregion Constants

        #region Serialized
#pragma warning disable 0649
        [SerializeField] private Text _title;
        [SerializeField] private Text _description;

        [SerializeField] private Text _timeNeed;

        [SerializeField] private ItemNameAndLevelBlock _current;
        [SerializeField] private ItemNameAndLevelBlock _next;
        [SerializeField] private EquipmentRenderer _render;

        [SerializeField] private Animator _waitForserverResponseAnimation;

		[SerializeField] private ShopActionButtonController _okButton;
#pragma warning restore
        #endregion Serialized

        #region Fields
        public static PromotionPopup CreatePromotionPopup(IUpgradableItem item, string source)
        {
            var popup =  UIUtils.InstantinateElement("UI/Popups/PromotionPopup").GetComponent<PromotionPopup>();
            popup._selectedItem = item;
            popup._source = source;
            return popup;
        }

        private IUpgradableItem _selectedItem;
        private string _source;
        private bool _waitForServerResponse;
        #endregion Fields

        #region Window
        public override void OnShow()
        {
			// Any upgrade type other than the keeper type is treated as equipment, and each branch
			// casts the item to its concrete class.
			if (_selectedItem.GetUpgradeType() == UpgradeType.UPGRADE_TYPE_KEEPER)
			{
            	UpdateMechInfo();
			}
			else
			{
				UpdateEquipInfo();
			}

            float time = _selectedItem.UpgradeTime;

            string timeStr;
            // An upgrade time below float.Epsilon counts as instant. It is priced at the
            // fast-upgrade hard-currency cost and labelled with the instant text instead of a
            // duration.
            if (time < float.Epsilon)
            {
				_okButton.SetToPriceState(Localization.GetText(KeyPromote, true), _selectedItem.FastUpgradeHCCost, Price.CurrencyType.HARD);
                timeStr = Localization.GetText(KeyInstant);
            }
            else
            {
				// A timed promotion uses its hard-currency cost when that cost is positive, and
				// otherwise its soft-currency cost.
				if (_selectedItem.UpgradeHCCost > 0)
				{
					_okButton.SetToPriceState(Localization.GetText(KeyPromote, true), _selectedItem.UpgradeHCCost, Price.CurrencyType.HARD);
				}
				else
				{
					_okButton.SetToPriceState(Localization.GetText(KeyPromote, true), _selectedItem.UpgradeSCCost, Price.CurrencyType.SOFT);

				}
                timeStr = UIUtils.GetStringForSeconds(time);
            }
            _timeNeed.text = string.Format("{0} {1}", Localization.GetText(KeyTime), timeStr);
        }

        /// <summary>
        /// Close is ignored while a request is pending, so the window cannot disappear before its
        /// callback restores the OK button.
        /// </summary>
        public override void Close()
        {
            if (_waitForServerResponse)
            {
                return;
            }
            base.Close();
        }
        #endregion Window

        #region Public
        public void TryPromoteItem()
        {
            // With no item, the window is dismissed through the hide button path.
            if(_selectedItem == null)
            {
                OnHideButtonClick();
                return;
            }

            if (_selectedItem.UpgradeTime < float.Epsilon)
            {
                WaitForServerResponse(true);
                BlockOkButton(true);
                MenuContext.UpgradeController.FastUpgrade(_selectedItem, AnalyticsSourceKey + _source,
                    OnSkipUpgradeSuccess, OnSkipUpgradeError);
            }
            else if (MenuContext.UpgradeController.HasOtherUpgrade(_selectedItem))
            {
                // Another upgrade is already running. The window closes first, which succeeds
                // because nothing is pending here, then UpgradeFast is handed this item and the
                // reference is dropped.
                Close();
                MenuContext.UpgradeController.UpgradeFast(_selectedItem);
                _selectedItem = null;
            }
            else
            {
                WaitForServerResponse(true);
                BlockOkButton(true);
                // Uses the same success and error callbacks as the instant path. OnCancel only
                // ends the wait, so the window stays open.
                MenuContext.UpgradeController.StartUpgrade(_selectedItem, AnalyticsSourceKey + _source, OnSkipUpgradeSuccess, OnSkipUpgradeError, OnCancel);
            }
        }

        public void ShowPromotionStatList()
        {
            Close();
           // The item and source are passed on so the stats window can reopen this popup when it
           // closes.
           PromotionStatsListPopup.CreatePromotionPopup(_selectedItem, _source);
        }
        #endregion Public

        #region Private
        private void UpdateMechInfo()
        {
            MechFullInfo currentMechItem = _selectedItem as MechFullInfo;
            // Both lookups use rank + 1 with the same type and skin. The first fills the _next
            // block, and the second is compared with the current item to build the bonus text.
            MechFullInfo nextMechItem = ShopMechsService.GetStartMech(currentMechItem.TypeId, currentMechItem.Rank + 1, currentMechItem.SkinId);
            MechFullInfo topMechItem = ShopMechsService.GetTopMech(currentMechItem.TypeId, currentMechItem.Rank + 1, currentMechItem.SkinId);

            _render.RenderMech(currentMechItem);

            _title.text = Localization.GetText(KeyMechTitle);

            // Builds the next rank's label: for an item at rank 2 it is the localized postfix
            // followed by 3.
            string name = Localization.GetText(KeyMK, true) + (_selectedItem.Rank + 1);
            string descr = Localization.GetText(KeyMechDescription);
            _current.Set(_selectedItem);
            _next.Set(nextMechItem);

            string bonus = PromotionUtils.GetMechBonus(currentMechItem.GetBalance(), topMechItem.GetBalance());

            // The description template takes the rank label as {0} and the bonus as {1}.
            string resultingText = string.Format(descr, name, bonus);
            _description.text = resultingText;
        }

        private void UpdateEquipInfo()
        {
            EquipmentFullInfo currentEquipItem = _selectedItem as EquipmentFullInfo;
            EquipmentFullInfo nextEquipItem = EquipmentAdapter.GetStartEquipment(currentEquipItem.TypeId, currentEquipItem.Rank + 1);
            EquipmentFullInfo topEquipItem = EquipmentAdapter.GetTopEquipment(currentEquipItem.TypeId, currentEquipItem.Rank + 1);

            _render.RenderEquipment(_selectedItem.TypeId);

            _title.text = Localization.GetText(KeyEquipTitle);

            string name = Localization.GetText(KeyMK, true) + (_selectedItem.Rank + 1);
            string descr = Localization.GetText(KeyEquipDescription);
            _current.Set(_selectedItem);
            _next.Set(nextEquipItem);

            string bonus = PromotionUtils.GetEquipBonus(currentEquipItem.GetBalance(), topEquipItem.GetBalance());

            string resultingText = string.Format(descr, name, bonus);
            _description.text = resultingText;
        }

        private void OnSkipUpgradeSuccess(IUpgradableItem item)
        {
            WaitForServerResponse(false);
            BlockOkButton(false);
            Close();
        }

        private void OnSkipUpgradeError(int status, ResponseError code, ErrorMessage message)
        {
            WaitForServerResponse(false);
            BlockOkButton(false);
            // A not-enough-money error shows no popup here, while any other failure shows the
            // generic skip-upgrade error. The window stays open in both cases.
            if (code == ResponseError.Error_not_enough_money) return;
            ErrorPopup.Create(Localization.GetText(KeySkipUpgradeError));
        }

        private void OnCancel()
        {
            WaitForServerResponse(false);
            BlockOkButton(false);
        }

        private void WaitForServerResponse(bool isWait)
        {
            _waitForServerResponse = isWait;
            _waitForserverResponseAnimation.gameObject.SetActive(isWait);
        }
        private void BlockOkButton(bool isBlocked)
        {
            // Turning off interactable and hiding the state group together keep the price hidden
            // and the button inert until a callback reverses both.
            _okButton.BaseButton.interactable = !isBlocked;
            _okButton.ComplexStateGroup.SetActive(!isBlocked);        
        }
        #endregion Private
    }
}
