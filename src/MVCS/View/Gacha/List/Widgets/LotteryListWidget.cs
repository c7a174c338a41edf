/*
 * Renders one gacha container entry in a list: its title, description, background and banner
 * styles, bonus marker, and the main reward's icon and stats. Setup drives everything. It resolves
 * the main reward to an item type and id, turning a shard into "MECH" or "EQUIP" plus its first
 * entity class id, then FillItemData shows only the stat rows that fit that type. While the
 * container's ToTime is still ahead of server time, the widget keeps itself in UpdateQueue, and
 * each DoUpdate switches between the button and the sold marker. It leaves the queue once time
 * runs out or on Dispose.
 */
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Common;
using Game.Core;
using Game.Shards;
using GameUI.Hangar.LotteryBanners;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using System;
using UnityEngine.Events;

namespace MVCS.View.Gacha.List.Widgets
{
    public class LotteryListWidget : LinkNode, IUpdatable, IDisposable
    {
        /// <summary>
        /// Set by Setup and read by UpdateTimeRelatedState on each tick. Setup is the only place
        /// that queues the widget, so no DoUpdate runs before this is assigned.
        /// </summary>
        private GachaContainerSettings _settings;

        /// <summary>
        /// Looked up on every access. Callers attach their listeners to the button's own onClick
        /// event.
        /// </summary>
        public UnityEvent OnClick
        {
            get { return GetComponent<UnityEngine.UI.Button>("#button").onClick; }
        }

        private UnityEngine.UI.Text Title
        {
            get { return GetComponent<UnityEngine.UI.Text>("#scrollView#title"); }
        }

        private UnityEngine.UI.Text Description
        {
            get { return GetComponent<UnityEngine.UI.Text>("#scrollView#description"); }
        }

        private UnityEngine.GameObject Icon
        {
            get { return GetGameObject("#icon", "#scrollView#icon"); }
        }

        private ChangeIconById Bg
        {
            get { return GetComponent<ChangeIconById>("#bg", "#scrollView#bg"); }
        }

        private UnityEngine.GameObject Sold
        {
            get { return GetGameObject("#soldMarker"); }
        }

        private UnityEngine.GameObject Button
        {
            get { return GetGameObject("#button"); }
        }

        private AbilityViewLinks Ability
        {
            get { return RequireLinks<AbilityViewLinks>("#scrollView#ability"); }
        }

        private TextLinks Speed
        {
            get { return RequireLinks<TextLinks>("#scrollView#speed"); }
        }

        private TextLinks Health
        {
            get { return RequireLinks<TextLinks>("#scrollView#health"); }
        }

        private TextLinks Damage
        {
            get { return RequireLinks<TextLinks>("#scrollView#damage"); }
        }

        private TextLinks Range
        {
            get { return RequireLinks<TextLinks>("#scrollView#range"); }
        }

        private TextLinks Reload
        {
            get { return RequireLinks<TextLinks>("#scrollView#reload"); }
        }

        private ChangeIconById Banner
        {
            get { return GetComponent<ChangeIconById>("#banner#icon", "#scrollView#banner"); }
        }

        private UnityEngine.GameObject BannerContainer
        {
            get { return GetGameObject("#banner"); }
        }

        private UnityEngine.UI.Text RewardDescription
        {
            get { return GetComponent<UnityEngine.UI.Text>("#scrollView#rewardDescription"); }
        }

        private UnityEngine.UI.ScrollRect ScrollRect
        {
            get { return GetComponent<UnityEngine.UI.ScrollRect>("#scrollView"); }
        }

        private BonusBannerWidget Bonus
        {
            get { return RequireLinks<BonusBannerWidget>("#bonus-marker"); }
        }

