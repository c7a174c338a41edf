/*
 * Asks the player to allow push notifications in response to an internal mail message. Create
 * stores the message and Start reads its localization key for the description, so Create must run
 * before Start. Every close path marks the message as read and reports the choice together with
 * the message's push reason. Only OK also registers with the push service.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUI;
using Game.Core;
using Game.Localization;
using Game.Mail;

namespace GameUI
{
	public class PushConfirmationPopup : Window
	{
		#region Serialized
#pragma warning disable 0649
		[SerializeField] private Text _description;
		#endregion Serialized

		#region Fields
		private InternalMailMessage _msg;
		#endregion Fields

		#region Constants
		/// <summary>
		/// Sent as the window type with every event, which separates this prompt's results from
		/// those of the settings prompt.
		/// </summary>
		private const string WindowTypeAnalyticsKey = "fake_window";

		private const string _acceptResult 	= "accept";
		private const string _cancelResult 	= "later";
		#endregion Constants

		#region Public
		public static PushConfirmationPopup Create(InternalMailMessage msg)
		{
			var popup = UIUtils.InstantinateElement("UI/Popups/PushConfirmationPopup").GetComponent<PushConfirmationPopup>();

			popup._msg = msg;

			return popup;
		}
		#endregion Public

		#region Window
		public override void Start()
		{
			base.Start();
			_description.text = Localization.GetText(_msg.PushLocKey);
		}

		public override void OnHideButtonClick()
		{
			HandleChoice(_cancelResult);
			base.OnHideButtonClick();
		}

		public override void OnCancelButtonClick()
		{
			HandleChoice(_cancelResult);
			base.OnCancelButtonClick();
		}

		public override void OnOKButtonClick()
		{
			HandleChoice(_acceptResult);
			MenuContext.PushService.Register(true);
			base.OnOKButtonClick();
		}

		#endregion Window

		#region Private
		private void HandleChoice(string result)
		{
			MailMessenger.MarkMessageAsRead(_msg);
			TrackEvent(result);
		}

		private void TrackEvent(string option)
		{		
			AnalyticsUtils.TrackPushRequestWindow(option, _msg.PushReason, 
				WindowTypeAnalyticsKey);
		}
		#endregion Private
	}
}
