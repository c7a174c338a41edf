/*
 * Bot behaviour that navigates to a randomly chosen capture zone, turns the turret toward it, and
 * ends when the controller raises onNavigationEnded. The handler unsubscribes itself before
 * StopBehaviour. Both unsubscribe paths check the controller and the delegate for null first.
 */
using UnityEngine;

public class BotBehaviourGoToRandomBeacon: BaseBotBehaviour
{
    private Vector3 _pointPosition;

    private Transform _transform;


    public override void Start(System.Action onEnded)
    {
        if (_botController == null || !_botController.isBotActive)
        {
            return;
        }

        GoToRandomBeacon();

        base.Start(onEnded);
    }


    protected override void SubscribeToEvents()
    {
        _botController.onNavigationEnded += OnNavigationEnded;
        base.SubscribeToEvents();
    }


    protected override void UnSubscribeFromEvents()
    {
        if(_botController != null && _botController.onNavigationEnded != null)
        {
            _botController.onNavigationEnded -= OnNavigationEnded;
        }

        base.UnSubscribeFromEvents();
    }


    private void OnNavigationEnded(Vector3 point)
    {
        if (_botController != null && _botController.onNavigationEnded != null)
        {
            _botController.onNavigationEnded -= OnNavigationEnded;
        }

        StopBehaviour();
    }


    private void GoToRandomBeacon()
    {
        // _pointPosition keeps the chosen point, which is Vector3.zero when there is no IKOHMatch
        // or zone array.
        _pointPosition = GetRandomBeaconPoint();
        _botController.NavigateToPoint(_pointPosition);
        _botController.RotateTurretToTarget(_pointPosition);
    }
}
