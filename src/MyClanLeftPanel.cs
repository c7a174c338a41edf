/*
 * Left-side panel of the clan screen for the player's own clan. Start links the name/tag and
 * slogan edit buttons to popups that each get a new ChangeClanPropertiesCommand. Both
 * subscriptions are tied to this object and disposed in OnDestroy. DoRefresh reads the current
 * clan from the ClanController, fills every label and lets each edit widget respond to the
 * player's role.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;
using GameUI;
using JetBrains.Annotations;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EditClanDetailsWidget = ClanDetails.EditClanDetailsWidget;

public class MyClanLeftPanel : BaseInfoPanelElement, IClanScreenLeftPanel
{
    [SerializeField]
    private Text _clanTag,
                 _clanId, 
                 _clanParticipants,
                 _titleLabel,
                 _score,
                 _slogan;
    [SerializeField]
    private EditClanDetailsWidget _editNameTag, _editSlogan;
    [SerializeField]
    private ButtonForPopup _button;

    public ButtonForPopup Button
    {
        get
        {
            return _button;
        }
    }
    private const string EmptySloganTag = "clan/clan_motto_empty_field";
    private const string FormatForParticipants = "{0}/{1}";

    private void Start()
    {
        _editNameTag.EditButton.onClick.MapListener(()=>
        {
            CreateClanPopup.Create().SetClanProperties(new ChangeClanPropertiesCommand());
        })
        .DisposeWith(this);

        _editSlogan.EditButton.onClick.MapListener(() =>
        {
            EditClanSloganPopup.Create(new ChangeClanPropertiesCommand());
        })
        .DisposeWith(this);
    }

    private void OnDestroy()
    {
        // Disposes the button subscriptions that Start registered with DisposeWith(this).
        this.DisposeBy();
    }

    public void DoRefresh()
    {
        // The clan is used without a null check, so DoRefresh requires MyClanInstance to be set.
        MyClan clan = Game.Core.MenuContext.ClanController.MyClanInstance;
        // A clan without its own capacity falls back to the global maximum. For example, 12
        // members, no Capacity and a maximum of 50 show "12/50".
        var resultCapacity = clan.Capacity.HasValue ? clan.Capacity.Value : ClanController.ClanSettings.MaxClanParticipantsCount;
        string participants = string.Format(FormatForParticipants, clan.Participants.Count, resultCapacity);
        _clanParticipants.text = participants;
        _clanId.text = clan.Id.ToString();
        _titleLabel.text = clan.Name;
        // An empty or null slogan shows a localized placeholder instead.
        _slogan.text = clan.Slogan.IsNullOrEmpty() ? Game.Localization.Localization.Localize(EmptySloganTag) : clan.Slogan;
        _score.text = UIUtils.GetStringForScores(clan.ActivityScores.LastActivityScoreSmart());
        _clanTag.text = $"[{clan.Abbreviation}]";

        _editNameTag.CheckRole(clan.MyRole);
        _editSlogan.CheckRole(clan.MyRole);
    }
}
