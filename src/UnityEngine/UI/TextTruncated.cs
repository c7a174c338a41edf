/*
 * Text that shortens its content with a trailing ellipsis to fit the width of its rect. The
 * untruncated string is kept in _originalText. Layout or size changes schedule a single
 * TruncateText coroutine, which measures at the end of the frame and cuts characters until the
 * text fits. An optional LayoutElement with all widths unset gets its preferred width pinned to
 * the truncated width; the pin is released on the next text assignment.
 */
using System.Collections;

namespace UnityEngine.UI
{
    public class TextTruncated : Text
    {
        protected bool _isResizableLayoutElement = false;
        protected LayoutElement _layoutElement = null;

        protected string _originalText = null;
        protected Coroutine _truncateText = null;

        protected override void Awake()
        {
            base.Awake();

            _layoutElement = GetComponent<LayoutElement>();
        }

        protected override void OnDisable()
        {
            if (_truncateText != null)
            {
                StopCoroutine(_truncateText);
                // Clearing the handle lets truncation start again after the component is
                // re-enabled.
                _truncateText = null;
            }

            base.OnDisable();
        }

        public override string text
        {
            set
            {
                if (_isResizableLayoutElement)
                {
                    // Runs before the equality check, so even setting the same text again releases
                    // the pinned width.
                    _layoutElement.preferredWidth = -1f;
                }

                if (value == _originalText)
                    return;

                _originalText = value;
                base.text = value;
            }
            get
            {
                return base.text;
            }
        }

        public override void SetLayoutDirty()
        {
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(base.rectTransform);

            if (m_OnDirtyLayoutCallback != null)
                m_OnDirtyLayoutCallback();

            StartTruncateText();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // Coroutines cannot be started on an inactive object.
            if (gameObject.activeInHierarchy)
            {
                StartTruncateText();
            }
        }

        private void StartTruncateText()
        {
            if (_truncateText == null)
            {
                // The coroutine yields on its first statement, so the handle is stored before any
                // base.text write inside it comes back here; those calls are then ignored.
                _truncateText = StartCoroutine(TruncateText());
            }
        }

        protected virtual IEnumerator TruncateText()
        {
            yield return new WaitForEndOfFrame();

            float truncatingWidth = this.GetPixelAdjustedRect().width;
            if (_originalText == null)
                _originalText = text;
            string textToWrite = _originalText;
            // Restoring the full text through base.text bypasses the override, so _originalText
            // stays intact.
            base.text = textToWrite;
            float textwidth = preferredWidth;
            int roundedTruncatingWidth = Mathf.RoundToInt(truncatingWidth);
            if (Mathf.RoundToInt(textwidth) > roundedTruncatingWidth)
            {
                var newText = textToWrite;
                while (newText.Length > 0 && Mathf.RoundToInt(textwidth) > roundedTruncatingWidth)
                {   
                    // For example, a too-wide "Commander" becomes "Commande...", then
                    // "Command...", and so on until it fits. If no prefix fits, only "..."
                    // remains.
                    newText = newText.Remove(newText.Length - 1, 1);
                    textToWrite = newText + "...";
                    base.text = textToWrite;
                    textwidth = preferredWidth;
                }

                TrySetPrefferedWidth();
            }

            _truncateText = null;
        }

        protected void TrySetPrefferedWidth()
        {
            if (_isResizableLayoutElement || (_layoutElement != null && _layoutElement.flexibleWidth < 0f && _layoutElement.preferredWidth < 0f && _layoutElement.minWidth < 0f))
            {
                _isResizableLayoutElement = true;
                _layoutElement.preferredWidth = preferredWidth;
            }
        }
    }
}
