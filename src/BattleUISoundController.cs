/*
 * Plays battle UI sounds in response to PlaySoundMailMessage mail. The component is subscribed
 * from Awake until OnDestroy. It looks each message's sound type up in a BattleUISoundProvider
 * asset and plays the clip once on its AudioSource.
 */
using Game.Mail;

using UnityEngine;

public class BattleUISoundController : MonoBehaviour, IMailSubscriber<PlaySoundMailMessage>
{
    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private BattleUISoundProvider _soundConfig;

    private void Awake()
    {
        MailMessenger.Subscribe(this);
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe(this);
    }

    public void MailReceived(PlaySoundMailMessage message)
    {
        // If either inspector reference is unassigned, every message is ignored without a sound or
        // an error.
        if (_soundConfig == null || _audioSource == null)
        {
            return;
        }
        var clip = _soundConfig.AudioByType(message.SoundType);
        if (clip == null)
        {
            return;
        }
        _audioSource.PlayOneShot(clip);
    }
}
