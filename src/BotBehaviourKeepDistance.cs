/*
 * Bot behaviour that selects the nearest enemy, waits half a second, moves directly away from it
 * for three seconds, then ends. The timing runs in a coroutine started on the controller, and
 * StopBehaviour stops it before the base teardown. If no enemy is found, the callback is invoked
 * immediately and nothing starts.
 */
using Game.Common;
using Game.Damage;
using System.Collections;
using UnityEngine;

public class BotBehaviourKeepDistance : BaseBotBehaviour
{
    IDamageController _targetHealth;
    IEnumerator _behaviourCoroutine;
    Transform _transform;
    float _movementTime = 3.0f;
    float _movementPreparationTime = 0.5f;

    #region Public methods


    public override void Start(System.Action onEnded)
    {
        if (!FindNearestEnemy(true))
        {
            if (onEnded != null)
            {
                onEnded();
            }
            return;
        }

        // The coroutine's first step is a wait, so base.Start has set _isActive before any of its
        // checks run.
        StartBehaviourCoroutine();
        base.Start(onEnded);
    }

    #endregion


    #region Coroutines

    private void StartBehaviourCoroutine()
    {
        _behaviourCoroutine = BehaviourCheckCoroutine();
        _botController.StartCoroutine(_behaviourCoroutine);
    }


    private IEnumerator BehaviourCheckCoroutine()
    {
        yield return new WaitForSeconds(_movementPreparationTime);

        // If the bot or the target is gone, end the behaviour here.
        if (_botController == null || !_botController.isBotActive || _target == null)
        {
            StopBehaviour();
            yield break;
        }

        YieldInstruction period = new WaitForSeconds(_movementTime);

        // This vector points from the target to the bot, so the move is away from it. It is
        // computed once, so the heading does not track the target during the three seconds.
        Vector3 direction = (_botController.gameObject.transform.position - _target.position);
        direction.Normalize();
        _botController.MoveToDirection(direction);

        yield return period;

        StopBehaviour();
    }

    #endregion


    public override void StopBehaviour()
    {
        if (!_isActive || _botController == null)
        {
            return;
        }
        _botController.StopCoroutine(_behaviourCoroutine);
        base.StopBehaviour();
    }
}
