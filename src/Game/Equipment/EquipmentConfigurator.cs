using BattleMechs.Client.Message.balance;
using Game.Core;
using UnityEngine;

namespace Game.Equipment
{
	/// <summary>
	/// The configurable part of an equipment item: it names the base prefab, gives the built
	/// equipment its id, names and weapon balance, and keeps the numbers the menu shows.
	/// </summary>
	public class EquipmentConfigurator : Configurator, IEquipmentInfo
	{
		[Header("Equipment")]
		public string equipmentName;
		public string equipmentDesc;

		[Header("Weapon (for UI)")]
		public float damage;
		public int projectilesCount = 1;
		public float reloadTime;
		public float maxRange;

		#region IEquipmentInfo

		public string GetEquipmentName()
		{
			return equipmentName;
		}

		public string GetEquipmentDesc()
		{
			return equipmentDesc;
		}

		public EquipmentFlags GetSuitFlags()
		{
			return 0;
		}

		public float GetEnergyRequirements()
		{
			return 0.0f;
		}

		public float GetWeightRequirements()
		{
			return 0.0f;
		}
		#endregion

		public override void TryUpdateFromServerBalance()
		{
			var balance = GetEquipBalance();
			if (balance == null)
				return;
			damage = balance.DamagePerParticle;
			projectilesCount = balance.ParticlesPerShot;
			reloadTime = (float)balance.ReloadInterval;
		}

		protected EquipBalance GetEquipBalance()
		{
			if (!ApplicationContext.ServerBalanceService.IsServiceEnabled)
				return null;
			string typeId;
			int level, rank;
			Core.Balance.ServerBalanceService.ParseComplexId(id, out typeId, out level, out rank);
			return ApplicationContext.ServerBalanceService.GetEquipData(typeId, level, rank);
		}

		/// <summary>
		/// The equipment takes this config's id and names; its weapons take the server balance
		/// when the balance service has one.
		/// </summary>
		protected override void Patch(ref GameObject result)
		{
			var equipment = result.GetComponent<Equipment>();
			if (equipment != null)
				equipment.Apply(this);

			var balance = GetEquipBalance();
			if (balance == null)
				return;
			foreach (var weapon in result.GetComponentsInChildren<Game.Weapon.Weapon>(true))
				weapon.ApplyBalance(balance);
		}
	}
}
