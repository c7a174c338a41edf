/*
 * At Awake, applies the player's visible-capture-zones setting to this object's projector, when
 * both exist.
 */
using UnityEngine;

public class CaptureZoneProjector : MonoBehaviour
{
    void Awake()
    {
        var projector = GetComponent<Projector>();
        if (projector != null && Player.CustomParamsData != null)
        {
            projector.enabled = Player.CustomParamsData.VisibleCaptureZonesEnabled;
        }
    }
}
