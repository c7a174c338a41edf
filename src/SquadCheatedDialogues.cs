/*
 * Puts the squad popups on screen in one go, using fixed data and the local player's own profile.
 * ShowDialogues posts a squad invite to the mail inbox and then opens the kick, reconnect and
 * not-ready dialogs in that order. ShowNotifications opens one notification popup for each squad
 * state event.
 */
using System;
using Game.Localization;
using Game.Mail;
using Game.Network;
using GameUI;

public class SquadCheatedDialogues
{
	private const string _kickDialogueTitle = "squad/dialogs_playerkick_title";
	private const string _kickDialogueBody = "squad/dialogs_playerkick_text";
	private const string _kickDialogueConfirmation = "squad/dialogs_playerkick_button2";

	private const string _notEverybodyIsReadyTitle = "squad/dialogs_squadnotready_title";
	private const string _notEverybodyIsReady = "squad/dialogs_squadnotready_text";
	private const string _toBattleAnyways = "squad/dialogs_squadnotready_button2";

	private const string _reconnectConfirmation = "squad/rejoin_after_disconnect";
	private const string _reconnectConfirmationButton = "squad/rejoin_after_disconnect_button";

	/// <summary>
	/// Appended to each invite id and incremented on every call, so repeated calls post invites
	/// with distinct ids, for example DebugMailMessage0 and then DebugMailMessage1.
	/// </summary>
	private int _squadDialogIndex;

	public void ShowDialogues()
	{
		// The invite's expiry is the current server timestamp plus 100000, converted by
		// ServerTimeUtils. It carries the running game version and platform taken from
		// NetworkManager.
		var invite = new InviteData
		{
			ActualTo = ServerTimeUtils.GetDateTimeFromTimestamp(ServerTimeUtils.currentServerTime + 100000L),
			MasterServerPort = 80,
			MasterServerAddress = "127.0.0.1",
			ResponsibleId = Player.id,
			InviteId = "DebugMailMessage" + _squadDialogIndex++,
			ClientVersion = NetworkManager.instance.gameVersion,
			Store = NetworkManager.instance.platform
		};

		MailMessenger.AddMessageToInbox(new SquadInviteMailMessage("DEBUG", invite));
		// The kick confirmation uses the local player's own id, name and level, so it can be shown
		// without any other squad member.
		ConfirmationPopupWithPlayerInfo.Create(Localization.GetText(_kickDialogueBody, false),
			Localization.GetText(_kickDialogueTitle, false), new BattleMechs.Client.Api.V1.Clans.PlayerProfile
			{
				Player = new BattleMechs.Client.Api.V1.Players.Player
				{
					Id = Player.id,
					Name = Player.name,
					Level = Player.level
				}
			},
			null, Localization.GetText(_kickDialogueConfirmation, true), null, Localization.GetText("Cancel", true),
			ButtonDecisionColor.Neutral, false, true, ConfirmationPopupWithPlayerInfo.PopupType.Squad);

		// Both buttons of the reconnect dialog have OnClick set to null, and the dialog type makes
		// the background unclickable.
		var parameters = new UniversalPopupParameters
		{
			CaptionText = string.Empty,
			MainText = Localization.GetText(_reconnectConfirmation, false),
			HideButton = true,
			DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
			Buttons = new[]
			{
				new ButtonForPopupParameters
				{
					Text = Localization.GetText("Cancel", true),
					PropagateBehaviorOnHideClick = true,
					OnClick = null,
					Sound = UISounds.Cancel
				},
				new ButtonForPopupParameters
				{
					Text = Localization.GetText(_reconnectConfirmationButton, true),
					Decision = ButtonDecisionColor.Good,
					OnClick = null,
					Sound = UISounds.Click
				}
			}
		};

		UniversalPopup.Create(parameters, null);

		UniversalPopup.CreateConfirmation(Localization.GetText(_notEverybodyIsReadyTitle, false),
			Localization.GetText(_notEverybodyIsReady, false), null, null,
			Localization.GetText(_toBattleAnyways, true),
			Localization.GetText("Cancel", true), ButtonDecisionColor.Neutral);
	}

	public void ShowNotifications()
	{
		// Enum.GetValues returns every declared SquadStateEvent value, so each state added to that
		// enum adds one more popup here.
		var states = Enum.GetValues(typeof(SquadNotificationPopup.SquadStateEvent));
		foreach (SquadNotificationPopup.SquadStateEvent state in states)
		{
			SquadNotificationPopup.Create(state, null, null);
		}
	}
}
