/*
 * One selectable option in a feedback popup, showing the localized option tag and reporting
 * toggles to the popup.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class FeedbackGridElement : MonoBehaviour 
    {
		[SerializeField]
		private Text _label;

		private string _optionTag;

		private FeedbackPopup _delegate;

		public FeedbackPopup Delegate { set { _delegate = value; } }

		public void SetOptionValue(string opt)
		{
			_optionTag = opt;
			_label.text = Localization.GetText(_optionTag, false);
		}

		/// <summary>
		/// Adds the tag to the popup when switched on and removes it when off; without a delegate
		/// the change is ignored.
		/// </summary>
		public void OnValueChanged(bool value)
		{
			if (_delegate != null)
			{
				if(value)
				{
					_delegate.AddTagValue(_optionTag);
				}
				else
				{
					_delegate.RemoveTagValue(_optionTag);
				}
			}
		}
	}
}
