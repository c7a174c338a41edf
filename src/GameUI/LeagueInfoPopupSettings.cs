/*
 * Settings passed to a league info popup: division data, texts, hide callback and division-display
 * flag.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;

namespace GameUI
{
    public class LeagueInfoPopupSettings
    {
        public DivisionInfo LeagueData;
        public string Title;
        public string RewardText;
        public string ChestAvailabilityText;
        public Action OnHide;
        public bool ShowDivision;
    }
}
