/*
 * Shows a chest title for a league, with the league icon and a localized league or division name
 * inserted into the title text.
 */
using Solvovel.App.Components.Links.Common;
using Game.Localization;
using UnityEngine.UI;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using GameUI;

namespace MVCS.View.Chest.Widgets
{
    public class ChestDescriptionWidget : Widget
    {
        private LeagueIcon LeagueIcon { get { return @_.GetComponent<LeagueIcon>("#leagueIcon"); } }
        private Text LeagueName { get { return @_.GetComponent<Text>("#title"); } }

        public void SetText(string title, string leagueType, int division)
        {
            SetRoot();

            // A division of 0 means no division: the icon falls back to division 1 and the name
            // below uses the league-level key. With division 2, both use division 2.
            LeagueIcon.May(x => x.SetDivision(leagueType, division == default(int) ? 1: division));

            var leagueKey = division == default(int) ? LeagueLocUtils.GetLeagueLocalizationString(leagueType) : LeagueLocUtils.GetDivisionLocalizationString(leagueType, division);

            LeagueName.TrySetText(Localization.GetFormattedText(title, leagueKey));
        }
    }
}
