/*
 * Base component that listens for two zone mail messages while it is enabled and stops listening
 * when it is disabled. Both handlers are empty virtuals for subclasses to fill in. TryPlaySound
 * posts a PlaySoundMailMessage only when the zone state differs from the last one kept in
 * _oldOwnStatus. Neutral gets one sound, and Captured gets a mine or an enemy sound.
 */
using UnityEngine;
using Game.Mail;

public class BaseBeaconProvider : MonoBehaviour, IMailSubscriber<ZoneStateChanged>, IMailSubscriber<ZoneCapturingValueChangedMessage>
{
    /// <summary>
    /// Last Neutral, Captured or Stolen state seen by TryPlaySound, used to drop repeated states.
    /// </summary>
    protected ZoneState _oldOwnStatus;
    public virtual void MailReceived(ZoneStateChanged message){}
    public virtual void MailReceived(ZoneCapturingValueChangedMessage message){}
    protected virtual void OnEnable()
    {
        SubscribeToEvents();
    }
    protected virtual void OnDisable()
    {
        UnsubscribeFromEvents();
    }
    protected virtual void SubscribeToEvents()
    {
        MailMessenger.Subscribe<ZoneStateChanged>(this);
        MailMessenger.Subscribe<ZoneCapturingValueChangedMessage>(this);
    }
    protected virtual void UnsubscribeFromEvents()
    {
        MailMessenger.Unsubscribe<ZoneStateChanged>(this);
        MailMessenger.Unsubscribe<ZoneCapturingValueChangedMessage>(this);
    }
    protected void TryPlaySound(ZoneState zoneState, bool isMine)
    {
        if(_oldOwnStatus == zoneState)
            return;

        BattleSoundType? beaconSoundType = null;
    
        switch (zoneState)
        {
            case ZoneState.Neutral:
                beaconSoundType = BattleSoundType.BeaconNeutral;
                break;
            case ZoneState.Captured:
                // isMine picks the captured sound: true gives BeaconCapturedMine, false gives
                // BeaconCapturedEnemy.
                var soundId = ! isMine ? (int)BattleSoundType.BeaconCapturedEnemy : (int)BattleSoundType.BeaconCapturedMine;
                beaconSoundType =  (BattleSoundType) soundId;
                break;
        }
        
        // Stolen is remembered even though it plays nothing, so a later Neutral or Captured still
        // counts as a change. Any other state is neither remembered nor sounded.
        if (zoneState == ZoneState.Stolen 
        || zoneState == ZoneState.Captured 
        || zoneState == ZoneState.Neutral)
            _oldOwnStatus = zoneState;

        if(beaconSoundType != null)
           MailMessenger.AddMessageToInbox(new PlaySoundMailMessage((BattleSoundType) beaconSoundType));
    }
}
