/*
 * Scene markers for the world corners that MapContainer uses to scale the map.
 */
using UnityEngine;

public class MapWorldMarkers : MonoBehaviour
{
    public Transform leftBotPoint;
    public Transform rightTopPoint;
}
