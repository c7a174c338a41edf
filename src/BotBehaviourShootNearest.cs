/*
 * Bot behaviour that picks the nearest enemy with distance noise, keeps the turret on its aim
 * point without moving the bot, and ends when that enemy's DestructedEvent fires. With no enemy
 * the callback runs at once; with a missing or inactive controller, Start returns without calling
 * it.
 */
using Game.Common;
using Game.Damage;

public class BotBehaviourShootNearest :  BaseBotBehaviour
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

        _botController.TurretFollowTarget(new BaseBotBehaviour.Target(_target, true));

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
