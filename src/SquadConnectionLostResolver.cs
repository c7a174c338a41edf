/*
 * Squad version of the connection-lost popup. Cancel closes the popup, leaves the squad and
 * dispatches the cancel. Reconnect refreshes the squad, closing the popup on success and sending
 * failures to TryToHandleError, which picks the error popup.
 */
using GameUI;

using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Squads;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Message;

public class SquadConnectionLostResolver : ConnectionLostResolver
{
	private const string TryToReconnectDesc = "squad/rejoin_after_disconnect";

	protected override string ReconnectDescTag 
    { 
        get { return TryToReconnectDesc; } 
    }

	protected override void OnCancelClick()
	{
		CloseReconnectionPopup();

		Game.Core.PlayerContext.SquadManager.Leave();
		OnCancelDispatch ();
	}

	protected override void OnReconnectClick()
	{
		//Тогда был неявный выход из конекшена, который произошел быстрее чем произошел реконект. Такое бывает где-то по 4-8 секунд после выхода.
		if (SquadManager.HasActiveSquad == false)
		{
			// The squad is left and the refresh below is skipped.
			OnCancelClick ();
			return;
		}

		ButtonForPopup button;
		// When the popup has a button at index 1, that button shows loading while the refresh
		// runs.
		if (_reconnectionPopup != null && _reconnectionPopup.ButtonsContainer.TryGetButtonByIndex(1, out button))
			button.ShowLoading();

		// The earlier refresh holder is released before a new request, and each callback releases
		// its own, so only the latest request's holder is kept.
		Game.Core.Holder.SafeRelease(ref _refreshHolder);
		_refreshHolder = Game.Core.PlayerContext.SquadManager.Squad.Refresh(() =>
		{
			Game.Core.Holder.SafeRelease(ref _refreshHolder);
			CloseReconnectionPopup();
		}, 
		(code, status, error) =>
		{
			Game.Core.Holder.SafeRelease(ref _refreshHolder);
			TryToHandleError(code, status);
		});
	}

	protected override void TryToHandleError(int status, ResponseError error)
	{
		CloseReconnectionPopup();

		// SquadDoesNotExist gets no button handler, and Unknown with status 408 shows the loading
		// error popup instead. Every other error shows a squad error whose button runs
		// OnCancelClick and so leaves the squad.
		var buttonHandler = new System.Action(OnCancelClick);

		switch (error)
		{
			case ResponseError.SquadDoesNotExist: 
				buttonHandler = null;
				break;

			case ResponseError.Unknown:
				if (status == 408)
				{
					ShowLoadingErrorPopup(); 
					return;
				}
				break;
		}

		SquadNotificationPopup.CreateSquadError(status, error, null, buttonHandler);
	}
}
