/*
 * Sums the HP, activation threshold and regeneration of every enabled EnergyShieldSource on an
 * actor into one shield, scaled by a multiplier from the actor's mech stats. Damage reaches
 * OnWillDamage through the damage controller's WillHPChangeEvent. It lowers shield HP, moves one
 * of four shader hit points and shows the renderer. ShieldCoroutine then regenerates HP each
 * interval, reactivates the shield at the activation threshold and hides the renderer once the hit
 * display ends. The first added source sets up subscriptions and RPCs, and removing the last one
 * clears them.
 */
namespace Game.Weapon
{
	using System;
	using System.Collections;
	using Scripts.Utils;
	using UnityEngine;
	using Actor;
	using ActorNetwork;
	using Common;
	using Damage;
	using Equipment;
	using Game.Actor.Components;
	using Game.Match;
	using Game.Network;
	using Game.Secure;
	using Team;

	public class EnergyShieldSystem : MonoBehaviour
	{
		[SerializeField] private string _shieldTag = "EnergyShield";
		[SerializeField] private string _uiColorSheme = "Default";
		[SerializeField] private float _updateInterval;
		[SerializeField] private float _maxPointDistanceToAttract;
		[SerializeField] private float _hitVisualizationDuration;
		[SerializeField] private EnergyShieldCollider[] _colliders;

		private SecureFloat _secureHp = new SecureFloat();
		private SecureFloat _secureMaxHp = new SecureFloat();
		private SecureFloat _secureRestorePerInterval = new SecureFloat();
		/// <summary>
		/// Scale applied to every source's stats. UpdateMultiplier rescales the sums when it
		/// changes, and DisableSource divides by it when it returns saved HP.
		/// </summary>
		private float _hpMultiplier = 1.0f;

		private int _ownerLayer;
		private bool _disableDamage;
		private int _ownerLayerMask;
		/// <summary>
		/// HP last sent by SerializeShieldHP. ShieldHealthChanged compares whether it is above zero
		/// with the active flag to decide whether to send at once.
		/// </summary>
		private float _serializedHp;
		private float _activateHp;
		/// <summary>
		/// Reciprocal of max HP, so Health is a multiply. It is 1000000 when max HP is at or below
		/// 0.000001.
		/// </summary>
		private float _invMaxHp;
		
		/// <summary>
		/// Hit display points passed to the shader: xyz is the position, and w is the level time at
		/// which that point's display ends.
		/// </summary>
		private Vector4 _point0;
		private Vector4 _point1;
		private Vector4 _point2;
		private Vector4 _point3;
		private float _invHitVisualizationDuration;
		private bool _isShieldCoroutineRunning;
		private bool _isRendererInactive;
		private bool _isShieldActive;
		private int _enabledShieldsCount;
		/// <summary>
		/// Number of enabled sources with BlockShield set. While it is above zero, IsShieldActive
		/// stays false whatever the HP.
		/// </summary>
		private int _shieldBlocksCount;
		private YieldInstruction _coroutineIntervalInstruction;
		private float _timeToHideShield;
		private Renderer _renderer;
		private Material _material;
		/// <summary>
		/// Count of added sources, enabled or not. The first AddSource runs the setup, and
		/// RemoveSource reaching zero calls Clear.
		/// </summary>
		private int _srcCount;
		private Transform _transform;
		private int _netViewId;
		/// <summary>
		/// Set when an HP change should be sent at the next coroutine tick rather than at once.
		/// </summary>
		private bool _shouldSerializeState;
		private bool _damageCalculatedOnServer;

		private IActor _actor;
		private IActorNetwork _actorNetwork;
		private IDamageController _damageController;
		private MechStatsComponent _mechStatsComponent;

		/// <summary>
		/// Shader property IDs are shared by every system and filled by the first source added to
		/// any system with a renderer.
		/// </summary>
		private static int _point0PropertyId = 0;
		private static int _point1PropertyId = 0;
		private static int _point2PropertyId = 0;
		private static int _point3PropertyId = 0;

