/*
 * Shows long text split at newline characters, one Text per paragraph, and keeps Text instances
 * only for paragraphs near the current scroll point. SetText measures each paragraph with the
 * prototype's generation settings, records cumulative offsets and sizes the content rect to the
 * total height. OnScrollChanged turns the vertical scroll value into a fraction from the top.
 * UpdateTextsVisibility gives Texts to paragraphs within _viewportSize of that point and returns
 * the others to a pool. Pooled Texts are disabled, not destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WWR.UI.Components
{
	public class PooledScrollableText: MonoBehaviour
	{
		[SerializeField]
		private float _viewportSize;
		[SerializeField]
		private Text _paragraphProto;

		private TextItem[] _texts;
		private Stack<Text> _textsPool = new Stack<Text>();
		private RectTransform _contentsRect;

		public void OnScrollChanged(Vector2 scroll)
		{
			// Vertical normalized scroll is 1 at the top, so 1 - y gives 0 at the top and 1 at the
			// bottom.
			UpdateTextsVisibility(1f - scroll.y);
		}

		public void SetText(string text)
		{
			// Only '\n' splits the text. An empty string gives a single empty paragraph, and a
			// null string throws.
			var pararaphs = text.Split(new[]{'\n'});

			if (_texts != null)
			{
				for (int i = 0; i < _texts.Length; i++)
				{
					if (_texts[i].Text != null)
					{
						ReleaseText(_texts[i].Text);
					}
				}
			}

			_texts = new TextItem[pararaphs.Length];
			var offset = 0f;

			var generationSettings = _paragraphProto.GetGenerationSettings(_paragraphProto.rectTransform.rect.size);
			// Forcing scaleFactor to 1 keeps measured heights in unscaled units.
			generationSettings.scaleFactor = 1;

			_contentsRect = (RectTransform)_paragraphProto.rectTransform.parent;

			var textGenerator = new TextGenerator();

			for (int i = 0, iMax = pararaphs.Length; i < iMax; i++)
			{
				// Each paragraph is measured at the prototype rect's size.
				var height = textGenerator.GetPreferredHeight(pararaphs[i], generationSettings);

				_texts[i].Value = pararaphs[i];
				_texts[i].Height = height;
				_texts[i].Offset = offset;
				// Offsets accumulate, so heights 20, 40 and 30 give offsets 0, 20 and 60 and a
				// total height of 90.
				offset += height;
			}

			_contentsRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, offset);

			// Only the top region is shown at first. Calling SetText again releases the old
			// instances before replacing _texts.
			UpdateTextsVisibility(0);
		}

		private Text RetainText(TextItem textItem)
		{
			Text textInstance;
			if (_textsPool.Count > 0)
			{
				textInstance = _textsPool.Pop();
				// A pooled instance only had its component disabled, so re-enabling the component
				// is enough.
				textInstance.enabled = true;
			}
			else
			{
				textInstance = Instantiate(_paragraphProto, _paragraphProto.transform.parent);
				textInstance.gameObject.SetActive(true);
			}

			textInstance.text = textItem.Value;
			// The y position is negated so later paragraphs sit lower in the content.
			textInstance.rectTransform.anchoredPosition = new Vector2(0, -textItem.Offset);
			textInstance.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textItem.Height);

			return textInstance;
		}

		private void ReleaseText(Text text)
		{
			_textsPool.Push(text);
			// Disabled rather than destroyed. RetainText re-enables the instance when it reuses
			// it.
			text.enabled = false;
		}

		private void UpdateTextsVisibility(float offset)
		{
			if (_texts == null || _texts.Length == 0)
			{
				return;
			}

			var lastItem = _texts[_texts.Length - 1];
			var fullHeight = lastItem.Offset + lastItem.Height;

			// With full height 1000, _viewportSize 300 and offset 0.5, the bounds are 200 to 800.
			// A paragraph at 150 to 210 is shown, and one at 810 to 900 is not.
			float topBound = offset * fullHeight - _viewportSize;
			float bottomBound = offset * fullHeight + _viewportSize;

			for (int i = 0, iMax = _texts.Length; i < iMax; i++)
			{
				var itemOff = _texts[i].Offset;
				var itemBottomOff = itemOff + _texts[i].Height;
				// This is an overlap test, so a paragraph that only touches a bound still counts
				// as visible.
				var visible = !(itemBottomOff < topBound || itemOff > bottomBound);

				if (visible && _texts[i].Text == null )
				{
					_texts[i].Text = RetainText(_texts[i]);
				}
				else if (!visible && _texts[i].Text != null)
				{
					ReleaseText(_texts[i].Text);
					// Nulling the slot lets the paragraph retain a Text again when it comes back
					// into range.
					_texts [i].Text = null;
				}
			}

		}

		/// <summary>
		/// Per-paragraph layout record. Text is null while the paragraph has no instance.
		/// </summary>
		struct TextItem
		{
			public string Value;
			public float Offset;
			public float Height;
			public Text Text;
		}
	}

}
