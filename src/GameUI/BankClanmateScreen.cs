/*
 * Before the base activation runs, each child part that is a BankClanmateBaseScreenPart gets four
 * Payload values: the clanmate's player id and name, the purchase source and the purchase battle
 * id. The values are read with the indexer, not with TryGetValue.
 */
using UnityEngine;
using Game.Core;
using UnityEngine.UI;

namespace GameUI
{
    public class BankClanmateScreen : UIScreen
    {
        public override void Activate()
        {
            _childParts.ForEach (delegate(BaseUIScreenPart part) {
                if(part as BankClanmateBaseScreenPart != null){
                    var playerId = Payload["player_id"];
                    var playerName = Payload["player_name"];
                    var purchaseSource = Payload["clanmate_purchase_source"];
                    var purchaseBattleId = Payload["clanmate_purchase_battle_id"];
                    (part as BankClanmateBaseScreenPart).SetClanmateData(playerId, playerName, purchaseSource, purchaseBattleId);
                }
            });
            base.Activate();
        }
    }
}
