/*
 * Receives push notification payloads and turns their invite keys into squad and duel mail
 * messages. It also keeps a device push token attached to the player's server profile. Begin waits
 * for the player to load, then runs Init, Register(false) and a polling coroutine once. Every 5
 * seconds the coroutine calls the subclass's FetchToken, tries AttachToken and calls
 * CheckNotifications. The token is held in the Token property and saved to PlayerPrefs, and that
 * same PlayerPrefs entry decides whether an incoming internal mail message opens the push
 * confirmation popup. End unsubscribes, stops polling and releases any pending attach request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Utils;
using GameUI;
using UnityEngine;
using AbstractResource = BattleMechs.Client.AbstractResource;

public abstract class AbstractPushService : global::Game.Core.Service, global::Game.Mail.IMailSubscriber<global::Game.Mail.InternalMailMessage>
{
    public abstract void Register(bool manual);

    /// <summary>
    /// Runs at most once per instance, because _initCalled is set right after Init and End does not
    /// clear it. Later playerLoadedEvent firings therefore do nothing, and Register and StartCheck
    /// always follow Init.
    /// </summary>
    protected void OnPlayerLoaded()
    {
        if (!_initCalled)
        {
            Init();
            _initCalled = true;
            Register(false);
            StartCheck();
        }
    }   
    
    /// <summary>
    /// A payload with PROFILE_ID is dropped unless that value equals Player.id; a payload without
    /// PROFILE_ID is handled for any player. Squad and duel keys are checked independently, so one
    /// payload carrying both yields two inbox messages.
    /// </summary>
    protected void OnPushReceived(IDictionary userData)
    {
        if (userData.Contains("PROFILE_ID") && !Player.id.Equals(userData["PROFILE_ID"]))
        {
            return;
        }

        if (userData.Contains(SquadIdKey))
        {
            var squadId = userData[SquadIdKey] as string;
            var inviteData = ExtractInviteData(userData);
			MailMessenger.AddMessageToInbox(new SquadInviteMailMessage(squadId, inviteData));
        }

        if (userData.Contains(DuelIdKey))
        {
            var duelId = userData[DuelIdKey] as string;
            var teamId = ExtractIntValue(userData, TeamIdKey, -1);
            var inviteData = ExtractInviteData(userData);
            // A TeamId of zero or above makes this a teammate invite, and a missing TeamId keeps
            // -1 and gives an opponent invite. A TeamId that is present but unparseable comes back
            // as 0 from ExtractIntValue, so it counts as a teammate invite.
            if (teamId >= 0)
			{
				MailMessenger.AddMessageToInbox(new DuelInviteMateMailMessage(duelId, teamId, inviteData));
            }
            else
			{
				MailMessenger.AddMessageToInbox(new DuelInviteOpponentMailMessage(duelId, inviteData));
            }
        }

        bool isInboxId = userData.Contains("INBOX_ID");
        if (isInboxId || userData.Contains("PURHCASE_GIFT_PREM"))
        {
            // Inbox and gift payloads only trigger a light profile reload, and both callbacks are
            // empty, so the result of that reload is not acted on here.
            Player.LoadLightInfo(() => {}, fail => {});
        }
    }

    /// <summary>
    /// Missing keys fall back to empty strings, to port 5055, and, for ActualTo, to the current
    /// local time derived from server time.
    /// </summary>
    private InviteData ExtractInviteData(IDictionary userData)
    {
        DateTime actualTo = ExtractActualTo(userData);
        var masterServerAddress = ExtractField(userData, MasterServerAddressKey, string.Empty);
        var masterServerPort = ExtractIntValue(userData, MasterServerPortKey, 5055);
        string inviterId = ExtractField(userData, InviterIdKey, string.Empty);
        string inviteId = ExtractField(userData, InviteIdKey, string.Empty);
        var clientVersion = ExtractField(userData, ClientVersionKey, string.Empty);
        string store = ExtractField(userData, StoreKey, string.Empty);
        var inviteData = new InviteData
        {
            ActualTo = actualTo,
            MasterServerPort = masterServerPort,
            MasterServerAddress = masterServerAddress,
            ResponsibleId = inviterId,
            InviteId = inviteId,
            ClientVersion = clientVersion,
            Store = store
        };
        return inviteData;
    }

    /// <summary>
    /// ActualTo holds milliseconds since the Unix epoch as a string, so "60000" gives 1970-01-01
    /// 00:01:00 UTC. A value that is not a string or fails to parse leaves msActualTo at 0, which
    /// gives the epoch itself.
    /// </summary>
    private DateTime ExtractActualTo(IDictionary userData)
    {
        DateTime actualTo;
        if (userData.Contains(ActualToKey))
        {
            double msActualTo;
            double.TryParse(userData[ActualToKey] as string, out msActualTo);
            actualTo = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(msActualTo);
        }
        else
        {
            actualTo = ServerTimeUtils.LocalTimeFromServerTime();
        }

        return actualTo;
    }

    /// <summary>
    /// The default applies only when the key is absent. If the key is present, TryParse overwrites
    /// value, so a non-string or unparseable entry yields 0 rather than defaultValue.
    /// </summary>
    private int ExtractIntValue(IDictionary userData, string key, int defaultValue)
    {
        var value = defaultValue;
        if (userData.Contains(key))
        {
            int.TryParse(userData[key] as string, out value);
        }
        return value;
    }

    protected void StartCheck()
    {
        // The handle is kept so that StopCheck, and End through it, can stop the polling loop.
        _checkCoroutine = ApplicationContext.CoroutineRunner.Start(CheckCoroutine());
    }

    protected void StopCheck()
    {
        if (_checkCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_checkCoroutine);
            _checkCoroutine = null;
        }
    }

    protected IEnumerator CheckCoroutine()
    {
        // One WaitForSeconds is reused for every pass. Because the wait comes first, the first
        // token check happens 5 seconds after start, and the loop ends only when the coroutine is
        // stopped.
        var wait = new WaitForSeconds(CheckPeriod);
        while (true)
        {
            yield return wait;
            FetchToken();
            AttachToken();
            CheckNotifications();
        }
    }

    /// <summary>
    /// Skips when the token is already attached, when there is no token, when the client is not yet
    /// authorised, or while an earlier request is still pending in _holder. Since the coroutine
    /// calls this every period, a skipped or failed attempt is retried on a later tick.
    /// </summary>
    protected void AttachToken()
    {
        if (_attached || !HasToken())
        {
            return;
        }
        
        if (!AbstractResource.IsAuthorised)
        {
            return;
        }

        if (_holder != null)
        {
            return;
        }

        // PushId is set before the request is sent, so it already holds the token whether the
        // request succeeds or fails.
        AbstractResource.PushId = Token;
        _holder = RestApiClient.PlayerResource.AttachPushId(Token, Localization.Language, OnAttachPushIdSuccess, OnAttachPushIdFailure);
    }
    
    /// <summary>
    /// Clearing _holder and setting _attached stops all further attach attempts for this instance.
    /// </summary>
    protected void OnAttachPushIdSuccess()
    {
        _holder = null;
        _attached = true;
    }
    
    /// <summary>
    /// Only the pending request is cleared; _attached stays false, so the next coroutine tick tries
    /// again.
    /// </summary>
    protected void OnAttachPushIdFailure(int status, ResponseError code, ErrorMessage message)
    {
        _holder = null;
    }

    /// <summary>
    /// The popup appears only for messages that have a PushLocKey, and only while PlayerPrefs holds
    /// no stored push token. The message is marked processed before the popup is created.
    /// </summary>
    public void MailReceived(InternalMailMessage message)
    {
        string lastPushTokenForNotAuthorizedUser = PlayerPrefs.GetString(PlayerPrefsKey);
        if (!string.IsNullOrEmpty(message.PushLocKey) && string.IsNullOrEmpty
                (lastPushTokenForNotAuthorizedUser))
        {
            MailMessenger.MarkMessageIsProcessed(message, true);
            PushConfirmationPopup.Create(message);
        }
    }

    private bool _initCalled;    
    private Holder _holder;    
    private Coroutine _checkCoroutine;
    private bool _attached;
    private string _token;

    public bool HasToken()
    {
        return !String.IsNullOrEmpty(Token);
    }

    /// <summary>
    /// Each assignment is written to PlayerPrefs and saved at once. The getter reads only the
    /// in-memory field, which starts out null, and never reads the stored value.
    /// </summary>
    public string Token
    {
        get { return _token; }
        private set
        {
            _token = value;
            PlayerPrefs.SetString(PlayerPrefsKey, _token);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Writes only when the token changes, so repeated identical tokens cause no PlayerPrefs save.
    /// A change to a non-empty token posts PushIdAcquiredMailMessage, while clearing the token
    /// posts nothing.
    /// </summary>
    public void SetToken(string newToken)
    {
        if (Token != newToken)
        {
            Token = newToken;
            if (!String.IsNullOrEmpty(newToken))
            {
                MailMessenger.AddMessageToInbox(new PushIdAcquiredMailMessage());
            }
        }
    }

    /// <summary>
    /// Granting stores 1 and revoking deletes the key. A missing key reads as 0, so access counts
    /// as not granted until it is set.
    /// </summary>
    public static bool IsAccessGranted
    {
        get { return PlayerPrefs.GetInt(AccessGrantedPrefsKey, 0) != 0; }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt(AccessGrantedPrefsKey, 1);
            }
            else
            {
                PlayerPrefs.DeleteKey(AccessGrantedPrefsKey);
            }
            PlayerPrefs.Save();
        }
    }

    private const string PlayerPrefsKey = "PushNotificationsToken";
    private const string AccessGrantedPrefsKey = "PushNotificationsAccess";
    /// <summary>
    /// Seconds between passes of CheckCoroutine.
    /// </summary>
    private const float CheckPeriod = 5.0f;

    private const string GameObjectName = "APNSServiceCallbacks";
    private GameObject _callbacksGameObject;

    /// <summary>
    /// If the player is already loaded, initialization runs now; otherwise it waits for
    /// playerLoadedEvent. The mail subscription is made in both cases.
    /// </summary>
    public override void Begin()
    {
        if (Player.isLoaded)
        {
            OnPlayerLoaded();
        }
        else
        {
            Player.playerLoadedEvent += OnPlayerLoaded;
        }

        MailMessenger.Subscribe<InternalMailMessage>(this);
    }

    /// <summary>
    /// Removing the playerLoadedEvent handler is harmless when Begin never added it. Polling stops
    /// before the pending attach request is released.
    /// </summary>
    public override void End()
    {
        Player.playerLoadedEvent -= OnPlayerLoaded;
        MailMessenger.Unsubscribe<InternalMailMessage>(this);
        StopCheck();
        Holder.SafeRelease(ref _holder);
    }

    public virtual void OnRegisterFailed(string error)
    {
        
    }
    
    protected abstract void Init();
    
    protected abstract void FetchToken();

    protected abstract void CheckNotifications();

    private const string SquadIdKey = "SquadId";
    private const string DuelIdKey = "DuelId";
    private const string TeamIdKey = "TeamId";
    private const string ClientVersionKey = "ClientVersion";
    private const string StoreKey = "Store";
    private const string MasterServerAddressKey = "MasterServerAddress";
    private const string MasterServerPortKey = "MasterServerPort";
    private const string InviterIdKey = "InviterId";
    private const string InviteIdKey = "InviteId";
    private const string ActualToKey = "ActualTo";

    /// <summary>
    /// Casts the stored object directly to T, so a present value of another type throws
    /// InvalidCastException instead of falling back to defaultValue.
    /// </summary>
    private T ExtractField<T>(IDictionary dictionary, string key, T defaultValue = default(T))
    {
        return dictionary.Contains(key)
            ? (T)dictionary[key]
            : defaultValue;
    }
}