		private float _hp
		{
			get { return this._secureHp.Value; }
			set { this._secureHp.Value = value; }
		}

		private float _maxHP
		{
			get { return this._secureMaxHp.Value; }
			set { this._secureMaxHp.Value = value; }
		}

		private float _restorePerInterval
		{
			get { return this._secureRestorePerInterval.Value; }
			set { this._secureRestorePerInterval.Value = value; }
		}

		/// <summary>
		/// Decides once whether HP comes from server messages rather than from local regeneration.
		/// </summary>
		private void Start()
		{
			var networkMatch = Match.instance as INetworkMatch;
			this._damageCalculatedOnServer = networkMatch != null && networkMatch.DamageCalculatedOnServer;
		}

		public void AddSource(EnergyShieldSource src, bool activeState = true)
		{
			// The source is enabled before the one-time setup, so its stats are summed with
			// multiplier 1 and then rescaled by UpdateMultiplier inside AttachActor.
			if(activeState)
			{
				EnableSource(src);
			}

			// Post-increment: only the source that finds the count at zero runs the setup below.
			if(this._srcCount++ == 0)
			{
				this._transform = transform;

				this._damageController = this.gameObject.FindIface<IDamageController>();
				if(this._damageController != null)
				{
					this._damageController.WillHPChangeEvent += OnWillDamage;
					// Shield HP is reduced in OnWillDamage, subscribed above, while both scales of
					// this controller are set to zero.
					this._damageController.damageScale = 0;
					this._damageController.HealScale = 0;
					this._damageController.owner = src.actor;
					this._coroutineIntervalInstruction = new WaitForSeconds(this._updateInterval);
					this._renderer = GetComponentInChildren<Renderer>();
					if(this._renderer != null)
					{
						_point0PropertyId = Shader.PropertyToID("_Point0");
						_point1PropertyId = Shader.PropertyToID("_Point1");
						_point2PropertyId = Shader.PropertyToID("_Point2");
						_point3PropertyId = Shader.PropertyToID("_Point3");
						if(this._material == null)
						{
							// Renderer.material gives this renderer its own material instance, so
							// the points set in HitPoint affect only this shield.
							this._material = this._renderer.material;
						}
						this._invHitVisualizationDuration = 1.0f/this._hitVisualizationDuration;
						this._isRendererInactive = true;
						// The renderer stays hidden until the first hit, and ShieldCoroutine hides
						// it again after the hit display time.
						this._renderer.enabled = false;
					}
					else
					{
						this._isRendererInactive = false;	
					}
				}

				var myActor = GetComponentInParent<IActor>();
				this.AttachActor(myActor);
				if(this._actor != null)
				{
					var myTeam = this._actor.FindIface<ITeamMember>();
					if(myTeam != null)
					{
						this.TeamChanged(myTeam.Team, myTeam);
						myTeam.TeamChangedEvent += this.TeamChanged;
					}

					if(PhotonNetwork.connected)
					{
						this._actorNetwork = this._actor.FindIface<IActorNetwork>();
						if(this._actorNetwork != null)
						{
							this._netViewId = this._actorNetwork.photonView.viewID;
							if(0 < this._netViewId)
							{
								RPCDispatcher.RegisterRPC(this._netViewId, "RemoteSetShieldHP", new Action<string, float, bool>(RemoteSetShieldHP));
								RPCDispatcher.RegisterRPC(this._netViewId, "RemoteRequestShieldHP", new Action<string>(RemoteRequestShieldHP));
							}
							this._actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
							var role = this._actorNetwork.netRole;
							if(role != NetRole.Uninitialized)
							{
								// If the role is already known, the handler runs now with
								// Uninitialized as the old role, so a remote copy still asks the
								// owner for its HP.
								OnNetRoleChanged(role, NetRole.Uninitialized, this._actorNetwork);
							}
						}
					}
				}
			}
			this.IsShieldActive = (0.0f < this._hp);
			UpdateColliders();
			ShieldHealthChanged();
		}

