/*
 * Hands a mech's destruction to DestructionManager: while the actor is active it listens to the
 * IDamageController's DestructedEvent and passes the damage data and itself to
 * DestructionManager.instance.Destruct. Awake fills the ragdoll prefab from MechBinds when none is
 * set and binds to the owning actor unless it is already destructed. It also offers ragdoll
 * instantiation and a material lookup for a combined mesh.
 */
using Game.Common;
using Game.Actor;
using Game.Damage;
using UnityEngine;
using static Game.MechBinds;
using Game.ParticleEffects;
using Game.MeshTools;

namespace Game.AnimActor
{
	public class RagdollDestruction : BehaviourActorComponent, IMechBindsDependant
	{
		[Header("MechBinds section")]
		[SerializeField, Tooltip("If (null) try get MechBinds.RagdollPrefab value.")] public GameObject _ragdollPrefab;
		[SerializeField, Tooltip("If (null) try get MechBinds.ExplosionPrefab value.")] public ParticleHitEffectConfig _destructionEffectConfig;
		[SerializeField, Tooltip("If (null) try get MechBinds.ExplosionEffect value.")] public GameObject _mechPartsForExplosionPrefab;
		[SerializeField]                                                                public int        _bakeLODIndex = 2;

		/// <summary>
		/// Only an empty ragdoll slot is filled; a prefab set in the inspector wins, and a null
		/// binds object is ignored.
		/// </summary>
		public void UpdateBinds(Game.MechBinds binds)
		{
			if(binds == null) return;
			if(_ragdollPrefab == null) _ragdollPrefab = binds.RagdollPrefab;
		}

		void Awake()
		{
			Game.MechBinds mechRef = Game.MechBinds.GetMechBinds(this.gameObject);
			UpdateBinds(mechRef);

			IActor act = Game.Common.Iface.FindIface<IActor>(gameObject);
			if(act != null && act.actorState != ActorState.Destructed)
				actor = act;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_mechPartsForExplosionPrefab = null;
			_ragdollPrefab = null;
		}

		public override void OnActorActivate()
		{
			IDamageController damageController = actor.FindIface<IDamageController>();
			damageController.DestructedEvent += Destructed;
		}

		public override void OnActorDeactivate()
		{
			IDamageController damageController = actor.FindIface<IDamageController>();
			damageController.DestructedEvent -= Destructed;
		}

		protected override void RemoveComponent()
		{
			// Deactivating first unsubscribes from the damage controller.
			if (actor.actorState == ActorState.Active)
				OnActorDeactivate();

			base.RemoveComponent();
		}
		
		private void Destructed(IDamageController damageController, DamageInfo damageInfo)
		{
			DestructionManager.instance.Destruct(damageController, damageInfo, this);
		}

		public Material[] GetMaterial (CombinedMeshController combined)
		{
			return combined.skinnedMeshRenderer.materials;
		}

		/// <summary>
		/// Returns an inactive instance, or null when no prefab is set, so the caller positions and
		/// activates it.
		/// </summary>
		public GameObject CreateRagdoll()
		{
			if(_ragdollPrefab == null)
				return null;

			GameObject gameObj = Instantiate(_ragdollPrefab);
			gameObj.SetActive(false);
			return gameObj;
		}
	}
}
