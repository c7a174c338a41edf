/*
 * Keeps a remotely controlled mech in step with its owner over the network. The owner side writes
 * position, rigidbody velocity and the scaled move direction into a bit stream in
 * NetworkSerialize. The remote side reads them back in the same order in NetworkDeserialize,
 * drives IMotion from the move vector and stores the rest as server state. While the net role is
 * RemoteControlled, DoLateUpdate pulls the rigidbody toward that state. It marks the actor
 * unresponsive when updates stop arriving, which can take the actor out of its team and raises
 * ActorResponsiveStateChange.
 */
using System;
using UnityEngine;
using Game.Common;
using Game.Damage;
using Game.Team;
using Game.Actor;
using Game.ActorNetwork;
using Game.Match;

public class NetMechDynamics : ActorComponent, INetObserver, ILateUpdatable
{
        public static Vector3 unresponsiveGuard = new Vector3(0f, -8000f, 0f);
	
		private const float MaxSyncLatency = 0.5f;
		private const float InvMaxSyncLatency = 1f / MaxSyncLatency;
		/// <summary>
		/// Seconds without a fresh owner serialization after which the actor is treated as
		/// unresponsive.
		/// </summary>
		private float _unresponsiveLatency = 3.0f;
		/// <summary>
		/// Where an unresponsive actor is moved when damage is not calculated on the server.
		/// </summary>
		private Vector3 _unresponsivePosition = new Vector3(0f, -10000f, 0f);
		private const float PositionLerpFactor = 0.15f;
		private const float VelocityLerpFactor = 0.15f;
		private float _moveVectorDamping = 7.5f;
		private const float MaxExtrapolationSqrVertSpeed = 13.0f * 13.0f;
		private const float MaxExtrapolationSqrSpeed = 50.0f * 50.0f;
		/// <summary>
		/// Equals the inverse of the product of the two speed limits above, so with zero server
		/// velocity the extrapolation scale term is exactly 1.
		/// </summary>
		private const float ExtrapolationFactor = 1f / (50f * 50f * 13f * 13f);
		private const float MinSpeed = 0.05f;

		public static event Action<IActor, bool> ActorResponsiveStateChange;

		private bool _isResponsive;
		private bool _isRemoved;
	  private Vector3 _serverPosition;
		private Vector3 _serverVelocity;
		private Rigidbody _rigidbody;
		private IMotion _motion;
		private IActorNetwork _actorNetwork;

		public override void OnActorStart()
		{
				_rigidbody = (actor as IPhysical).rigidbody;
				_motion = Iface.FindIface<IMotion>(actor);
				_actorNetwork = Iface.FindIface<IActorNetwork>(actor);
				_actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;

				var currNetRole = _actorNetwork.netRole;
				// The role may already be set before this component starts, so the handler is
				// replayed once to join the late update queue.
				if (currNetRole != NetRole.Uninitialized)
				{
						OnNetRoleChanged(currNetRole, NetRole.Uninitialized, _actorNetwork);
				}
		}
	
		public override void OnActorDeactivate()
		{
				UpdateQueue.RemoveFromLateUpdateQueue(this);
		}
	
		protected override void RemoveComponent()
		{
		  	UpdateQueue.RemoveFromLateUpdateQueue(this);
				_rigidbody = null;
				_motion = null;
				if (_actorNetwork != null)
				{
						_actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
						_actorNetwork = null;
				}

				base.RemoveComponent();
		}

  	// ILateUpdatable
		ILateUpdatable ILateUpdatable.next { get; set; }
		ILateUpdatable ILateUpdatable.prev { get; set; }

		public void DoLateUpdate()
		{
				float latency = Time.time - _actorNetwork.ownerSerializedLocalTime;
				if (_unresponsiveLatency < latency)
				{
						// This block runs only on the transition; the setter fires
						// OnResponsiveStateChange on each assignment.
						if (isResponsive)
						{
								isResponsive = false;
								if (Match.instance.DamageCalculatedOnServer)
								{
										_rigidbody.velocity = Vector3.zero;
										_motion.speedFactor = 0f;
								}
								else
								{
										actor.root.position = _unresponsivePosition;
										_rigidbody.velocity = Vector3.zero;
								}
						}
				}
				else if (!isResponsive)
				{
						// On recovery the body jumps straight to the last server position instead
						// of blending.
						_rigidbody.MovePosition(_serverPosition);
						isResponsive = true;
				}
				else
				{
						var clientPosition = _rigidbody.position;
						var serverToClientDiff = _serverPosition - clientPosition;
						var maxSyncLatency = 0.1f;
						// Example of the extrapolation below: server velocity (10, 0, 0) gives v =
						// 100 and a scale of (2500 - 100) * 169 / (2500 * 169) = 0.96. Latency 0.1
						// gives latencyError (0.5 - 0.1) * 2 = 0.8, so latency becomes 0.0768 and
						// 0.768 is added to the x gap.
						latency = latency > maxSyncLatency ? maxSyncLatency : latency < -maxSyncLatency ? -maxSyncLatency : latency;
						if (latency < MaxSyncLatency)
						{
								// inside sync range. Extrapolate here
								var latencyError = (MaxSyncLatency - latency) * InvMaxSyncLatency;

								// calulate velocity errors coefficient for extrapolation
								var v = _serverVelocity.x * _serverVelocity.x + _serverVelocity.z * _serverVelocity.z;
								latency *= (MaxExtrapolationSqrSpeed - v) * (MaxExtrapolationSqrVertSpeed - _serverVelocity.y) * ExtrapolationFactor * latencyError;

								serverToClientDiff.x += _serverVelocity.x * latency;
								serverToClientDiff.y += _serverVelocity.y * latency;
								serverToClientDiff.z += _serverVelocity.z * latency;
						}
						// Each late update closes 15 percent of the remaining position and
						// velocity gaps, so a 1 m error shrinks to 0.85 m after one step.
						_rigidbody.MovePosition(clientPosition + serverToClientDiff * PositionLerpFactor);
						_rigidbody.velocity += (_serverVelocity - _rigidbody.velocity) * VelocityLerpFactor;
				}
		}
	
