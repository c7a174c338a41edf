/*
 * Writes values received through IFloatValueDependent into a Text on the same object using the
 * serialized format, which falls back to "{0}" when empty. Example: the format "{0:0.0}%" with
 * 12.34 shows 12.3%.
 */
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

public class TextIFloatValueDependent : MonoBehaviour, IFloatValueDependent
{
    [SerializeField] private string _format;

    private Text _text;

    private Text text
    {
        get
        {
            if (_text == null)
            {
                _text = gameObject.GetComponent<Text>();
            }
            if (string.IsNullOrEmpty(_format))
            {
                _format = "{0}";
            }
            return _text;
        }
    }

    public float floatValue
    {
        set
        {
            if (text != null)
            {
                text.text = string.Format(_format, value);
            }
        }
    }
}
