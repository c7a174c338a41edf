/*
 * List row for a player search result or a section title. Title rows hide every container child
 * and show only the title text. Player rows fill in the level, the name with a clan tag, last
 * week's activity score and an online or offline dot, all from ClanPlayerProfileWrapperData.
 */
using BattleMechs.Client.Api.V1.Players;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class SearchPlayerListElement : ClanListElementBase
{
    [SerializeField]
    protected Image LevelIcon;
    [SerializeField]
    protected Text LevelLabel;
    [SerializeField]
    Text RowTitle;
    [SerializeField]
    protected Image LeftSideIconGreenPoint;
    [SerializeField]
    protected Image LeftSideIconRedPoint;

    protected override void RefreshField()
    {
        if (ElementType == ClanListElementType.Title)
        {
            for (var i = 0; i < _container.transform.childCount; i++)
            {
                _container.transform.GetChild(i).gameObject.SetActive(false);
            }

            RowTitle.gameObject.SetActive(true);
            RowTitle.text = Title;
            return;
        }

        RowTitle.gameObject.SetActive(false);
        // Alternating rows get a different transparency through the base class.
        SetTransparency(ClanElementData.IsOdd);
        LevelLabel.text = ClanPlayerProfileWrapperData.Player.Level.ToString();
        string resultingLabelText = string.Empty;
        // The tag comes from the profile's own clan when it has one. A profile clan without
        // Details gives no tag, even if ClanData has one. ClanData is used only when the profile
        // has no clan at all.
        if (ClanPlayerProfileWrapperData.Clan != null)
        {
            if (ClanPlayerProfileWrapperData.Clan.Details != null)
            {
                // The trailing space separates the tag from the name, as in "[ABC] Name".
                resultingLabelText = $"[{ClanPlayerProfileWrapperData.Clan.Details.Abbreviation}] ";
            }
        }
        else if(ClanData != null && ClanData.Abbreviation != null)
        {
            resultingLabelText = $"[{ClanData.Abbreviation}] ";
        }

        NameLabel.text = resultingLabelText + ClanPlayerProfileWrapperData.Player.Name;
        int score = ClanPlayerProfileWrapperData.Player.ActivityScores.PreviousWeekScores;
        ScoreLabel.text =  UIUtils.GetStringForScores(score);
        toggleOnlineStatus(ClanPlayerProfileWrapperData.Player.PlayerOnlineState);
    }

    protected void toggleOnlineStatus(PlayerOnlineState status)
    {
        // If either dot image is unassigned, neither dot is changed.
        if (LeftSideIconGreenPoint == null || LeftSideIconRedPoint == null)
        {
            return;
        }
        // Every state other than Offline counts as online and shows the green dot.
        LeftSideIconGreenPoint.gameObject.SetActive(status != PlayerOnlineState.Offline);
        LeftSideIconRedPoint.gameObject.SetActive(status == PlayerOnlineState.Offline);
    }
}
