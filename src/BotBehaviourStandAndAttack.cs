/*
 * Bot behaviour that keeps the turret on the nearest enemy's aim point and, after a one-second
 * delay, calls ShootWeaponInRange on it once a second without moving. It ends when the target's
 * DestructedEvent fires, or when the target, transform or controller reference is null at a tick.
 * StopBehaviour stops the coroutine before the base teardown.
 */
using System.Collections;
using Game.Damage;
using Game.Common;
using Scripts.Utils;
using UnityEngine;

public class BotBehaviourStandAndAttack : BaseBotBehaviour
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
            onEnded.SafeInvoke();
            return;
        }
        
        _targetHealth = (_target as IEntity).FindIface<IDamageController>();
		
		// _transform is read only by the per-tick null check in the coroutine.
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
        yield return new WaitForSeconds(1f);

        YieldInstruction period = new WaitForSeconds(1f);

        while (true)
        {
            if (_target == null || _transform == null || _botController == null)
            {
                StopBehaviour();
                yield break;
            }

            // A fresh Target each tick passes the current aim point to ShootWeaponInRange.
            var target = new BaseBotBehaviour.Target(_target, true);
            _botController.ShootWeaponInRange(target);

            yield return period;
        }
    }


    public override void StopBehaviour()
    {
        if (!_isActive || _botController == null)
        {
            return;
        }
        // Stopping the coroutine before the base teardown keeps it from ticking after the end
        // callback.
        _botController.StopCoroutine(_behaviourCoroutine);
        base.StopBehaviour();
    }
}
