/*
 * Tracks which duel team the UI shows and launches duel and squad join-or-create requests with
 * their popups. Begin subscribes to three duel messages and sets the default team; End
 * unsubscribes. The default is SecondTeam for the duel master and Nothing otherwise or without a
 * valid duel, and once the master's opponent team has slots, a local duel change switches the view
 * to FirstTeam. Every request path ends by invoking the caller's onComplete, after showing either
 * the target screen or an error popup.
 */
using System;

using UnityEngine;

using BattleMechs.Client.Message;
using BattleMechs.Client.Api.V1.Squads;

using Game.Core;
using Game.Mail;
using Game.Mail.DuelMailMessages;

using GameUI;

using Scripts.Utils;

public class DuelSquadUIService : Game.Core.Service,
	IMailSubscriber<DuelIdChangedMessage>,
	IMailSubscriber<DuelChangedLocalMessage>,
	IMailSubscriber<DuelMyRoleChangedMessage>
{

	private const int Nothing = 0;
	private const int FirstTeam = 1;
	private const int SecondTeam = 2;
    
	/// <summary>
	/// Текущая команда, доступна в UI, позволяет переключать интерфейс между командами.
	/// </summary>
	public int SelectedTeamNumber { get; private set; }

	public bool CanAddOpponent
	{
		get
		{
			// True only for the duel master looking at team 2 while that team, or its slot list,
			// does not exist yet.
			return (PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.DuelMaster &&
				    (PlayerContext.DuelManager.Duel.Team2 == null || PlayerContext.DuelManager.Duel.Team2.Slots == null) &&
				    (SelectedTeamNumber == SecondTeam));
		}
	}
    

	public override void Begin ()
	{
		MailMessenger.Subscribe<DuelIdChangedMessage> (this);
		MailMessenger.Subscribe<DuelChangedLocalMessage> (this);
		MailMessenger.Subscribe<DuelMyRoleChangedMessage> (this);

		SetupDefaultValues ();
	}

	public override void End ()
	{
		MailMessenger.Unsubscribe<DuelIdChangedMessage> (this);
		MailMessenger.Unsubscribe<DuelChangedLocalMessage> (this);
		MailMessenger.Unsubscribe<DuelMyRoleChangedMessage> (this);
	}

	public void MailReceived(DuelChangedLocalMessage message)
	{
		if ((PlayerContext.DuelManager.Duel != null) &&
			PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.DuelMaster && 
			PlayerContext.DuelManager.Duel.Team2 != null && 
			PlayerContext.DuelManager.Duel.Team2.Slots != null)
		{
			// Unlike ChangeSelectedTeam, this switch posts no DuelSelectedTeamChangedMessage.
			SelectedTeamNumber = FirstTeam;					
		}
	}

	public void MailReceived(DuelMyRoleChangedMessage message)
	{
		SetupDefaultValues ();
	}

	public void MailReceived(DuelIdChangedMessage message)
	{
		SetupDefaultValues ();
	}

	public void ChangeSelectedTeam(int teamNumber)
	{
		// Selecting the current team again is ignored, so the change message is posted only on a
		// real change.
		if (teamNumber == SelectedTeamNumber)
			return;
		
		SelectedTeamNumber = teamNumber;
		MailMessenger.AddMessageToInbox (new Game.Mail.DuelMailMessages.DuelSelectedTeamChangedMessage());
	}

	private void SetupDefaultValues()
	{
		// Without a duel manager the current selection is left as it is.
		if (PlayerContext.DuelManager == null)
			return;					

		if (!DuelManager.HasValidDuel) 
		{
			SelectedTeamNumber = Nothing;
			return;
		}
		if (PlayerContext.DuelManager.Duel.IsMaster) 
		{
			SelectedTeamNumber = SecondTeam;
		} else {
			SelectedTeamNumber = Nothing;
		}
	}

	public Holder DuelJoinOrCreate(Action onComplete)
	{
		var holder = new SimpleHolder();

		// With no duel manager, an error popup is shown and onComplete is delivered right away,
		// and null is returned instead of the holder.
		if (PlayerContext.DuelManager == null)
		{
			GameUI.DuelErrorPopup.Create(ResponseError.Unknown, null);
			holder.SafeDeliver(onComplete);
			return null;
		}

		// No valid duel means a new one is created; otherwise the existing duel is refreshed. Both
		// open the Duel screen on success and show an error popup on failure.
		if (!DuelManager.HasValidDuel)
			PlayerContext.DuelManager.CreateDuel (() => 
			{

				GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Duel);
				holder.SafeDeliver(onComplete);

			}, (int status, ResponseError error, ErrorMessage code) =>
			{
				GameUI.DuelErrorPopup.Create(error);

				holder.SafeDeliver(onComplete);
			});

		else PlayerContext.DuelManager.RefreshDuel (() => 
		{
			GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Duel);
			holder.SafeDeliver(onComplete);
		
		}, (int status, ResponseError error, ErrorMessage code) =>
		{
			GameUI.DuelErrorPopup.Create(error);
			holder.SafeDeliver(onComplete);
		});

		return holder;
	}

	public Holder SquadJoinOrCreate(Action onComplete)
	{
		if (SquadManager.HasActiveSquad)
			return PlayerContext.SquadManager.Squad.Refresh(
				() =>
				{
					OnSuccessJoiningSquad();
					onComplete.SafeInvoke();
				},
				(status, error, message) =>
				{
					OnFailedJoiningSquad(status, error, message);
					onComplete.SafeInvoke();
				});

		return PlayerContext.SquadManager.Create(
			() =>
			{
				OnSuccessJoiningSquad();
				onComplete.SafeInvoke();
			},
			(status, error, message) =>
			{
				OnFailedJoiningSquad(status, error, message);
				onComplete.SafeInvoke();
			});
	}

	private void OnSuccessJoiningSquad()
	{
		// The squad can be gone by the time the request succeeds, so it is checked again and a
		// Squaddead popup replaces the Squad screen.
		if (!SquadManager.HasActiveSquad)
		{
			SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.Squaddead);
			return;
		}

		GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Squad);
	}

	private void OnFailedJoiningSquad(int status, ResponseError code, ErrorMessage message)
	{
		// Status 500 always gives the Unknown popup whatever the code. With code Unknown, 403
		// shows nothing and 408 shows Unavailable; every other case, such as 408 with a specific
		// code, falls through to CreateSquadError.
		if (status == 500)
		{
			SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.Unknown);
			return;
		}

		switch (code)
		{
			case ResponseError.Unknown:
				if (status == 403)
					return;
				if (status == 408)
				{
					SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.Unavailable);
					return;
				}
				break;
		}

		SquadNotificationPopup.CreateSquadError(status, code, message);
	}
}
