/*
 * Keeps the local player's clan state in step with the server. Once the player is loaded, it
 * fetches the clan settings, retrying after a delay taken from a Repeater when that fails; each
 * successful fetch then loads the clan details into MyClanInstance. Clan and player requests such
 * as create, leave, join, cancel, accept and reject go through RestApiClient. Their callbacks
 * update MyClanInstance or RequestsAndInvites, show ClanErrorPopup on failure and post
 * LocalClanMailMessage notices to the inbox, where this controller is also subscribed alongside
 * server ClanNotificationReceived messages. Begin must run before use and End drops subscriptions
 * and pending requests; the clan id and the last-viewed server time persist in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Notifications;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using Game.Localization;
using Game.Logs;
using Game.Mail;
using GameUI;
using Scripts.Utils;
using UnityEngine;

/// <summary>
/// Pausable controller that also receives clan mail; it is reached elsewhere as
/// MenuContext.ClanController, which the static ClanSettings setter uses to raise its event.
/// </summary>
public class ClanController : PausableController, IMailSubscriber<ClanNotificationReceived>, IMailSubscriber<LocalClanMailMessage>
{
	/// <summary>
	/// Null means the player is in no clan, and IsClanMember reads exactly that; it is assigned
	/// only inside OnMyClanReset, so every change of membership passes through that method's change
	/// detection.
	/// </summary>
	private MyClan _myClanInstance;
	/// <summary>
	/// Used as the end index when paging personal invites and requests, so each list is fetched as
	/// rows 0 to 100 in a single call.
	/// </summary>
	public const int DefaultAmountOfRowsToFetch = 100;
	/// <summary>
	/// Static, so it is shared by every instance; it stays null until the first
	/// GetClanSettingsSuccess, and SettingsLoaded reports exactly that.
	/// </summary>
	private static GetClanSettingsResponse _clanSettings;
	private static GetClanSettingsResponse _defaultSettings;
	public bool IsInited;

	/// <summary>
	/// Builds the fallback settings that ClanSettings returns while nothing has been loaded from
	/// the server, with empty validation objects so callers never meet null sub-settings.
	/// </summary>
	static ClanController()
	{
		_defaultSettings = new GetClanSettingsResponse
		{
			ChangeNamePrice = new Price { Hard = 500L, Soft = 0L },
			CreateClanPrice = new Price { Hard = 500L, Soft = 0L },
			CreateClanMinLevel = 765,
			MaxClanParticipantsCount = 765,
			MinClanParticipantLevel = 765,
			MinSearchStringLength = 0,
			PlayerMaxOpenRequests = 765,
			PostmatchDetailsAvailableFrom = 765,
			Validation = new ClanValidationSettings
			{
				Abbreviation = new ClanPropertyValidationSettings(),
				Name = new ClanPropertyValidationSettings(),
				Slogan = new ClanPropertyValidationSettings()
			}
		};
	}

	/// <summary>
	/// First argument is IsClanMember after the change; second is the rebuild flag worked out in
	/// OnMyClanUpdated's caller OnMyClanReset.
	/// </summary>
	public event Action<bool, bool> OnMyClanUpdated;

    /// <summary>
    /// Handles notices this client posts to its own inbox; only these three types start a details
    /// refresh, and any other type, such as the ClanInvited and ClanParticipantLeaved notices this
    /// class posts, does nothing in this handler.
    /// </summary>
    public void MailReceived(LocalClanMailMessage message)
    {
        switch (message.NotificationType)
        {
            case NotificationType.ClanParticipantRegistered:
            case NotificationType.ClanLeaved:
            case NotificationType.ClanRemoved:
                UpdateMyClanDetails();
                break;
        }
    }

    /// <summary>
    /// The server notification is marked read before it is handled, so it is consumed whichever
    /// branch runs, including types with no case.
    /// </summary>
    public void MailReceived(ClanNotificationReceived message)
    {
        MailMessenger.MarkMessageAsRead(message);
        switch (message.NotificationType)
        {
            case NotificationType.ClanInvited:
                UpdateMyClanDetails();
                // Members refresh their clan's own invite and request list, and non-members
                // refresh their personal one; UpdateMyInvitesAndRequestsUnified returns null
                // without a request for members, so the split matters.
                if (IsClanMember)
                {
                    MyClanInstance.UpdateClanInvitesAndRequestsUnified();
                }
                else
                {
                    UpdateMyInvitesAndRequestsUnified();
                }
                break;
            case NotificationType.ClanParticipantRegistered:
                UpdateMyClanDetails();
                if (IsClanMember)
                {
                    ClanParticipantRegistered notification = message.GetNotification<ClanParticipantRegistered>();
                    // Looks up the joining player's request in the clan's list by player id and
                    // Request type; marking it JOINED updates the shown status without fetching
                    // the list again.
                    ClanInviteRequestUnified unified = MyClanInstance.RequestsAndInvites.Get(notification.PlayerId, InviteRequestType.Request);
                    if (unified != null)
                    {
                        unified.Status = ClanMembershipStatus.JOINED;
                    }
                }
                break;
            case NotificationType.ClanLeaved:
            case NotificationType.ClanRemoved:
            case NotificationType.ClanDowngraded:
            case NotificationType.ClanUpgraded:
                UpdateMyClanDetails();
                break;
            // Needs no details refresh, because membership of the local player is unchanged; only
            // the invite and request lists are reloaded.
            case NotificationType.ClanParticipantLeaved:
                if (IsClanMember)
                {
                    MyClanInstance.UpdateClanInvitesAndRequestsUnified();
                    break;
                }
                UpdateMyInvitesAndRequestsUnified();
                break;
        }
    }

    /// <summary>
    /// Gives the wait before each settings retry in DelayedSetupCoroutine; a successful fetch
    /// resets it.
    /// </summary>
    private Repeater _repeater = new Repeater();
    private readonly SubLogger _logger = LoggersRepository.Get(typeof(ClanController));
    /// <summary>
    /// Callers waiting on the single in-flight GetClanDetails request; the success or error handler
    /// drains the set.
    /// </summary>
    private HashSet<HolderToCallback> _onUpdatedClanDetails = new HashSet<HolderToCallback>();

    /// <summary>
    /// Runs when the player finishes loading after Begin; FetchSettings ignores the call if a
    /// settings request is still pending.
    /// </summary>
    protected void OnPlayerLoaded()
    {
        this.FetchSettings();
    }
    /// <summary>
    /// The list is created before subscribing, so mail handlers and GetActiveRequestsCount never
    /// see a null RequestsAndInvites; settings load now if the player is already loaded, otherwise
    /// on playerLoadedEvent.
    /// </summary>
    public override void Begin()
    {
        base.Begin();
        RequestsAndInvites = new RequestsAndInvitesList();
        // The stored string is parsed with long.Parse, which throws if the saved value is not a
        // number; a missing key gives "0", so the value is 0.
        this._lastModificationViewed = long.Parse(PlayerPrefs.GetString("clans_last_modification_viewed", "0"));
        MailMessenger.Subscribe<ClanNotificationReceived>(this);
        MailMessenger.Subscribe<LocalClanMailMessage>(this);
        Player.playerLoadedEvent += new Action(this.OnPlayerLoaded);
        if (Player.isLoaded)
        {
            this.FetchSettings();
        }
    }
    /// <summary>
    /// Unsubscribes and releases the pending settings, create, invite-list, details and server-time
    /// requests so their callbacks cannot change state after the controller ends.
    /// </summary>
    public override void End()
    {
        MailMessenger.Unsubscribe<ClanNotificationReceived>(this);
        MailMessenger.Unsubscribe<LocalClanMailMessage>(this);
        Player.playerLoadedEvent -= new Action(this.OnPlayerLoaded);
        this._clanCreation.SafeRelease();
        this._clanSettingsLoading.SafeRelease();
        this._inviteRequestHolder.SafeRelease();
        this._clanDetails.SafeRelease();
        Holder.SafeRelease(ref this._serverTimeHolder);
        // The runner may already be gone, so the retry coroutine is stopped only when both it and
        // the runner exist.
        if (this._aquireClanSettingsCoroutine != null && ApplicationContext.CoroutineRunner != null)
        {
            ApplicationContext.CoroutineRunner.Stop(this._aquireClanSettingsCoroutine);
            this._aquireClanSettingsCoroutine = null;
        }
        base.End();
    }

    /// <summary>
    /// A pause message maps to focus lost; resuming maps to focus gained, which refreshes the clan
    /// details.
    /// </summary>
    public override void MailReceived(AppPauseMessage message)
    {
        this.OnApplicationFocus(!message.Pause);
    }

    /// <summary>
    /// At most one settings request runs at a time; SafeCheck on the stored holder is true while
    /// one is in flight.
    /// </summary>
    protected void FetchSettings()
    {
        if (!this._clanSettingsLoading.SafeCheck())
        {
            this._clanSettingsLoading = RestApiClient.ClanResource.GetClanSettings(new Action<GetClanSettingsResponse>(this.GetClanSettingsSuccess), new ErrorCallback(this.GetClanSettingsFailure));
        }
    }
    /// <summary>
    /// Waits the repeater's current timeout, then tries again; a further failure schedules another
    /// run through GetClanSettingsFailure.
    /// </summary>
    protected IEnumerator DelayedSetupCoroutine()
    {
        yield return new WaitForSeconds(this._repeater.NextTimeout());
        this.FetchSettings();
    }
    /// <summary>
    /// Clears the holder, resets the retry delay and cancels any retry still waiting, so a late
    /// coroutine does not fetch again; details are requested only after settings arrive.
    /// </summary>
    protected void GetClanSettingsSuccess(GetClanSettingsResponse settings)
    {
        this._clanSettingsLoading = null;
        this._repeater.Reset();
        if (this._aquireClanSettingsCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(this._aquireClanSettingsCoroutine);
            this._aquireClanSettingsCoroutine = null;
        }

        ClanSettings = settings;
        UpdateMyClanDetails(null, null);
    }
    /// <summary>
    /// Replaces any waiting retry with a new one, so a single delayed fetch is pending at any time.
    /// </summary>
    protected void GetClanSettingsFailure(int status, ResponseError code, ErrorMessage message)
    {
        this._clanSettingsLoading = null;
        if (this._aquireClanSettingsCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(this._aquireClanSettingsCoroutine);
            this._aquireClanSettingsCoroutine = null;
        }
        this._aquireClanSettingsCoroutine = ApplicationContext.CoroutineRunner.Start(this.DelayedSetupCoroutine());
    }
    /// <summary>
    /// Pages clans by name and country and passes just the Clans list to onSuccess.
    /// </summary>
    public Holder GetClanList(int pageStart, int pageEnd, string clanName, string country, Action<List<Clan>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.FindByName(pageStart, pageEnd, clanName, country, delegate (GetClansByNameResponse x)
        {
            onSuccess(x.Clans);
        }, onError);
    }
    /// <summary>
    /// Unwraps the recommended clans for a country and hands the list to onSuccess through
    /// SafeInvoke.
    /// </summary>
    public Holder GetRecommendedClans(string country, Action<List<Clan>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.GetRecommendedClans(country, delegate (GetRecommendedClansResponse x)
        {
            onSuccess.SafeInvoke(x.Clans);
        }, onError);
    }
    /// <summary>
    /// Passes abbreviation, name and slogan straight to the server check and returns its holder
    /// unchanged.
    /// </summary>
    public Holder ValidateClanProperties(string clanAbbr, string clanName, string clanSlogan, Action<ValidateClanPropertiesResponse> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.ClanResource.ValidateClanProperties(clanAbbr, clanName, clanSlogan, onSuccess, onError);
    }
    /// <summary>
    /// A null Invites list is replaced by an empty one, so callers such as
    /// UpdateMyInvitesAndRequestsUnified can iterate it without a null check.
    /// </summary>
    public Holder GetMyInvitesToClan(int start, int end, Action<List<PlayerInviteToClan>> onSuccess, ErrorCallback onError)
    {
        return  RestApiClient.PlayerResource.GetInvitesToClan(start, end, delegate (GetPlayerInvitesToClanResponse success)
        {
            if (success.Invites == null)
            {
                success.Invites = new List<PlayerInviteToClan>();
            }
            onSuccess.SafeInvoke(success.Invites);
        }, onError);
    }

    /// <summary>
    /// Same null-to-empty rule as GetMyInvitesToClan, for the player's own join requests.
    /// </summary>
    public Holder GetMyRequestsToClan(int start, int end, Action<List<PlayerRequestToClan>> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.PlayerResource.GetRequestsToClan(start, end, delegate (GetPlayerRequestsToClanResponse success)
        {
            if (success.Requests == null)
            {
                success.Requests = new List<PlayerRequestToClan>();
            }
            onSuccess.SafeInvoke(success.Requests);
        }, onError);
    }
    /// <summary>
    /// The REST holder is kept in _clanCreation so End can cancel it; the caller gets a separate
    /// SimpleHolder, and releasing it stops only the caller's callbacks.
    /// </summary>
    public Holder CreateClan(CreateClanCommand createClanProperties, Action onSuccess, ErrorCallback onError)
    {
        Holder softHolder = new SimpleHolder();
        _clanCreation = RestApiClient.ClanResource.CreateClan(createClanProperties, delegate (CreateClanResponse createResponse)
        {
            _clanCreation = null;
            // Setting MyClanInstance runs OnMyClanReset, which posts the GotClan message, stores
            // the clan id and marks the clan as viewed.
            MyClanInstance = new MyClan(createResponse.Clan);
            Player.LoadLightInfo();
            softHolder.SafeDeliver(onSuccess);
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            _clanCreation = null;
            // onError runs only while the caller still holds softHolder; the popups below are
            // shown either way.
            if (softHolder.SafeCheck() && onError != null)
            {
                onError(status, code, message);
            }

            // A 408 status shows the connection-lost popup and returns before any clan error popup
            // is built.
            if (status == 408)
            {
                ErrorPopup.Create(Localization.GetText("connection lost"), Localization.GetText("error/hangar_loading"));
                return;
            }

            // Starts from the generic cannot-create message and narrows it by response code; codes
            // without a case keep the default.
            ClanErrorPopup.ClansErrors type = ClanErrorPopup.ClansErrors.error_cant_create_clan;
            switch (code)
            {
                case ResponseError.E_EMINVALIDCLANABBREVIATION:
                    type = ClanErrorPopup.ClansErrors.error_tag_forbidden;
                    break;
                case ResponseError.E_EMINVALIDCLANNAME:
                    type = ClanErrorPopup.ClansErrors.error_name_forbidden;
                    break;
                case ResponseError.E_EMINVALIDCLANSLOGAN:
                    type = ClanErrorPopup.ClansErrors.error_motto_forbidden;
                    break;
                case ResponseError.E_EMCLANABBREVIATIONTAKEN:
                    type = ClanErrorPopup.ClansErrors.error_tag_taken;
                    break;
                case ResponseError.E_EMCLANNAMETAKEN:
                    type = ClanErrorPopup.ClansErrors.error_name_taken;
                    break;
                // Opens the bank screen but leaves type unchanged, so the generic cannot-create
                // popup is still shown as well.
                case ResponseError.E_EMNOTENOUGHMONEY:
                    MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Bank, null);
                    break;
            }
            ClanErrorPopup.Create(type, code.ToString());
        });
        return softHolder;
    }

    /// <summary>
    /// On success, clearing MyClanInstance makes OnMyClanReset post LeftClan and reset the stored
    /// clan id; failures reach onError with no popup, unlike LeaveClan.
    /// </summary>
    public void RemoveClan(ErrorCallback onError)
    {
        RestApiClient.ClanResource.RemoveClan(delegate
        {
            MyClanInstance = null;
        }, onError);
    }
    /// <summary>
    /// Same success path as RemoveClan; on failure it calls onError if given and then shows the
    /// cannot-leave popup.
    /// </summary>
    public void LeaveClan(ErrorCallback onError)
    {
        RestApiClient.ClanResource.LeaveClan(delegate
        {
            MyClanInstance = null;
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            if (onError != null)
            {
                onError(status, code, message);
            }
            ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_leave, code.ToString());
        });
    }
    /// <summary>
    /// Serves members of the player's own clan from the cached member list and asks the server only
    /// for anyone else.
    /// </summary>
    public void GetPlayerProfile(string playerId ,Action<PlayerProfile> onSuccess, ErrorCallback onError = null)
    {
        if (IsClanMember)
        {
            ClanPlayerProfileWrapper clanProfile = MyClanInstance.GetClanMemberById(playerId);
            if (clanProfile != null)
            {
                onSuccess.SafeInvoke(clanProfile);
                return;
            }
        }

        // Asks for a single id; an empty or null Players list gives onSuccess a null profile.
        RestApiClient.FriendResource.GetFriendsInfo(new List<string> { playerId }, delegate (GetPlayersResponse resp)
        {
            PlayerProfile player = null;
            if (resp.Players != null && resp.Players.Count > 0)
            {
                player = resp.Players[0];
            }
            onSuccess.SafeInvoke(player);
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            if (onError != null)
            {
                onError(status, code, message);
            }
        });
    }
    /// <summary>
    /// On success the personal invite and request list is reloaded so the new request appears; on
    /// failure, codes without a case show error_unknown.
    /// </summary>
    public Holder SendJoinRequest(long clanId, string source, Action onSuccess, Action onError = null)
    {
        var softHolder = new SimpleHolder();
        _holderSendJoidRequest = RestApiClient.ClanResource.CreateJoinToClanRequest(clanId, source, delegate
        {
            softHolder.SafeDeliver(onSuccess);
            _holderSendJoidRequest.SafeRelease();
            UpdateMyInvitesAndRequestsUnified();
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            softHolder.SafeDeliver(onError);
            _holderSendJoidRequest.SafeRelease();
            ClanErrorPopup.ClansErrors type = ClanErrorPopup.ClansErrors.error_unknown;
            switch (code)
            {
                case ResponseError.E_ECLANLEVELREQUIREMENTSARENOTMET:
                    type = ClanErrorPopup.ClansErrors.error_lvl_too_low_request;
                    break;
                case ResponseError.E_EPLAYERALREADYCLANMEMBER:
                    type = ClanErrorPopup.ClansErrors.error_already_clan_member_request;
                    break;
                case ResponseError.E_ECLANISFULL:
                    type = ClanErrorPopup.ClansErrors.error_clan_full_request;
                    break;
                case ResponseError.E_ECLANREQUESTLIMITEXCEEDED:
                    type = ClanErrorPopup.ClansErrors.error_request_limit_exceeded;
                    break;
                case ResponseError.E_ECLANNOTFOUND:
                    type = ClanErrorPopup.ClansErrors.note_disbanded;
                    break;
                case ResponseError.E_EWRONGCLAN:
                    type = ClanErrorPopup.ClansErrors.error_irrelevant_clan_candidate;
                    break;
            }
            ClanErrorPopup.Create(type, code.ToString());
        });
        return softHolder;
    }

    /// <summary>
    /// On success the request is dropped from the local list and a ClanParticipantLeaved notice is
    /// posted to the inbox before the caller is notified.
    /// </summary>
    public Holder CancelJoinRequest(long clanId, string source, Action onSuccess = null, Action onError = null)
    {
        var softHolder = new SimpleHolder();
        _holderCancelJoinRequest = RestApiClient.ClanResource.CancelJoinToClanRequest(clanId, source, delegate
        {
            _holderCancelJoinRequest.SafeRelease();
            RequestsAndInvites.Remove(clanId, InviteRequestType.Request);
            MailMessenger.AddMessageToInbox(new LocalClanMailMessage(NotificationType.ClanParticipantLeaved));
            softHolder.SafeDeliver(onSuccess);
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            softHolder.SafeDeliver(onError);
            _holderCancelJoinRequest.SafeRelease();
            ClanErrorPopup.ClansErrors type = ClanErrorPopup.ClansErrors.error_cant_revoke_request;
            // A missing clan means it was disbanded, so the disbanded note replaces the generic
            // message and the same leaved notice is posted as on success.
            if (code == ResponseError.E_ECLANNOTFOUND)
            {
                type = ClanErrorPopup.ClansErrors.note_disbanded;
                MailMessenger.AddMessageToInbox(new LocalClanMailMessage(NotificationType.ClanParticipantLeaved));
            }
            ClanErrorPopup.Create(type, code.ToString());
        });
        return softHolder;
    }
    /// <summary>
    /// Accepting makes the player a member on the server, so clan details are reloaded, which sets
    /// MyClanInstance and fires OnMyClanUpdated when they arrive.
    /// </summary>
    public Holder AcceptInviteToClan(long clanId, string source, Action onSuccess = null, Action onError = null)
    {
        var softHolder = new SimpleHolder();
        _holderAcceptInviteToClan = RestApiClient.PlayerResource.AcceptInviteToClan(clanId, source, delegate (AcceptInviteToClanResponse success)
        {
            UpdateMyClanDetails();
            MailMessenger.AddMessageToInbox(new LocalClanMailMessage(NotificationType.ClanInvited));
            softHolder.SafeDeliver(onSuccess);
            _holderAcceptInviteToClan.SafeRelease();
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            softHolder.SafeDeliver(onError);
            _holderAcceptInviteToClan.SafeRelease();
            ClanErrorPopup.ClansErrors type = ClanErrorPopup.ClansErrors.error_cant_accept_invite;
            switch (code)
            {
                case ResponseError.E_ECLANLEVELREQUIREMENTSARENOTMET:
                    type = ClanErrorPopup.ClansErrors.error_lvl_too_low_invite;
                    break;
                case ResponseError.E_EPLAYERALREADYCLANMEMBER:
                    type = ClanErrorPopup.ClansErrors.error_already_clan_member_invite;
                    break;
                case ResponseError.E_ECLANISFULL:
                    type = ClanErrorPopup.ClansErrors.error_clan_full_accept_invite;
                    break;
                case ResponseError.E_ECLANREQUESTLIMITEXCEEDED:
                    type = ClanErrorPopup.ClansErrors.error_request_limit_exceeded;
                    break;
                case ResponseError.E_ECLANNOTFOUND:
                    type = ClanErrorPopup.ClansErrors.note_disbanded;
                    break;
            }
            ClanErrorPopup.Create(type, code.ToString());
        });
        return softHolder;
    }
    /// <summary>
    /// On success the local invite is marked REJECTED rather than removed, and a
    /// ClanParticipantLeaved notice is posted to the inbox.
    /// </summary>
    public Holder RejectInviteToClan(long clanId, string source, Action onSuccess, Action onError)
    {
        var softHolder = new SimpleHolder();
        _holderRejectInvite = RestApiClient.PlayerResource.RejectInviteToClan(clanId, source, delegate
        {
            _holderRejectInvite.SafeRelease();
            softHolder.SafeDeliver(onSuccess);
            ClanInviteRequestUnified invite = RequestsAndInvites.Get(clanId, InviteRequestType.Invite);
            if (invite != null)
            {
                invite.Status = ClanMembershipStatus.REJECTED;
            }
            MailMessenger.AddMessageToInbox(new LocalClanMailMessage(NotificationType.ClanParticipantLeaved));
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            _holderRejectInvite.SafeRelease();
            softHolder.SafeDeliver(onError);
            ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_reject_invite, code.ToString());
        });
        return softHolder;
    }
    /// <summary>
    /// Fire-and-forget form without callbacks, used by the mail handlers and SendJoinRequest.
    /// </summary>
    public void UpdateMyInvitesAndRequestsUnified()
    {
        UpdateMyInvitesAndRequestsUnified(null, null, null);
    }
    /// <summary>
    /// Returns null for clan members, so callers must allow for a null holder; otherwise it fetches
    /// invites first and then requests, chaining the second call inside the first's success.
    /// </summary>
    public Holder UpdateMyInvitesAndRequestsUnified(Action onSuccess, ErrorCallback onGetInvitesError, ErrorCallback onGetRequestError)
    {
        if (IsClanMember)
        {
            return null;
        }
        Holder softHolder = new SimpleHolder();
        _inviteRequestHolder = GetMyInvitesToClan(0, DefaultAmountOfRowsToFetch, delegate (List<PlayerInviteToClan> successInvites)
        {
            // The list is replaced only once invites arrive, so the old list stays visible until
            // then; if the request step fails, the new list holds invites only.
            RequestsAndInvites = new RequestsAndInvitesList();
            successInvites.ForEach(delegate (PlayerInviteToClan l)
            {
                ClanInviteRequestUnified unified = new ClanInviteRequestUnified(l);
                RequestsAndInvites.Add(unified.ClanTarget.Id, unified);
            });
            // The field is pointed at the second request, so End cancels whichever stage is still
            // pending.
            this._inviteRequestHolder = GetMyRequestsToClan(0, DefaultAmountOfRowsToFetch, delegate (List<PlayerRequestToClan> successRequests)
            {
                successRequests.ForEach(delegate (PlayerRequestToClan l)
                {
                    ClanInviteRequestUnified unified = new ClanInviteRequestUnified(l);
                    RequestsAndInvites.Add(unified.ClanTarget.Id, unified);
                });
                softHolder.SafeDeliver(onSuccess);
                _inviteRequestHolder = null;
            }, delegate (int status, ResponseError code, ErrorMessage message)
            {
                if (onGetRequestError != null && softHolder.SafeCheck())
                {
                    onGetRequestError(status, code, message);
                }
                _inviteRequestHolder = null;
                // After reporting the error, the caller's holder is released so a later success
                // cannot reach it.
                Holder.SafeRelease(ref softHolder);
            });
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            if (onGetInvitesError != null && softHolder.SafeCheck())
            {
                onGetInvitesError(status, code, message);
            }
            _inviteRequestHolder = null;
            Holder.SafeRelease(ref softHolder);
        });
        return softHolder;
    }

    /// <summary>
    /// Goes through the MyClanInstance setter, so the usual change detection, persistence and
    /// events run.
    /// </summary>
    public void SetMyClanDetails(MyClan newMyClan)
    {
        MyClanInstance = newMyClan;
    }
    private void UpdateMyClanDetails()
    {
        UpdateMyClanDetails(null, null);
    }
    /// <summary>
    /// Each call registers its own holder and callbacks, but only one GetClanDetails request is
    /// sent at a time; for example, three calls made while a request is pending produce one request
    /// and three callbacks.
    /// </summary>
    public Holder UpdateMyClanDetails(Action onSuccess, ErrorCallback onError)
    {
        Holder holder = new SimpleHolder();
        _onUpdatedClanDetails.Add(new HolderToCallback
        {
            Callback = onSuccess,
            ErrorCallback = onError,
            Holder = holder
        });
        if (!this._clanDetails.SafeCheck())
        {
            this._clanDetails = RestApiClient.ClanResource.GetClanDetails(new Action<GetClanDetailsResponse>(this.OnClanDetailsRetrievingSuccess), new ErrorCallback(this.OnClanDetailsRetrievingError));
        }
        return holder;
    }
    /// <summary>
    /// IsInited turns true after the first successful details load, whether or not the player has a
    /// clan.
    /// </summary>
    private void OnClanDetailsRetrievingSuccess(GetClanDetailsResponse success)
    {
        IsInited = true;
        if (success.Clan == null)
        {
            MyClanInstance = null;
        }
        else
        {
            // The first clan is built new and goes through the setter's full change detection;
            // after that the same MyClan is refreshed in place, and Refresh's result becomes
            // OnMyClanReset's forceRebuild.
            if (_myClanInstance == null)
            {
                MyClanInstance = new MyClan(success.Clan);
            }
            else
            {
                OnMyClanReset(_myClanInstance, _myClanInstance.Refresh(success.Clan));
            }
        }
        this._clanDetails = null;
        // The set is swapped out before the callbacks run, so any callback that calls
        // UpdateMyClanDetails again joins the next request instead of the set being drained.
        HashSet<HolderToCallback> oldCallbacks = _onUpdatedClanDetails;
        this._onUpdatedClanDetails = new HashSet<HolderToCallback>();
        foreach (HolderToCallback model in oldCallbacks)
        {
            if (model.Holder.SafeCheck() && model.Callback != null)
            {
                model.Callback();
            }
        }
    }
    /// <summary>
    /// Same drain as on success, except each caller's ErrorCallback runs, and only while its holder
    /// is still held.
    /// </summary>
    private void OnClanDetailsRetrievingError(int status, ResponseError code, ErrorMessage message)
    {
        this._clanDetails = null;
        HashSet<HolderToCallback> oldCallbacks = _onUpdatedClanDetails;
        this._onUpdatedClanDetails = new HashSet<HolderToCallback>();
        foreach (HolderToCallback model in oldCallbacks)
        {
            if (model.Holder.SafeCheck() && model.ErrorCallback != null)
            {
                model.ErrorCallback(status, code, message);
            }
        }
    }
    /// <summary>
    /// Compares the stored clan with the new one to decide rebuild and which inbox message to post.
    /// Tracing it: none to clan X gives rebuild true and GotClan; X to none gives rebuild true and
    /// LeftClan; clan id 1 to id 2 gives GotClan, with rebuild true only if MyRole differs.
    /// </summary>
    private void OnMyClanReset(MyClan myClanNew, bool forceRebuild = false)
    {
        // With forceRebuild true, all comparisons are skipped and _myClanInstance is not
        // reassigned; this is the in-place Refresh path, where the argument is already the stored
        // object.
        bool rebuild = forceRebuild;
        MyClanStateChanged inboxMessage = null;
        if (!rebuild)
        {
            if (IsClanMember && myClanNew != null)
            {
                if (_myClanInstance.Id != myClanNew.Id)
                {
                    inboxMessage = OnJoinedClan();
                }
                rebuild = _myClanInstance.MyRole != myClanNew.MyRole;
            }
            else
            {
                if (IsClanMember != (myClanNew != null))
                {
                    rebuild = true;
                }
                if (!IsClanMember)
                {
                    if (myClanNew != null)
                    {
                        inboxMessage = OnJoinedClan();
                    }
                }
                else
                {
                    if (myClanNew == null)
                    {
                        inboxMessage = OnLeftClan();
                    }
                }
            }

            // Assigned only after the comparisons, since they read the old clan through
            // _myClanInstance and IsClanMember.
            _myClanInstance = myClanNew;
        }

        Player.UpdateNetworkName();
        if (myClanNew != null)
        {
            long storedClanId = 0L;
            // TryParse leaves 0 when the stored value is missing or unreadable, so any real clan
            // id counts as a change.
            long.TryParse(PlayerPrefs.GetString("clans_id", "0"), out storedClanId);
            if (storedClanId != myClanNew.Id)
            {
                // A clan id that differs from the stored one is saved and triggers MarkAsViewed;
                // unchanged ids skip both.
                PlayerPrefs.SetString("clans_id", myClanNew.Id.ToString());
                MarkAsViewed();
            }
        }
        else
        {
            PlayerPrefs.SetString("clans_id", "0");
        }

        // Listeners see the updated state before the inbox message is posted.
        if (OnMyClanUpdated != null)
        {
            OnMyClanUpdated.Invoke(IsClanMember, rebuild);
        }
        if (inboxMessage != null)
        {
            MailMessenger.AddMessageToInbox(inboxMessage);
        }
    }
    private MyClanStateChanged OnJoinedClan()
    {
        return new MyClanStateChanged(MyClanState.GotClan);
    }
    /// <summary>
    /// Leaving also stamps the viewed time, so nothing from the old clan still counts as unseen.
    /// </summary>
    private MyClanStateChanged OnLeftClan()
    {
        MarkAsViewed();
        return new MyClanStateChanged(MyClanState.LeftClan);
    }

    /// <summary>
    /// Gives 0 outside a clan; inside one, it expects GetClanMemberById to find the local player.
    /// </summary>
    public long ClanEntryTime
    {
        get { return _myClanInstance != null? _myClanInstance.GetClanMemberById(Player.id).ClanEntryTime : 0; }
    }

    /// <summary>
    /// False outside a clan; inside one, it needs the same member lookup as ClanEntryTime.
    /// </summary>
    public bool GiftsAvailable
    {
        get { return _myClanInstance != null && _myClanInstance.GetClanMemberById(Player.id).GiftsAvailable; }
    }

    /// <summary>
    /// The setter is private and only runs OnMyClanReset, which does the actual assignment.
    /// </summary>
    public MyClan MyClanInstance
    {
        get
        {
            return _myClanInstance;
        }
        private set
        {
            OnMyClanReset(value);
        }
    }    

    public bool IsClanMember
    {
        get { return _myClanInstance != null; }
    }

    /// <summary>
    /// Counts only the player's own join requests that are not REJECTED; invites are never counted.
    /// </summary>
    public int GetActiveRequestsCount()
    {
        int count = 0;
        foreach (ClanInviteRequestUnified i in RequestsAndInvites.list)
        {
            if (i.Type == InviteRequestType.Request && i.Status != ClanMembershipStatus.REJECTED)
            {
                count++;
            }
        }
        return count;
    }

    public RequestsAndInvitesList RequestsAndInvites { get; private set; }

    public event Action<GetClanSettingsResponse> OnClanSettingsChanged;

    /// <summary>
    /// Falls back to the static defaults until settings load. The setter ignores a reference to the
    /// same object and raises the event on MenuContext.ClanController, not on this instance.
    /// </summary>
    public static GetClanSettingsResponse ClanSettings
    {
        get
        {
            if (_clanSettings == null)
            {
                return _defaultSettings;
            }
            return _clanSettings;
        }
        private set
        {
            if (_clanSettings == value)
            {
                return;
            }

            _clanSettings = value;
            if (MenuContext.ClanController != null && MenuContext.ClanController.OnClanSettingsChanged != null)
            {
                MenuContext.ClanController.OnClanSettingsChanged(value);
            }
        }
    }

    /// <summary>
    /// True once any server settings have been stored; the fallback defaults do not count.
    /// </summary>
    public static bool SettingsLoaded
    {
        get { return _clanSettings != null; }
    }

    /// <summary>
    /// Refreshes clan details on regaining focus, but only after the player has loaded.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus && Player.isLoaded)
        {
            UpdateMyClanDetails();
        }
    }
    /// <summary>
    /// Removes only the stored key; _lastModificationViewed in memory keeps its value until Begin
    /// reads PlayerPrefs again.
    /// </summary>
    public void ClearMark()
    {
        PlayerPrefs.DeleteKey("clans_last_modification_viewed");
    }

    /// <summary>
    /// One server-time request at a time; the stamp uses server time rather than the device clock,
    /// and on success the clan badge is cleared too. A failure just clears the holder, leaving the
    /// old stamp.
    /// </summary>
    public void MarkAsViewed()
    {
        if (this._serverTimeHolder != null)
        {
            return;
        }
        this._serverTimeHolder = RestApiClient.CommonResource.GetServerTime(delegate (ServerTime time)
        {
            this._serverTimeHolder = null;
            this.LastModificationViewed = time.ServerTimeMillis;
            if (MenuContext.BadgesUpdateService != null)
            {
                MenuContext.BadgesUpdateService.clanBadge = 0;
            }
        }, delegate (int status, ResponseError code, ErrorMessage message)
        {
            this._serverTimeHolder = null;
        });
    }

    /// <summary>
    /// The setter writes through to PlayerPrefs under the same key that Begin reads.
    /// </summary>
    public long LastModificationViewed
    {
        get
        {
            return this._lastModificationViewed;
        }
        private set
        {
            this._lastModificationViewed = value;
            PlayerPrefs.SetString("clans_last_modification_viewed", this._lastModificationViewed.ToString());
        }
    }

    /// <summary>
    /// True only inside a clan with more than one participant; for example, 2 participants gives
    /// true and 1 gives false.
    /// </summary>
    public bool HasMembersExceptMe()
    {
        return IsClanMember && this.MyClanInstance.Participants.Count > 1;
    }

    private const string _lastModificationViewedTag = "clans_last_modification_viewed";
    private const string _clanIdKey = "clans_id";
    /// <summary>
    /// In-memory copy of the last-viewed server time in milliseconds, loaded in Begin.
    /// </summary>
    private long _lastModificationViewed;
    /// <summary>
    /// The pending settings-retry coroutine, or null; the success and failure handlers stop it
    /// before replacing it.
    /// </summary>
    private Coroutine _aquireClanSettingsCoroutine;

    /// <summary>
    /// Holders of in-flight requests, set back to null by their callbacks; SafeCheck on them tells
    /// whether a request is still pending.
    /// </summary>
    private Holder _clanSettingsLoading;
    private Holder _clanCreation;
    private Holder _inviteRequestHolder;
    private Holder _clanDetails;
    private Holder _serverTimeHolder;

    /// <summary>
    /// Holders for join and invite actions, released inside their own success and failure
    /// callbacks.
    /// </summary>
    private Holder _holderCancelJoinRequest;
    private Holder _holderSendJoidRequest;
    private Holder _holderAcceptInviteToClan;
    private Holder _holderRejectInvite;

    /// <summary>
    /// Pairs a caller's holder with its callbacks; with no Equals override, the set compares
    /// entries by reference, so every call adds its own entry.
    /// </summary>
    class HolderToCallback
    {
        public Holder Holder;
        public Action Callback;
        public ErrorCallback ErrorCallback;
    }
}
