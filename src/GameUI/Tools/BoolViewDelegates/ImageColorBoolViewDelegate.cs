/*
 * Shows a bool by setting the serialized image's color to one of two inspector-chosen colors:
 * _trueColor for true, _falseColor for false.
 */
namespace GameUI.Tools.BoolViewDelegates
{
    using UnityEngine;
    using UnityEngine.UI;
    using Solvovel.App.Utils.Extensions;

    public class ImageColorBoolViewDelegate : BoolViewDelegate
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Color _trueColor;

        [SerializeField]
        private Color _falseColor;

        public override void SetBool(bool value)
        {
            var color = value ? _trueColor : _falseColor;

            _image.color = color; 
        }
    }
}
