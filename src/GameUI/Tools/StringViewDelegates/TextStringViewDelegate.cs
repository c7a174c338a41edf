/*
 * Presents the string unchanged as the content of the assigned Text component.
 */
namespace GameUI.Tools.StringViewDelegates
{
    using UnityEngine.UI;
    using UnityEngine;

    public class TextStringViewDelegate : StringViewDelegate
    {
        [SerializeField]
        private Text _text;

        public override void SetString(string stringToShow)
        {
            _text.text = stringToShow;
        }
    }
}
