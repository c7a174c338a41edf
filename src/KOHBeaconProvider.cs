/*
 * Drives a beacon view for the one capture zone whose id matches the point index. Mail about other
 * zones is marked read and ignored. Matching mail, the match's force-update event and each enable
 * all end in UpdateZoneState, which maps the zone owner to ally, enemy or neutral relative to the
 * local team.
 */
using UnityEngine;
using Game.Match;
using Game.Mail;

public class KOHBeaconProvider : BaseBeaconProvider
{
    [SerializeField]
    private int _pointIdx;

    [SerializeField]
    private KOHBeaconView _view;

    private IKOHMatch _kohInstance;
    private int _friendlyTeamId;

    public void ChangePointIndex(int newIndex)
    {
        _pointIdx = newIndex;
        ForceUpdate();
        // For index 99, the view is set to ally-owned and fully captured after the forced update,
        // overriding whatever that update drew.
        if (newIndex == 99)
        {
            _view.SetZoneOwner(KOHBeaconView.BeaconState.Ally);
            _view.Captured(KOHBeaconView.BeaconState.Ally);
        }
    }

    #region Unity Functions

    private void Awake()
    {
        _kohInstance = Game.Match.Match.instance as IKOHMatch;
        // Without a king-of-the-hill match, the view stays neutral and the friendly team id stays
        // 0.
        _view.SetZoneOwner(KOHBeaconView.BeaconState.Neutral);

        if (_kohInstance != null)
        {
            _friendlyTeamId = ((Game.Match.ITeamMatch)_kohInstance).team.index;
            ForceUpdate();
        }
        
        _oldOwnStatus = ZoneState.Neutral;
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        // The zone is read again on each enable, so the view shows its current state.
        ForceUpdate();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        if (_kohInstance != null)
        {
            _kohInstance.onForceUpdate += ForceUpdate;
        }
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        if (_kohInstance != null)
        {
            _kohInstance.onForceUpdate -= ForceUpdate;
        }
    }

    private void OnZoneStartCapturing(ICaptureZoneController zone, int responsibleTeam)
    {
        if(zone.Id != _pointIdx)
        {
            return;
        }

        UpdateZoneState(zone);
    }

    private void OnZoneStartStealing(ICaptureZoneController zone)
    {
        if(zone.Id != _pointIdx)
        {
            return;
        }

        UpdateZoneState(zone);
    }

    #region zone state message

    public override void MailReceived(ZoneStateChanged message)
    {
        ICaptureZoneController zone = message.ZoneController;
        if (zone == null ||  zone.Id != _pointIdx)
        {
            MailMessenger.MarkMessageAsRead(message);
            return;
        }

        // Each branch ends in UpdateZoneState; the capturing and stealing handlers only repeat the
        // zone id check first.
        if (zone.State == ZoneState.Neutral || zone.State == ZoneState.Captured)
        {
            UpdateZoneState(zone);
        }
        else if (zone.State == ZoneState.DuringCapture)
        {
            OnZoneStartCapturing(zone, message.ResponsibleTeamId);
        }
        else
        {
            OnZoneStartStealing(zone);
        }

        TryPlaySound(zone.State, GetBeaconState(message.ResponsibleTeamId) == KOHBeaconView.BeaconState.Ally);
        MailMessenger.MarkMessageAsRead(message);
    }

    #endregion

    #region zone capturing value changed

    public override void MailReceived(ZoneCapturingValueChangedMessage message)
    {
        ICaptureZoneController zone = message.ZoneController;

        if (zone != null && zone.Id == _pointIdx)
        {
            _view.CaptureValueChanged(zone.CaptureValue);
            UpdateZoneState(zone);
        }
        MailMessenger.MarkMessageAsRead(message);
    }

    #endregion

    private void ForceUpdate()
    {
        // A negative or out-of-range point index, or a missing controller array, leaves the view
        // unchanged.
        if (_kohInstance == null || _pointIdx < 0 || _kohInstance.kohGame.captureZoneControllers == null
            || _pointIdx >= _kohInstance.kohGame.captureZoneControllers.Length)
        {
            return;
        }

        UpdateZoneState(_kohInstance.kohGame.captureZoneControllers[_pointIdx]);
    }

    /// <summary>
    /// The local team is checked first: with local team 1, owner 1 gives Ally, 0 gives Enemy and -1
    /// gives Neutral.
    /// </summary>
    private KOHBeaconView.BeaconState GetBeaconState(int teamId)
    {
        if (teamId == _friendlyTeamId)
            return KOHBeaconView.BeaconState.Ally;

        if (teamId >= 0)
            return KOHBeaconView.BeaconState.Enemy;

        return KOHBeaconView.BeaconState.Neutral;
    }

    private void UpdateZoneState(ICaptureZoneController zone)
    {
        KOHBeaconView.BeaconState state = GetBeaconState(zone.GetTeamOwnerId());

        _view.CaptureValueChanged(zone.CaptureValue);
        // SetZoneOwner runs after CaptureValueChanged, so the owner id overrides the owner the
        // view derived from the value's sign.
        _view.SetZoneOwner(state);

        // A magnitude within epsilon of 1, as with -1 for a full enemy capture, triggers the
        // captured look, which also hides the conflict marker.
        if (Mathf.Abs(Mathf.Abs(zone.CaptureValue) - 1) <= Mathf.Epsilon)
        {
            _view.Captured(state);
        }
    }
}
