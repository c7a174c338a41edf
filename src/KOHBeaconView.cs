/*
 * Shows a beacon as ally and enemy sectors filled by capture magnitude, plus a conflict marker,
 * and picks the visible sector from a state or from the value's sign.
 */
using Game.UI;
using UnityEngine;

public class KOHBeaconView : MonoBehaviour
{
    [SerializeField]
    private GameObject _conflict;

    [SerializeField]
    private ImageFloatValueRange _allySector;

    [SerializeField]
    private ImageFloatValueRange _enemySector;

    public enum BeaconState
    {
        Ally,
        Enemy,
        Neutral
    }

    public void SetZoneOwner(BeaconState state)
    {
        _allySector.gameObject.SetActive(state == BeaconState.Ally);
        _enemySector.gameObject.SetActive(state == BeaconState.Enemy);

        // The conflict marker is on for ally and enemy and off only for neutral.
        _conflict.gameObject.SetActive(state != BeaconState.Neutral);
    }

    public void CaptureValueChanged(float value)
    {
        _allySector.floatValue = Mathf.Abs(value);
        _enemySector.floatValue = Mathf.Abs(value);

        // The sign picks the sector: 0.5 shows ally, -0.5 shows enemy, and a value near zero shows
        // neither.
        if (Mathf.Abs(value) <= Mathf.Epsilon)
        {
            SetZoneOwner(BeaconState.Neutral);
        }
        else if (value > Mathf.Epsilon)
        {
            SetZoneOwner(BeaconState.Ally);
        }
        else
        {
            SetZoneOwner(BeaconState.Enemy);
        }
    }

    public void Captured(BeaconState state)
    {
        // Ally maps to 1, enemy to -1 and neutral to 0.
        float captureValue = state == BeaconState.Enemy ? -1 
            : (state == BeaconState.Ally ? 1 : 0);
        CaptureValueChanged(captureValue);
        _conflict.gameObject.SetActive(false);
    }
}
