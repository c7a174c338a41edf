/*
 * Bot behaviour that picks the nearest enemy with distance noise, calls FollowTarget with its body
 * position and TurretFollowTarget with its aim point, and ends when that enemy's DestructedEvent
 * fires. With no enemy the callback runs at once and the behaviour never becomes active; with a
 * missing or inactive controller, Start returns without calling it.
 */
using Game.Common;
using Game.Damage;

public class BotBehaviourAttackActive :  BaseBotBehaviour
{
    IDamageController _targetHealth;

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

		_botController.FollowTarget(new BaseBotBehaviour.Target(_target, false));

		_botController.TurretFollowTarget(new BaseBotBehaviour.Target(_target, true));

        // base.Start runs last so that SubscribeToEvents finds _targetHealth already set.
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
}
