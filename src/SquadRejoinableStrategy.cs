/*
 * Squad rejoin strategy. It supplies the reconnect prompt's localization keys, forbids
 * reconnecting while a squad is active, and measures the time since the last squad change. Rejoin
 * and cancel are delegated to SquadManager, and a notification popup is shown for any rejoin that
 * does not succeed.
 */
using System;
using Game.Core;
using Scripts.Utils;
using UnityEngine;

public class SquadRejoinableStrategy : IRejoinableStrategy
{
    private const string ReconnectConfirmationKey = "squad/rejoin_after_disconnect";
    private const string ReconnectConfirmationButtonKey = "squad/rejoin_after_disconnect_button";

    public string ReconnectConfirmation
    {
        get { return ReconnectConfirmationKey; }
    }

    public string ReconnectConfirmationButton
    {
        get { return ReconnectConfirmationButtonKey; }
    }

    public bool ReconnectForbidden
    {
        get { return SquadManager.HasActiveSquad; }
    }

    public long GetTimeDiff
    {
        // Compares current server time with the change time SquadManager.SquadChanged saved, in
        // the same units as ServerTimeUtils.currentServerTime.
        get { return ServerTimeUtils.currentServerTime - Convert.ToInt64(PlayerPrefs.GetString(SquadManager._lastSquadTimeKey)); }
    }

    public Holder Rejoin(Action<RejoinResult> onFinish)
    {
        return PlayerContext.SquadManager.RejoinAfterReboot(result =>
        {
            OnAttemptToRejoinFinished(result);
            onFinish.SafeInvoke(result);
        });
    }

    private void OnAttemptToRejoinFinished(RejoinResult result)
    {
        // Kicked and InBattle get their own popups; Failed and any other non-success result show
        // the Unknown state.
        if (result == RejoinResult.Success)
        {
            return;
        }

        SquadNotificationPopup.SquadStateEvent squadStateEvent = SquadNotificationPopup.SquadStateEvent.Unknown;

        switch (result)
        {
            case RejoinResult.Kicked:
                Debug.LogFormat("[{0}] Tryed to rejoin after disconnect, but was kicked.", this.GetType());
                squadStateEvent = SquadNotificationPopup.SquadStateEvent.YouWereKicked;
                break;
            case RejoinResult.InBattle:
                Debug.LogFormat("[{0}] Tryed to rejoin after disconnect, but squad still in battle.", this.GetType());
                squadStateEvent = SquadNotificationPopup.SquadStateEvent.SquadInBattle;
                break;
        }

        SquadNotificationPopup.Create(squadStateEvent);
    }

    /// <summary>
    /// Leaves the saved squad remotely when the manager exists, and reports Cancel in both cases.
    /// </summary>
    public void RejoinCancel(Action<RejoinResult> onFinish)
    {
        if (PlayerContext.SquadManager != null)
        {
            PlayerContext.SquadManager.LeaveRemoteLastSquad();
        }
        else
        {
            Debug.LogErrorFormat("[{0}] Trying to cancel rejoin while player context is null!", this.GetType());
        }

        onFinish.SafeInvoke(RejoinResult.Cancel);
    }

    /// <summary>
    /// The same remote leave and prefs wipe, with no result callback.
    /// </summary>
    public void DeleteSavedData()
    {
        if (PlayerContext.SquadManager != null)
        {
            PlayerContext.SquadManager.LeaveRemoteLastSquad();
        }
    }
}
