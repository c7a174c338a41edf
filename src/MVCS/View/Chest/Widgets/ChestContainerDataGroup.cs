/*
 * Bundles a chest reward with the current chest's info, an arrow flag and a time provider, and
 * lists these bundles in a data group drawn by chest container item renderers.
 */
using BattleMechs.Client.Message.Chest;
using Game.Core;
using MVCS.Services.Chests;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class ChestRewardMessageWrapper
    {
        public ChestRewardMessage Reward { get; set; }

        public RegularChestInfoLite CurrentChestInfoLite { get; set; }

        public bool ShowArrow { get; set; }
        
        /// <summary>
        /// Typed as IChestTimeProvider, so an IChestService, which extends that interface, can be
        /// assigned here.
        /// </summary>
        public IChestTimeProvider TimeProvider { get; set; }
    }

    public class ChestContainerDataGroup : DynamicDataGroup<ChestRewardMessageWrapper, ChestContainerItemRenderer>
    {
    }
}
