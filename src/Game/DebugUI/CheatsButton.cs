/*
 * Debug button that forwards clicks to the onClick delegate, with helpers to place it on top of a
 * canvas and to show or hide it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class CheatsButton : MonoBehaviour
	{
		public Action onClick;

		[SerializeField]
		public Button _button;

		private void Awake()
		{
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		public void OnButtonClick()
		{
			// A click with no delegate assigned does nothing.
			if (this.onClick != null)
			{
				this.onClick();
			}
		}

		public void SetCanvas(Canvas canvas)
		{
			base.transform.SetParent(canvas.transform, false);
			base.transform.SetAsLastSibling();
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
		}
	}
}
