/*
 * Exposes duel state to other services. HasActive reads DuelManager's static HasValidDuel flag,
 * while Rejoin passes both callbacks to the player context's duel manager and returns the Holder
 * it gives back.
 */
using BattleMechs.Client.Message;
using System;
using Game.Core;
using Game.Logs;
using BattleMechs.Client;

namespace MVCS.Services.Duel
{
    public class DuelService : IDuelService
    {
        public bool HasActive
        {
            get { return DuelManager.HasValidDuel; }
        }

        public Holder Rejoin(Action onRejoinSuccess, ErrorCallback onRejoinFailed)
        {
            return PlayerContext.DuelManager.RejoinAfterBattle(onRejoinSuccess, onRejoinFailed);
        }
    }
}
