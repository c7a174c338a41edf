/*
 * Plays the default animation on the weapon's shots and a closing clip once shooting has paused
 * for _closeDelay seconds. Shot events are only followed while the weapon's actor is visible at a
 * LOD of _minLOD or lower, or always if the actor has no LODController. OnActorChanged moves the
 * LOD subscription along whenever the weapon changes actors.
 */
using UnityEngine;
using System.Collections;
using Game.Weapon;
using Game.LOD;
using Game.Actor;

public class OrkaneAnimation : MonoBehaviour
{
	[SerializeField]
	private int _minLOD;
	
	[SerializeField]
	private Animation _animation;

	[SerializeField]
	private string _closeAnimName;

	[SerializeField]
	private float _closeDelay;

	private float _closeTime;

	private IShootingWeapon _weapon;

	private bool _isCloseCoroutineRunning;

	private bool _isSubscribedToAnimationEvents;

	private YieldInstruction _checkIntervalInstruction;

	private LODController _lodController;

	private void Start()
	{
		_checkIntervalInstruction = new WaitForSeconds(1.0f);

		_weapon = Game.Common.Iface.FindIface<IShootingWeapon>(gameObject);
		if (_weapon != null)
		{
			_weapon.ActorChangedEvent += OnActorChanged;
			OnActorChanged(_weapon.actor, null, _weapon);
		}
	}

	private void OnDestroy()
	{
		if (_weapon != null)
		{
			if (_isSubscribedToAnimationEvents) { UnsubscribeFromAnimatedEvents(); }
			_weapon.ActorChangedEvent -= OnActorChanged;
			_weapon = null;
		}

		if (_lodController != null)
		{
			_lodController.LODChangedEvent -= OnLODChanged;
			_lodController = null;
		}

		_animation = null;
		_closeAnimName = null;
	}
	
	private void DidShot(IShootingWeapon weapon)
	{
		// Each shot pushes the close deadline forward, so a running coroutine keeps waiting while
		// shots continue.
		_closeTime = Time.time + _closeDelay;

		if (!_isCloseCoroutineRunning)
		{
			_animation.Play();
			StartCoroutine(CloseCoroutine());
		}
	}

	/// <summary>
	/// The deadline is checked once per second, after at least one wait. So the close clip starts
	/// between _closeDelay and about one second after the last shot. With a delay of 2 and a shot
	/// at 10 s, checks come near 11 s and 12 s, and the one near 12 s ends the loop.
	/// </summary>
	private IEnumerator CloseCoroutine()
	{
		_isCloseCoroutineRunning = true;

		do
		{
			yield return _checkIntervalInstruction;
		} while (Time.time < _closeTime);

		_animation.Play(_closeAnimName);

		_isCloseCoroutineRunning = false;
	}

    private void OnActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
	{
		int oldLOD;

		if (_lodController != null)
		{
			_lodController.LODChangedEvent -= OnLODChanged;

			oldLOD = _lodController.lod;
		}
		else
		{
			oldLOD = (oldActor != null) ? 0 : int.MaxValue; // 0 means that last controller is always highest, so undefined.
		}

		if (newActor != null)
		{
			_lodController = Game.Common.Iface.FindIface<LODController>(newActor);

			if (_lodController != null)
			{
				_lodController.LODChangedEvent += OnLODChanged;
				OnLODChanged(_lodController.lod, oldLOD, _lodController.isVisible);
			}
			else if (!_isSubscribedToAnimationEvents)
			{
				// With no LOD controller there is nothing to gate on, so shot events are followed
				// unconditionally.
				SubscribeToAnimatedEvents();
			}
		}
		else
		{
			_lodController = null;

			if (_isSubscribedToAnimationEvents)
			{
				UnsubscribeFromAnimatedEvents();
			}
		}
	}

	private void OnLODChanged(int newLOD, int oldLOD, bool isVisible)
	{
		// The component subscribes only while visible and at LOD _minLOD or lower. Otherwise the
		// subscription is dropped.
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

	private void SubscribeToAnimatedEvents()
	{
		_isSubscribedToAnimationEvents = true;
		_weapon.DidShotEvent += DidShot;
	}

	private void UnsubscribeFromAnimatedEvents()
	{
		_weapon.DidShotEvent -= DidShot;
		_isSubscribedToAnimationEvents = false;
	}
}
