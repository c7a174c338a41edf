/*
 * Popup that shows localized about text with one close button and scrolls the text from top to
 * bottom on its own.
 */
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class AboutPopup : Window
    {
        private const string _captionTag = "About";
        private const string _infoTag = "About_info";
        private const string _closeTag = "CLOSE";
        public BaseButtonsForPopup buttons;
        public ScrollRect textScroll;
        public float scrollSpeed = 1.0f;

        [SerializeField] private Text _captionText;
        [SerializeField] private Text _infoText;
        [SerializeField] private Text _closeText;

        public static AboutPopup Create()
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/AboutPopup").GetComponent<AboutPopup>();
            return popup;
        }

        public override void Start()
        {
            base.Start();
            // A normalized y of 1 is the top of a ScrollRect, so the text starts at its beginning.
            textScroll.normalizedPosition = Vector2.one;
            _captionText.text = Localization.GetText(_captionTag, true);
            _infoText.text = Localization.GetText(_infoTag, true);
            buttons.AddButton(new ButtonForPopupParameters{Text = Localization.GetText(_closeTag, true)});
        }

        private void Update()
        {
            // Moves down by scrollSpeed normalized units per second until y reaches 0. With 0.05
            // the whole text scrolls in 20 seconds, whatever its length.
            if (textScroll.normalizedPosition.y > 0)
            {
                textScroll.normalizedPosition = new Vector2(
                                                            textScroll.normalizedPosition.x,
                                                            textScroll.normalizedPosition.y - scrollSpeed*Time.deltaTime);
            }
        }
    }
}
