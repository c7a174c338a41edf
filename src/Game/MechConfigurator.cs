/*
 * Describes a mech model for menus and spawning through IMechInfo: display texts, skin, equipment
 * slot layout, movement config, max HP and ability info. When the server balance service is
 * enabled, its record for this configurator's id can overwrite HP, speed and speed scale. Patch
 * passes the configurator and that record to the spawned Mech, so the instance takes the same
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using GameUI;
using Game.AnimActor;
using Game.Core;

namespace Game
{
	public class MechConfigurator : Configurator, IMechInfo
	{
		[Header("Mech")]
		public string mechName;			// Displayed mech name
		public string mechDesc;		// Displayed mene description

		[Tooltip("Value may be update by server data.")]
		public string mechSkindId;
		public MechEquipmentSlotCollection.Config EquipmentSlotsPivots;
		[Tooltip("Precalculated speed for UI.")]
		public float averageSpeed;		// Magic UI stub
		public AnimMotion.Config animMotionConfig;

		[Header("Damage Controller")]
		public Secure.SecureFloat maxHp;

		[Header("Ability (for UI)")]
		[Tooltip("Loc key")]
		public string abilityName;
		[Tooltip("Path for icon in resources.")]
		public string abilityIcon;

		#region IMechInfo

		public UnityEngine.GameObject GetGameObject()
		{
			return gameObject;
		}

		public string GetModelName()
		{
			return mechName;
		}

		public string GetModelDesc()
		{
			// Falls back to the name plus " desc", so an empty description for name X yields "X
			// desc".
			return !string.IsNullOrEmpty(mechDesc) ? mechDesc : mechName + " desc";
		}

		public string SkinId
		{
			get { return mechSkindId; }
			set { mechSkindId = value; }
		}

		public float GetAverageSpeed()
		{
			return averageSpeed;
		}

		public float GetMaxHP()
		{
			return maxHp.Value;
		}

		public int GetSlotsCount()
		{
			return EquipmentSlotsPivots.slots.Length;
		}

		public EquipmentFlags GetSlotFlags(int slotIdx)
		{
			if (slotIdx >= 0 && slotIdx < EquipmentSlotsPivots.slots.Length)
				return EquipmentSlotsPivots.slots[slotIdx].Flags;
			// An out-of-range index gives an empty flag set rather than throwing.
			return 0; //temp (if nothing present, we want to see something)
		}

		public EquipmentPositionsMap GetSlotPosFlag(int slotIdx)
		{
			if (slotIdx >= 0 && slotIdx < EquipmentSlotsPivots.slots.Length)
				return EquipmentSlotsPivots.slots[slotIdx].PositionFlag;
			return EquipmentPositionsMap.None;
		}

		public Game.Equipment.FireButton GetSlotFireButton(int slotIdx)
		{
			if (slotIdx >= 0 && slotIdx < EquipmentSlotsPivots.slots.Length)
				return EquipmentSlotsPivots.slots[slotIdx].fireButton;
			return Game.Equipment.FireButton.SlotIndex; //temp (if nothing present, we want to see something)
		}

		public List<int> GetSlotsByPos(EquipmentPositionsMap pos, System.Collections.BitArray allowedSlots)
		{
			var result = new List<int>();

			// allowedSlots is indexed by slot number and must hold at least one bit per slot. Only
			// slots whose position flags share a bit with pos are kept.
			for (var i = 0; i < GetSlotsCount(); i++)
			{
				if (allowedSlots[i] && (GetSlotPosFlag(i) & pos) != 0)
				{
					result.Add(i);
				}
			}
			// Sorts by position flag value, highest first, so a slot with flag value 4 comes
			// before one with flag value 2.
			result.Sort((a, b) => GetSlotPosFlag(b).CompareTo(GetSlotPosFlag(a)));
			return result;
		}

		public string GetAbilityName()
		{
			return abilityName;
		}

		public string GetAbilityIcon()
		{
			return abilityIcon;
		}

		public override void TryUpdateFromServerBalance()
		{
			var balance = GetMechBalance();
			if (balance == null)
				return;
			// Both initialValue and Value are set so that the secure float's initial and current
			// values agree.
			maxHp.initialValue = balance.HealthPoints;
			maxHp.Value = balance.HealthPoints;
			averageSpeed = balance.MoveSpeed;
			animMotionConfig.speedScale = (float)balance.SpeedScale;
		}

		protected BattleMechs.Client.Message.balance.MechBalance GetMechBalance()
		{
			if (!ApplicationContext.ServerBalanceService.IsServiceEnabled)
				return null;
			string name;
			int version, content;
			// The configurator id is split into name, version and content, which together key the
			// server's mech record. When the service is off, null is returned before any parsing.
			Core.Balance.ServerBalanceService.ParseComplexId(id, out name, out version, out content);
			var balance = ApplicationContext.ServerBalanceService.GetMechData(name, version, content);
			return balance;
		}
		#endregion

		protected override void Patch(ref GameObject result)
		{
			var mech = result.GetComponent<Mech>();
			if (mech != null) {
				mech.ApplyBalance(this, GetMechBalance());
			}
		}

		public override void UpdateFromExternal(GameObject prefab)
		{
		}
	}
}
