/*
 * Shows a festival currency, named by a string id in the inspector, only while a current happening
 * that matches the configured presets accepts that currency. Construct resolves the currency and
 * merges the preset list into one flag mask before the base construction reads them.
 */
using System.Collections.Generic;
using Game.Core;
using static Price;
using Solvovel.App.Utils.Extensions;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using UnityEngine;

namespace GameUI
{
    public class FestivalSubPanel : BaseSubPanel
    {
        [SerializeField]
        private string currencyId;

        private CurrencyType _festivalCurrencyId;

        [SerializeField]
        private List<HappeningPreset.Type> happeningPresets = new List<HappeningPreset.Type>();

        private HappeningPreset.Type _happeningPresetMask = HappeningPreset.Type.None;

        public override void Construct()
        {
            _festivalCurrencyId = CurrencyType.Generic(currencyId);
            // ORs each listed preset into one mask, so two presets give a mask with both flags and
            // an empty list keeps None.
            happeningPresets.ForEach(x => _happeningPresetMask |= x);

            // Must come after the two lines above, because base.Construct calls IsAvailable and
            // GetCurrencyType, which use their results.
            base.Construct();
        }

        public override void OnPlusClick()
        {
            base.OnPlusClick();
            // Sends the generic buy signal for this festival currency after the base dispatch.
            Game.Core.MenuContext.BuyCurrencySignal.Dispatch(_festivalCurrencyId);
        }

        protected override bool IsAvailable
        {
            get
            {
                // The as cast yields null when the happening found does not implement
                // IApplyCurrency.
                var happeningWrapper = MenuContext.Happenings.GetHappeningByPreset<IHappening>(_happeningPresetMask) as IApplyCurrency;
                return happeningWrapper.May(x => x.IsSatisfiableCurrency(_festivalCurrencyId));
            }
        }

        protected override CurrencyType GetCurrencyType()
        {
            return _festivalCurrencyId;
        }
    }
}
