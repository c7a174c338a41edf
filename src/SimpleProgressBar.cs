/*
 * Draws a horizontal bar by moving the second point of a LineRenderer along local x in proportion
 * to a value between min and max. The min, max and maxLength setters recompute a cached length
 * factor without redrawing. Only current, floatValue and Start redraw the line.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;

public class SimpleProgressBar : MonoBehaviour, IFloatValueDependent
{
    [SerializeField] private float _min;
    [SerializeField] private float _max;
    [SerializeField] private float _current;
    [SerializeField] private float _maxLength;
    /// <summary>
    /// Holds maxLength / (max - min); this is infinite or NaN when max equals min.
    /// </summary>
    private float _lengthFactor;

    [SerializeField] private LineRenderer _lineRenderer;

    public float min
    {
        get
        {
            return _min;
        }
        set
        {
            _min = value;
            UpdateLengthFactor();
        }
    }

    public float max
    {
        get
        {
            return _max;
        }
        set
        {
            _max = value;
            UpdateLengthFactor();
        }
    }

    public float floatValue
    {
        get
        {
            // The fraction is current / max and does not take min into account.
            return _current / _max;
        }
        set
        {
            _current = value * _max;
            // Recomputes the factor and redraws the line.
            UpdateLengthFactor();
            UpdateProgressBar();
        }
    }

    public float current
    {
        get
        {
            return _current;
        }
        set
        {
            _current = value;
            UpdateProgressBar();
        }
    }

    public float maxLength
    {
        get
        {
            return _maxLength;
        }
        set
        {
            _maxLength = value;
            UpdateLengthFactor();
        }
    }

    public void UpdateProgressBar()
    {
        // For example, min 0, max 200 and maxLength 4 give a factor of 0.02, so current 50 puts
        // the end of the line at x = 1.
        _lineRenderer.SetPosition(1, new Vector3((_current - _min) * _lengthFactor, 0f, 0f));
    }

    public void SetColors(Color start, Color end)
    {
        _lineRenderer.SetColors(start, end);
    }

    protected virtual void Awake()
    {
        if (_lineRenderer == null)
        {
            // Falls back to the first LineRenderer on this object or its children.
            _lineRenderer = GetComponentInChildren<LineRenderer>();
        }
    }

    protected virtual void Start()
    {
        UpdateLengthFactor();
        UpdateProgressBar();
    }

    private void UpdateLengthFactor()
    {
        _lengthFactor = _maxLength / (_max - min);
    }
}
