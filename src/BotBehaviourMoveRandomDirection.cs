/*
 * Bot behaviour that needs no target: it waits half a second, moves the bot in a random normalized
 * direction for two seconds, then ends. A coroutine on the controller does the timing, and
 * StopBehaviour stops it before the base teardown.
 */
using Game.Common;
using Game.Damage;
using System.Collections;
using UnityEngine;

public class BotBehaviourMoveRandomDirection : BaseBotBehaviour
{
    IDamageController _targetHealth;
    IEnumerator _behaviourCoroutine;
    Transform _transform;
    float _movementTime = 2f;
    float _movementPreparationTime = 0.5f;

    #region Public methods


    public override void Start(System.Action onEnded)
    {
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

        // If the bot is gone, end the behaviour here.
        if (_botController == null || !_botController.isBotActive)
        {
            StopBehaviour();
            yield break;
        }

        YieldInstruction period = new WaitForSeconds(_movementTime);

        // Each component is drawn from -1 to 1, so the raw vector lies in a cube rather than a
        // sphere. For example, (0.3, -0.8, 0.1) has length about 0.86 and normalizes to about
        // (0.35, -0.93, 0.12).
        Vector3 direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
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
