/*
 * Passes zone-state, capture-value and zone-pool mail for any king-of-the-hill zone to the beacon
 * view, turning team ids into ally, enemy or neutral relative to the local team. Unlike the
 * point-indexed provider, it does not filter by zone id.
 */
using Game.UI;
using Game.Match;
using UnityEngine;
using Game.Mail;

public class KothBeaconProvider : BaseBeaconProvider, IMailSubscriber<ZonePoolStateChangedMessage>
{
    [SerializeField]
    private GameUI.KothBeaconView _view;

    private KingOfTheHillMatch _match;
    private int _friendlyTeamId;

    private void Awake()
    {
        _match = (Game.Match.Match.instance as KingOfTheHillMatch);
        // The view starts neutral and the inherited owner status starts disabled; without a
        // matching match, the friendly team id stays 0.
        _view.ZoneStateChanged(GameUI.KothBeaconView.BeaconState.Neutral);

        if (_match != null)
        {
            _friendlyTeamId = _match.team.index;
        }

        _oldOwnStatus = ZoneState.Disabled;
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        MailMessenger.Subscribe<ZonePoolStateChangedMessage>(this);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();

        MailMessenger.Unsubscribe<ZonePoolStateChangedMessage>(this);
    }

    #region zone state message

    public override void MailReceived(ZoneStateChanged message)
    {
        ICaptureZoneController zone = message.ZoneController;
        if(zone != null)
        {
            // Only the settled states, captured or neutral, recolor the capacity image, by
            // responsible team; the sound call runs for every state.
            if(zone.State == ZoneState.Captured || zone.State == ZoneState.Neutral)
            {
                _view.ZoneStateChanged(GetBeaconState(message.ResponsibleTeamId));
            }
            TryPlaySound(zone.State, GetBeaconState(message.ResponsibleTeamId) == GameUI.KothBeaconView.BeaconState.Ally);
        }
        MailMessenger.MarkMessageAsRead(message);
    }

    #endregion

    #region zone capturing value changed

    public override void MailReceived(ZoneCapturingValueChangedMessage message)
    {
        ICaptureZoneController zone = message.ZoneController;
        if (zone != null)
        {
            // The progress color follows the zone's current owner, not the team doing the capture.
            _view.CaptureValueChanged(zone.CaptureValue, GetBeaconState(zone.GetTeamOwnerId()));
        }
        MailMessenger.MarkMessageAsRead(message);
    }

    #endregion

    #region zone pull state changed message

	public void MailReceived(ZonePoolStateChangedMessage message)
    {
        // Pool mail from other controller types is ignored but still marked read.
        KingOfTheHillCaptureZoneController zone = message.ZoneController as KingOfTheHillCaptureZoneController;
        if (zone != null)
        {
            _view.CapacityValueChanged(zone.PoolState);
        }
        MailMessenger.MarkMessageAsRead(message);
    }

    #endregion


    /// <summary>
    /// With local team 2, the ids 2, 0 and -1 give ally, enemy and neutral.
    /// </summary>
    private GameUI.KothBeaconView.BeaconState GetBeaconState(int teamId)
    {
        if (teamId == _friendlyTeamId)
            return GameUI.KothBeaconView.BeaconState.Ally;

        if (teamId >= 0)
            return GameUI.KothBeaconView.BeaconState.Enemy;

        return GameUI.KothBeaconView.BeaconState.Neutral;
    }
}
