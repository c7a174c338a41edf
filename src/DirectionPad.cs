/*
 * Turns touches into a unit direction on the horizontal plane around a reference transform. The
 * touch handlers are subscribed to TouchDispatcher only while a reference transform and a
 * dispatcher instance both exist, and the _isActivated flag keeps Start, OnEnable and the
 * referenceTransform setter from subscribing twice. Each touch start or move recomputes the vector
 * and raises StateChangedEvent with isTouched true; a touch end raises it with isTouched false and
 * the last vector.
 */
using System;
using Game.Camera;
using Game.UI;
using UnityEngine;

public class DirectionPad : MonoBehaviour
{
    public event Action<bool, Vector2> StateChangedEvent;

    [SerializeField]
    private Transform _referenceTransform;

    private Vector2 _vector;
    private bool _isActivated;

    public bool isTouched { get; protected set; }

    public Vector2 vector
    {
        get { return _vector; }
        protected set { _vector = value; }
    }

    public Transform referenceTransform
    {
        get { return _referenceTransform; }
        // Assigning null unsubscribes; assigning a transform subscribes right away when the
        // dispatcher exists, even outside Start or OnEnable.
        set
        {
            _referenceTransform = value;

            if (value == null)
            {
                if (_isActivated)
                {
                    Deactivate();
                }
            }
            else if (!_isActivated && TouchDispatcher.instance != null)
            {
                Activate();
            }
        }
    }

    protected virtual void Start()
    {
        if (!_isActivated &&
            _referenceTransform != null &&
            TouchDispatcher.instance != null
        )
        {
            Activate();
        }
    }

    protected virtual void OnEnable()
    {
        if (!_isActivated &&
            _referenceTransform != null &&
            TouchDispatcher.instance != null
        )
        {
            Activate();
        }
    }

    protected virtual void OnDisable()
    {
        if (_isActivated)
        {
            Deactivate();
        }
    }

    protected virtual void Activate()
    {
        _isActivated = true;
        TouchDispatcher.instance.Subscribe(
            gameObject,
            TouchBegan,
            UpdateVector,
            TouchEnded,
            false
        );
    }

    protected virtual void Deactivate()
    {
        // Clearing isTouched here does not raise StateChangedEvent, so listeners keep the last
        // state they were given.
        _isActivated = false;
        isTouched = false;

        var touchDispatcher = TouchDispatcher.instance;

        if (touchDispatcher != null)
        {
            touchDispatcher.Unsubscribe(
                gameObject,
                TouchBegan,
                UpdateVector,
                TouchEnded
            );
        }
    }

    protected void VectorChanged()
    {
        if (StateChangedEvent != null)
        {
            StateChangedEvent(isTouched, _vector);
        }
    }

    private void TouchBegan(Vector3 screenPos, TouchDispatcher.Touch touch, ref bool captured)
    {
        UpdateVector(screenPos, touch);
        captured = true;
    }

    private void TouchEnded(Vector2 screenPos, TouchDispatcher.Touch touch, bool isReleasedOnObject)
    {
        isTouched = false;
        VectorChanged();
    }

    private void UpdateVector(Vector2 screenPos, TouchDispatcher.Touch touch)
    {
        // Projects the screen ray onto the horizontal plane at the reference's height and takes
        // the XZ offset from the reference to the hit point. Example: origin (0,10,0), direction
        // (0.6,-0.8,0) and reference at (1,0,2) give distance -12.5, x = 7.5 - 1 = 6.5 and y = -2,
        // normalised to about (0.96,-0.29). A hit exactly at the reference gives a zero vector,
        // which Normalize leaves at zero.
        Vector3 pos = _referenceTransform.position;
        Ray ray = CameraController.instance.camera.ScreenPointToRay(screenPos);
        float distance = (ray.origin.y - pos.y)/ray.direction.y;
        _vector.x = ray.origin.x - ray.direction.x*distance - pos.x;
        _vector.y = ray.origin.z - ray.direction.z*distance - pos.z;
        _vector.Normalize();

        isTouched = true;
        VectorChanged();
    }
}
