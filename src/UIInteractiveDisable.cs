/*
 * Makes every raycast against this object's graphics fail, so pointer input passes through them.
 */
using UnityEngine;

public class UIInteractiveDisable : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