		/// <summary>
		/// Ignores a null team. Otherwise it retags every collider and stores the owner's team
		/// layer as a bit, for example layer 9 gives 512. OnWillDamage tests this bit against the
		/// weapon's damage mask.
		/// </summary>
		private void TeamChanged(Team team, ITeamMember member)
		{
			if(team == null)
			{
				return;
			}
			for(int i = 0, n = this._colliders.Length; i < n; i++)
			{
				this._colliders[i].SetTeam(team);
			}
			this._ownerLayerMask = 1 << member.Team.layer;
		}

		private void UpdateColliders()
		{
			for(int i = 0, n = this._colliders.Length; i < n; i++)
			{
				this._colliders[i].SetActive(this._isShieldActive);
			}
		}

		/// <summary>
		/// activeState must match the source's current state, so its stats are subtracted only
		/// once. When the last source is removed, DisableSource is skipped because Clear zeroes
		/// every sum.
		/// </summary>
		public void RemoveSource(EnergyShieldSource src, bool activeState)
		{
			if(--this._srcCount <= 0)
			{
				Clear();
				this.IsShieldActive = false;
				ShieldHealthChanged();
			}
			else if(activeState)
			{
				DisableSource(src);
			}
		}

		/// <summary>
		/// Adds the source's stats, scaled by the multiplier, to the totals. Take multiplier 1 and
		/// interval 0.5 s: a source with max 100, HP 100 and restore rate 20 per second adds 100 to
		/// max and HP, and 10 to the HP restored per tick.
		/// </summary>
		public void EnableSource(EnergyShieldSource src)
		{
			this._secureHp.UpdateKey();
			this._secureMaxHp.UpdateKey();
			this._secureRestorePerInterval.UpdateKey();

			var maxHp = src.MaxHp;
			this._maxHP += maxHp*this._hpMultiplier;
			this._hp += src.CurrentHp*this._hpMultiplier;
			this._invMaxHp = ( 0.000001f < this._maxHP ) ? (1.0f / this._maxHP) : 1000000.0f;
			this._activateHp += src.ActivateHp*this._hpMultiplier;
			this._restorePerInterval += src.RestoreRate*this._updateInterval*this._hpMultiplier;
			// Tiny or negative per-tick values, such as float drift after DisableSource, snap to
			// zero.
			if(this._restorePerInterval < 0.0001f)
			{
				this._restorePerInterval = 0.0f;
			}
			if(this._maxHP < this._hp)
			{
				this._hp = this._maxHP;
			}
			this._shieldBlocksCount += (src.BlockShield) ? 1 : 0;
			this.IsShieldActive = (0.0f < this._hp);
			this._enabledShieldsCount++;
			ShieldHealthChanged();
			// Regeneration starts only when HP is below max and no coroutine is already running.
			if(this._hp < this._maxHP && !this._isShieldCoroutineRunning)
			{
				StartCoroutine(ShieldCoroutine());
			}
		}

		/// <summary>
		/// Subtracts the source's scaled stats. With SaveHp, the source keeps the HP left above the
		/// new max, divided back by the multiplier. For example, with total max 200 and HP 150,
		/// disabling a 100-max source leaves max 100: the source keeps 50 and the shield is clamped
		/// to 100. Without SaveHp, the source is reset to its own max.
		/// </summary>
		public void DisableSource(EnergyShieldSource src)
		{
			this._maxHP -= src.MaxHp*this._hpMultiplier;
			this._invMaxHp = ( 0.000001f < this._maxHP ) ? (1.0f / this._maxHP) : 1000000.0f;
			// As in EnableSource, activate HP is subtracted here with the multiplier, so the
			// sums stay equal for any multiplier.
			this._activateHp -= src.ActivateHp*this._hpMultiplier;
			this._restorePerInterval -= src.RestoreRate*this._updateInterval*this._hpMultiplier;
			if(this._restorePerInterval < 0.0001f)
			{
				this._restorePerInterval = 0.0f;
			}

			if(src.SaveHp)
			{
				src.CurrentHp = (this._maxHP < this._hp) ? (this._hp - this._maxHP) / this._hpMultiplier : 0.0f;
			}
			else
			{
				src.CurrentHp = src.MaxHp;
			}
			
			if(this._maxHP < this._hp)
			{
				this._hp = this._maxHP;
			}
			this._shieldBlocksCount -= (src.BlockShield) ? 1 : 0;
			this.IsShieldActive = (0.0f < this._hp);
			this._enabledShieldsCount--;
			ShieldHealthChanged();
		}

