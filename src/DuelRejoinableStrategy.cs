/*
 * Adapts the duel's saved state to the generic rejoin flow by delegating to
 * PlayerContext.DuelManager. It forbids reconnecting while a valid duel exists, reports how long
 * ago the duel last changed, and shows an error popup for any rejoin result other than Success.
 */
using Game.Core;
using Scripts.Utils;

public class DuelRejoinableStrategy : IRejoinableStrategy
{
    private const string ReconnectConfirmationKey = "duel/dialogwindow_reconnect_desc";
    private const string ReconnectConfirmationButtonKey = "squad/rejoin_after_disconnect_button";

    public string ReconnectConfirmation => ReconnectConfirmationKey;
    public string ReconnectConfirmationButton => ReconnectConfirmationButtonKey;
    /// <summary>
    /// While a valid duel exists, reconnecting is forbidden.
    /// </summary>
    public bool ReconnectForbidden => DuelManager.HasValidDuel;

    public long GetTimeDiff
    {
        get
        {
            // With no manager or no saved time the value is -1, so the difference becomes the
            // current server time plus one.
            long duelChangedTime = PlayerContext.DuelManager?.DuelChangedTime ?? -1;
            return ServerTimeUtils.currentServerTime - duelChangedTime;
        }
    }

    public Holder Rejoin(System.Action<RejoinResult> onFinish)
    {
        var holder = new SimpleHolder();
        // The result is passed on only through the holder, and the popup is shown before onFinish
        // runs.
        PlayerContext.DuelManager.Rejoin(result =>
        {
            holder.SafeDeliver(() =>
            {
                OnAttemptToRejoinFinished(result);
                onFinish.SafeInvoke(result);
            });
        });

        return holder;
    }

    public void RejoinCancel(System.Action<RejoinResult> onFinish)
    {
        // Cancel is reported even when there is no manager to leave the duel.
        if (PlayerContext.DuelManager != null) PlayerContext.DuelManager.RejoinCancel();
        onFinish.SafeInvoke(RejoinResult.Cancel);
    }

    private void OnAttemptToRejoinFinished(RejoinResult result)
    {
        if (result != RejoinResult.Success)
        {
            GameUI.DuelErrorPopup.Create(result);
        }
    }

    public void DeleteSavedData()
    {
        if (PlayerContext.DuelManager != null) PlayerContext.DuelManager.ResetSavedData();
    }
}
