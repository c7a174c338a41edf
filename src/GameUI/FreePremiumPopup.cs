/*
 * Popup announcing free premium for a number of days, with its caption, bonus percentages and an
 * OK button. Create calls Set with the day count right after instantiation, and Start later fills
 * the remaining texts and the button.
 */
using Game.Localization;
using Solvovel.App.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class FreePremiumPopup : Window
    {
        [SerializeField]
        private BaseButtonsForPopup _buttons;

        [SerializeField]
        private Text _captionText;

        [SerializeField]
        private Text _infoText;

        [SerializeField]
        private Text _bonusXpText;

        [SerializeField]
        private Text _bonusScText;

        [SerializeField]
        private Text _dayText;

        public static FreePremiumPopup Create(int days)
        {
            FreePremiumPopup componenet = UIUtils.InstantinateElement(PrefabPath).GetComponent<FreePremiumPopup>();
            // Set runs before Start, so the day-dependent texts are filled first.
            componenet.Set(days);
            return componenet;
        }

        public override void Start()
        {
            base.Start();

            _captionText.text = Localization.GetText(_captionTag);
            // Percentages come from Player; e.g. a value of 25 shows "+25%".
            _bonusScText.text = string.Format("+{0}%", Player.premiumPlusSC);
            _bonusXpText.text = string.Format("+{0}%", Player.premiumPlusXP);
            _buttons.AddButton(new ButtonForPopupParameters
            {
                Text = Localization.GetText(_okTag),
                OnClick = OnCancelButtonClick,
                Decision = ButtonDecisionColor.Good
            });
        }

        public void Set(int days)
        {
            _infoText.text = string.Format(Localization.GetText(_infoTag), FontColor.GetActive(days));
            // E.g. 7 days shows "7 " followed by the localized word for days.
            _dayText.text = string.Format("{0} {1}", days, Localization.GetText("days"));
        }

        private const string PrefabPath = "UI/Popups/FreePremiumPopup";

        private const string _okTag = "OK";

        private const string _captionTag = "Сongratulations";

        private const string _infoTag = "PremiumСongratulations";
    }
}