		public bool IsShieldActive
		{
			get { return this._isShieldActive; }
			private set
			{
				// Any enabled blocking source forces the shield off. Colliders are updated only
				// when the resulting state changes.
				var isActive = value && this._shieldBlocksCount == 0;
				if(this._isShieldActive != isActive)
				{
					this._isShieldActive = isActive;
					UpdateColliders();
				}
			}
		}
		
		public int EnabledShieldsCount { get { return this._enabledShieldsCount; } }

		public float MaxHp { get { return this._maxHP; } }

		public float Hp { get { return this._hp; } }

		/// <summary>
		/// Fraction of max HP, for example HP 100 of max 400 gives 0.25.
		/// </summary>
		public float Health { get { return this.Hp * this._invMaxHp; } }

		public string ShieldTag { get { return this._shieldTag; } }

		public string UiColorSheme
		{
			get { return this._uiColorSheme; }
		}

		/// <summary>
		/// Unhooks the team, damage and network handlers and zeroes every sum and counter,
		/// returning the system to its state before the first AddSource.
		/// </summary>
		private void Clear()
		{
			var myActor = (this._transform != null) ? this._transform.root.gameObject.FindIface<ITeamMember>() : null;
			if(myActor != null)
			{
				myActor.TeamChangedEvent -= this.TeamChanged;
			}

			this._disableDamage = false;
			this._srcCount = 0;
			this._shieldBlocksCount = 0;
			if(this._damageController != null)
			{
				this._damageController.WillHPChangeEvent -= OnWillDamage;
			}
			this._damageController = null;
			this._renderer = null;
			this._isRendererInactive = true;
			this._hp = this._maxHP = 0.0f;
			this._invMaxHp = 1.0f;
			this._activateHp =  0.0f;
			this._restorePerInterval = 0.0f;
			this._shouldSerializeState = false;
			if(0 < this._netViewId)
			{
				RPCDispatcher.UnregisterRPC(this._netViewId, "RemoteSetShieldHP", new Action<string, float, bool>(RemoteSetShieldHP));
				RPCDispatcher.UnregisterRPC(this._netViewId, "RemoteRequestShieldHP", new Action<string>(RemoteRequestShieldHP));
				this._netViewId = 0;
			}
			if(this._actorNetwork != null)
			{
				this._actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
				this._actorNetwork = null;
			}
		}

		/// <summary>
		/// Damage is applied locally only when this client controls the actor and damage is not
		/// calculated on the server. In every other case HP arrives by RPC. A remote copy entering
		/// its first role asks the owner for the current HP.
		/// </summary>
		protected virtual void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
		{
			if(ActorNetwork.IsLocalControlledNetRole(newRole) && !this._damageCalculatedOnServer)
			{
				this._disableDamage = false;
			}
			else
			{
				this._disableDamage = true;
				if(newRole == NetRole.RemoteControlled && oldRole == NetRole.Uninitialized)
				{
					var photonViewObj = actorNetwork.photonView;
					photonViewObj.RPC("RemoteRequestShieldHP", photonViewObj.owner, this._shieldTag);
				}
			}
		}
		
