/*
 * Builds the list of stat rows shown for upgrading a mech or a piece of equipment. Each TraitData
 * carries the current value, the next-level value and a min/max range. The range is taken from the
 * item's start and top versions for the same type and rank. TraitsCollection is used only through
 * CreateWithCommand, which runs the mech or equipment extraction in its constructor and returns
 * the filled list. Which equipment and ability stats appear, and how they are extracted and
 * combined, comes from TraitsSettings entries. TraitPresetCollection separately maps a trait type
 * to its icon, name and unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using GameUI;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.Upgrade
{
	/// <summary>
	/// One stat row: Value is now, NextValue after one upgrade, and MinValue/MaxValue bound the
	/// range from start to top item.
	/// </summary>
	public class TraitData
	{
		public string Type;
		public TraitCommand Command;
		public float Value;
		public float NextValue;
		public float MinValue;
		public float MaxValue;
	}

	[CreateAssetMenu (menuName = "ScriptableObject/UpgradeItemsCollection")]
	public class TraitPresetCollection : ScriptableObject
	{
		[SerializeField] TraitPreset[] _presets;

		[Serializable]
		public class TraitPreset
		{
			public string Type;
			public Sprite Icon;
			public string Name;
			public string Unit;
		}

		public TraitPreset Find(string type)
		{
			// Returns the first preset with that type, or null when none matches.
			return Array.Find(_presets, p => p.Type == type);
		}
	}

	public class TraitsCollection
	{
		private const string MechHealthTraitType = @"mech-health";
		private const string MechSpeedTraitType = @"mech-speed";
		private const string EquipDisplayTypePrefix = "equip-";

		private readonly TraitCommand _command;
		private readonly List<TraitData> _items;
		private readonly TraitsSettings _settings;

		/// <summary>
		/// The `as` casts give null for the other item type, so only the matching extraction runs;
		/// an item of neither type yields an empty list.
		/// </summary>
		private TraitsCollection(TraitCommand command, IUpgradableItem item, TraitsSettings settings)
		{
			_command = command;
			_items = new List<TraitData>();
			_settings = settings;

			(item as MechFullInfo).May(ExtractMechTraits);
			(item as EquipmentFullInfo).May(ExtractEquipmentTraits);
		}

		public static IList<TraitData> CreateWithCommand(TraitCommand command, 
			IUpgradableItem item,
			TraitsSettings settings)
		{
			// Only the filled list is returned; the collection object itself is not kept.
			return new TraitsCollection(command, item, settings)._items;
		}

		private void ExtractMechTraits(MechFullInfo mech)
		{

			// If no valid next level exists, no traits are produced at all, abilities included.
			var nextMech = mech.CloneNextLevel() as MechFullInfo;
			if(nextMech == null || !nextMech.IsValid)
				return;

			var startMech = ShopMechsService.GetStartMech(mech.TypeId, mech.Rank, mech.SkinId);
			// The top mech is looked up by the current type, rank and
			// skin.
			var topMech = ShopMechsService.GetTopMech(mech.TypeId, mech.Rank, mech.SkinId);

			// Mech rows are always added in this order: health, then speed, then one row per
			// ability settings entry.
			PushTrait(MechHealthTraitType, mech, nextMech, startMech, topMech, m => m.HealthPoints);
			PushTrait(MechSpeedTraitType, mech, nextMech, startMech, topMech, m => m.Speed);

			ExtractMechAbilities(mech);
		}

		private void ExtractMechAbilities(MechFullInfo mech)
		{
			// Groups ability slots by upgrade type: abilities of type "shield" in slots 2 and 5
			// give {"shield": [2, 5]}, so they become one combined row.
			var abilityCounts = new Dictionary<string, List<int>>();
			for(int i = 0, max = mech.AvailableSlotsCount; i < max; i++)
			{
				if(mech.GetPrimarySlotType(i) != EquipmentFlags.SlotAbility) 
					continue;

				var ability = mech.GetEquipmentInSlot(i);
				if(string.IsNullOrEmpty(ability.AbilityUpgradeType))
					continue;

				List<int> slots;
				if(abilityCounts.TryGetValue(ability.AbilityUpgradeType, out slots))
					slots.Add(i);
				else abilityCounts.Add(ability.AbilityUpgradeType, new List<int>{i});
			}

			// Every settings entry for an ability type adds its own row, so one type can yield
			// several rows.
			foreach(var pair in abilityCounts)
				foreach(var entry in _settings.FindAll(pair.Key))
					PushAbilityTrait(mech, pair.Value, entry);
		}

		private void PushAbilityTrait(MechFullInfo mech, IList<int> slots, TraitsSettings.Entry settings)
		{
			// Each array is indexed by position in slots. A slot skipped below keeps 0 in all four
			// arrays, and the aggregator still sees those zeros.
			int count = slots.Count;
			float[] currentValues = new float[count];
			float[] nextValues = new float[count];
			float[] startValues = new float[count];
			float[] topValues = new float[count];
			var extractFunc = settings.Extractor;
			for(int i = 0; i < count; i++)
			{
				int slot = slots[i];
				// The equipment is cloned at the mech's level and rank, so its values reflect the
				// mech it sits on.
				var current = mech.GetEquipmentInSlot(slot).Clone(mech.Level, mech.Rank) as EquipmentFullInfo;
				if(current == null || !current.IsValid)
					continue;
				
				var next = current.CloneNextLevel() as EquipmentFullInfo;
				if(next == null || !next.IsValid)
					continue;
				
				currentValues[i] = extractFunc(current);
				nextValues[i] = extractFunc(next);
				startValues[i] = extractFunc(EquipmentAdapter.GetStartEquipment(current.TypeId, current.Rank));
				topValues[i] = extractFunc(EquipmentAdapter.GetTopEquipment(current.TypeId, current.Rank));
			}

			// The aggregator folds the per-slot values into one number, separately for current,
			// next, start and top.
			var aggregateFunc = settings.Aggregator;
			_items.Add(new TraitData 
			{ 
				Type = settings.TraitType,
				Value = aggregateFunc(currentValues),
				NextValue = aggregateFunc(nextValues),
				MinValue = aggregateFunc(startValues),
				MaxValue = aggregateFunc(topValues),
				Command = _command
			});
		}

		private void ExtractEquipmentTraits(EquipmentFullInfo equip)
		{
			var nextEquip = equip.CloneNextLevel() as EquipmentFullInfo;
			if(nextEquip == null || !nextEquip.IsValid)
				return;
			
			var startEquip = EquipmentAdapter.GetStartEquipment(equip.TypeId, equip.Rank);
			var topEquip = EquipmentAdapter.GetTopEquipment(equip.TypeId, equip.Rank);
			// The lookup key is the ability upgrade type when set. Otherwise it is "equip-" plus
			// the lowercased display type, so a display type printing as Laser gives
			// "equip-laser".
			string type = string.IsNullOrEmpty(equip.AbilityUpgradeType) ? EquipDisplayTypePrefix + equip.displayType.ToString().ToLowerInvariant() : equip.AbilityUpgradeType;
			foreach(var entry in _settings.FindAll(type))
			{
				PushTrait(entry.TraitType, equip, nextEquip, startEquip, topEquip, entry.Extractor);
			}
		}

		/// <summary>
		/// Shared by mech and equipment rows: the same extractor is applied to all four item
		/// versions, with start giving the minimum and top the maximum.
		/// </summary>
		private void PushTrait<T>(string type, T current, T next, T start, T top, Func<T, float> extractFunc) where T : IUpgradableItem
		{
			_items.Add(new TraitData 
			{ 
				Type = type,
				Value = extractFunc(current),
				NextValue = extractFunc(next),
				MinValue = extractFunc(start),
				MaxValue = extractFunc(top),
				Command = _command
			});
		}
	}
}
