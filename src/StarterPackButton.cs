/*
 * Counts down a promo's remaining show time once per second on a Text, and hides its GameObject
 * when the countdown cannot run.
 */
using System.Collections;
using UnityEngine;

using UnityEngine.UI;

public class StarterPackButton : MonoBehaviour
{
    [SerializeField]
    Text timer;

    PromoController.Promo _promo;

    bool _noTimer = false;

    Coroutine _timerCoroutine;
    
    void Start()
	{
	    // A promo without an end time hides the button; SetPromo must have run before Start, since
	    // _promo is read here without a null check.
	    if (_promo.GetCountdown() < 0)
	    {
	        gameObject.SetActive(false);
	        return;
	    }

        if (timer == null)
            timer = GetComponent<Text>();

        _noTimer = timer == null;

	    _timerCoroutine = StartCoroutine(StartCount());
    }

    void OnEnable()
    {
        _timerCoroutine = StartCoroutine(StartCount());
    }

    void OnDisable()
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }
    }

	IEnumerator StartCount()
	{
	    if (timer == null)
	        timer = GetComponent<Text>();
	    _noTimer = timer == null;
	    // The loop ends only when no Text exists or the promo is cleared, and then hides the
	    // object; a negative countdown just blanks the text.
	    while (!_noTimer && _promo != null)
	    {
            timer.text = (_promo.GetCountdown() >= 0)
                ? UIUtils.GetPromoStringForSeconds(_promo.GetCountdown())
                : string.Empty;
	        yield return new WaitForSeconds(1.0f);
	    }
        gameObject.SetActive(false);
	}

    public void SetPromo(PromoController.Promo promo)
    {
        _promo = promo;
    }
}