        public void Setup(GachaContainerSettings settings)
        {
            // Resets the scroll view to its top so a reused widget does not keep the previous
            // entry's scroll offset.
            ScrollRect.verticalNormalizedPosition = 1f;

            _settings = settings;
            Title.text = Game.Localization.Localization.GetText(_settings.Name);
            Description.text = Game.Localization.Localization.GetText(_settings.Description, false);

            // background
            var style = _settings.GetStyle();
            var defaultStyle = _settings.GetDefaultStyle();
            // The background uses the container's style, with the default style passed as the
            // fallback.
            ChangeIconById.Change(style, defaultStyle, Bg.gameObject);

            // banner
            var foundBanner = ChangeIconById.ChangeOrDisable(style, Banner.gameObject);
            // The banner container is shown only when ChangeOrDisable reports that the style has a
            // banner icon.
            BannerContainer.TrySetActive(foundBanner);

            // bonus marker
            var activeLabelMsg = LotteryLabelExtension.GetActiveOrNull(settings.Label);
            Bonus.ActivateState(activeLabelMsg);

            var rwd = _settings.Rewards.Find(r => r.IsMainReward);
            // Without a main reward, the stat rows, icon, reward description and button/sold state
            // keep whatever they showed before. The widget is also not queued for time updates.
            if (rwd == null)
            {
                return;
            }

            // Every stat row is hidden first, so FillItemData only has to enable the rows that
            // belong to the reward's type.
            Ability.SetVisible(false);
            Speed.SetVisible(false);
            Health.SetVisible(false);
            Damage.SetVisible(false);
            Range.SetVisible(false);
            Reload.SetVisible(false);

            string itemType = string.Empty;
            string itemId = string.Empty;
            string icon = string.Empty;

            switch(rwd.ContentItemInfo.Type)
            {
                case "EQUIP":
                case "MECH":
                    itemType = rwd.ContentItemInfo.Type;
                    itemId = rwd.ContentItemInfo.Id;
                    icon = rwd.ContentItemInfo.Id;
                break;

                case "SHARD":
                    var shard = PlayerContext.ShardsService.GetShardInfo(rwd.ContentItemInfo.Id);
                    // The type is computed before the null check. If no shard info is found,
                    // itemType and itemId stay empty, so FillItemData falls to its default and
                    // clears the description. The icon is still taken from the shard's icon key.
                    var type = PlayerContext.ShardsService.IsMechShard(shard) ? "MECH" : "EQUIP";
                    if (shard != null)
                    {
                        itemType = type;
                        itemId = shard.FirstEntityClassId;
                    }
                    icon = PlayerContext.ShardsService.GetIconKey(rwd.ContentItemInfo.Id);
    break;

                default:
                    itemType = rwd.ContentItemInfo.Type;
                    itemId = rwd.ContentItemInfo.Id;
                    // Other rewards get a countable icon chosen from the id together with the
                    // reward's Value.
                    icon = UIUtils.GetCountableMainIcon(rwd.ContentItemInfo.Id, rwd.ContentItemInfo.Value);
                break;
            }

            // This must follow the hiding above. FillItemData only turns rows on and never hides
            // them.
            FillItemData(itemType, itemId);

            // "DEFAULT" is passed as the fallback icon key alongside the resolved icon.
            ChangeIconById.Change(icon, "DEFAULT", Icon);

            bool updateActivated = UpdateTimeRelatedState();
            if (updateActivated)
            {
                // Removing before adding means that calling Setup again on a widget that is
                // already queued does not link it into the queue a second time.
                UpdateQueue.RemoveFromUpdateQueue(this);
                UpdateQueue.AddToUpdateQueue(this);
            }
        }

        private void FillItemData(string itemType, string itemId)
        {
            switch (itemType)
            {
                case "EQUIP":
                    // Built with fixed arguments 1, 1. Each value is rounded up by
                    // GetStringForBigValues and followed by a localized unit.
                    var eqInfo = new EquipmentFullInfo(itemId, 1, 1);

                    RewardDescription.text = eqInfo.Description;
                    Damage.SetVisible();
                    Damage.Value.text = UIUtils.GetStringForBigValues(eqInfo.GetMaxDamage(), UIUtils.RoundRule.Ceiling);
                    Range.SetVisible();
                    Range.Value.text = UIUtils.GetStringForBigValues(eqInfo.GetMaxRange(), UIUtils.RoundRule.Ceiling) + " " + Game.Localization.Localization.GetText("m", false);
                    Reload.SetVisible();
                    Reload.Value.text = UIUtils.GetStringForBigValues(eqInfo.GetReloadTime(), UIUtils.RoundRule.Ceiling) + " " + Game.Localization.Localization.GetText("seconds", false);
                   
                    break;

                case "MECH":
                    var mechInfo = new MechFullInfo(itemId, 1, 1, string.Empty);

                    RewardDescription.text = mechInfo.Description;
                    Speed.SetVisible();
                    Speed.Value.text = UIUtils.GetStringForBigValues(mechInfo.Speed, UIUtils.RoundRule.Ceiling) + " " + Game.Localization.Localization.GetText("m/s", false);
                    Health.SetVisible();
                    // HealthPoints is cast to long before formatting.
                    Health.Value.text = UIUtils.GetStringForBigValues((long)mechInfo.HealthPoints, UIUtils.RoundRule.Ceiling);

                    var abilityName = mechInfo.GetAbilityName();

                    // When the mech has no ability name, the ability row stays hidden from Setup.
                    if (!string.IsNullOrEmpty(abilityName))
                    {
                        Ability.SetVisible();
                        Ability.Value.text = Game.Localization.Localization.GetText("level_up/robot_ability", false) + " " + Game.Localization.Localization.GetText(abilityName, false);
                        Ability.Icon.SetIcon(mechInfo.GetAbilityIcon());
                    }

                    break;

                default:
                    // Rewards that are neither equipment nor mechs show no description and no stat
                    // rows.
                    RewardDescription.text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// These links let UpdateQueue chain this widget with other IUpdatable items.
        /// </summary>
        public IUpdatable next { get; set; }
        public IUpdatable prev { get; set; }
        /// <summary>
        /// Called by the queue on each update. Once the container is no longer available, the
        /// widget removes itself, so the sold marker remains shown with no further checks.
        /// </summary>
        public void DoUpdate()
        {
            bool isUpdateActivated = UpdateTimeRelatedState();
            if (isUpdateActivated == false)
            {
                UpdateQueue.RemoveFromUpdateQueue(this);
            }
        }

        private bool UpdateTimeRelatedState()
        {
            // The entry is available while ToTime is ahead of the current server time. The
            // difference is divided by 1000 before it is tested against zero.
            var isAvailable = ((_settings.ToTime - ServerTimeUtils.currentServerTime) / 1000) > 0;

            // The button and the sold marker are always set to opposite states.
            Button.TrySetActive(isAvailable);
            Sold.TrySetActive(!isAvailable);
            return isAvailable;
        }

        public void Dispose()
        {
            // Dequeues the widget so the queue stops calling DoUpdate on a disposed entry.
            UpdateQueue.RemoveFromUpdateQueue(this);
        }
    }
}
