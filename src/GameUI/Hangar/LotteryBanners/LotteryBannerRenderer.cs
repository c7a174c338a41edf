/*
 * Draws one lottery banner from a gacha container: background style, localized title, main-reward
 * icon, expired marker and bonus label. It dispatches the container when the button is clicked. A
 * null container is replaced by a built-in default with a currency reward and a default title. The
 * main reward decides which of two icon slots is shown, and shard rewards are resolved through the
 * shards service into the mech or equipment item they belong to.
 */
using System;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Localization;
using Game.Shards;
using MVCS.Controller;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameUI.Hangar.LotteryBanners {
  public class LotteryBannerRenderer : LinkNode, IItemRenderer<GachaContainerSettings>, IDisposable {
    private const string DefaultName = "lottery/hangar_entrypoint/default_title";

    /// <summary>
    /// Fallback reward item, used by DefaultContainer and whenever a container has no main reward.
    /// </summary>
    private static readonly ContentItemInfo DefaultItem = new ContentItemInfo {Id = "DEFAULT", Type = "CURRENCY"};

    private static readonly GachaContainerSettings DefaultContainer = new GachaContainerSettings {
      Rewards = new Collection<GachaRewardMessage> {
        new GachaRewardMessage {ContentItemInfo = DefaultItem}
      },
      GachaViewType = "CARDS"
    };

    /// <summary>
    /// Dispatches the current Data at click time, so a default banner sends DefaultContainer rather
    /// than null.
    /// </summary>
    public readonly Signal<GachaContainerSettings> OnClick = new GachaResetSignal();
    public GachaContainerSettings Data;
    private ChangeIconById Background {
      get { return RequireComponent<ChangeIconById>("#background"); }
    }

    private ChangeIconById Icon {
      get { return RequireComponent<ChangeIconById>("#icon"); }
    }

    private ChangeIconById IconMech {
      get { return RequireComponent<ChangeIconById>("#icon-mech"); }
    }

    private Text Label {
      get { return RequireComponent<Text>("#label"); }
    }

    private GameObject ExpiredState {
      get { return GetGameObject("#expired-marker"); }
    }

    private BonusBannerWidget Bonus {
      get { return RequireLinks<BonusBannerWidget>("#bonus-marker"); }
    }

    protected override void OnInitialize() {
      base.OnInitialize();

      // The click listener lives until the renderer is disposed.
      GetComponent<Button>(string.Empty)
          .onClick.MapListener(() => OnClick.Dispatch(Data))
          .DisposeWith(this);
    }

    public void SetData(GachaContainerSettings data) {
      Data = data ?? DefaultContainer;
      SetIcon();

      var defaultStyle = Data.GetDefaultStyle();
      var style = Data.GetStyle();
      ChangeIconById.Change(style, defaultStyle, Background.gameObject);

      // When the container has no name, the default title key is localized instead.
      var textKey = (Data.Name ?? DefaultName);
      var localized = Localization.GetText(textKey, true);
      Label.TrySetText(localized);

      UpdateExpiredState();

      // The label is read from the raw data argument, not Data, so a null container passes a null
      // label; a label with LabelOn unset also becomes null.
      var label = data.May(x => x.Label.GetActiveOrNull());
      Bonus.ActivateState(label);
    }

    public void UpdateExpiredState() {
      var currentTime = ServerTimeUtils.currentServerTime;
      // A ToTime of 0 means no end and is never expired; otherwise the banner is expired once
      // server time passes it. The view also calls this every frame for the banner under the
      // scroll offset.
      var isExpired = Data.ToTime != 0 && Data.ToTime < currentTime;
      ExpiredState.TrySetActive(isExpired);
    }

    private void SetIcon() {
      // The first reward flagged as main is used; with none, or with a null ContentItemInfo, the
      // default currency item is used.
      var mainReward = Data.Rewards
          .Find(x => x.IsMainReward)
          .May(x => x.ContentItemInfo) ?? DefaultItem;

      // Both slots are hidden first so only the slot matching the type is shown afterwards; an
      // unhandled type leaves both hidden.
      Icon.TrySetActive(false);
      IconMech.TrySetActive(false);

      switch (mainReward.Type) {
        case "SHARD": {
          // A shard is shown as the entity it belongs to: its first entity class id, tagged MECH
          // or EQUIP so the second SetIcon picks the slot.
          var shardInfo = PlayerContext.ShardsService.GetShardInfo(mainReward.Id);
          var isMechShard = PlayerContext.ShardsService.IsMechShard(shardInfo);

          var item = new ContentItemInfo {
              Id = shardInfo.May(x => x.FirstEntityClassId),
              PromotionLevel = mainReward.PromotionLevel,
              Type = isMechShard ? "MECH" : "EQUIP"
          };

          SetIcon(item);
          break;
        }

        default: {
          SetIcon(mainReward);
          break;
        }
      }
    }

    private void SetIcon(ContentItemInfo item) {
      // MECH uses the mech slot with the id as its icon; equipment, currency and premium use the
      // general slot with an icon built from id and value.
      switch (item.Type) {
        case "MECH":
          IconMech.TrySetActive(true);
          ChangeIconById.Change(item.Id, IconMech.gameObject);
          break;

        case "EQUIP":
        case "CURRENCY":
        case "PREMIUM":
          Icon.TrySetActive(true);
          var icon = UIUtils.GetCountableMainIcon(item.Id, item.Value);
          ChangeIconById.Change(icon, Icon.gameObject);
          break;
      }
    }

    public void Dispose() {
      this.DisposeBy();
    }
  }
}
