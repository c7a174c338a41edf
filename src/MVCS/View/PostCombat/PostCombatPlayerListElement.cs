/*
 * Fills one free-for-all result row through the shared team member line. It sets the place crown
 * from position and kills, and shows the enemy number cell when MatchUIUtils allows it. It then
 * forwards to the base SetValues, passing the kills as the formatted score, the nickname colour
 * chosen by whether the row is the local player, and a blank nickname and other blank text fields.
 */
using GameUI;
using Solvovel.App.Utils.Extensions;
using Solvovel.App.Components.Links.Common;
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Api.V1.Clans;
using Solvovel.App.Utils;

namespace MVCS.View.PostCombat
{
    public class PostCombatPlayerListElement : PostCombatTeamMemberElement
    {
        [Header("FFA specific fields")]
        [SerializeField] private PostCombatFreeForAllCrown _crown;
        [SerializeField] private Color _enemyColor;
        [SerializeField] private Color _myColor;
        [SerializeField] private Text _enemyNumber;
        [SerializeField] private GameObject _enemyCell;

        public void SetValues(string id, 
                                          string store,
                                          string nickname, 
                                          string damage, 
                                          int kills, 
                                          int hcReward, 
                                          CurrencyCount happeningReward, 
                                          int position, 
                                          bool isPlayer, 
                                          PlayerProfile profile)
        {
            
            // Position parity sets the alternating row flag: positions 1 and 3 give true, 2 and 4
            // give false.
            bool isSecondaryTeam = position%2 == 1;
            Color nickColor = isPlayer ? _myColor : _enemyColor;
            _crown.SetPlace(position, kills);
            // TrySetText and TrySetActive are used, so the number and cell references may be left
            // unset in the prefab.
            _enemyNumber.TrySetText(MatchUIUtils.FFAEnemyNumber(id));
            _enemyCell.TrySetActive(MatchUIUtils.FFAShowEnemyNumbers());
            var scores = UIUtils.GetFormatedStringForBigValues(kills);
            
            // The nickname argument is empty here, and the kill count appears only as the
            // formatted scores string.
            SetValues(id, store, string.Empty, nickColor, damage, scores,    string.Empty,string.Empty, hcReward,happeningReward, isSecondaryTeam,isPlayer, profile, 0, true, true);
        }
    }
}
