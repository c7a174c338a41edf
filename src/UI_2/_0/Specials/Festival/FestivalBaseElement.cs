/*
 * Fills one festival reward tile from either a content item description or a reward message. Each
 * Setup shows the money, shard or item container that matches the reward and fills its texts and
 * icons. It then tints the background and glow frame by rarity through SetColorByRarity. Content
 * items always get the Rare color, while reward messages use their own rarity.
 */
using System;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game;
using Game.Localization;
using Game.Shards;
using Core = Game.Core;
using UnityEngine;
using UnityEngine.UI;

namespace UI_2._0.Specials.Festival
{
	public class FestivalBaseElement : MonoBehaviour
	{
		#region MEMBERS

		[Header("Icons & Backgrounds")]
		[SerializeField]
		private Image _bgImage;

		[SerializeField]
		private Image _glowFrame;

		[SerializeField]
		private Image _icon;

		[SerializeField]
		private Image _iconShardsBackground;

		[SerializeField]
		private ChangeIconById _moneyIcon;

		[Header("Containers")]
		[SerializeField]
		private GameObject _moneyDesc;

		[SerializeField]
		private GameObject _itemDesc;

		[SerializeField]
		private GameObject _shardsDesc;

		[Header("Fields")]
		[SerializeField]
		private Text _moneyLabel;

		[SerializeField]
		private Text _itemLevel;

		[SerializeField]
		private Text _itemName;

		[SerializeField]
		private Text _shardName;

		[SerializeField]
		private Text _shardCount;

		[Header("Rarity Colors")]
		[SerializeField]
		private Color _common;

		[SerializeField]
		private Color _rare;

		[SerializeField]
		private Color _uncommmon;

		[SerializeField]
		private Color _veryrare;

		#endregion

		#region EVENT HANDLERS

		public void Setup(ContentItemInfo reward)
		{
			// Only CURRENCY and SHARD change the view; other types keep whatever containers and
			// texts were set before.
			switch (reward.Type)
			{
				case "CURRENCY":
					{
						_itemDesc.SetActive(false);
						_moneyDesc.SetActive(true);
						_shardsDesc.SetActive(false);
						_moneyLabel.text = UIUtils.GetFormattedStringForMoney(reward.Value);
						// The money icon receives two ids: the mapped currency icon id and the raw
						// reward id.
						ChangeIconById.Change(_moneyIcon.gameObject, new[] { UIUtils.GetCurrencyIconId(reward.Id), reward.Id });
						// Necessary due to difficulties of changing size on element's selection view which Setup() method is also applicable  
						ChangeIconById.Change(UIUtils.GetCountableMainIcon(reward), _icon.gameObject);
						break;
					}
				case "SHARD":
					{
						_itemDesc.SetActive(false);
						_moneyDesc.SetActive(false);
						_shardsDesc.SetActive(true);
						var itemId = reward.Id;
						// With a minimum set, a range is shown: MinValue 5 and Value 10 give both
						// formatted counts joined as "5 - 10". Without it, only the value is
						// shown.
						var limit = (reward.MinValue.HasValue) ? UIUtils.GetFormattedStringForMoney(reward.MinValue.Value) + " - " : string.Empty;
						var value =  UIUtils.GetFormattedStringForMoney(reward.Value);
						_shardCount.text = limit + value;
						Core.PlayerContext.ShardsService.SetShardLocalizedName(_shardName, itemId);
                        Core.PlayerContext.ShardsService.SetSpriteForShard(itemId, _icon);
						_iconShardsBackground.gameObject.SetActive(true);
						break;
					}
			}
			// This overload has no rarity to read, so the color is fixed.
			SetColorByRarity(Rarity.Rare);
		}

