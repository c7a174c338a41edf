/*
 * Row for one clan in a clan list: fills the country flag, name, bracketed abbreviation, members
 * over capacity, previous-week score and place, then applies odd/even transparency.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Clan;
using Solvovel.App.Components.Links.Common;

public class ClanListElement : ClanListElementBase
{
    [SerializeField]
    protected Text ParticipantsLabel;
    [SerializeField]
    protected Text Tag;
    [SerializeField]
    protected Text PlaceLabel;
    [SerializeField]
    protected ClanUtils.SelectCountryWidget CountryWidget;

    protected override void RefreshField()
    {
        CountryWidget.SetCountry(ClanData.CountryFlag);
        NameLabel.text = ClanData.Name;
        Tag.text = string.Format("[{0}]", ClanData.Abbreviation);
        // A null clan capacity falls back to the global maximum; 12 members, Capacity null and a
        // maximum of 30 show 12/30.
        var participantsCount = ClanData.Capacity ?? ClanController.ClanSettings.MaxClanParticipantsCount;
        ParticipantsLabel.text = string.Format("{0}/{1}", ClanData.ParticipantsCount, participantsCount);
        int scores = ClanData.ActivityScores.PreviousWeekScores;
        ScoreLabel.text = UIUtils.GetStringForScores(scores);
        PlaceLabel.TrySetText(UIUtils.GetStringForClanPlace(ClanData.Place));
        SetTransparency(ClanElementData.IsOdd);
    }
}
