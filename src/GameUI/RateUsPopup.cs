/*
 * Asks the player to rate the app and reports the choice. OK sends YES and opens the store URL
 * from the build config. Hide and Cancel send LATER. The "later" button opens FeedbackPopup with
 * the same checkbox flag and reason, then closes. Each choice goes to analytics and to the
 * server's RateApp call, whose callbacks take no action. An optional mail message is marked read
 * on Close, or marked not processed if the popup is destroyed without closing.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;
using Game.Mail;
using UnityEngine;

namespace GameUI
{
	public class RateUsPopup : Window
	{
		private bool _withCheckBoxes;
		private string _reason;
		private RateAppMailMessage _message;
		const string NativeAlertMinVersion = "10.3";

		public static RateUsPopup Create(bool withCheckboxes, string reason, RateAppMailMessage message)
		{
			GameObject popupWindow = UIUtils.InstantinateElement("UI/Popups/RateUsPopup");
			RateUsPopup popup = popupWindow.GetComponent<RateUsPopup>();

			popup._withCheckBoxes = withCheckboxes;
			popup._reason = reason;
			popup._message = message;

			return popup;
		}

		public override void Close()
		{
			if (_message != null)
			{
				MailMessenger.MarkMessageAsRead(_message);
				// Clearing the message here stops OnDestroy from also marking it as not processed.
				_message = null;
			}

			base.Close();
		}

		public override void OnDestroy()
		{
			// Reached with a message only when the window is destroyed without going through
			// Close.
			if (_message != null)
			{
				MailMessenger.MarkMessageIsProcessed(_message, false);
			}

			base.OnDestroy();
		}

		public void OnLaterButtonClick()
		{
			// This button opens the feedback form and sends no rating choice to the server.
			FeedbackPopup.Create(_withCheckBoxes, _reason);
			Close();
		}

		public override void OnHideButtonClick()
		{
			SubmitUserChoice(RateAppResponses.LATER);

			base.OnHideButtonClick();
		}

		public override void OnCancelButtonClick()
		{
			SubmitUserChoice(RateAppResponses.LATER);

			base.OnCancelButtonClick();
		}

		public override void OnOKButtonClick()
		{
			SubmitUserChoice(RateAppResponses.YES);

			Application.OpenURL(BuildSettings.BuildInfo.CurrentConfig.ClientStoreUrl);

			base.OnOKButtonClick();
		}

		private void SubmitUserChoice(string choice)
		{
			AnalyticsUtils.TrackRateUsChoice(choice, _reason);

			// Choice and reason are logged to analytics first, then the choice is sent to the
			// server with null extra fields.
			RestApiClient.CommonResource.RateApp(choice, null, null, RateAppSuccess, RateAppFail);
		}

		private void RateAppSuccess()
		{
		}

		private void RateAppFail(int status, ResponseError code, ErrorMessage message)
		{
		}
	}
}
