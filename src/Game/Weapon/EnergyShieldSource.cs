/*
 * Lets a piece of equipment add its shield HP, activation threshold and regeneration rate to a
 * shared EnergyShieldSystem on its actor. At actor start it finds the system with the matching tag
 * on the actor's IEnergyShieldOwner. If there is none, it creates one from a prefab and registers
 * it. It then adds itself as an enabled or disabled source. SetShieldSourceState toggles its share
 * later, and RemoveComponent withdraws it.
 */
namespace Game.Weapon
{
	using System.Collections.Generic;
	using Actor;
	using Common;
	using Equipment;
	using Game;
	using Game.Secure;
	using Match;
	using UnityEngine;
	using UnityEngine.Serialization;

	public class EnergyShieldSource : BehaviourActorComponent, IEquipmentComponent
	{
		[SerializeField] private float _maxHP;
		[SerializeField] private float _activateHP;
		[SerializeField] private float _restoreRate;
		[SerializeField] private bool _blockShield = false;
		/// <summary>
		/// Decides whether OnActorStart adds this source to the system as enabled.
		/// </summary>
		[UnityEngine.SerializeField] private bool _activateOnStart = true;
		[SerializeField] private string _systemShieldTag = "EnergyShield";
		[SerializeField] private GameObject _shieldSystemPrefab;
		/// <summary>
		/// When true, DisableSource gives this source any shield HP left above the reduced total
		/// max. When false, the source is reset to full HP.
		/// </summary>
		[SerializeField, FormerlySerializedAs("saveHP")] public bool _saveHp;

		[Tooltip("Save hp value between activations. If false restore hp on deactivation source.")]
		private SecureFloat _currentHp = new SecureFloat();
		private const byte EnergyShieldParamsKey = 0;

		private bool _inited;
		private bool _isActiveSource;
		private EnergyShieldSystem _shieldSystem;

		public float MaxHp { get { return this._maxHP; } }

		public float ActivateHp {get { return this._activateHP; } }

		public bool SaveHp {get { return this._saveHp; } }

		public float RestoreRate { get { return this._restoreRate; } }

		public bool BlockShield { get { return this._blockShield; } }

		public float CurrentHp
		{
			get { return this._currentHp.Value; }
			set { this._currentHp.Value = value; }
		}

		public IEquipment Equipment { get; set; }
		
		public override void OnActorStart()
		{
			base.OnActorStart();
			// Set before any early return, so SetStats is ignored from here on even if no shield
			// system is found.
			this._inited = true;
			var shieldSystemOwner = actor.FindIface<IEnergyShieldOwner>();
			if(shieldSystemOwner == null)
			{
				return;
			}
			
			this._shieldSystem = shieldSystemOwner.GetShieldSystem(this._systemShieldTag);
			if(this._shieldSystem == null)
			{
				var shieldSystemObj = Instantiate(this._shieldSystemPrefab);
				if(shieldSystemObj == null)
				{
					return;
				}
				this._shieldSystem = shieldSystemObj.GetComponent<EnergyShieldSystem>();
				if(this._shieldSystem == null)
				{
					Destroy(shieldSystemObj);
					return;
				}
				shieldSystemOwner.AddShieldSystem(this._shieldSystem);
			}
			this._isActiveSource = this._activateOnStart;
			this.CurrentHp = this._maxHP;
			this._shieldSystem.AddSource(this, this._isActiveSource);
			var match = Match.instance;
			// The stats are also stored on the equipment only when damage is calculated on the
			// server.
			if(match == null || !match.DamageCalculatedOnServer)
			{
				return;
			}

			var isManagingShields = false;
			var animatedEquipment = gameObject.FindIface<AnimatedEquipment>();
			if(animatedEquipment != null)
			{
				isManagingShields = animatedEquipment.IsManagingShields;
			}

			var customProperties = new Dictionary<byte, object>
			{
				{CustomParametersKeys.ShieldHP, this._maxHP},
				{CustomParametersKeys.RechargeRate, this._restoreRate},
				{CustomParametersKeys.ActivateHP, this._activateHP},
				{CustomParametersKeys.SaveHP, SaveHp},
				{CustomParametersKeys.ManagedByAbility, isManagingShields},
				{CustomParametersKeys.IsEnergyShield, true}
			};
			this.Equipment.SetCustomProperty(EnergyShieldParamsKey, customProperties);
		}

		protected override void RemoveComponent()
		{
			if (this._shieldSystem != null)
			{
				// Passing the active flag means the system subtracts this source's stats only if
				// they were added.
				this._shieldSystem.RemoveSource(this, this._isActiveSource);
			}
			this._shieldSystem = null;
			base.RemoveComponent();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			this._shieldSystemPrefab = null;
		}

		/// <summary>
		/// Calls the system only when the state actually changes, so repeated calls never add or
		/// subtract the stats twice. Needs the system found in OnActorStart, because _shieldSystem
		/// is used without a check.
		/// </summary>
		public void SetShieldSourceState(bool setIsActive)
		{
			if(setIsActive)
			{
				if(!this._isActiveSource)
				{
					this._shieldSystem.EnableSource(this);
					this._isActiveSource = true;
				}
				return;
			}
			
			if(this._isActiveSource)
			{
				this._shieldSystem.DisableSource(this);
				this._isActiveSource = false;
			}
		}

		/// <summary>
		/// Only takes effect before OnActorStart. After that, the stats have already been summed
		/// into the system and stay unchanged.
		/// </summary>
		public void SetStats(float max, float activate, float restoreRate)
		{
			if( this._inited )
				return;
			this._maxHP = max;
			this._activateHP = activate;
			this._restoreRate = restoreRate;
		}
	}
}
