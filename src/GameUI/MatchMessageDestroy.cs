/*
 * One kill-feed row. Show fills in the message and token count, moves the row to the end of its
 * sibling order, and restarts a timer that hides the row after _timeToHide seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class MatchMessageDestroy : MonoBehaviour
	{
		[SerializeField] Text _text;
		[SerializeField] Text _tokens;
		[SerializeField] RectTransform _rectTransform;
		[SerializeField] CanvasGroup _canvasGroup;
		[SerializeField] GameObject _highlight;
		[SerializeField] GameObject _tokensPanel;
		[SerializeField] float _timeToHide;
		
		public void Show(string message, short tokens)
		{
			// The tokens panel is shown only for a positive count.
			_tokensPanel.SetActive(tokens > 0);
			_tokens.text = tokens.ToString();
			_text.text = message;
			gameObject.SetActive(true);
			_rectTransform.SetAsLastSibling();
			// Cancels the previous hide timer, so a reused row stays visible for the full time.
			StopAllCoroutines();
			// A coroutine cannot start on an inactive object. If a parent is inactive, no hide
			// timer is started.
			if (isActiveAndEnabled)
				StartCoroutine(HideCoroutine());
		}

		public void SetAlpha(float value)
		{
			_canvasGroup.alpha = value;
		}

		public void SetMyHighlightVisible(bool value)
		{
			_highlight.SetActive(value);
		}

		IEnumerator HideCoroutine()
		{
			yield return new WaitForSeconds(_timeToHide);
			gameObject.SetActive(false);
		}
	}
}
