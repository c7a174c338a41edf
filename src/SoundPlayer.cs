/*
 * Plays a UI sound each time the object is enabled. The sound plays once, or repeats with a fixed
 * gap until the object is disabled.
 */
using System.Collections;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    [Tooltip("Should the sound loop or not")]
    public bool loop = false;
    [Tooltip("Sound (audioclip) to play")]
    public UISounds soundToPlay = UISounds.Noop;
    [Tooltip("Delay before playing a looped sound a consecutive time")]
    public float delay = 1f;

    private Coroutine _loopCoroutine;

    private void OnEnable()
    {
        if (loop)
        {
            _loopCoroutine = StartCoroutine(LoopSound());
        }
        else
        {
            UISoundsController.instance.PlaySound(soundToPlay);
        }
    }

    private void OnDisable()
    {
        if (_loopCoroutine != null)
        {
            // Stopping the loop here means a later re-enable starts a fresh one rather than
            // running two loops.
            StopCoroutine(_loopCoroutine);
            _loopCoroutine = null;
        }
    }

    IEnumerator LoopSound()
    {
        // One WaitForSeconds is reused; delay is read when the loop starts, so a change to it
        // takes effect only after a re-enable.
        WaitForSeconds delaySound = new WaitForSeconds(delay);
        while (true)
        {
            UISoundsController.instance.PlaySound(soundToPlay);
            yield return delaySound;
        }
    }
}
