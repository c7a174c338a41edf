/*
 * Bot behaviour that keeps the turret on the nearest enemy's aim point while a coroutine hosted on
 * the controller ticks once a second. Each tick fires at the target and steers using a sensor
 * probe toward it. The behaviour ends when the target is destroyed, when the probe reports no
 * collision, or when the target, transform or controller reference is null at a tick.
 * StopBehaviour stops the coroutine before the base teardown.
 */
using Game.Common;
using Game.Damage;
using System.Collections;
using UnityEngine;

public class BotBehaviourAttackSafe : BaseBotBehaviour
{
    IDamageController _targetHealth;
    IEnumerator _behaviourCoroutine;
    Transform _transform;

	public override void Start(System.Action onEnded)
	{
        if (_botController == null || !_botController.isBotActive)
        {
            return;
        }
        if (!FindNearestEnemy(true))
        {
            if (onEnded != null)
            {
                onEnded();
            }
            return;
        }
        
        _targetHealth = (_target as IEntity).FindIface<IDamageController>();		
		_transform = _botController.gameObject.transform;

		#region SHOOTING BEHAVIOUR

		_botController.TurretFollowTarget(new BaseBotBehaviour.Target(_target, true));

        StartBehaviourCoroutine();
        #endregion

        base.Start(onEnded);
    }


	protected override void SubscribeToEvents()
	{
        _targetHealth.DestructedEvent += OnTargetDestructedEvent;
        base.SubscribeToEvents();
    }


	protected override void UnSubscribeFromEvents()
	{
        _targetHealth.DestructedEvent -= OnTargetDestructedEvent;
        base.UnSubscribeFromEvents();
    }


    private void OnTargetDestructedEvent(IDamageController damageController, DamageInfo damageInfo)
    {
        StopBehaviour();
    }


    private void StartBehaviourCoroutine()
    {
        _behaviourCoroutine = BehaviourCheckCoroutine();
        _botController.StartCoroutine(_behaviourCoroutine);
    }


    private IEnumerator BehaviourCheckCoroutine()
    {
        // The first tick comes after one second, then one per second, reusing a single
        // WaitForSeconds instance.
        yield return new WaitForSeconds(1f);

        YieldInstruction period = new WaitForSeconds(1f);

        while (true)
        {
            if (_target == null || _transform == null || _botController == null)
            {
                StopBehaviour();
                yield break;
            }

            var target = new BaseBotBehaviour.Target(_target, true);

            // Probes from the bot toward the target with the controller's trace mask; the result
            // decides both the movement and whether the behaviour continues.
            var sensorResult = BotSensor.GetDirectionToCollisionTarget(_transform.position, _target.position, _botController.traceMask);

            _botController.ShootWeaponInRange(target);
            // The fallback heading runs from the target to the bot, so following it moves the bot
            // away from the target.
            Vector3 direction = (_botController.gameObject.transform.position - target.position);
            direction.Normalize();
            if (sensorResult.isCollisionFound && sensorResult.direction.magnitude > 0)
            {
                _botController.MoveToDirection(sensorResult.direction);
            }
            else
            {
                _botController.MoveToDirection(direction);
            }
			// Ends as soon as the probe finds no collision; the movement for this tick has already
			// been issued.
			if (!sensorResult.isCollisionFound)
			{
				StopBehaviour();
				yield break;
			}

			yield return period;
        }
    }


    public override void StopBehaviour()
    {
        if (!_isActive || _botController == null)
        {
            return;
        }
        // The coroutine is stopped first so it cannot run another tick after the behaviour has
        // ended.
        _botController.StopCoroutine(_behaviourCoroutine);
        base.StopBehaviour();
    }
}
