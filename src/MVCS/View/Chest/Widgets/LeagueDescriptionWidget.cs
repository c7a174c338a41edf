/*
 * Shows a header plus a league icon and localized name, with SetLeague overloads choosing how the
 * division and name colour are applied. The overload without a division shows icon division 1 and
 * the league-level name. The others use division-specific names, and two of them let the icon
 * division differ from the label division.
 */
using Solvovel.App.Components.Links.Common;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using GameUI;

namespace MVCS.View.Chest.Widgets
{
    public class LeagueDescriptionWidget : Widget
    {
        private LeagueIcon LeagueIcon       { get { return @_.GetComponent<LeagueIcon>("#leagueIcon");} }
        private Text Header                 { get { return @_.GetComponent<Text>("#leagueHeader"); } }
        private Text LeagueName             { get { return @_.GetComponent<Text>("#leagueName");} }

        private void Awake()
        {
            SetRoot();
        }

        /// <summary>
        /// Unlike the SetLeague overloads, this does not call SetRoot, so it relies on Awake or an
        /// earlier SetLeague having done so.
        /// </summary>
        public void SetHeader(string header)
        {
            Header.TrySetText(header);
        }
        public void SetLeague(string leagueType, Color color)
        {
            SetRoot();

            LeagueIcon.May(x => x.SetDivision(leagueType, 1));
            LeagueName.TrySetText(LeagueLocUtils.GetLeagueLocalizationString(leagueType));
            LeagueName.color = color;
        }

        public void SetLeague(string leagueType, int division)
        {
            SetRoot();

            LeagueIcon.May(x => x.SetDivision(leagueType, division));
            LeagueName.TrySetText(LeagueLocUtils.GetDivisionLocalizationString(leagueType, division));
        }

        /// <summary>
        /// Icon and label divisions are independent: (league, 3, 2) draws the division 3 icon under
        /// the division 2 name.
        /// </summary>
        public void SetLeague(string leagueType, int iconDivision, int labelDivision)
        {
            SetRoot();

            LeagueIcon.May(x => x.SetDivision(leagueType, iconDivision));
            LeagueName.TrySetText(LeagueLocUtils.GetDivisionLocalizationString(leagueType, labelDivision));
        }

        public void SetLeague(string leagueType, int iconDivision, int labelDivision, Color color)
        {
            SetRoot();

            LeagueIcon.May(x => x.SetDivision(leagueType, iconDivision));
            LeagueName.TrySetText(LeagueLocUtils.GetDivisionLocalizationString(leagueType, labelDivision));
            LeagueName.color = color;
        }
    }
}