		/// <summary>
		/// Runs even while damage is disabled, so hits are still shown. HP drops only for a weapon
		/// whose damage mask includes the owner's team layer. At zero, the shield turns off until
		/// ShieldCoroutine brings HP back to the activation threshold.
		/// </summary>
		private void OnWillDamage(IDamageController damageController, DamageInfo damageInfo)
		{
			var srcHp = this._hp;
			if(!this._disableDamage && damageInfo != null)
			{
				var weapon = damageInfo.causer as IWeapon;
				if(weapon != null && (this._ownerLayerMask & weapon.DamageLayerMask) != 0)
				{
					this._hp -= damageInfo.damage;
					if(this._hp <= 0.0f)
					{
						this._hp = 0.0f;
						this.IsShieldActive = false;
					}
				}
			}

			var hitDamageInfo = damageInfo as HitDamageInfo;
			// Damage without a hit point is shown at the shield's own position.
			var point = (hitDamageInfo != null) ? hitDamageInfo.point : this._transform.position;

			var vectorToPoint0 = point - (Vector3)this._point0;
			var d0 = vectorToPoint0.sqrMagnitude;
			var vectorToPoint1 = point - (Vector3)this._point1;
			var d1 = vectorToPoint1.sqrMagnitude;
			var vectorToPoint2 = point - (Vector3)this._point2;
			var d2 = vectorToPoint2.sqrMagnitude;
			var vectorToPoint3 = point - (Vector3)this._point3;
			var d3 = vectorToPoint3.sqrMagnitude;
			// Picks the nearest of the four points by squared distance, and moves it only if that
			// squared distance is below _maxPointDistanceToAttract. Ties go to the later point.
			var isPointAttracted = false;
			if(d0 < d1)
			{
				if(d0 < d2)
				{
					if(d0 < d3 && d0 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point0, ref vectorToPoint0, _point0PropertyId);
						isPointAttracted = true;
					}
					else if(d3 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
						isPointAttracted = true;
					}
				}
				else if(d2 < d3)
				{
					if(d2 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point2, ref vectorToPoint2, _point2PropertyId);
						isPointAttracted = true;
					}
				}
				else if(d3 < this._maxPointDistanceToAttract)
				{
					this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
					isPointAttracted = true;
				}
			}
			else
			{
				if(d1 < d2)
				{
					if(d1 < d3 && d1 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point1, ref vectorToPoint1, _point1PropertyId);
						isPointAttracted = true;
					}
					else if(d3 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
						isPointAttracted = true;
					}
				}
				else if(d2 < d3)
				{
					if(d2 < this._maxPointDistanceToAttract)
					{
						this.HitPoint(ref this._point2, ref vectorToPoint2, _point2PropertyId);
						isPointAttracted = true;
					}
				}
				else if(d3 < this._maxPointDistanceToAttract)
				{
					this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
					isPointAttracted = true;
				}
			}

			// When no point is close enough, the one whose display ends first (smallest w) is
			// reused.
			if(!isPointAttracted)
			{
				if(this._point0.w < this._point1.w)
				{
					if(this._point0.w < this._point2.w)
					{
						if(this._point0.w < this._point3.w)
						{
							this.HitPoint(ref this._point0, ref vectorToPoint0, _point0PropertyId);
						}
						else
						{
							this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
						}
					}
					else if(this._point2.w < this._point3.w)
					{
						this.HitPoint(ref this._point2, ref vectorToPoint2, _point2PropertyId);
					}
					else
					{
						this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
					}
				}
				else
				{
					if(this._point1.w < this._point2.w)
					{
						if(this._point1.w < this._point3.w)
						{
							this.HitPoint(ref this._point1, ref vectorToPoint1, _point1PropertyId);
						}
						else
						{
							this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
						}
					}
					else if(this._point2.w < this._point3.w)
					{
						this.HitPoint(ref this._point2, ref vectorToPoint2, _point2PropertyId);
					}
					else
					{
						this.HitPoint(ref this._point3, ref vectorToPoint3, _point3PropertyId);
					}
				}
			}

			if(this._isRendererInactive)
			{
				this._isRendererInactive = false;
				this._renderer.enabled = true;
			}

			if(!this._isShieldCoroutineRunning)
			{
				StartCoroutine(ShieldCoroutine());
			}
			// Listeners and network sync are notified only when HP actually changed.
			if(srcHp != this._hp)
				ShieldHealthChanged();
		}

		/// <summary>
		/// alpha measures how far the point's display has run. With a 1 s duration and a point due
		/// to end 0.75 s from now, alpha is 0.25, so the point moves a quarter of the way to the
		/// hit. An expired point (alpha above 1) jumps to the hit, and alpha at or below 0 leaves
		/// it untouched.
		/// </summary>
		private void HitPoint(ref Vector4 point, ref Vector3 vectorFromPoint, int propertyID)
		{
			this._timeToHideShield = Time.timeSinceLevelLoad + this._hitVisualizationDuration;
			var alpha = (this._timeToHideShield - point.w)*this._invHitVisualizationDuration;
			if(1.0f < alpha)
			{
				point.x += vectorFromPoint.x;
				point.y += vectorFromPoint.y;
				point.z += vectorFromPoint.z;
			}
			else if(0.0f < alpha)
			{
				point.x += vectorFromPoint.x * alpha;
				point.y += vectorFromPoint.y * alpha;
				point.z += vectorFromPoint.z * alpha;
			}
			else
			{
				return;
			}
			
			point.w = this._timeToHideShield;
			this._material.SetVector(propertyID, point);
		}

		/// <summary>
		/// Ticks every _updateInterval. For example, with activation HP 50, HP 0 and 10 restored
		/// per tick, the shield turns back on at the fifth tick. The loop ends once HP is full, the
		/// renderer is hidden and nothing is waiting to be sent.
		/// </summary>
		private IEnumerator ShieldCoroutine()
		{
			this._isShieldCoroutineRunning = true;
			while(true)
			{
				yield return this._coroutineIntervalInstruction;
				if(!this._isRendererInactive && this._timeToHideShield < Time.timeSinceLevelLoad)
				{
					this._isRendererInactive = true;
					this._renderer.enabled = false;
				}

				if(this._hp < this._maxHP)
				{
					var hp = this._hp;
					// With server-side damage, HP is not regenerated here and changes only through
					// RemoteSetShieldHP.
					if(!_damageCalculatedOnServer)
					{
						this._hp += this._restorePerInterval;
					}
					if(this._activateHp <= this._hp)
					{
						this.IsShieldActive = true;
						if(this._maxHP <= this._hp)
						{
							this._hp = this._maxHP;
							if(this._isRendererInactive)
							{
								// Notified here because the loop may end before the change check
								// below.
								ShieldHealthChanged();
								if(this._shouldSerializeState == false)
								{
									break;
								}
							}
						}
					}
					if(hp != this._hp)
					{
						ShieldHealthChanged();
					}
				}
				else if(this._isRendererInactive && this._shouldSerializeState == false)
				{
					break;
				}

				// Sends the HP flagged by ShieldHealthChanged, at most once per tick.
				if(this._shouldSerializeState)
				{
					SerializeShieldHP();
				}
			}
			this._isShieldCoroutineRunning = false;
		}

		public event Action<EnergyShieldSystem> ShieldStateChanged;

		/// <summary>
		/// Only on the owning client with client-side damage: a change of the active state against
		/// the last sent HP is sent at once, and other changes are flagged for the next tick. For
		/// example, if 30 was last sent, a drop to 20 is only flagged, while a drop to 0 is sent at
		/// once. Listeners are notified in every case.
		/// </summary>
		private void ShieldHealthChanged()
		{
			var needSirialization = false;
			if(this._actorNetwork != null && this._actorNetwork.netRole == NetRole.LocalControlledOnline)
			{
				if(!_damageCalculatedOnServer)
				{
					if(this.IsShieldActive != (0.0f < this._serializedHp))
					{
						needSirialization = true;
					}
					else
					{
						this._shouldSerializeState = true;
					}
				}
			}
			if(needSirialization)
			{
				SerializeShieldHP();
			}
			ShieldStateChanged.SafeInvoke(this);
		}

		private void SerializeShieldHP()
		{
			this._shouldSerializeState = false;
			this._serializedHp = this._hp;
			this._actorNetwork.photonView.RPC("RemoteSetShieldHP", PhotonTargets.Others, this._shieldTag, this._hp, this._isShieldActive);
		}

		[UnityEngine.RPC]
		private void RemoteSetShieldHP(string shieldTag, float hp, bool isShieldActive)
		{
			// The shield tag travels with each message, and a call carrying another tag is
			// ignored.
			if(this._shieldTag != shieldTag)
			{
				return;
			}
			// Applies a message whose HP or active flag differs from the current state.
			if(this._hp != hp || this.IsShieldActive != isShieldActive)
			{
				this._hp = hp;
				// Setting this through IsShieldActive still keeps the shield off while a local
				// source blocks it.
				this.IsShieldActive = isShieldActive;
				ShieldStateChanged.SafeInvoke(this);
			}
		}

		[UnityEngine.RPC]
		private void RemoteRequestShieldHP(string shieldTag)
		{
			if(this._shieldTag != shieldTag)
			{
				return;
			}

			// Only the owning client with client-side damage answers, by sending its current state
			// to the others.
			if(this._actorNetwork != null && this._actorNetwork.netRole == NetRole.LocalControlledOnline)
			{
				if(!_damageCalculatedOnServer)
				{
					SerializeShieldHP();
				}
			}
		}

		private void OnDestroy()
		{
			Clear();
			this._transform = null;
			this.ShieldStateChanged = null;
		}

		private static int[] NamesToLayers(params string[] layers)
		{
			return Array.ConvertAll(layers, LayerMask.NameToLayer);
		}

		/// <summary>
		/// Moves the team and mech-stats subscriptions from the old actor to the new one.
		/// </summary>
		private void AttachActor(IActor newActor)
		{
			this.UnsubscribeFromActor(this._actor);
			this._actor = newActor;
			this.SubscribeToActor(this._actor);
		}

		private void SubscribeToActor(IActor actor)
		{
			var team = actor as ITeamMember;
			if(team != null)
			{
				team.TeamChangedEvent += this.TeamChanged;
				this.TeamChanged(team.Team, team);
			}

			this._mechStatsComponent = actor.FindIface<MechStatsComponent>();
			if(this._mechStatsComponent != null)
			{
				this._mechStatsComponent.Change += this.OnMechStatsChange;
				this.UpdateMultiplier(this._mechStatsComponent.Stats.HpShields);
			}
		}

		private void UnsubscribeFromActor(IActor actor)
		{
			var team = actor as ITeamMember;
			if(team != null)
			{
				team.TeamChangedEvent -= this.TeamChanged;
			}
			if(this._mechStatsComponent != null)
			{
				this._mechStatsComponent.Change -= this.OnMechStatsChange;
				// Resetting to 1 scales the sums back to their unscaled values before the stats
				// component is dropped.
				this.UpdateMultiplier(1f);
			}
			this._mechStatsComponent = null;
		}

		private void OnMechStatsChange(BattleMechs.Client.Message.Battle.Stats.MechStats newStats)
		{
			this.UpdateMultiplier(newStats.HpShields);
		}

		/// <summary>
		/// Rescales every sum by the ratio of new to old multiplier. For example, going from 1 to
		/// 1.5 turns max 200 and HP 100 into 300 and 150. Near-equal values are ignored.
		/// </summary>
		public void UpdateMultiplier(float newMultiplier)
		{
			if(Mathf.Approximately(this._hpMultiplier, newMultiplier))
			{
				return;
			}
			var multiplierRatio = newMultiplier/this._hpMultiplier;
			this._maxHP *= multiplierRatio;
			this._invMaxHp = ( 0.000001f < this._maxHP ) ? (1.0f / this._maxHP) : 1000000.0f;
			this._hp *= multiplierRatio;
			this._restorePerInterval *= multiplierRatio;
			this._activateHp *= multiplierRatio;
			this._hpMultiplier = newMultiplier;
		}

	}
}
