/*
 * Shows the contents of a welcome-bonus mail message. On show it picks the retargeting or normal
 * description and fills separate blocks for equipment, mechs, gold, silver and premium. Each block
 * is turned on only when it has something to display. Closing marks the message as read through
 * MailMessenger. MoveTo and OnScrollPositionChanged move the content and update the top and bottom
 * arrows and fades.
 */
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class WelcomeBonusCustom : Window
    {
        [SerializeField]
        private RectTransform _mechsBlock;
        [SerializeField]
        private RectTransform _equipmentsBlock;
        [SerializeField]
        private RectTransform _goldBlock;
        [SerializeField]
        private RectTransform _silverBlock;
        [SerializeField]
        private RectTransform _premiumBlock;
        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private GameObject _topArrow;
        [SerializeField]
        private GameObject _bottomArrow;
        [SerializeField]
        private CanvasGroup _topFade;
        [SerializeField]
        private CanvasGroup _bottomFade;
        [SerializeField]
        private Text _desc;

        private const string _descKey = "hangar/welcome_bonus/text";
        private const string _descRetargetingKey = "hangar/welcome_bonus/retargeting_text";

        private WelcomeBonusMailMessage _message;

        public static WelcomeBonusCustom Create(WelcomeBonusMailMessage message)
        {
            
            var toReturn = UIUtils.InstantinateElement("UI/Popups/WelcomeBonusCustom").GetComponent<WelcomeBonusCustom>();
            toReturn._message = message;
            return toReturn;
        }

        public override void OnShow()
        {
            base.OnShow();
            // IsRetargeting selects which description key is localized.
            string localizationKey = _message.IsRetargeting? _descRetargetingKey : _descKey;
            _desc.text = Game.Localization.Localization.GetText(localizationKey);
            var equipsBonus = _message.Equips;
            // Each block is turned on inside its loop, so an empty list leaves the block in its
            // prefab state; each entry gets its own element under the block.
            foreach (var equip in equipsBonus)
            {
                _equipmentsBlock.gameObject.SetActive(true);
                EquipmentLevelUpListElement.Create(equip, _equipmentsBlock);
            }
            var mechsBonus = _message.Mechs;
            foreach (var mech in mechsBonus)
            {
                _mechsBlock.gameObject.SetActive(true);
                MechLevelUpListElement.Create(mech, _mechsBlock);
            }
            // Only positive amounts are shown; zero or a negative HardDiff skips the gold block.
            if (_message.HardDiff > 0)
            {
                // In this code the first Price argument carries SoftDiff and the second carries
                // HardDiff; HardDiff 50 becomes Price(0, 50) in the gold block.
                Price balance = new Price(0, _message.HardDiff);
                _goldBlock.gameObject.SetActive(true);
                CurrencyWelcomeBonusListElement.Create(balance, _goldBlock);
            }
            if (_message.SoftDiff > 0)
            {
                Price balance = new Price(_message.SoftDiff, 0);
                _silverBlock.gameObject.SetActive(true);
                CurrencyWelcomeBonusListElement.Create(balance, _silverBlock);
            }
            if (_message.PremDiff > 0)
            {
                _premiumBlock.gameObject.SetActive(true);
                PremiumWelcomeBonusListElement.Create(_message.PremDiff, _premiumBlock);
            }
        }

        /// <summary>
        /// The message is marked as read after the base close, so _message must have been set by
        /// Create.
        /// </summary>
        public override void Close()
        {
            base.Close();
            MailMessenger.MarkMessageAsRead(_message);
        }

        public void MoveTo(float value)
        {
            // Adds value along the up axis, so a negative value moves the content down.
            _content.anchoredPosition += Vector2.up*value;
        }

        public void OnScrollPositionChanged(Vector2 pos)
        {
            // With pos.y 0.95 the top arrow hides and the bottom arrow shows; with pos.y 0.05 it
            // is the reverse; between 0.1 and 0.9 both are shown.
            _topArrow.SetActive(pos.y < 0.9f);
            _bottomArrow.SetActive(pos.y > 0.1f);
            // The top fade ramps over the last tenth: pos.y 0.95 gives (1 - 0.95) * 10 = 0.5, and
            // pos.y 0.5 gives 5, capped to 1. The bottom fade has no cap in this code.
            _topFade.alpha = (1f - pos.y) * 10f > 1f ? 1f : (1f - pos.y) * 10f;
            _bottomFade.alpha = pos.y * 10f;
        }
    }
}
