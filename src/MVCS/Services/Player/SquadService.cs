/*
 * Exposes squad state to other services. HasActive reads SquadManager's static flag, Rejoin passes
 * both callbacks to the player context's squad manager, and Leave asks that manager to leave.
 */
using BattleMechs.Client.Message;
using System;
using Game.Core;
using Game.Logs;
using BattleMechs.Client;

namespace MVCS.Services.Player
{
    public class SquadService : ISquadService
    {
        public bool HasActive
        {
            get { return SquadManager.HasActiveSquad; }
        }

        public Holder Rejoin(Action onRejoinSuccess, ErrorCallback onRejoinFailed)
        {
            return PlayerContext.SquadManager.RejoinAfterBattle(onRejoinSuccess, onRejoinFailed);
        }

        public void Leave()
        {
            // Both callbacks are null and Leave returns void, so the caller gets no report of
            // success or failure.
            PlayerContext.SquadManager.Leave(null, null);
        }
    }
}
