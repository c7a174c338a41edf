/*
 * Shows the player's horizontal speed in the Text on the same object. Update adds one speed sample
 * per frame from the actor's movement in the XZ plane. A coroutine displays the average of those
 * samples every _updatePeriod seconds and then resets them.
 */
using System.Collections;
using Game.Actor;
using UnityEngine;
using UnityEngine.UI;

public class SpeedView : MonoBehaviour
{
    [SerializeField]
    private float _updatePeriod;

    Text _value;

    int _counter;
    float _accamulator;
    float _speed;

    Vector3? _position;

    Coroutine _speedUpdatingCoroutine;

    protected void Awake()
    {
        _value = GetComponent<Text>();
    }

    void OnEnable()
    {
        if (_speedUpdatingCoroutine == null)
        {
            _speedUpdatingCoroutine = StartCoroutine(SpeedUpdating());
        }
    }

    void OnDisable()
    {
        if (_speedUpdatingCoroutine != null)
        {
            StopCoroutine(_speedUpdatingCoroutine);
            _speedUpdatingCoroutine = null;
        }
        _counter = 0;
        _accamulator = 0;
    }

    void Update()
    {
        var player = PlayerActor.instance;
        if (player != null)
        {
            var cur = player.position;
            // The first frame with an actor only records its position, and the position is dropped
            // while there is no actor, so the gap between actors is never sampled.
            if (_position == null)
            {
                _position = cur;
            }
            else
            {
                var distance = Vector3.Distance(Project(_position.Value), Project(cur));
                // For example, 0.1 units moved over a smoothed frame time of 0.02 s adds 0.1 /
                // 0.02 * 3 = 15 to the accumulator.
                _accamulator += distance / Time.smoothDeltaTime * 3f;
                ++_counter;
                _position = cur;
            }
        }
        else
        {
            _position = null;
        }
    }

    public IEnumerator SpeedUpdating()
    {
        while (true)
        {
            UpdateSpeed();
            yield return new WaitForSeconds(_updatePeriod);
        }
    }

    Vector2 Project(Vector3 p)
    {
        return new Vector2(p.x, p.z);
    }

    void UpdateSpeed()
    {
        // A period without samples shows 0.00; the format prints two decimals followed by the
        // literal " Km/h".
        _speed = _counter > 0 ? (_accamulator / _counter) : 0;
        _value.text = string.Format("{0:0.00 Km/h}", _speed);

        _counter = 0;
        _accamulator = 0;
    }
}
