/*
 * Wraps the player's own clan, copied from a ClanWithParticipants snapshot, and issues
 * clan-management calls through RestApiClient.ClanResource: kicking, inviting, resolving join
 * requests, changing roles, leader and properties, and searching players. Most mutating calls
 * return a new SimpleHolder at once and route the REST success or failure back through it, so
 * releasing that holder silences callbacks passed through tryCallEvent. Failures usually open a
 * ClanErrorPopup picked from the response code, and many successes drop a local clan notification
 * into the mail inbox. Pending join requests and sent invites are gathered into
 * RequestsAndInvites, which is cleared and then refilled from two paged queries of up to 100
 * entries each. Role strings such as "clan.officer" are translated to and from ClanRole.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using Scripts.Utils;
using Game.Mail;
using BattleMechs.Client.Api.V1;


/// <summary>
/// The clan's own fields are replaced wholesale by Init, both on construction and on Refresh, so
/// this instance always mirrors the most recent snapshot passed in.
/// </summary>
public class MyClan : ClanWithParticipants
{
    #region Members

    ClanRole _myRole;

    /// <summary>
    /// Holds whichever of the two chained queries in the three-argument
    /// UpdateClanInvitesAndRequestsUnified is in flight; it is reassigned when the second query
    /// starts.
    /// </summary>
    private Holder _inviteRequestHolder = null;
    /// <summary>
    /// Recomputed on every read by searching Participants for the entry whose Player.Id equals
    /// Player.id. Returns None when the player is not listed, otherwise maps that participant's
    /// RoleId through GetPlayerRole.
    /// </summary>
    public ClanRole MyRole
    {
        get
        {
            var clanParticipant = Participants.Find(member => member.Player.Id == Player.id);

            if (clanParticipant == null)
                return ClanRole.None;

            _myRole = GetPlayerRole(clanParticipant.RoleId);
            return _myRole;
        }
    }

    /// <summary>
    /// Starts empty and is filled only when responses to UpdateClanInvitesAndRequestsUnified
    /// arrive.
    /// </summary>
    public RequestsAndInvitesList RequestsAndInvites { get; private set; }
    /// <summary>
    /// These keep the REST holders of in-flight calls so their own success and error callbacks can
    /// release them.
    /// </summary>
    private Holder _holderKickFromClan;
    private Holder _holderResolveJoinRequest;
    private Holder _holderSendInviteToPlayer;
    private Holder _holderCancelInvite;
    private Holder _holderUpdateClanMemberRole;
    private Holder _holderChangeClanLeader;
    #endregion

    #region Ctor

    /// <summary>
    /// Init runs before RequestsAndInvites is created, so the snapshot's fields are set first and
    /// the request list always starts empty.
    /// </summary>
    public MyClan(ClanWithParticipants baseClanInstance) : base()
    {
        Init(baseClanInstance);

        RequestsAndInvites = new RequestsAndInvitesList();
    }
    #endregion

    #region Public

    /// <summary>
    /// Reads the role before and after copying the new snapshot, so the result reports a role
    /// change. For example, an Officer who appears as clan.participant in baseClanInstance makes
    /// this return true; an unchanged role, or None both before and after, returns false.
    /// </summary>
    public bool Refresh(ClanWithParticipants baseClanInstance)
    {
        var prevRole = MyRole;

        Init(baseClanInstance);

        return prevRole != MyRole;
    }

    #endregion

    #region Requests

    /// <summary>
    /// Fetches join requests in the given page range. A null Requests list is replaced with an
    /// empty one, so onSuccess never receives null. The returned holder is the REST call's own.
    /// </summary>
    public Holder CheckCandidatesToClan(int pageStart, int pageEnd, Action<List<ClanRequestsOfMembership>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.GetClanRequestsOfMembership(pageStart, pageEnd, (requestsResponse) =>
            {
                if (requestsResponse.Requests == null)
                    requestsResponse.Requests = new List<ClanRequestsOfMembership>();

                onSuccess(requestsResponse.Requests);
            }, onError);
    }

    /// <summary>
    /// Same as CheckCandidatesToClan but for invites the clan has sent; a null Invites list becomes
    /// an empty list.
    /// </summary>
    public Holder CheckInvitedCandidatesToClan(int pageStart, int pageEnd, Action<List<InviteToClan>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.GetClanInvitesOfMembership(pageStart, pageEnd, (requestsResponse) =>
        {
            if (requestsResponse.Invites == null)
                requestsResponse.Invites = new List<InviteToClan>();

            onSuccess(requestsResponse.Invites);
        }, onError);
    }

    /// <summary>
    /// Returns a SimpleHolder that is not tied to the REST call. Releasing it before the response
    /// suppresses onSuccess and onError through tryCallEvent, but the notification or the error
    /// popup is still produced.
    /// </summary>
    public Holder KickFromClan(string PlayerId, Action onSuccess = null, Action onError = null)
    {
        var      softHolder = new SimpleHolder();
        RestApiClient.ClanResource.RemoveParticipantFromClan(PlayerId,
            () =>
            {
                SendSelfNotification(NotificationType.ClanPlayerKickedFromOfficers);
                tryCallEvent(softHolder, onSuccess);
            },
            (status, code, message) =>
            {
                tryCallEvent(softHolder, onError);
                ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_kick_pilot, code.ToString());
            });
        return softHolder;
    }

    /// <summary>
    /// On success this reloads the unified list before calling onSuccess, then posts an accepted or
    /// rejected notification matching acceptMember.
    /// </summary>
    public Holder ResolveJoinRequest(string playerId, bool acceptMember, string source, Action onSuccess, Action onError)
    {
        Holder softHolder = new SimpleHolder();
        _holderResolveJoinRequest =RestApiClient.ClanResource.ResolveJoinToClanRequest(acceptMember, playerId, source,
            () =>
            {
                //if came from ouside we need to update all the invites and sent requests

                UpdateClanInvitesAndRequestsUnified();
                tryCallEvent(softHolder, onSuccess);
                if (acceptMember)
                SendSelfNotification(NotificationType.ClanJoinRequestFromOtherPlayerAccepted);
                else
                SendSelfNotification(NotificationType.ClanJoinRequestFromOtherPlayerRejected);
                _holderResolveJoinRequest.SafeRelease();
            },
            (status, code, message) =>
            {
                // The popup defaults to the accept or reject failure message. Clan_Full overrides
                // either default with the full-clan message, whether accepting or rejecting.
                ClanErrorPopup.ClansErrors error = ClanErrorPopup.ClansErrors.error_unknown;

                if (acceptMember)
                {
                    error = ClanErrorPopup.ClansErrors.error_cant_accept_request;
                }
                else
                {
                    error = ClanErrorPopup.ClansErrors.error_cant_reject_request;
                }
                switch (code)
                {
                    case ResponseError.Clan_Full:
                        error = ClanErrorPopup.ClansErrors.error_clan_full_accept_request;
                        break;
                }

                ClanErrorPopup.Create(error, code.ToString());
                _holderResolveJoinRequest.SafeRelease();
                tryCallEvent(softHolder, onError);
            });
        return softHolder;
    }

    /// <summary>
    /// On success this reloads the unified requests-and-invites list so the new invite appears
    /// there.
    /// </summary>
    public Holder SendInviteToPlayer(string playerToInvite, string source, Action onSuccess, Action onError = null)
    {
        Holder softHolder = new SimpleHolder();
        _holderSendInviteToPlayer =RestApiClient.ClanResource.InvitePlayerToClan(playerToInvite, source,
            () =>
            {
                UpdateClanInvitesAndRequestsUnified();
                tryCallEvent(softHolder, onSuccess);
                _holderSendInviteToPlayer.SafeRelease();
            },
            (status, code, message) =>
            {
                // onError runs and the REST holder is released before the popup is chosen; any
                // code not listed below shows error_unknown.
                tryCallEvent(softHolder, onError);
                _holderSendInviteToPlayer.SafeRelease();
                ClanErrorPopup.ClansErrors error = ClanErrorPopup.ClansErrors.error_unknown;
                switch (code)
                {
                    case ResponseError.Player_Level_Too_Low:
                        error = ClanErrorPopup.ClansErrors.error_lvl_too_low_invite;
                        break;
                    case ResponseError.Already_Clan_Member:
                        error = ClanErrorPopup.ClansErrors.error_already_clan_member_invite;
                        break;
                    case ResponseError.Clan_Full:
                        error = ClanErrorPopup.ClansErrors.error_clan_full_invite;
                        break;
                    case ResponseError.Player_Clan_Title_Too_Low:
                        error = ClanErrorPopup.ClansErrors.error_title_too_low_invite;
                        break;
                    case ResponseError.Invite_Already_Sent:
                        error = ClanErrorPopup.ClansErrors.error_invite_already_sent;
                        break;
                }

                ClanErrorPopup.Create(error, code.ToString());
            });
        return softHolder;
    }

    /// <summary>
    /// Both branches release the REST holder first; success also reloads the unified list and posts
    /// an invite-canceled notification.
    /// </summary>
    public Holder CancelInvite(string InvitedPlayer, string source, Action onSuccess, Action onError = null)
    {
        Holder softHolder = new SimpleHolder();
        _holderCancelInvite=RestApiClient.ClanResource.CancelInviteToClan(InvitedPlayer, source,
            () =>
            {
                _holderCancelInvite.SafeRelease();
                UpdateClanInvitesAndRequestsUnified();
                tryCallEvent(softHolder, onSuccess);
                SendSelfNotification(NotificationType.ClanJoinInviteCanceledByClan);
            },
            (status, code, message) =>
            {
                _holderCancelInvite.SafeRelease();
                tryCallEvent(softHolder, onError);
                ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_revoke_invite, code.ToString());
            });
        return softHolder;
    }

    /// <summary>
    /// Only name or tag changes are charged ChangeNamePrice; other property changes skip the wallet
    /// check. With too little money it opens the Bank screen, reports 409 with Currency_Not_Enough
    /// to onError without calling the server, and returns null, so callers must handle a null
    /// holder.
    /// </summary>
    public Holder ChangeClanProperties(ChangeClanPropertiesCommand properties, Action onSuccess = null, ErrorCallback onError = null, bool showError = true)
    {
        if (properties.NewName.IsSpecified || properties.NewAbbreviation.IsSpecified)
        {
            var price = new Price((int)ClanController.ClanSettings.ChangeNamePrice.Soft, (int)ClanController.ClanSettings.ChangeNamePrice.Hard);
            if (!MenuContext.Wallet.HaveEnoughMoney(price))
            {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Bank);
                onError.SafeInvoke(409, ResponseError.Currency_Not_Enough, null);
                return null;
            }
        }

        // On success the controller's clan is replaced by a new MyClan built from the response
        // rather than refreshing this instance, and then light player info is reloaded.
        return RestApiClient.ClanResource.ChangeClanProperties(properties, (response) =>
        {
            MenuContext.ClanController.SetMyClanDetails(new MyClan(response.Clan));
            Player.LoadLightInfo();
            onSuccess.SafeInvoke();
        },
        (status, code, message) =>
        {
            // showError controls only the popup; onError is invoked either way, after the popup.
            if (showError)
            {
                ClanErrorPopup.ClansErrors error = ClanErrorPopup.ClansErrors.error_unknown;
                switch (code)
                {
                    case ResponseError.Clan_Tag_Forbidden:
                        error = ClanErrorPopup.ClansErrors.error_tag_forbidden;
                        break;
                    case ResponseError.Clan_Name_Forbidden:
                        error = ClanErrorPopup.ClansErrors.error_name_forbidden;
                        break;
                    case ResponseError.Clan_Motto_Forbidden:
                        error = ClanErrorPopup.ClansErrors.error_motto_forbidden;
                        break;
                    case ResponseError.Clan_Tag_Taken:
                        error = ClanErrorPopup.ClansErrors.error_tag_taken;
                        break;
                    case ResponseError.Clan_Name_Taken:
                        error = ClanErrorPopup.ClansErrors.error_name_taken;
                        break;
                    case ResponseError.Clan_Tag_Empty:
                        error = ClanErrorPopup.ClansErrors.error_no_tag;
                        break;
                    case ResponseError.Clan_Name_Too_Short:
                        error = ClanErrorPopup.ClansErrors.error_name_too_short;
                        break;
                    // This case only opens the Bank screen and leaves error at error_unknown, so
                    // the popup that follows still shows the unknown error.
                    case ResponseError.Currency_Not_Enough:
                        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Bank);
                        break;
                    // For unmapped codes the message follows what was being changed, checked in
                    // order: flag first, then slogan, otherwise name or tag. A request that
                    // changes both flag and slogan gets the country message.
                    default:
                        if (properties.CountryFlag.IsSpecified)
                            error = ClanErrorPopup.ClansErrors.error_country;
                        else
                            error = properties.NewSlogan.IsSpecified
                                ? ClanErrorPopup.ClansErrors.error_cant_change_motto
                                : ClanErrorPopup.ClansErrors.error_cant_change_name_tag;
                        break;
                }
                ClanErrorPopup.Create(error, code.ToString());
            }
            onError.SafeInvoke(status, code, message);
        });
    }

    public Holder UpdateClanMemberRole(string playerId, ClanRole role, Action onSuccess, Action onError)
    {
        // Inverse of GetPlayerRole; None or any other value sends an empty string.
        var roleString = role switch
        {
            ClanRole.Owner   => "clan.owner",
            ClanRole.Member  => "clan.participant",
            ClanRole.Officer => "clan.officer",
            _                => string.Empty,
        };

        // The callbacks below call SafeInvoke directly and never consult this holder, so releasing
        // it does not stop onSuccess or onError.
        SimpleHolder softHolder = new SimpleHolder();
        _holderUpdateClanMemberRole = RestApiClient.ClanResource.ChangeRole(playerId, roleString,
            (response) =>
            {
                SendSelfNotification(NotificationType.ClanPlayerDegraded);
                onSuccess.SafeInvoke();
                _holderUpdateClanMemberRole.SafeRelease();
            },
            (status, code, message) =>
            {
                onError.SafeInvoke();
                _holderUpdateClanMemberRole.SafeRelease();

                // Only Officer and Member failures get a popup; a failed Owner change shows none.
                switch (role)
                {
                    case ClanRole.Officer:
                        ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_promote_pilot, code.ToString());
                        break;
                    case ClanRole.Member:
                        ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_degrade_pilot, code.ToString());
                        break;
                }
            });

        return softHolder;
    }

    /// <summary>
    /// Asks for rows 0 through amountOfRows (default 100) that match partOfName and wraps each
    /// result in a ClanPlayerProfileWrapper. A null Players list yields an empty list rather than
    /// null.
    /// </summary>
    public Holder FindPlayersByName(string partOfName, Action<List<ClanPlayerProfileWrapper>> onSuccess, ErrorCallback onError, int amountOfRows = 100)
    {
        return RestApiClient.ClanResource.SearchPlayers(0, amountOfRows, partOfName,
            x =>
            {
                List<ClanPlayerProfileWrapper> foundPlayers = new List<ClanPlayerProfileWrapper>();
                if (x.Players != null)
                {
                    x.Players.ForEach(p => { foundPlayers.Add(new ClanPlayerProfileWrapper(p)); });
                }
                onSuccess.SafeInvoke(foundPlayers);
            },
            (status, code, message) =>
            {
                onError.SafeInvoke(status, code, message);
            });
    }

    /// <summary>
    /// Copies Players with ToList, or passes a new empty list when the response has none, so
    /// onSuccess always gets a list.
    /// </summary>
    public Holder GetPlayersFromLastGames(Action<List<PlayerFromLastBattle>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.GetPlayersFromLastGames(success =>
        {
            if (success.Players != null)
            {
                onSuccess.SafeInvoke(success.Players.ToList());
            }
            else
            {
                onSuccess.SafeInvoke(new List<PlayerFromLastBattle>());
            }
        }, onError);
    }

    #endregion
    /// <summary>
    /// Like UpdateClanMemberRole, the callbacks do not check the returned holder. The popup appears
    /// after onError has run.
    /// </summary>
    public Holder ChangeClanLeader(string newOwnerId, Action onSuccess = null, Action onError = null)
    {
        SimpleHolder softHolder = new SimpleHolder();
        _holderChangeClanLeader = RestApiClient.ClanResource.ChangeOwner(newOwnerId,
           (additionalInfo) =>
           {
               SendSelfNotification(NotificationType.ClanPlayerDegraded);
               onSuccess.SafeInvoke();
               _holderChangeClanLeader.SafeRelease();
           },
           (status, code, message) =>
           {
               onError.SafeInvoke();
               _holderChangeClanLeader.SafeRelease();
               ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_promote_to_leader, code.ToString());
           });
        return softHolder;
    }

    #region Auxiliary methods

    /// <summary>
    /// Adds each request keyed by its target player's id. RequestsAndInvitesList.Add skips an entry
    /// when one of the same type for that player is already present. A null list would throw on
    /// ForEach, which CheckCandidatesToClan prevents by substituting an empty list.
    /// </summary>
    protected void ProccessRequestsResponse(List<ClanRequestsOfMembership> requests)
    {
        requests.ForEach(l =>
        {
            var newInviteRequest = new ClanInviteRequestUnified(l);
            RequestsAndInvites.Add(newInviteRequest.PlayerTarget.Id, newInviteRequest);
        });

    }

    /// <summary>
    /// Same as ProccessRequestsResponse for invites; an invite and a request for the same player
    /// both stay, since their types differ.
    /// </summary>
    protected void ProccessInvitesResponse(List<InviteToClan> invites)
    {
        invites.ForEach(l =>
        {
            var newInviteRequest = new ClanInviteRequestUnified(l);
            RequestsAndInvites.Add(newInviteRequest.PlayerTarget.Id, newInviteRequest);
        });
    }

    /// <summary>
    /// Reload with no error callbacks and no completion signal.
    /// </summary>
    public void UpdateClanInvitesAndRequestsUnified()
    {
        UpdateClanInvitesAndRequestsUnified(null, null);
    }

    /// <summary>
    /// Clears the list, then starts both queries at once without waiting. They complete in any
    /// order and each appends its own entries, so for a while the list may hold only one kind or
    /// neither. Both queries are limited to the first 100 entries.
    /// </summary>
    public void UpdateClanInvitesAndRequestsUnified(ErrorCallback onInvitesError, ErrorCallback onRequestsError)
    {
        RequestsAndInvites.Clear();

        CheckCandidatesToClan(0, 100, ProccessRequestsResponse, onRequestsError);
        CheckInvitedCandidatesToClan(0, 100, ProccessInvitesResponse, onInvitesError);
    }

    /// <summary>
    /// Sequential variant: requests are fetched first, and invites only after the requests succeed;
    /// onSuccess fires once both are in the list. Releasing the returned holder before completion
    /// suppresses onSuccess and both error callbacks, since each checks the holder first.
    /// </summary>
    public Holder UpdateClanInvitesAndRequestsUnified(Action onSuccess, ErrorCallback onInvitesError, ErrorCallback onRequestsError)
    {
        RequestsAndInvites.Clear();

        Holder softHolder = new SimpleHolder();

        // This lambda's parameter receives join requests; the inner one receives invites.
        _inviteRequestHolder = CheckCandidatesToClan(0, 100, successInvites =>
        {
            ProccessRequestsResponse(successInvites);
            _inviteRequestHolder = CheckInvitedCandidatesToClan(0, 100, successRequests =>
            {
                ProccessInvitesResponse(successRequests);
                tryCallEvent(softHolder, onSuccess);
                _inviteRequestHolder.SafeRelease();
                softHolder.SafeRelease();
            }, (status, code, message) =>
            {
                // SafeCheck gates the error callback on the holder still being live; both holders
                // are released afterwards on every path.
                if(softHolder.SafeCheck())
                    onInvitesError.SafeInvoke(status, code, message);
                softHolder.SafeRelease();
                _inviteRequestHolder.SafeRelease();
            });
        }, (status, code, message) =>
        {
            if (softHolder.SafeCheck())
                onRequestsError.SafeInvoke(status, code, message);
            softHolder.SafeRelease();
            _inviteRequestHolder.SafeRelease();
        });
        return softHolder;
    }

    /// <summary>
    /// Returns null for a non-member. For a member, it pairs the participant with a
    /// ClanProfileWrapper of this clan.
    /// </summary>
    public ClanPlayerProfileWrapper GetClanMemberById(string playerId)
    {
        var participant = Participants.Find(x => x.Player.Id == playerId);
        
        ClanProfileWrapper wrapper = new ClanProfileWrapper(this);
        return participant != null ? new ClanPlayerProfileWrapper(wrapper, participant) : null;
    }

    public bool IsPlayerClanMember(string playerId)
    {
        return Participants.Find(x => x.Player.Id == playerId) != null;
    }

    /// <summary>
    /// Unknown role ids map to None; a null id also lands in default.
    /// </summary>
    public static ClanRole GetPlayerRole(string roleId)
    {
        switch (roleId)
        {
            case "clan.owner": return ClanRole.Owner;
            case "clan.participant": return ClanRole.Member;
            case "clan.officer": return ClanRole.Officer;
            default: return ClanRole.None;
        }
    }

    /// <summary>
    /// Returns None when the id is not in Participants, so None covers both non-members and
    /// unrecognised roles.
    /// </summary>
    public ClanRole GetPlayerRoleById(string id)
    {
        var participant = Participants.Find(x => x.Player.Id == id);
        return participant == null ? ClanRole.None : GetPlayerRole(participant.RoleId);
    }

    /// <summary>
    /// Returns -1 when Participants is null, which is distinct from 0 for an empty roster. With
    /// onlineOnly, any state other than Offline counts: a roster of 5 with 2 Offline returns 3.
    /// </summary>
    public int ParticipantsCount(bool onlineOnly = false)
    {
        if (Participants == null) return -1;

        if (onlineOnly)
        {
            int online = 0;

            for (int i = 0; i < Participants.Count; i++)
            {
                if (Participants[i].Player.PlayerOnlineState != PlayerOnlineState.Offline)
                    online++;
            }

            return online;
        }
        else
            return Participants.Count;
    }

    #endregion

    #region Privates

    /// <summary>
    /// Copies every field from the snapshot. Participants takes the same list reference, so changes
    /// to the source's list show up here as well.
    /// </summary>
    private void Init(ClanWithParticipants baseClanInstance)
    {
        Abbreviation = baseClanInstance.Abbreviation;
        Id = baseClanInstance.Id;
        Name = baseClanInstance.Name;
        Participants = baseClanInstance.Participants;
        Score = baseClanInstance.Score;
        Slogan = baseClanInstance.Slogan;
        Place = baseClanInstance.Place;
        Capacity = baseClanInstance.Capacity;
        ActivityScores = baseClanInstance.ActivityScores;
        CandidateMinimalRating = baseClanInstance.CandidateMinimalRating;
        CountryFlag = baseClanInstance.CountryFlag;
        HideAtRecomenndedClans = baseClanInstance.HideAtRecomenndedClans;
    }

    /// <summary>
    /// Returns false and does nothing when actionToCall is null; otherwise it calls the action with
    /// param.
    /// </summary>
    bool tryCallEvent<T>(Action<T> actionToCall, T param)
    {
        if (actionToCall == null)
            return false;

        actionToCall(param);
        return true;
    }

    /// <summary>
    /// Runs the action only when both action and holder are non-null and the holder is not
    /// released; the bool reports whether it ran.
    /// </summary>
    bool tryCallEvent(Holder softHolder, Action actionToCall)
    {
        if (actionToCall == null || softHolder == null || softHolder.IsReleased)
            return false;

        actionToCall();
        return true;
    }

    /// <summary>
    /// Wraps the notification type in a LocalClanMailMessage and adds it to the inbox.
    /// </summary>
    void SendSelfNotification(NotificationType notification)
    {
        MailMessenger.AddMessageToInbox(new LocalClanMailMessage(notification));
    }

    #endregion
}

/// <summary>
/// A flat list that keeps at most one entry per key and type. The player-keyed methods match
/// PlayerTarget.Id and the long overloads match ClanTarget.Id. Add never replaces an existing
/// entry.
/// </summary>
public class RequestsAndInvitesList
{
    public List<ClanInviteRequestUnified> list = new List<ClanInviteRequestUnified>();

    public void Clear()
    {
        list.Clear();
    }

    /// <summary>
    /// Drops ir when an entry with the same ClanTarget.Id and type is already present.
    /// </summary>
    public void Add(long id, ClanInviteRequestUnified ir)
    {
        if (Get(id, ir.Type) == null)
        {
            list.Add(ir);
        }
    }

    /// <summary>
    /// Returns the first match or null.
    /// </summary>
    public ClanInviteRequestUnified Get(long id, InviteRequestType type)
    {
        return list.Find(elem => elem.ClanTarget.Id == id && elem.Type == type);
    }

    /// <summary>
    /// Drops ir when an entry for the same player id and type is already present, so a repeated
    /// reload without Clear adds nothing new.
    /// </summary>
    public void Add(string playerId, ClanInviteRequestUnified ir)
    {
        if (Get(playerId, ir.Type) == null)
        {
            list.Add(ir);
        }
    }

    /// <summary>
    /// Returns the first entry for that player and type, or null.
    /// </summary>
    public ClanInviteRequestUnified Get(string playerId, InviteRequestType type)
    {
        return list.Find(elem => elem.PlayerTarget.Id == playerId && elem.Type == type);
    }

    /// <summary>
    /// Removes every entry matching the clan id and type; nothing happens if none match.
    /// </summary>
    public void Remove(long id, InviteRequestType type)
    {
        list.RemoveAll(elem => elem.ClanTarget.Id == id && elem.Type == type);
    }
}
