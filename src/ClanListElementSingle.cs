/*
 * Detail view of a single clan: shows its name, tag, numeric id, members over capacity,
 * previous-week score and place, and can copy the id to the clipboard. Every refresh hides the
 * clan icon and shows the place's parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanListElementSingle : ClanListElementBase
{
    [SerializeField]
    protected Text ParticipantsLabel;
    [SerializeField]
    private Text Tag;
    [SerializeField]
    private Text ClanIdLabel;
    [SerializeField]
    private Image _clanIcon;
    [SerializeField]
    private Text _clanPlace;

    public void CopyClanIDToClipboard()
    {
        UIUtils.CopyIDToClipboard(ClanData.Id.ToString());
    }

    protected override void RefreshField()
    {
        NameLabel.text = ClanData.Name;
        Tag.text = string.Format("[{0}]", ClanData.Abbreviation);
        ClanIdLabel.text = ClanData.Id.ToString();
        // A null capacity falls back to MaxClanParticipantsCount from ClanSettings.
        var participantsCount = ClanData.Capacity ?? ClanController.ClanSettings.MaxClanParticipantsCount;
        ParticipantsLabel.text = string.Format("{0}/{1}", ClanData.ParticipantsCount, participantsCount);
        int scores = ClanData.ActivityScores.PreviousWeekScores;
        ScoreLabel.text = UIUtils.GetStringForScores(scores);
        _clanIcon.gameObject.SetActive(false);
        _clanPlace.transform.parent.gameObject.SetActive(true);
        // The place is formatted by UIUtils with 1000 passed as the upper limit.
        _clanPlace.text = UIUtils.GetStringWithUpperLimit(ClanData.Place, 1000);
    }
}
