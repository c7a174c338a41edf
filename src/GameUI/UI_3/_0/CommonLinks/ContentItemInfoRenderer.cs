/*
 * Renders one reward item into linked sub-views chosen by its Type string. SetData first hides
 * every optional part. It then shows and fills the part for the item's type, using WidgetLinksData
 * built by the As* helpers. A second switch on the same type then sets the main icon. Each view
 * property resolves its link path when it is read. The nested BuffViewRenderer fills the
 * buff-specific fields.
 */
using System;
using Solvovel.App.Components;
using Game.Localization;
using Solvovel.App.Components.Links;
using UnityEngine;
using UnityEngine.UI;
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components.Links.Common;
using BattleMechs.Client.Message.Buff;
using System.Xml.Serialization;
using BattleMechs.Client.Message.Shards;
using WWR.UI.Components;
using frame8.Logic.Misc.Other.Extensions;
using BattleMechs.Client.Message.Gacha.Reward;
using BattleMechs.Client.Message.Mechs;
using Solvovel.App.Utils.Extensions;

namespace GameUI.UI_3._0.CommonLinks
{
	public class ContentItemInfoRenderer : LinkNode, IItemRenderer<ContentItemInfo>
	{
		/// <summary>
		/// Formats the counts for currency and shards. It is a public field, so callers can replace
		/// the default money formatting.
		/// </summary>
		public Func<long, string> ValueFormat = UIUtils.GetFormattedStringForMoney;

		/// <summary>
		/// Alternative link paths for the main icon. All three are handed to GetGameObject
		/// together.
		/// </summary>
		private static readonly string[] IconRefs = new[]
		{
			"#rarityBack#icon",
			"#icon",
			"#iconReward"
		};

		#region Properties

		private GameObject Icon
		{
			get { return GetGameObject(IconRefs); }
		}

		private GameObject ShardIconMini
		{
			get { return GetGameObject(new[] {"#shard-icon-mini", "#value-content#shard-icon-mini"}); }
		}

		private Image ShardsIcon
		{
			get { return GetComponent<Image>(new[] {"#rarityBack#shard-icon", "#shard-icon", "#shard-reward#icon"}); }
		}

		private ItemViewRenderer CurrencyReward
		{
			get { return RequireLinks<ItemViewRenderer>("#currencyReward"); }
		}

		private ItemViewRenderer ItemReward
		{
			get { return RequireLinks<ItemViewRenderer>("#itemDescription"); }
		}

		private ItemViewRenderer ShardReward
		{
			get { return RequireLinks<ItemViewRenderer>("#shard-reward"); }
		}

		private ItemViewRenderer PremiumReward
		{
			get { return RequireLinks<ItemViewRenderer>("#premium"); }
		}

		private BuffViewRenderer BuffReward
		{
			get { return RequireLinks<BuffViewRenderer>("#buff-reward"); }
		}

		private ItemViewRenderer ValueContent
		{
			get { return RequireLinks<ItemViewRenderer>("#value-content"); }
		}

		public Button InfoButton
		{
			get { return GetComponent<Button>("#helpButton"); }
		}

		public void SetData(ContentItemInfo data)
		{
			// Hiding every optional part first means a reused renderer keeps nothing left over
			// from the previous item's type.
			ItemReward.TrySetVisible(false);
			CurrencyReward.TrySetVisible(false);
			ShardsIcon.TrySetActive(false);
			ShardReward.TrySetVisible(false);
			PremiumReward.TrySetVisible(false);
			InfoButton.TrySetActive(false);
			BuffReward.TrySetVisible(false);
			ShardIconMini.TrySetActive(false);

			// Stays null for EQUIP, MECH, BUFF and unknown types, so ValueContent is activated
			// with null for them.
			WidgetLinksData valueLinksData = null;
			// An unknown type matches no case here or below: all optional parts stay hidden and
			// the main icon is shown unchanged.
			switch (data.Type)
			{
				case "CURRENCY":
					valueLinksData = AsCurrencyCount(data);
					CurrencyReward.ActivateState(valueLinksData);
					break;
				case "EQUIP":
					var equipInfo = AsEquipInfo(data);
					ItemReward.ActivateState(equipInfo);
					InfoButton.TrySetActive(true);
					break;
				case "MECH":
					var mechInfo = AsMechInfo(data);
					ItemReward.ActivateState(mechInfo);
					InfoButton.TrySetActive(true);
					break;
				case "PREMIUM":
					valueLinksData = AsPremium(data);
					PremiumReward.ActivateState(valueLinksData);
					break;
				case "SHARD":
					ShardsIcon.TrySetActive(true);
					valueLinksData = AsShard(data);
					ShardReward.ActivateState(valueLinksData);
					InfoButton.TrySetActive(true);
					ShardIconMini.TrySetActive(true);
					break;
				case "BUFF":
					// Finds the buff definition by id. The count is shown as "x" plus the value,
					// so a value of 3 gives "x3".
					var buff = Game.Core.MenuContext.BuffShopService.Find(buff1 => buff1.Id == data.Id);
					BuffReward.Value.TrySetText("x" + data.Value);
					BuffReward.ActivateState(buff);
					break;
			}

			// Runs for every type, including the ones where valueLinksData is null.
			ValueContent.ActivateState(valueLinksData);

			// The icon is shown by default. BUFF hides it again below, because the buff view sets
			// its own icon in SetData.
			Icon.SetActive(true);
			// Set Icon
			switch (data.Type)
			{
				case "CURRENCY":
				case "EQUIP":
				case "MECH":
				case "PREMIUM":
					// The icon key is derived from both the id and the count.
					var countableMainIcon = UIUtils.GetCountableMainIcon(data.Id, data.Value);
					ChangeIconById.Change(countableMainIcon, "DEFAULT", Icon);
					break;
				case "BUFF":
					Icon.SetActive(false);
					break;
				case "SHARD":
					// Shard icons use the shards service's key for the id, and the count plays no
					// part.
					ChangeIconById.Change(Game.Core.PlayerContext.ShardsService.GetIconKey(data.Id), "DEFAULT", Icon);
					break;
			}
		}

