/*
 * Popup that compares the currently active buff with a conflicting one the player wants to
 * activate. The close and cancel buttons raise OnCloseClick, and the buy and get-for-free buttons
 * raise OnBuyClick, leaving the outcome to whoever listens. SetData shows the active buff's icon
 * and tint, then pairs its time, personal percentage, and clan percentage with the new buff's
 * values. Each new value is coloured as good when it is at least the current one. The price comes
 * from the first price entry, and whether the new buff is stored decides which button is shown.
 */
using System;
using BattleMechs.Client.Message.Buff;
using GameUI;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;

namespace MVCS.View.Buffs
{
    public class BuffConflictPopupView : WindowView
    {
        public readonly strange.extensions.signal.impl.Signal
            OnCloseClick = new strange.extensions.signal.impl.Signal();

        public readonly strange.extensions.signal.impl.Signal
            OnBuyClick = new strange.extensions.signal.impl.Signal();

        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _buyButton;
        [SerializeField] private Button _getForFreeButton;

        [SerializeField] private GameObject _icon;
        [SerializeField] private TintSwitcher _color;

        [SerializeField] private Text _time;
        [SerializeField] private Text _newTime;

        [SerializeField] private Text _personal;
        [SerializeField] private Text _newPersonal;

        [SerializeField] private Text _clan;
        [SerializeField] private Text _newClan;

        [SerializeField] private Text _price;

        [SerializeField] private Color _goodChangeColor;
        [SerializeField] private Color _badChangeColor;

        private const string PrefabPath = "UI/Popups/BuffConflictPopup";

        private const string PercentageFormat = "{0}%";

        /// <summary>
        /// Create only instantiates the prefab; it never calls SetData itself.
        /// </summary>
        public static void Create()
        {
            UIUtils.InstantinateElement(PrefabPath);
        }

        protected override void OnRegister()
        {
            // Close and cancel both raise the same signal, and so do buy and get-for-free, so
            // listeners cannot tell which button of a pair was pressed.
            _closeButton.onClick.MapListener(OnCloseClick.Dispatch).DisposeWith(this);
            _cancelButton.onClick.MapListener(OnCloseClick.Dispatch).DisposeWith(this);
            _buyButton.onClick.MapListener(OnBuyClick.Dispatch).DisposeWith(this);
            _getForFreeButton.onClick.MapListener(OnBuyClick.Dispatch).DisposeWith(this);
        }

        public void SetData(BuffInfo activeBuff, BuffInfo conflictedBuff)
        {
             ChangeIconById.Change(activeBuff.GetIconId(), _icon);
             _color.SetTint(activeBuff.Type);

            // Both times are in seconds: the new buff's Duration is divided by 1000, so 3600000
            // becomes 3600. The integer division drops any remainder.
            var activeDuration = activeBuff.GetElapsedTimeInSeconds();
            var conflictDuratioan = conflictedBuff.Duration / 1000L;
            _time.TrySetText(UIUtils.GetPromoStringForSeconds(activeDuration));
            _newTime.TrySetText(UIUtils.GetPromoStringForSeconds(conflictDuratioan));
            // A tie counts as good, so 3600 against 3600 picks _goodChangeColor.
            _newTime.TrySetColor(ChooseColor(conflictDuratioan >= activeDuration));

            // Percentages are shown and compared as absolute values, so -15 and 15 both display as
            // "15%" and count as equal.
            _personal.TrySetText(string.Format(PercentageFormat, Math.Abs(activeBuff.Percentage)));
            _newPersonal.TrySetText(string.Format(PercentageFormat, Math.Abs(conflictedBuff.Percentage)));
            _newPersonal.TrySetColor(ChooseColor(Math.Abs(conflictedBuff.Percentage) >=
                                                 Math.Abs(activeBuff.Percentage)));

            _clan.TrySetText(string.Format(PercentageFormat, Math.Abs(activeBuff.ClanPercentage)));
            _newClan.TrySetText(string.Format(PercentageFormat, Math.Abs(conflictedBuff.ClanPercentage)));
            _newClan.TrySetColor(ChooseColor(Math.Abs(conflictedBuff.ClanPercentage) >= 
                                             Math.Abs(activeBuff.ClanPercentage)));

            // Prices must hold at least one entry, and only the first entry is shown.
            _price.TrySetText(UIUtils.GetFormattedStringForMoney(conflictedBuff.Prices[0].value));

            // Exactly one of these two buttons is visible, and both raise OnBuyClick.
            _getForFreeButton.gameObject.TrySetActive(conflictedBuff.IsStored());
            _buyButton.gameObject.TrySetActive(!conflictedBuff.IsStored());
        }

        private Color ChooseColor(bool isGood)
        {
            return isGood ? _goodChangeColor : _badChangeColor;
        }
    }
}
