/*
 * With no joystick connected, sets the selectable's highlighted color to its normal color, so
 * highlighting shows no change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHighlighter : MonoBehaviour
{
    [SerializeField] private Selectable _obj;

    void Start()
    {
        if (Input.GetJoystickNames().Length <= 0 && _obj != null)
        {
            var colors = _obj.colors;
            colors.highlightedColor = colors.normalColor;
            _obj.colors = colors;
        }
    }
}
