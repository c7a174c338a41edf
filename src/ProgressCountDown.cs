/*
 * Runs a countdown on a sector progress bar: assigning a positive floatValue activates the object
 * and starts a countdown of that many seconds, and Update fills the sector as time passes; zero or
 * negative values are only stored.
 */
using UnityEngine;
using Game.Common;

public class ProgressCountDown : MonoBehaviour, IFloatValueDependent
{
    public SectorProgressBarRenderer progressSector;

    [SerializeField]
    private float _floatValue;

    private float _counterValue;
    private float _startValue;
    private bool _enabled;

    public float floatValue
    {
        get
        {
            return _floatValue;
        }
            
        set
        {
            _floatValue = value;
            if(value > 0)
            {
                StartCountdown();
            }
        }
    }

    private void Start()
    {
        _startValue = 0;
    }

	void Update ()
	{
	    if (_enabled)
	    {
	        if (_counterValue > 0)
	        {
	            _counterValue -= Time.deltaTime;
	            // Fill is elapsed time over total: with 4 seconds, after 1 second 3 remain and the
	            // sector shows 0.25. The frame that drops the counter to zero or below can push
	            // the fill slightly past 1.
	            progressSector.floatValue = 1 - (_counterValue/_startValue);
	        }
	        else
	        {
	            _enabled = false;
	        }
	    }
	}

    private void StartCountdown()
    {
        _enabled = true;
        _startValue = _floatValue;
        _counterValue = _floatValue;
        gameObject.SetActive(true);
    }
}
