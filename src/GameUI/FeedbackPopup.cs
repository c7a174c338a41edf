using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	/// <summary>
	/// Feedback asked instead of a rating: the player's text and, with check boxes, the option
	/// tags ticked in the grid. Sending submits them with the rate-the-app answer; closing
	/// submits the refusal.
	/// </summary>
	public class FeedbackPopup : Window
	{
		private const string PrefabPath = "UI/Popups/FeedbackPopup";

		[SerializeField] private InputField _feedbackText;
		[SerializeField] private RectTransform _optionsGrid;
		[SerializeField] private FeedbackGridElement _optionPrefab;
		[SerializeField] private string[] _optionTags = new string[0];

		private readonly List<string> _selectedTags = new List<string>();
		private string _reason;
		private bool _submitted;

		public static FeedbackPopup Create(bool withCheckBoxes, string reason)
		{
			var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<FeedbackPopup>();
			popup._reason = reason;
			popup.FillOptions(withCheckBoxes);
			return popup;
		}

		public void AddTagValue(string tag)
		{
			if (!_selectedTags.Contains(tag))
			{
				_selectedTags.Add(tag);
			}
		}

		public void RemoveTagValue(string tag)
		{
			_selectedTags.Remove(tag);
		}

		public override void OnOKButtonClick()
		{
			var text = _feedbackText != null ? _feedbackText.text : string.Empty;
			Submit(RateAppResponses.NO_SEND, text, new Collection<string>(_selectedTags));
			base.OnOKButtonClick();
		}

		public override void OnCancelButtonClick()
		{
			Submit(RateAppResponses.NO, null, null);
			base.OnCancelButtonClick();
		}

		public override void OnHideButtonClick()
		{
			Submit(RateAppResponses.NO, null, null);
			base.OnHideButtonClick();
		}

		private void FillOptions(bool withCheckBoxes)
		{
			if (_optionsGrid == null)
			{
				return;
			}

			_optionsGrid.gameObject.SetActive(withCheckBoxes);
			if (!withCheckBoxes || _optionPrefab == null)
			{
				return;
			}

			foreach (var tag in _optionTags)
			{
				var element = Instantiate(_optionPrefab, _optionsGrid, false);
				element.SetOptionValue(tag);
				element.Delegate = this;
			}
		}

		/// <summary>
		/// Only the first answer is sent; the popup's other buttons then only close it.
		/// </summary>
		private void Submit(string choice, string feedback, Collection<string> options)
		{
			if (_submitted)
			{
				return;
			}
			_submitted = true;

			AnalyticsUtils.TrackRateUsChoice(choice, _reason);
			if (RestApiClient.CommonResource != null)
			{
				RestApiClient.CommonResource.RateApp(choice, feedback, options, null, null);
			}
		}
	}
}
