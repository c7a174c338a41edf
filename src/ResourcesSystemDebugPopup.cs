/*
 * Empty MonoBehaviour that declares no fields or methods.
 */
using ZENRIVAN.ResourceSystem;
using UnityEngine;

public class ResourcesSystemDebugPopup : MonoBehaviour
{
}
