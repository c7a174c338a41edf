/*
 * Once, on Awake, applies the position of every entry whose MaxWidth is at least the current
 * rendered width; entries are checked in order and each match overwrites the previous one, so the
 * last matching entry wins, and with no match the position stays as is.
 */
using System;
using Game.LOD;
using UnityEngine;

public class SetPositionAccordingToResolution : MonoBehaviour
{
    [SerializeField]
    private WidthToPosition[] _widthToPositions;

    [Serializable]
    public class WidthToPosition
    {
        public float MaxWidth;
        public Vector2 Position;
    }

    private void Awake()
    {
        var rectTransform = gameObject.GetComponent<RectTransform>();

        var renderedWidth = CommonQuality.currentRenderedWidth;
        for (int i = 0; i < _widthToPositions.Length; i++)
        {
            if (_widthToPositions[i].MaxWidth >= renderedWidth)
            {
                rectTransform.anchoredPosition = _widthToPositions[i].Position;
            }
        }
    }
}
