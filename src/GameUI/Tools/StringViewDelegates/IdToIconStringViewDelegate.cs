/*
 * Shows a string as an icon by treating it as an id for ChangeIconById; an empty string disables
 * the target Image.
 */
namespace GameUI.Tools.StringViewDelegates
{
    using UnityEngine.UI;
    using UnityEngine;

    public class IdToIconStringViewDelegate : StringViewDelegate
    {
        [SerializeField]
        private Image _image;

        public override void SetString(string stringToShow)
        {
            ChangeIconById.Change(stringToShow, _image.gameObject);
        }
    }
}
