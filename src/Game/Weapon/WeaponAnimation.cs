/*
 * Plays Animation clips for the shots and reloads of the shooting weapon on the same GameObject.
 * It follows the weapon's actor, and on each actor change it rebinds to that actor's LOD
 * controller and damage controller. It listens to shot and reload events only while the actor is
 * visible at a LOD no higher than _minLOD, or whenever the actor has no LOD controller. A shot
 * plays the default clip or cycles through _shotAnimNames, optionally sped up to fit the shot
 * interval. lastAnimationIsShot lets reload and charge clips decide whether to cut into a shot
 * clip.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.LOD;
using UnityEngine;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/Weapon Animation")]
	public class WeaponAnimation : MonoBehaviour
	{
		[SerializeField] private bool _speedUpByShotInterval;
		[SerializeField] private string _startReloadingAnimName;
		[SerializeField] private bool _isStartReloadingOverrideShot;
		[SerializeField] private string _stopReloadingAnimName;
		[SerializeField] private bool _isStopReloadingOverrideShot;
		[SerializeField] private float _stopReloadingAnimOffset;
		[SerializeField] private int _minLOD;
		[SerializeField] private Animation _animation;
		[SerializeField] private string[] _shotAnimNames;
		private int _nextShotAnimIndex;

		/// <summary>
		/// True while the most recent clip started here was a shot clip.
		/// </summary>
		protected bool lastAnimationIsShot { get; set; }
		protected Animation animation { get { return _animation; } }
		protected IShootingWeapon weapon { get { return _weapon; } }
		/// <summary>
		/// True when at least one shot clip name is set; subscribe and unsubscribe pick the same
		/// handler from it.
		/// </summary>
		private bool ShotAnimArrayIsArray { get { return null != _shotAnimNames && 0 < _shotAnimNames.Length; } }

	    protected virtual void Start()
	    {
			_weapon = Iface.FindIface<IShootingWeapon>(gameObject);
		    _weapon.ActorChangedEvent += OnActorChanged;
		    // Applies the current actor straight away, with no previous actor.
		    OnActorChanged(_weapon.actor, null, _weapon);

			// Empty names become null, so the reload code only needs a null check.
			if (string.IsNullOrEmpty(_startReloadingAnimName))
			{
				_startReloadingAnimName = null;
			}
			if (string.IsNullOrEmpty(_stopReloadingAnimName))
			{
				_stopReloadingAnimName = null;
			}
	    }

	    protected virtual void OnDestroy()
	    {
			if (null != _weapon)
			{
				_weapon.ActorChangedEvent -= OnActorChanged;
				// Passing a null actor unbinds the controllers and drops animation subscriptions.
				OnActorChanged(null, _weapon.actor, _weapon);
			}
			_lodController = null;
			_damageController = null;
			_weapon = null;
			_animation = null;
			_startReloadingAnimName = null;
			_stopReloadingAnimName = null;
			_shotAnimNames = null;
	    }

		private void DidShot(IShootingWeapon weapon)
		{
            var animationClip = _animation.clip;
            if (null != animationClip)
			{
				// A shot clip that is still playing is not restarted, so rapid shots don't keep
				// resetting it.
				if (!lastAnimationIsShot || !_animation.isPlaying)
				{
					lastAnimationIsShot = true;

					_animation.Play();
                    if (_speedUpByShotInterval)
                    {
                        // Speed = clip length / shot interval: a 0.5 s clip with a 0.25 s interval
                        // plays at speed 2, finishing in one interval.
                        _animation[animationClip.name].speed = _animation[animationClip.name].length / _weapon.shotInterval;
                    }
				}
			}
		}

		private void DidShotForAnimArray(IShootingWeapon weapon)
		{
			// Wraps the index: with 3 names, shots use 0, 1, 2, 0, and so on.
			if (_shotAnimNames.Length <= _nextShotAnimIndex)
			{
				_nextShotAnimIndex = 0;
			}

			lastAnimationIsShot = true;

			string animName = _shotAnimNames[_nextShotAnimIndex++];
			// An empty entry skips the clip for that shot, and a clip already playing is not
			// restarted.
			if (!string.IsNullOrEmpty(animName) && !_animation.IsPlaying(animName))
			{
				_animation.Play(animName);
				if (_speedUpByShotInterval)
				{
					_animation[animName].speed = _animation[animName].clip.length / _weapon.shotInterval;
				}
			}
		}

		private void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
		{
			// When a reload starts, the start clip plays. A non-zero offset schedules the stop
			// clip relative to the reload's end time; with an offset of about zero, the stop clip
			// instead plays on the next call that isn't a reload start.
			if (isReloading && !wasReloading)
			{
				if (null != _startReloadingAnimName &&
					(_isStartReloadingOverrideShot || !lastAnimationIsShot || !_animation.isPlaying))
				{
					lastAnimationIsShot = false;
					_animation.Play(_startReloadingAnimName);
				}

				if (null != _stopReloadingAnimName && 0.0001f < Mathf.Abs(_stopReloadingAnimOffset))
				{
					StartCoroutine(PlayReloadingEndCorutine());
				}
			}
			else if (null != _stopReloadingAnimName && Mathf.Abs(_stopReloadingAnimOffset) < 0.0001f)
			{
				PlayReloadingStopIfCan();
			}
		}

		private System.Collections.IEnumerator PlayReloadingEndCorutine()
		{
			// Waits until the reload end plus the offset. Ending in 2 s with offset −0.5 waits 1.5
			// s.
			yield return new WaitForSeconds(_weapon.reloadingEndTime - Time.time + _stopReloadingAnimOffset);
			PlayReloadingStopIfCan();
		}

		private void PlayReloadingStopIfCan()
		{
			// && binds tighter than ||, so this plays when a name is set and override is on, or
			// when no shot clip is current, or when nothing is playing.
			if (null != _stopReloadingAnimName && _isStopReloadingOverrideShot || !lastAnimationIsShot || !_animation.isPlaying)
			{
				lastAnimationIsShot = false;
				_animation.Play(_stopReloadingAnimName);
			}
			else if (!lastAnimationIsShot && _animation.isPlaying)
			{
				_animation.Stop();
			}
		}

		private void OnActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
		{
			int lod;
			if (null != _lodController)
			{
				_lodController.LODChangedEvent -= OnLODChanged;
				lod = _lodController.lod;
			}
			else
			{
				// With no previous LOD controller, the previous LOD passed on is int.MaxValue if
				// there was no old actor and 0 otherwise.
				lod = (null == oldActor) ? int.MaxValue : 0;
			}
			if (_damageController != null)
			{
				_damageController.DestructedEvent -= OnActorDestructed;
			}

			if (null != newActor)
			{
				_lodController = Iface.FindIface<LODController>(newActor);
				if (null != _lodController)
				{
					_lodController.LODChangedEvent += OnLODChanged;
					// Applies the current LOD at once so the subscription state matches it.
					OnLODChanged(_lodController.lod, lod, _lodController.isVisible);
				}
				else if (!_isSubscribedToAnimationEvents)
				{
					SubscribeToAnimatedEvents();
				}
				_damageController = Iface.FindIface<IDamageController>(newActor);
				if (_damageController != null)
				{
					_damageController.DestructedEvent += OnActorDestructed;
				}
			}
			else
			{
				_lodController = null;
				_damageController = null;
				if (_isSubscribedToAnimationEvents)
				{
					UnsubscribeFromAnimatedEvents();
				}
			}
		}

		private void OnActorDestructed(IDamageController damageController, DamageInfo damageInfo)
		{
			if (_animation != null)
			{
				_animation.Stop();
			}
		}

		private void OnLODChanged(int newLOD, int oldLOD, bool isVisible)
		{
			// Visible at a LOD at or below _minLOD subscribes; anything else unsubscribes.
			if (isVisible && newLOD <= _minLOD)
			{
				if (!_isSubscribedToAnimationEvents)
				{
					SubscribeToAnimatedEvents();
				}
			}
			else if (_isSubscribedToAnimationEvents)
			{
				UnsubscribeFromAnimatedEvents();
			}
		}

		protected virtual void SubscribeToAnimatedEvents()
		{
		    // For a DelayedRocketLauncher, shots come from StartShotingEvent instead of
		    // DidShotEvent.
		    var weaponAsDelayedRocketLauncher = _weapon as DelayedRocketLauncher;
		    if (null != weaponAsDelayedRocketLauncher)
		    {
		        if (ShotAnimArrayIsArray)
		        {
		            weaponAsDelayedRocketLauncher.StartShotingEvent += DidShotForAnimArray;
		        }
		        else
		        {
		            weaponAsDelayedRocketLauncher.StartShotingEvent += DidShot;
		        }
		    }
		    else
		    {
		        if (ShotAnimArrayIsArray)
		        {
		            _weapon.DidShotEvent += DidShotForAnimArray;
		        }
		        else
		        {
		            _weapon.DidShotEvent += DidShot;
		        }
		    }

		    // The reload handler is added only when a reload clip is named. Unsubscribe checks the
		    // same fields, so they must not change between the two calls.
		    if (!string.IsNullOrEmpty(_startReloadingAnimName) || !string.IsNullOrEmpty(_stopReloadingAnimName))
            {
                _weapon.ReloadingEvent += OnReloading;
            }
			_isSubscribedToAnimationEvents = true;
		}

	    protected virtual void UnsubscribeFromAnimatedEvents()
		{
			if (_weapon is DelayedRocketLauncher)
			{
				var charger = _weapon as DelayedRocketLauncher;
				if (ShotAnimArrayIsArray)
				{
					charger.StartShotingEvent -= DidShotForAnimArray;
				}
				else
				{
					charger.StartShotingEvent -= DidShot;
				}
			}
			else
			{
				if (ShotAnimArrayIsArray)
				{
					_weapon.DidShotEvent -= DidShotForAnimArray;
				}
				else
				{
					_weapon.DidShotEvent -= DidShot;
				}
			}

			if (!string.IsNullOrEmpty(_startReloadingAnimName) || !string.IsNullOrEmpty(_stopReloadingAnimName))
			{
				_weapon.ReloadingEvent -= OnReloading;
			}
			_isSubscribedToAnimationEvents = false;
		}

		private IShootingWeapon _weapon;
		private bool _isSubscribedToAnimationEvents;
		private LODController _lodController;
		private IDamageController _damageController;
	}
}
