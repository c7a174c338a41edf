/*
 * Row in the clan filter list whose layout depends on the element type. Title rows show only the
 * title text without background. Last-row tooltip rows show the title plus a country selector set
 * to the element's Country. All other types show the full clan row and an optional friends-in-clan
 * count, then let ClanListElement fill the clan fields.
 */
using Game.Localization;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class ClanFilterListElement : ClanListElement
{
    [SerializeField] private GameObject _nameBlock;
    [SerializeField] private Text _title;
    [SerializeField] private Text _friendsInClan;
    [SerializeField] private ClanUtils.SelectCountryWidget _selectCountry;
        
    private const string FriendsInClanTag = "clan/friends_in_clan";
    private const string FormatFriends = "{0} {1}";

    /// <summary>
    /// Image on the same GameObject, disabled for title and tooltip rows so they draw without a row
    /// background.
    /// </summary>
    private Image _background;

    protected override void Awake()
    {
        _background = GetComponent<Image>();
        base.Awake();
    }
        
    protected override void RefreshField()
    {
        switch (ElementType)
        {
            case ClanListElementType.Title:
                HideContent();
                _selectCountry.TrySetActive(false);
                _background.enabled = false;
                _title.gameObject.SetActive(true);
                _title.text = Title;
                break;
            case ClanListElementType.LastRowTooltip:
                HideContent();
                _background.enabled = false;
                _title.gameObject.SetActive(true);
                _title.text = Title;
                _selectCountry.gameObject.SetActive(true);
                _selectCountry.SetCountry(ClanElementData.Country);
                break;
            default:
                // SetupRow turns back on the parts the title and tooltip cases hide, since the
                // same element can be refreshed later with another type.
                SetupRow();
                // With 3 friends the label reads the localized tag, a space, then 3, as
                // FormatFriends lays out; zero or fewer hides the label.
                if (ClanElementData.FriendsInClan > 0)
                {
                    _friendsInClan.TrySetActive(true);
                    _friendsInClan.text = string.Format(FormatFriends,  Localization.Localize(FriendsInClanTag), ClanElementData.FriendsInClan);
                }
                else
                {
                    _friendsInClan.TrySetActive(false);
                }
                base.RefreshField();
                break;
        }
    }

    private void SetupRow()
    {
        _selectCountry.gameObject.SetActive(false);
        _nameBlock.gameObject.SetActive(true);
        _title.gameObject.SetActive(false);
        _background.enabled = true;
        NameLabel.gameObject.SetActive(true);
        ScoreIcon.gameObject.SetActive(true);
        ScoreLabel.gameObject.SetActive(true);
        BlueArrow.gameObject.SetActive(true);
        ParticipantsLabel.gameObject.SetActive(true);
        Tag.gameObject.SetActive(true);
        CountryWidget.gameObject.SetActive(true);
    }
}
