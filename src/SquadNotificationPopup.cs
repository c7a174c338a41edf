/*
 * Turns squad state events and squad error responses into notification popups. Each event maps to
 * a localization key, and the text can be formatted with extra strings. The popup is then built on
 * the squad notification prefab through UniversalPopup.Create. CreateSquadError maps server error
 * codes to events, shows a separate error popup for duplicate accounts, and falls back to the
 * Unknown event.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using GameUI;

public class SquadNotificationPopup : UniversalPopup
{
    public enum SquadStateEvent
    {
        Unknown,
        Squaddead,
        Unavailable,
        NotenoughMember,
        SquadInBattle,
        NoInvite,
        YouWereKicked,
        YouAreLeader,
        InviteCanceled,
        InviteTimeout,
        NotMember
    }


    /// <summary>
    /// Every SquadStateEvent value has an entry, so the lookup in Create finds a key for any enum
    /// value; NoInvite and InviteCanceled share the same text.
    /// </summary>
    static Dictionary<SquadStateEvent, string> localization = new Dictionary<SquadStateEvent, string>
    {
        {SquadStateEvent.Unknown, "squad/unknown"},
        {SquadStateEvent.Squaddead, "squad/dialogs_squaddead"},
        {SquadStateEvent.Unavailable, "squad/dialogs_unavailable"},
        {SquadStateEvent.NotenoughMember, "squad/dialogs_notenough_member"},
        {SquadStateEvent.SquadInBattle, "squad/dialogs_squadinbattle"},
        {SquadStateEvent.NoInvite, "squad/dialogs_invitecanceled"},
        {SquadStateEvent.YouWereKicked, "squad/dialogs_playerkicked"},
        {SquadStateEvent.YouAreLeader, "squad/dialogs_newleader"},
        {SquadStateEvent.InviteCanceled, "squad/dialogs_invitecanceled"},
        {SquadStateEvent.InviteTimeout, "squad/dialogs_invitetimeout"},
        {SquadStateEvent.NotMember, "squad/player_is_not_squad_member"},
    };

    private const string _popupPrefab = "UI/Popups/SquadNotificationPopup";

    public static UniversalPopup Create(SquadStateEvent stateEvent, Action onClick = null,List<string> additionalData = null)
    {
        string text;    
        text = Game.Localization.Localization.GetText(localization[stateEvent]);
        if (additionalData != null)
        {
            // The list items are passed as the format arguments, so placeholders in the text receive
            // the items in order.
            text = string.Format(text, (object[])additionalData.ToArray());
        }
        // No DialogType is set, so the Default behaviour applies, and HideAfterAnyButtonClick
        // keeps its default of true.
        var param = new UniversalPopupParameters
        {
            MainText = text,
            HideButton = true
        };
        // Without onClick there are no buttons, so the container is hidden and the popup can only
        // be dismissed through the hide button.
        if (onClick != null)
        {
            param.Buttons = new[]
                            {
                            new ButtonForPopupParameters { Text = Game.Localization.Localization.GetText(OkTag), OnClick = onClick }
                        };

        }
        return Create(param, _popupPrefab);
    }
    public static UniversalPopup CreateSquadError(int status,ResponseError code, ErrorMessage message, Action onClick = null)
    {
        Action method = onClick;
        SquadStateEvent squadEvent = SquadStateEvent.Unknown;
        // Unavailable maps to the NoInvite event rather than Unavailable, SquadNotFound and
        // BadRequest both map to Squaddead, and any other code stays Unknown.
        switch (code)
        {
            case (ResponseError)GeneralSquadErrorCodes.Unavailable:
                squadEvent = SquadStateEvent.NoInvite;
                break;
            case (ResponseError)GeneralSquadErrorCodes.InBattle:
                squadEvent = SquadStateEvent.SquadInBattle;
                break;
            case ((ResponseError)GeneralSquadErrorCodes.SquadNotFound):
            case (ResponseError)GeneralSquadErrorCodes.BadRequest:
                squadEvent = SquadStateEvent.Squaddead;
                break;
            case ((ResponseError)GeneralSquadErrorCodes.NotEnoughMembers):
                squadEvent = SquadStateEvent.NotenoughMember;
                break;
            case (ResponseError)GeneralSquadErrorCodes.DuplicateAccount:
                // A duplicate account skips the squad event lookup and returns a general error
                // popup with the same callback.
                return ErrorPopup.Create(Game.Localization.Localization.GetText("Account is used on another device"), method);
        }
        return Create(squadEvent, method);
    }
}
