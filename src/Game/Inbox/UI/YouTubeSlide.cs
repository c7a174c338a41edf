/*
 * Slide that, whenever its News changes, fills the title, subtitle and button labels with
 * localized text for the News keys. It also loads the background sprite named by News.Picture from
 * Resources.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Inbox.UI
{
    public class YouTubeSlide : NewsSlide
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _subtitle;

        [SerializeField] private Text _buttonText;
        private const string BackgroundsPath = "UI/Inbox/Backgrounds";

        private void UpdateContent()
        {
            UpdateBackground();
            SetText(_buttonText, News.ButtonText);
            SetText(_title, News.Title);
            SetText(_subtitle, News.Subtitle);
        }

        private void UpdateBackground()
        {
            var picture = News.Picture;
            // For example, Picture "summer" is loaded from "UI/Inbox/Backgrounds/summer".
            var texture = Resources.Load<Sprite>(string.Format("{0}/{1}", BackgroundsPath, picture));

            // If no sprite is found, the earlier background is kept.
            if (texture != null)
            {
                SetBackground(texture);
                return;
            }
        }

        protected override void OnDataChanged()
        {
            UpdateContent();
        }
    }
}
