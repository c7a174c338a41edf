/*
 * Renders a Tooltip in one of two layouts: a plain text line, or an advanced panel with an
 * optional shield icon and its own text. Both take their text from the localization entry keyed by
 * the tooltip's tag. Passing null hides both layouts.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.MatchMaking.Tooltip
{
    public class TooltipView : MonoBehaviour
    {
        [SerializeField]
        private Text _tooltipSimpleText;

        [SerializeField]
        private RectTransform _tooltipAdvancedPanel;

        [SerializeField]
        private RectTransform _tooltipAdvancedIcon;

        [SerializeField]
        private Text _tooltipAdvancedText;

        public void UpdateTooltip(Tooltip tooltip)
        {
            if (tooltip == null)
            {
                _tooltipSimpleText.gameObject.SetActive(false);
                _tooltipAdvancedPanel.gameObject.SetActive(false);
                return;
            }

            // Exactly one layout is active at a time, chosen by showPanel; the shield icon is only
            // toggled inside the panel layout.
            _tooltipSimpleText.gameObject.SetActive(!tooltip.showPanel);
            _tooltipAdvancedPanel.gameObject.SetActive(tooltip.showPanel);

            if (tooltip.showPanel)
            {
                _tooltipAdvancedIcon.gameObject.SetActive(tooltip.showShield);
                _tooltipAdvancedText.text = Game.Localization.Localization.GetText(tooltip.tag, false);
            }
            else
            {
                _tooltipSimpleText.text = Game.Localization.Localization.GetText(tooltip.tag, false);
            }
        }

        /// <summary>
        /// Clears the component references on destruction, so UpdateTooltip can no longer be called
        /// on this view after that.
        /// </summary>
        private void OnDestroy()
        {
            _tooltipSimpleText = null;
            _tooltipAdvancedPanel = null;
            _tooltipAdvancedIcon = null;
            _tooltipAdvancedText = null;
        }
    }
}
