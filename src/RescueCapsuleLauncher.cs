/*
 * Launches a rescue capsule from a destroyed mech. The launch position and prefab come from the
 * inspector or, when left unset, from the mech's MechBinds, and Awake binds the actor only when a
 * prefab is available. While the actor is active the component listens to the damage controller's
 * DestructedEvent. On the actor's own destruction it takes a capsule from the object cache, or
 * instantiates one, and activates it at the launch point, flagged as ally when the actor shares
 * the local team's layer.
 */
using UnityEngine;
using Game.Core;
using Game.Team;
using Game.ObjectCache;
using Game.Actor;
using Game.Match;
using Game.Common;
using Game.Damage;
using Game;

public class RescueCapsuleLauncher : BehaviourActorComponent, MechBinds.IMechBindsDependant
{
		[Header("MechBinds section")]
		[SerializeField,Tooltip("If (null) try get MechBinds.rescueCapsoleLaunchLocalPos value.")] public Vector3 _launchLocalPosition;
		[SerializeField,Tooltip("If (null) try get MechBinds.rescueCapsulePrefab value.")] public GameObject _rescueCapsulePrefab;

		public void UpdateBinds(MechBinds binds)
		{
				if(binds == null)
				{
						return;
				}

				// A zero vector counts as unset, so a launch point exactly at the local origin is
				// replaced by the binds value.
				if(_launchLocalPosition == Vector3.zero)
				{
						_launchLocalPosition = binds.RescueCapsoleLaunchLocalPos;
				}

				if(_rescueCapsulePrefab == null)
				{
						_rescueCapsulePrefab = binds.RescueCapsulePrefab;
				}
		}

		private void Awake()
		{
				var mechBinds = MechBinds.GetMechBinds(gameObject);
				UpdateBinds(mechBinds);

				if (_rescueCapsulePrefab != null)
				{
						var tmpActor = Iface.FindIface<IActor>(gameObject);
						if (tmpActor != null && tmpActor.actorState != ActorState.Destructed)
						{
								actor = tmpActor;
						}
				}
		}

		public override void OnActorActivate()
		{
				var iDamageController = Iface.FindIface<IDamageController>(actor);
				iDamageController.DestructedEvent += OnDestructed;
	
				base.OnActorActivate();
		}

		public override void OnActorDeactivate()
		{
				var iDamageController = Iface.FindIface<IDamageController>(actor);
				iDamageController.DestructedEvent -= OnDestructed;
				
				base.OnActorDeactivate();
		}

		private void OnDestructed(IDamageController inputDamageController, DamageInfo damageInfo)
		{
				// Ignores destruction events whose owner is not this actor.
				if(inputDamageController.owner as ITeamMember != actor)
				{
						return;
				}

				if (_rescueCapsulePrefab != null)
				{
						// A capsule is launched only when there is no damage info or its causer is
						// not a damage controller.
						if (damageInfo == null || !(damageInfo.causer is IDamageController))
						{
								var cache = ObjectCacheManager.instance.GetCache(_rescueCapsulePrefab);
								var capsule = cache != null ? cache.TryRetainObject() as RescueCapsule : Instantiate(_rescueCapsulePrefab).GetComponent<RescueCapsule>();

								var team = Match.instance.team;
								bool isAlly = false;
								if (team != null && actor.root != null)
								{
										isAlly = actor.root.gameObject.layer == team.layer;
								}

								if (capsule != null)
								{
										capsule.Activate(transform.TransformPoint(_launchLocalPosition), actor, isAlly);
								}
						}
				}
		}
		
		protected override void RemoveComponent()
		{
			// An actor that is still active is deactivated first, so the DestructedEvent
			// subscription is removed.
			if (actor.actorState == ActorState.Active)
			{
				OnActorDeactivate();
			}
			
			base.RemoveComponent();
		}
    
		protected override void OnDestroy()
		{
				base.OnDestroy();

				_rescueCapsulePrefab = null;
		}
}
