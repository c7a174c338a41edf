/*
 * Bot behaviour that navigates to the nearest capture zone not owned by the bot's team, turns the
 * turret toward it, and ends when the controller raises onNavigationEnded. The handler
 * unsubscribes itself before StopBehaviour. Both unsubscribe paths check the controller and the
 * delegate for null first.
 */
using UnityEngine;

public class BotBehaviourGoToNearestBeacon: BaseBotBehaviour
{
    private Vector3 _pointPosition;

    private Transform _transform;


    public override void Start(System.Action onEnded)
    {
        if (_botController == null || !_botController.isBotActive)
        {
            return;
        }

        // Navigation is issued before base.Start subscribes. If every zone is owned, the
        // destination is Vector3.zero.
        GoToNearestBeacon();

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


    private void GoToNearestBeacon()
    {
        var point = GetNearestUncapturedBeaconPoint();
        _botController.NavigateToPoint(point);
        _botController.RotateTurretToTarget(point);
    }
}
