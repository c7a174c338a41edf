/*
 * Text component that stores a number and shows it in shortened form. Setting text parses the
 * string with Convert.ToInt64 and writes UIUtils.GetFormatedStringForBigValues(count). After
 * layout, TruncateText checks whether the rendered width exceeds the rect and, if so, switches to
 * UIUtils.GetStringForBigValues with ceiling rounding.
 */
using UnityEngine;

using System.Collections;

namespace UnityEngine.UI
{
	public class CurrencyShortening : TextTruncated
	{
		private long count;

		public override string text
		{
			get { return base.text; }
			set
			{
				// Text that is not an integer makes Convert.ToInt64 throw.
				count = System.Convert.ToInt64(value);
				SetText(UIUtils.GetFormatedStringForBigValues(count));
			}
		}

		protected override IEnumerator TruncateText()
		{
			// Waiting for the end of the frame lets the rect and preferredWidth reflect the
			// current text.
			yield return new WaitForEndOfFrame();

			float truncatingWidth = GetPixelAdjustedRect().width;
			string textToWrite = text;
			float textwidth = preferredWidth;
			int roundedTruncatingWidth = Mathf.RoundToInt(truncatingWidth);
			if (Mathf.RoundToInt(textwidth) > roundedTruncatingWidth)
			{
				string currentText = textToWrite;

				if (currentText.Length > 0 && Mathf.RoundToInt(textwidth) > roundedTruncatingWidth)
				{
					currentText = UIUtils.GetStringForBigValues(count, UIUtils.RoundRule.Ceiling);
				}

                textToWrite = currentText;
				SetText(textToWrite);
				TrySetPrefferedWidth();
			}

			_truncateText = null;
		}

		private void SetText(string value)
		{
            if (_isResizableLayoutElement)
            {   
                // Resetting preferredWidth to -1 on a resizable layout element lets it be sized
                // again for the new text.
                _layoutElement.preferredWidth = -1;
            }
            base.text = value;
		}
	}
}