		#endregion

		#region Item types

		private WidgetLinksData AsCurrencyCount(ContentItemInfo item)
		{
			return new WidgetLinksData
			{
				Icon = item.Id,
				Value = ValueFormat(item.Value)
			};
		}

		private WidgetLinksData AsMechInfo(ContentItemInfo item)
		{
			// An empty or null id gives null data, which ItemReward then receives.
			if (!string.IsNullOrEmpty(item.Id))
			{
				// The item's long Value is narrowed to int for the constructor; the label and
				// value come from the built info.
				var mechInfo = new MechFullInfo(item.Id, (int) item.Value, 1);
				return new WidgetLinksData
				{
					Label = mechInfo.Name,
					Value = mechInfo.DisplayLevel.ToString()
				};
			}
			else
			{
				return null;
			}
		}

		private WidgetLinksData AsEquipInfo(ContentItemInfo item)
		{
			if (!string.IsNullOrEmpty(item.Id))
			{
				var equipInfo = new EquipmentFullInfo(item.Id, (int) item.Value, 1);
				return new WidgetLinksData
				{
					Label = equipInfo.Name,
					Value = equipInfo.DisplayLevel.ToString()
				};
			}
			else
			{
				return null;
			}
		}

		private WidgetLinksData AsPremium(ContentItemInfo messageItem)
		{
			return new WidgetLinksData
			{
				Label = Localization.GetText("PremiumLeftTime"),
				Value = UIUtils.GetPromoStringForSeconds(messageItem.Value/1000f),
			};
		}

		private WidgetLinksData AsShard(ContentItemInfo messageItem)
		{
			// Missing shard info gives an empty label rather than a null access.
			var commonInfo = LocalizationUtils.GetShardInfoDialogData(messageItem.Id);
			return new WidgetLinksData
			{
				Label = commonInfo != null ? commonInfo.Name : string.Empty,
				Value = ValueFormat(messageItem.Value),
				Icon = "SHARD"
			};
		}

		#endregion

		#region Buff

		/// <summary>
		/// Sets the tint from the buff type and the icon from the buff icon id, shows the duration,
		/// and shows the player and clan percentages, each row hidden when its percentage is zero.
		/// </summary>
		private class BuffViewRenderer : ItemViewRenderer, IItemRenderer<BuffInfo>
		{
			private TextLinks Clan
			{
				get { return RequireLinks<TextLinks>("#clan"); }
			}

			private TextLinks Player
			{
				get { return RequireLinks<TextLinks>("#player"); }
			}

			private TintSwitcher BuffBack
			{
				get { return GetComponent<TintSwitcher>("#baff-back"); }
			}

			private Text BuffTime
			{
				get { return GetComponent<Text>("#buff-time-text"); }
			}

			public void SetData(BuffInfo data)
			{
				BuffBack.SetTint(data.Type);
				ChangeIconById.Change(Icon.gameObject, data.GetIconId());

				// Duration is divided by 1000 before it is formatted as seconds.
				var duration = data.Duration/1000;
				BuffTime.TrySetText(UIUtils.GetPromoStringForSeconds(duration));
				// The absolute value is shown, so -15 displays as "15%" and the sign is dropped.
				Player.Value.TrySetText(string.Format("{0}%", Math.Abs(data.Percentage)));
				Player.TrySetVisible(data.Percentage != 0);
				Clan.Value.TrySetText(string.Format("{0}%", Math.Abs(data.ClanPercentage)));
				Clan.TrySetVisible(data.ClanPercentage != 0);
			}
		}

		#endregion
	}
}
