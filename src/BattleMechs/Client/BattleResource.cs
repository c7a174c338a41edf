/*
 * Sends battle-related requests to the server. Each method packs its arguments into a request body
 * and hands it, along with the success and error callbacks, to a transport call. It then returns
 * the Holder from that call. Territory-control and ad calls go through the inherited DoPost. The
 * cheat call instead goes through ApplicationContext.HangarClient with a path of its own.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Battles;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Api.V1.Robots;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Player;
using Game.Core;


namespace BattleMechs.Client
{
    public class BattleResource : AbstractResource
    {
        public BattleResource() : base("battle")
        {
        }

        public Holder TerritoryControlSubmit(BattleLog log, Action<BattleResultMessage> action, ErrorCallback onError)
        {
            // The whole BattleLog is the request body, and the server's answer is delivered as a
            // BattleResultMessage.
            return DoPost("territorycontrol/submit", log, action, onError);
        }
        
        public Holder TerritoryControlResult(string battleId, Action<BattleResultMessage> action, ErrorCallback onError)
        {
            // Only the battle id is sent, wrapped in a BeanWithId.
            return DoPost("territorycontrol/result", new BeanWithId(battleId), action, onError);
        }

        public Holder UpgradeRewardByAd(string battleId, VideoAdInGame placement, Action<PlayerWalletState> action, ErrorCallback onError)
        {
            // The placement is sent as its ToString text, alongside the battle id in the id field.
            var message = new VideoAdWatchedMessage
            {
                id = battleId,
                Placement = placement.ToString()
            };

            return DoPost("video-ad", message, action, onError);
        }

        public Holder CheatBattle(int place, bool winner, bool squad, GameMode mode, Action<string> onSuccess, ErrorCallback onError)
        {
            // Iterations is fixed at 1, so callers cannot ask for more than one run per call. The
            // squad flag maps to BattleInSquad.
            var command = new CheatBattleCommand
            {
                Place = place,
                Winner = winner,
                Iterations = 1,
                BattleInSquad = squad,
                GameMode = mode
            };

            return ApplicationContext.HangarClient.Request("leagues/CheatBattle", command, onSuccess, onError);
        }
    }
}
