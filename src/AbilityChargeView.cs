/*
 * Abstract base for an ability charge display. Subclasses set the maximum and current charges and
 * decide what value the progress image shows. The base runs one coroutine that advances that value
 * over a given number of seconds and then calls the ReloadingEnd hook. ShowChargeReloading stops
 * any running coroutine before it starts a new one, so only one fill runs at a time.
 */
using Game.UI;
using System.Collections;
using UnityEngine;

public abstract class AbilityChargeView : MonoBehaviour
{
    [SerializeField] protected GameObject _reloadingPanel;
    [SerializeField] protected ImageFloatValueRange _reloadingProgress;

    protected Coroutine _reloadingCoroutine;


    public abstract void SetMaxCharges(int maxCharges);

    public abstract void SetCharges(int charges);

    /// <summary>
    /// While this is false, the coroutine keeps redrawing but stops adding elapsed time, so the
    /// fill freezes and the end moves later. ShowChargeReloading sets it back to true.
    /// </summary>
    public bool ReloadingUpdating { get; set; }


    public virtual void ShowChargeReloading(float duration)
    {
        if (_reloadingCoroutine != null)
        {
            StopCoroutine(_reloadingCoroutine);
            _reloadingCoroutine = null;
        }

        _reloadingPanel.SetActive(true);
        ReloadingUpdating = true;
        _reloadingCoroutine = StartCoroutine(Reloading(duration));
    }

    protected abstract float ReloadingValue(float currentTime, float startTime, float duration);

    protected virtual void ReloadingEnd()
    {

    }


    private IEnumerator Reloading(float duration)
    {
        // Real time since startup is used, so the fill is not affected by the game's time scale.
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        var endTime = Time.realtimeSinceStartup + duration;

        while (currentTime < endTime)
        {
            _reloadingProgress.floatValue = ReloadingValue(currentTime, startTime, duration);
            var prevTime = Time.realtimeSinceStartup;
            yield return null;
            // Only frames that pass while updating is on count toward the duration. With a
            // duration of 3 and a 1 second pause, the fill ends about 4 real seconds after it
            // started.
            if (ReloadingUpdating)
            {
                currentTime += Time.realtimeSinceStartup - prevTime;
            }
        }

        // The hook runs before the field is cleared, so an override can still see that the
        // coroutine was running.
        ReloadingEnd();
        _reloadingCoroutine = null;
    }
}
