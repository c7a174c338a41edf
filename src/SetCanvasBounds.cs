/*
 * Anchors _panel to the safe area once in Awake by converting the area's pixel rectangle into
 * normalized anchors. GetSafeArea returns the full screen rectangle, so on a 1920x1080 screen the
 * anchors become (0,0) to (1,1).
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    [SerializeField]
    private RectTransform _panel;

    /// <summary>
    /// Because this starts as a zero rect, the first comparison in Awake differs for any nonzero
    /// screen size and the area is applied.
    /// </summary>
    private Rect _lastSafeArea = new Rect(0, 0, 0, 0);

    void Awake()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != _lastSafeArea)
        {
            ApplySafeArea(safeArea);
        }
    }

    private void ApplySafeArea(Rect area)
    {
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;
        // Dividing by the screen size turns pixels into 0..1 anchor fractions, so x = 960 on a
        // 1920-wide screen gives 0.5.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        _panel.anchorMin = anchorMin;
        _panel.anchorMax = anchorMax;

        _lastSafeArea = area;
    }

    public static Rect GetSafeArea()
    {
        float x = 0f;
        float y = 0f;
        float w = Screen.width;
        float h = Screen.height;

        return new Rect(x, y, w, h);
    }
}
