/*
 * Plays shot and reload sounds for one shooting weapon through a single AudioSource. Start
 * attaches one shot handler: a random clip when several clips are set, a clip reassigned on each
 * shot when reload clips share the source, or a plain Play otherwise. The handler goes on
 * StartShotingEvent for a DelayedRocketLauncher and on DidShotEvent for other weapons. Every shot
 * handler is throttled by _minShotPlayInterval. Reload events play the start clip when a reload
 * begins, and play the stop clip either at once or, with a nonzero offset, from a coroutine timed
 * against the weapon's reload end.
 */
using UnityEngine;
using System.Collections;

namespace Game.Weapon
{
[AddComponentMenu("Game/Weapon/Weapon Sound")]
public class WeaponSound : MonoBehaviour
{
    /// <summary>
    /// Earliest time the next shot sound may start; it begins at 0, so the first shot plays.
    /// </summary>
    private float           _minShotPlayTime;

    [SerializeField]
    private float           _minShotPlayInterval;

    [SerializeField]
    private AudioSource     _audioSource;

    /// <summary>
    /// Reassigned before each play because a reload clip may have replaced the source's clip.
    /// </summary>
    private AudioClip       _shotClip;

    [SerializeField]
    private AudioClip[]     _shotClips;

    [SerializeField]
    private AudioClip       _startReloadingClip;

    [SerializeField]
    private AudioClip       _stopReloadingClip;

    [SerializeField]
    private bool            _stopPlayStartReloadingSound;

    /// <summary>
    /// Seconds added to the reload end time, so a negative value plays the stop clip early.
    /// Magnitudes up to 0.01 count as zero, and the stop clip then plays on the reloading event
    /// instead.
    /// </summary>
    [SerializeField]
    private float           _stopReloadingPlayOffset;

    private IShootingWeapon _weapon;

    [SerializeField]
    private MonoBehaviour   _weaponComponent;


    void Start()
    {
        // The component must implement IShootingWeapon, since the result is used without a null
        // check.
        _weapon                 = _weaponComponent as IShootingWeapon;
        _weaponComponent        = null;

        if (_startReloadingClip != null || _stopReloadingClip != null)
        {
            _weapon.ReloadingEvent += OnReloading;

            if (_shotClips != null && _shotClips.Length > 0)
            {
                if (_shotClips.Length > 1)
                {
                    if (_weapon is DelayedRocketLauncher)
                    {
                        var weapon = _weapon as DelayedRocketLauncher;
                        weapon.StartShotingEvent += DidShotRandomClip;
                    }
                    else
                    {
                        _weapon.DidShotEvent   += DidShotRandomClip;
                    }
                    // Returning skips the single-clip subscription below; reloading is already
                    // hooked at this point.
                    return;
                }
                else
                {
                    _shotClip       = _shotClips[0];
                }
            }
            else
            {
                // With no shot clips, the source's inspector clip is captured as the shot clip
                // before reload clips can overwrite it.
                _shotClip           = _audioSource.clip;
            }

            if (_weapon is DelayedRocketLauncher)
            {
                var weapon          = _weapon as DelayedRocketLauncher;
                weapon.StartShotingEvent += DidShotSetClip;
            }
            else
            {
                _weapon.DidShotEvent += DidShotSetClip;
            }
        }
        else
        {
            if (_shotClips != null && _shotClips.Length > 0)
            {
                if (_shotClips.Length > 1)
                {
                    if (_weapon is DelayedRocketLauncher)
                    {
                        var weapon = _weapon as DelayedRocketLauncher;
                        weapon.StartShotingEvent += DidShotRandomClip;
                    }
                    else
                    {
                        _weapon.DidShotEvent   += DidShotRandomClip;
                    }
                    return;
                }
                // Without reload clips nothing else changes the source's clip, so it is set once
                // here and DidShot only plays it.
                _audioSource.clip       = _shotClips[0];
            }
            if (_weapon is DelayedRocketLauncher)
            {
                var weapon = _weapon as DelayedRocketLauncher;
                weapon.StartShotingEvent += DidShot;
            }
            else
            {
                _weapon.DidShotEvent   += DidShot;
            }
        }
    }

    void OnDestroy()
    {
        if (_weapon != null)
        {
            // All three handlers are removed because only the one Start chose was added.
            if (_weapon is DelayedRocketLauncher)
            {
                var weapon = _weapon as DelayedRocketLauncher;
                weapon.StartShotingEvent -= DidShot;
                weapon.StartShotingEvent -= DidShotSetClip;
                weapon.StartShotingEvent -= DidShotRandomClip;
            }
            else
            {
                _weapon.DidShotEvent   -= DidShot;
                _weapon.DidShotEvent   -= DidShotSetClip;
                _weapon.DidShotEvent   -= DidShotRandomClip;
            }

            _weapon.ReloadingEvent -= OnReloading;

            _weapon                     = null;
        }

        _weaponComponent        = null;
        _audioSource            = null;
        _shotClip               = null;
        _shotClips              = null;
        _startReloadingClip     = null;
        _stopReloadingClip      = null;
    }

    private void DidShot(IShootingWeapon weapon)
    {
        var time    = Time.time;
        if (_minShotPlayTime < time)
        {
            // Example: with an interval of 0.05, a shot at 1.00 plays and sets 1.05; a shot at
            // 1.03 stays silent and one at 1.06 plays.
            _minShotPlayTime        = time + _minShotPlayInterval;
            _audioSource.Play();
        }
    }

    private void DidShotSetClip(IShootingWeapon weapon)
    {
        var time    = Time.time;
        if (_minShotPlayTime < time)
        {
            _minShotPlayTime        = time + _minShotPlayInterval;
            _audioSource.clip       = _shotClip;
            _audioSource.Play();
        }
    }

    private void DidShotRandomClip(IShootingWeapon weapon)
    {
        var time    = Time.time;
        if (_minShotPlayTime < time)
        {
            _minShotPlayTime        = time + _minShotPlayInterval;
            _audioSource.clip       = _shotClips[Random.Range(0, _shotClips.Length)];
            _audioSource.Play();
        }
    }

    void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
    {
        if (isReloading && !wasReloading)
        {
            if (_startReloadingClip != null)
            {
                _audioSource.clip   = _startReloadingClip;
                _audioSource.Play();
            }

            // A nonzero offset hands the stop clip to the coroutine instead of the end event.
            if (Mathf.Abs(_stopReloadingPlayOffset) > 0.01f && _stopReloadingClip != null)
            {
                StartCoroutine(PlayStopReloadingSoundCoroutine());
            }
        }
        else if (_stopReloadingClip != null)
        {
            // This branch runs for every reloading event that is not a reload start, so with a
            // zero offset the stop clip plays on each such event.
            if (Mathf.Abs(_stopReloadingPlayOffset) <= 0.01f)
            {
                _audioSource.clip   = _stopReloadingClip;
                _audioSource.Play();
            }
        }
        else if (_stopPlayStartReloadingSound && _audioSource.isPlaying && ReferenceEquals(_audioSource.clip, _startReloadingClip))
        {
            // With no stop clip, the start clip is cut short only if it is still playing.
            _audioSource.Stop();
        }
    }

    IEnumerator PlayStopReloadingSoundCoroutine()
    {
        // Example: with an end time of 20, a current time of 17 and an offset of -0.5, the wait is
        // 2.5 s.
        yield return new WaitForSeconds(_weapon.reloadingEndTime - Time.time + _stopReloadingPlayOffset);

        if (_stopReloadingClip != null)
        {
            _audioSource.clip   = _stopReloadingClip;
            _audioSource.Play();
        }
    }
}
}
