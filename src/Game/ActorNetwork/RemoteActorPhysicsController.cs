/*
 * Switches a remote mech's rigidbody between simulated and kinematic, depending on whether it is
 * grounded and how close it is to the local player. It stays disabled from Awake until SetPlayer
 * runs, which Init calls either at once or when the match starts, and SetPlayer then follows each
 * change of the player instance. LateUpdate turns physics on when the mech is airborne or within
 * the switch distance, and off otherwise. OnDestroy restores full physics.
 */
using UnityEngine;
using Game.Actor;
using Game.Match;
using Game.Common;
using Game.Network;
using Game.Utils;

namespace Game.ActorNetwork
{	
	public class RemoteActorPhysicsController : BehaviourActorComponent
	{
		[SerializeField, BitMask(typeof(MatchType))]
		private MatchType _matchTypeMask;
		[SerializeField]
		private float _minSwitchDistance = 50;
		
		private Rigidbody _rigidbody;
		private float _actorSpeed;
		private MechDynamics _actorDynamics;
		private float _switchDistance;
		private IActor _player;
		
		public override void OnActorActivate()
		{
			base.OnActorActivate();
			
			_rigidbody = Iface.FindIface<Rigidbody>(actor);
			var mech = Iface.FindIface<Mech>(actor);
			_actorDynamics = Iface.FindIface<MechDynamics>(actor);

			var match = Match.Match.instance;
			// A missing component or match, the controller being switched off for the match, or a
			// match type outside the mask leaves the component disabled with physics untouched.
			if(_rigidbody == null || mech == null || _actorDynamics == null || match == null 
					|| !match.RemoteActorPhysicsControllerOn || (match.matchType & _matchTypeMask) == 0)
			{
				enabled = false;
				return;
			}
			_actorSpeed = mech.GetAverageSpeed();
			if (Match.Match.instance.matchState != MatchState.None)
			{
				Init();
			}
			else
			{
				Match.Match.instance.MatchStartedEvent += Init;
			}
		}
		
		protected override void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= SetPlayer;
			if(Match.Match.instance != null)
			{
				Match.Match.instance.MatchStartedEvent -= Init;
			}
			if(_rigidbody != null)
			{
				SetPhysics(true);
			}
			
			base.OnDestroy();
		}

		private void Awake()
		{
			enabled = false;
		}
		
		private void LateUpdate()
		{
			if (_actorDynamics.isGrounded)
			{
				if (_player == null)
				{
					SetPhysics(false);
				}
				else
				{
					// Squared distance is compared against the squared _switchDistance, so no
					// square root is needed.
					var sqrDist = (_rigidbody.position - _player.position).sqrMagnitude;
					bool enablePhysics = sqrDist < _switchDistance;
					SetPhysics(enablePhysics);
				}
			}
			else
			{
				SetPhysics(true);
			}
		}
		
		private void Init()
		{
			SetPlayer(PlayerActor.instance);
			
			PlayerActor.InstanceChangedEvent += SetPlayer;
			Match.Match.instance.MatchStartedEvent -= Init;
		}
	
		private void SetPhysics(bool enable)
		{
			_rigidbody.isKinematic = !enable;
			_rigidbody.useGravity = enable;
		}
		
		private void SetPlayer(IActor player)
		{
			_player = player;
			// When the local player is this actor itself, the controller stops updating and keeps
			// physics on.
			enabled = _player != actor;
			if (enabled)
			{
				if (_player != null)
				{
					var playerMech = Iface.FindIface<Mech>(_player);
					float speed = playerMech.GetAverageSpeed();
					var sum = speed + _actorSpeed;
					// Example: speeds 20 and 15 sum to 35, below the default minimum 50, so the
					// threshold becomes 50 and is stored squared as 2500.
					_switchDistance = sum > _minSwitchDistance ? sum : _minSwitchDistance;
					_switchDistance *= _switchDistance;
				}
				LateUpdate();
			}
			else
			{
				SetPhysics(true);
			}
		}
	}
}