  	protected virtual void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
		{
				if (newRole == NetRole.RemoteControlled)
				{
						// Seeding the server state with the current body keeps the first late
						// updates from pulling the mech toward a zero position.
						_serverPosition = _rigidbody.position;
						_serverVelocity = Vector3.zero;
						UpdateQueue.AddToLateUpdateQueue(this);
				}
				else
				{
						UpdateQueue.RemoveFromLateUpdateQueue(this);
				}
		}
	
 		// INetObserver interface
		public virtual void NetworkSerialize(ref Game.Network.PhotonBitStream stream, PhotonMessageInfo info)
		{
				var position = _rigidbody.position;
				// Sends the top 21 bits of the IEEE 754 float: sign, exponent and 12 mantissa
				// bits. The y value keeps one more mantissa bit. The receiver shifts the bits
				// back, which sets the dropped low mantissa bits to zero.
				stream.SendNext(BitConverter32.ToUint(position.x) >> 11, 21);
				stream.SendNext(BitConverter32.ToUint(position.y) >> 10, 22);
				stream.SendNext(BitConverter32.ToUint(position.z) >> 11, 21);

				var bodyVelocity = _rigidbody.velocity;
				Vector3 vel;
				var speedFactor = _motion.speedFactor;
				// quantization loss is accepted. Zero velocity can appear not at once
				if (speedFactor < MinSpeed)
				{
						vel = Vector3.zero;
				}
				else
				{
						vel = _motion.moveDirection;
						vel.x *= speedFactor;
						vel.z *= speedFactor;
				}
				// The sender passes the inverse of the span (1/128 here, 1/2 below), while
				// NetworkDeserialize passes the span itself. Each bit count must match on both
				// sides.
				stream.SendNext(FloatConvert.ToUint(bodyVelocity.x, -64f, 0.0078125f, 13), 13);	//[-64f, 64f]
				stream.SendNext(FloatConvert.ToUint(bodyVelocity.y, -64f, 0.0078125f, 12), 12);	//[-64f, 64f]
				stream.SendNext(FloatConvert.ToUint(bodyVelocity.z, -64f, 0.0078125f, 13), 13);	//[-64f, 64f]

				stream.SendNext(FloatConvert.ToUint(vel.x, -1f, 0.5f, 13), 13);	// [-1 , 1]
				stream.SendNext(FloatConvert.ToUint(vel.z, -1f, 0.5f, 13), 13);	// [-1 , 1]
		}

		public virtual void NetworkDeserialize(ref Game.Network.PhotonBitStream stream, PhotonMessageInfo info)
		{
				_serverPosition.x = BitConverter32.ToFloat(stream.RecieveNext(21) << 11);
				_serverPosition.y = BitConverter32.ToFloat(stream.RecieveNext(22) << 10);
				_serverPosition.z = BitConverter32.ToFloat(stream.RecieveNext(21) << 11);

				_serverVelocity.x = FloatConvert.FromUint(stream.RecieveNext(13), -64f, 128f, 13);
				_serverVelocity.y = FloatConvert.FromUint(stream.RecieveNext(12), -64f, 128f, 12);
				_serverVelocity.z = FloatConvert.FromUint(stream.RecieveNext(13), -64f, 128f, 13);

				var vel = new Vector3(FloatConvert.FromUint(stream.RecieveNext(13), -1f, 2f, 13), 0f,
				                                                      FloatConvert.FromUint(stream.RecieveNext(13), -1f, 2f, 13));
				// Example: a received move of (0.3, 0.4) has length 0.5, above MinSpeed, so
				// IMotion gets direction (0.6, 0.8) at speed 0.5. A length at or below 0.05 stops
				// motion instead.
				var sqrLength = vel.x * vel.x + vel.z * vel.z;
				if (MinSpeed * MinSpeed < sqrLength)
				{
						var length = Mathf.Sqrt(sqrLength);
						var inv = 1f / length;
						vel.x *= inv;
						vel.z *= inv;
						_motion.Move(vel, length, _moveVectorDamping);
				}
				else
				{
						_motion.speedFactor = 0f;
				}
		}

		private void OnResponsiveStateChange(IActor actor, bool active)
    	{
				if (!Match.instance.DamageCalculatedOnServer)
				{
						var teamMember = actor as ITeamMember;
						var actorLayer = (actor as Actor).gameObject.layer;
						var team = TeamManager.GetTeamWithLayer(actorLayer);
						// _isRemoved keeps repeated notifications from adding or removing the team
						// member twice.
						if (active && _isRemoved)
						{
								_isRemoved = false;
								team.Add(teamMember);
						}
						else if(!active && !_isRemoved)
						{
								_isRemoved = true;
								team.Remove(teamMember);
						}
				}
				// Raised only when a handler is subscribed.
				var handler = ActorResponsiveStateChange;
				if (handler != null)
				{
						handler(actor, _isResponsive);
				}
		}

  		private bool isResponsive
		{
				get {
						return _isResponsive;
				}
				set {
						_isResponsive = value;
						OnResponsiveStateChange(actor, value);
				}
		}
}
