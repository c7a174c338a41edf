using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// Invites the player to a feedback survey; the OK button opens the survey page.
	/// </summary>
	public class FeedbackTestPopup : Window
	{
		private const string PrefabPath = "UI/Popups/FeedbackTestPopup";

		private string _feedbackUrl;

		public static FeedbackTestPopup Create(string feedbackUrl)
		{
			var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<FeedbackTestPopup>();
			popup._feedbackUrl = feedbackUrl;
			return popup;
		}

		public override void OnOKButtonClick()
		{
			Application.OpenURL(_feedbackUrl);
			base.OnOKButtonClick();
		}
	}
}
