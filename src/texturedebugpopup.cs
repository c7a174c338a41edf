/*
 * Holds a single RawImage reference and nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureDebugPopup : MonoBehaviour
{
    public RawImage image;
}