		/// <summary>
		/// Chooses the view in order: currency first, then shards, then a mech or equipment item.
		/// </summary>
		public void Setup(RewardItemMessage reward)
		{
			// Any positive currency delta selects the money view, and only one currency is
			// displayed even when several are positive.
			if (reward.deltaHard > 0 || reward.deltaSoft > 0 || reward.deltaFestival > 0 || reward.DeltaRoyalTokens > 0)
			{
				_iconShardsBackground.gameObject.SetActive(false);
				_itemDesc.SetActive(false);
				_shardsDesc.SetActive(false);
				_moneyDesc.SetActive(true);
				string currencyId;
				long value;
				// The priority is hard, then festival, then soft, then royal tokens: soft 100 with
				// festival 5 shows festival 5.
				if (reward.deltaHard > 0)
				{
					currencyId = "HARD";
					value = reward.deltaHard;
				}
				else if (reward.deltaFestival > 0)
				{
					currencyId = UIUtils.GetGachaFestivalCurrencyId();
					value = reward.deltaFestival;
				}
				else if (reward.deltaSoft > 0)
				{
					currencyId = "SOFT";
					value = reward.deltaSoft;
				}
				else
				{
					currencyId = "ROYALE_TOKEN";
					value = reward.DeltaRoyalTokens;
				}
				_moneyLabel.text = UIUtils.GetFormattedStringForMoney(value);
				// Necessary due to difficulties of changing size on element's selection view which Setup() method is also applicable
				ChangeIconById.Change(UIUtils.GetCurrencyIconId(currencyId), _moneyIcon.gameObject);
                ChangeIconById.Change(UIUtils.GetCountableMainIcon(currencyId, value), _icon.gameObject);
			}
			else if (!reward.Shards.IsNullOrEmpty())
			{
				var itemId = reward.Shards.id;
				_shardCount.text = UIUtils.GetFormattedStringForMoney(reward.Shards.value);
                Core.PlayerContext.ShardsService.SetShardLocalizedName(_shardName, itemId);
                Core.PlayerContext.ShardsService.SetSpriteForShard(itemId, _icon);
				_iconShardsBackground.gameObject.SetActive(true);
				_shardsDesc.SetActive(true);
				_itemDesc.SetActive(false);
				_moneyDesc.SetActive(false);
			}
			else
			{
				_iconShardsBackground.gameObject.SetActive(false);
				_itemDesc.SetActive(true);
				_moneyDesc.SetActive(false);
				_shardsDesc.SetActive(false);
				string type = string.Empty;
				// Item types other than Mech and Equipment leave the name and level texts as they
				// were.
				switch (reward.itemType)
				{
					case UpgradeType.Mech:
						{
							type = reward.mechType;
							// Name and display level come from a MechFullInfo built from the
							// message's mech type, level and rank.
							var info = new MechFullInfo(reward.mechType, reward.mechLevel, reward.mechRank, string.Empty);
							_itemName.text = info.Name;
							_itemLevel.text = info.DisplayLevel.ToString();
							break;
						}
					case UpgradeType.Equipment:
						{
							type = reward.equipmentType;
							var info = new EquipmentFullInfo(reward.equipmentType, reward.equipmentLevel, reward.equipmentRank);
							_itemName.text = info.Name;
							_itemLevel.text = info.DisplayLevel.ToString();
							break;
						}
				}
				// Necessary due to difficulties of changing size on element's selection view which Setup() method is also applicable 
				ChangeIconById.Change(type, _icon.gameObject);
			}
			SetColorByRarity(reward.rarity);
		}

		/// <summary>
		/// Sets base and glow frame colors
		/// </summary>
		private void SetColorByRarity(Rarity value)
		{
			// Any rarity not listed below keeps this common color.
			Color color = _common;
			switch (value)
			{
				case Rarity.Rare:
					color = _rare;
					break;
				case Rarity.Uncommon:
					color = _uncommmon;
					break;
				case Rarity.VeryRare:
					color = _veryrare;
					break;
			}
			_bgImage.color = color;
			_glowFrame.color = color;
		}

		#endregion
	}
}
