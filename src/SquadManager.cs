/*
 * Holds the player's current squad and wraps the squad API created in Begin. Every squad change
 * goes through ResetSquadInstance, which locks or unlocks the current master server, publishes
 * squadId as a Photon player property, posts SquadInstanceChangedMessage, raises id and leadership
 * events, and keeps the squad id in PlayerPrefs. Squad events from the server are relayed to C#
 * events and drive screen switches and match loading. The saved squad id, change time and
 * per-squad last game id let the player rejoin after a battle or after a restart.
 */
using System;
using Game.Core;
using Game.Mail;
using Game.Team;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Message;
using UnityEngine;
using Squad = BattleMechs.Client.Api.V1.Squads2.Squad;

public class SquadManager : Service, ISquadManager, ISquadEventsListener
{
    /// <summary>
    /// Released in End through Holder.SafeRelease.
    /// </summary>
    private Holder _holder;

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check. The new
    /// modifier hides the base member of the same name.
    /// </summary>
    public new event Action OnSquadUpdated = () => { };
    public event Action OnReceiveKick = () => { };

    public event Action OnSquadLeaderEndMatching = () => { };
    public event Action OnSquadLeaderStartMatching = () => { };
    public event Action<bool> OnPlayerLeadershipStatusChanged = a => { };

    public event Action<bool> OnSquadIdChanged = a => { };

    private SquadResources _squadAPI;
    private ISquad _squad;
    
    private string _reasonOfDisband;
    /// <summary>
    /// The last-game-id key is the prefix joined with a squad id; for squad abc it becomes
    /// LastSquadGameIdabc. The constants are public so SquadRejoinableStrategy can read the change
    /// time.
    /// </summary>
    public const string _lastSquadIdKey = "SquadId";
    public const string _lastSquadTimeKey = "SquadChangeTime";
    public const string _lastGameIdKey = "LastSquadGameId";

    public SquadManager() { }

    public ISquad Squad
    {
        get { return _squad; }
        // The old instance is passed in and savePrefs is false, so assigning null also deletes the
        // saved prefs.
        set { ResetSquadInstance(value, _squad, false); }
    }

    /// <summary>
    /// The server lock is released for any existing squad before replacement and taken again for a
    /// non-null new one. savePrefs matters only when the new instance is null: true keeps the saved
    /// ids for a later rejoin. The old instance is unsubscribed last, after the events have fired.
    /// </summary>
    private void ResetSquadInstance(ISquad newSquadInstance, ISquad oldSquadInstance, bool savePrefs)
    {
        if (_squad != null)
        {
            ApplicationContext.MasterServerManager.UnlockCurrentServer();
        }

        _squad = newSquadInstance;

        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        properties.Add("squadId", newSquadInstance != null ? newSquadInstance.SquadID : null);
        PhotonNetwork.SetPlayerCustomProperties(properties);

        MailMessenger.AddMessageToInbox(new SquadInstanceChangedMessage());

        // HasActiveSquad already sees the new instance here. Example: the player led the old squad
        // and is a plain member of a new squad with a different id, giving OnSquadIdChanged(true)
        // and then OnPlayerLeadershipStatusChanged(false).
        if (HasActiveSquad && oldSquadInstance != null)
        {
            var leadershipStatusChanged = (newSquadInstance.IsLeader(Player.id) != oldSquadInstance.IsLeader(Player.id));

            if (!newSquadInstance.SquadID.Equals(oldSquadInstance.SquadID))
            {
                OnSquadIdChanged(leadershipStatusChanged);
            }

            if (leadershipStatusChanged)
            {
                var isLeadershipStatusChanged = OnPlayerLeadershipStatusChanged;
                isLeadershipStatusChanged(newSquadInstance.IsLeader(Player.id));
            }
        }

        if (newSquadInstance != null)
        {
            newSquadInstance.Initialize();
            ApplicationContext.MasterServerManager.LockCurrentServer();

            // Only the squad id is stored here; SquadChanged writes the change time.
            PlayerPrefs.SetString(_lastSquadIdKey, newSquadInstance.SquadID);
        }
        else if (!savePrefs)
        {
            DeletePlayerPrefs();
        }

        if (oldSquadInstance != null)
        {
            oldSquadInstance.Unsubscribe();
        }
    }

    public static bool HasActiveSquad
    {
        get
        {
            // True only when PlayerContext's manager holds a squad with a non-empty id.
            return PlayerContext.SquadManager != null
                && PlayerContext.SquadManager.Squad != null
                && !string.IsNullOrEmpty(PlayerContext.SquadManager.Squad.SquadID);
        }
    }

    public string ReasonOfDisband
    {
        get { return _reasonOfDisband; }
        private set { _reasonOfDisband = value; }
    }

    #region Service implementation

    public override void Begin()
    {
        _squadAPI = new SquadResources();
    }

    public override void End()
    {
        // savePrefs is true, so the saved squad and game ids survive shutdown for
        // RejoinAfterReboot.
        ResetSquadInstance(null, _squad, true);

        Holder.SafeRelease(ref _holder);
    }

    public Holder Create(Action onSuccess, ErrorCallback onCreateFailed)
    {
        Action<CreateSquadResponse> handler = createResponce =>
        {
            JoinSquadSuccess(createResponce.State, createResponce.SquadId);
            
            if (onSuccess != null)
            {
                onSuccess();
            }
        };

        // The matchmaking level is refreshed first so the API receives the current value.
        Player.UpdatePlayerMatchmakingLevel();

        return _squadAPI.Create(MatchMakingController.GetPlayerLevel(), handler, onCreateFailed);
    }

    public Holder Join(string squadId, Action onJoinSuccess, ErrorCallback onJoinFailed)
    {
        Action<JoinSquadResponse> handler = joinResponce =>
        {
            // Unlike Create, the squad id comes from the argument, not the response.
            JoinSquadSuccess(joinResponce.State, squadId);

            if (onJoinSuccess != null)
            {
                onJoinSuccess();
            }
        };

        Player.UpdatePlayerMatchmakingLevel();

        return _squadAPI.AcceptInvite(squadId, MatchMakingController.GetPlayerLevel(), handler, onJoinFailed);
    }

    public Holder Invite(string playerID, Relation relation, Action onSuccess, ErrorCallback onInviteFailed = null)
    {
        if (onSuccess == null)
        {
            onSuccess = () => { };
        }

        // A Squad.Refresh is appended so squad state is reloaded after a successful invite; _squad
        // must be set at this point.
        onSuccess += () => { Squad.Refresh(); };
        return _squadAPI.Invite(playerID, _squad.SquadID, relation, onSuccess, onInviteFailed);
    }

    public Holder RejectInvite(string squadID, Action onSuccess, ErrorCallback onCancelInviteFailed, InviteRejectionReason reason)
    {
        return _squadAPI.RejectInvite(squadID, onSuccess, onCancelInviteFailed, reason);
    }

    public Holder Leave(Action onSuccess = null, Action onFail = null)
    {
        // The Photon squadId property is cleared at once, before the server answers.
        var properties = new ExitGames.Client.Photon.Hashtable();

        properties.Add("squadId", null);
        PhotonNetwork.SetPlayerCustomProperties(properties);

        Action leaveSquadSuccess = () =>
        {
            if (onSuccess != null)
            {
                onSuccess();
            }

            // The hangar connection is rebuilt whether the leave succeeds or fails.
            ApplicationContext.HangarClient.ReconnectToCurrent(null, null, true);
        };
        
        Action leaveSquadFail = () =>
        {
            if (onFail != null)
            {
                onFail();
            }

            ApplicationContext.HangarClient.ReconnectToCurrent(null, null, true);
        };

        // With no active squad, no request is made and null is returned. Either way, Squad is set
        // to null at once, which unlocks the server and deletes the saved prefs.
        var holder = HasActiveSquad ? Squad.Leave(leaveSquadSuccess, leaveSquadFail) : null;

        Squad = null;

        return holder;
    }

    public Holder RejoinAfterBattle(Action onRejoinSuccess, ErrorCallback onRejoinFailed)
    {
        // Without a squad, only the hangar connection is rebuilt.
        if (!HasActiveSquad)
        {
            ApplicationContext.HangarClient.ReconnectToCurrent(null, null, true);
            return null;
        }
        
        if (onRejoinSuccess != null)
        { 
            // DeleteLastGameId is chained so the saved game id is cleared once the rejoin
            // succeeds.
            onRejoinSuccess += DeleteLastGameId;
        }
        else
        {
            onRejoinSuccess = DeleteLastGameId;
        }

        // The server is contacted only when the squad is in a game or the player is still marked
        // in battle; otherwise success is reported immediately.
        if (Squad.Squad.InGame != null || Squad.IsPLayerInBattle(Player.id))
        {
            Player.UpdatePlayerMatchmakingLevel();

            return _squadAPI.RejoinAfterBattle(Squad.SquadID, LastGameId, MatchMakingController.GetPlayerLevel(), onRejoinSuccess, onRejoinFailed);
        }

        onRejoinSuccess();
        return null;
    }

    private string GetPlayerSquadId(PhotonPlayer player)
    {
        // A missing property gives an empty string, and a non-string value gives null.
        return player.customProperties.ContainsKey("squadId") ? player.customProperties["squadId"] as string : string.Empty;
    }

    public void SetSquadMembershipState(Game.Team.ISquadMember squadMember, PhotonPlayer player)
    {
        var squadId = GetPlayerSquadId(player);
        // True only when an active squad exists and its id equals the one the player published.
        squadMember.IsInMySquad = HasActiveSquad && Squad.SquadID.Equals(squadId);
        squadMember.SquadId = squadId;
    }

    public void SquadChanged()
    {
        OnSquadUpdated();
        // The change time is read back by SquadRejoinableStrategy.GetTimeDiff.
        PlayerPrefs.SetString(_lastSquadTimeKey, ServerTimeUtils.currentServerTime.ToString());
    }

    public void ReceiveKick()
    {
        // A localization key for the disband message.
        ReasonOfDisband = "squad/dialogs_playerkicked";
        OnReceiveKick();
    }

    public void SquadLeaderEndMatching()
    {
        OnSquadLeaderEndMatching();
    }

    public void SquadLeaderStartMatching()
    {
        OnSquadLeaderStartMatching();
        GotoMatchmakingScreen();
    }

    public void MatchOpen()
    {
        TryGoToMatch();
    }

    public void PlayerLeadershipStatusChanged(bool status)
    {
        OnPlayerLeadershipStatusChanged(status);
    }

    #endregion

    private void JoinSquadSuccess(BattleMechs.Client.Api.V1.Squads2.Squad squadInstance, string squadID)
    {
        Squad = new MySquad(squadID, squadInstance, _squadAPI, this);
    }

    private void TryGoToMatch()
    {
        if (!SquadManager.HasActiveSquad || PlayerContext.SquadManager.Squad.Squad.InGame == null)
        {
            return;
        }

        var gameInfo = Game.Core.PlayerContext.SquadManager.Squad.Squad.InGame;
        if (gameInfo == null)
        {
            return;
        }
        
        // Byte key 255 carries the player name next to the string-keyed level and ids.
        var table = new Game.Network.Hashtable();
        table["level"] = MatchMakingController.GetPlayerLevel();
        table["userId"] = Player.id;
        table["playerId"] = Player.id;
        table[(byte)255] = Player.name;
        PhotonNetwork.player.SetCustomProperties(table);

        // The game id is saved under the current squad id and flushed before loading, so it
        // survives a crash during the match.
        LastGameId = gameInfo.GameId;
        PlayerPrefs.Save();

        // Milliseconds become whole seconds below; 2500 ms gives 2, and a missing value gives 0.
        int millisSinceMatchStart = !Squad.Squad.MillisSinceMatchingStart.HasValue ? 0 : (int)Squad.Squad.MillisSinceMatchingStart.Value;

        ApplicationContext.MatchLoaderService.LoadMatchScene(
                PlayerContext.SquadManager.Squad.Squad.InGame,
                this.GetType().ToString(),
                millisSinceMatchStart / 1000,
                "squads",
                Game.Match.MatchMakingType.Regular);
    }

    /// <summary>
    /// During a screen transition the switch waits for the next OnScreenShown, and the handler
    /// unsubscribes itself so it runs once.
    /// </summary>
    private void GotoMatchmakingScreen()
    {
        if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
        {
            SwitchScreenAccordingToState(_squad.Squad);
        }
        else
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += OnScreenTransitionEnded;
        }
    }

    private void OnScreenTransitionEnded(GameUI.UIScreen screen)
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown -= OnScreenTransitionEnded;

        SwitchScreenAccordingToState(Squad.Squad);
    }

    private void SwitchScreenAccordingToState(Squad squad)
    {
        // A started matching timer selects the matchmaking screen; otherwise the squad screen is
        // shown.
        if (squad.MillisSinceMatchingStart.HasValue)
        {
            GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.MatchmakingSquad);
        }
        else
        {
            GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Squad);
        }
    }

    public void DeletePlayerPrefs()
    {
        // DeleteLastGameId must run before the squad id key is removed, because it builds its key
        // from that saved id.
        if (PlayerPrefs.HasKey(_lastSquadIdKey))
        {
            DeleteLastGameId();
            PlayerPrefs.DeleteKey(_lastSquadIdKey);
            PlayerPrefs.DeleteKey(_lastSquadTimeKey);
        }
    }

    private void DeleteLastGameId()
    {
        PlayerPrefs.DeleteKey(_lastGameIdKey + PlayerPrefs.GetString(_lastSquadIdKey));
    }

    /// <summary>
    /// Keyed by the current squad id, so Squad must be non-null.
    /// </summary>
    private string LastGameId
    {
        get
        {
            return PlayerPrefs.HasKey(_lastGameIdKey + Squad.SquadID) ? PlayerPrefs.GetString(_lastGameIdKey + Squad.SquadID) : null;
        }
        set
        {
            PlayerPrefs.SetString(_lastGameIdKey + Squad.SquadID, value);
        }
    }

    #region Rejoin from saved squad ID

    public Holder RejoinAfterReboot(Action<RejoinResult> onRejoinFinished)
    {
        Action<GetSquadResponse> onSuccess = success => { SuccessGettingSquadAfterReboot(success, onRejoinFinished); };
        ErrorCallback onFailure = (code, response, errorMessage) => { FailedGettingSquadAfterDisconnect(code, response, errorMessage, onRejoinFinished); };
        // Looks up the squad id saved in an earlier session; with none saved, an empty id is sent.
        return _squadAPI.Get(PlayerPrefs.GetString(_lastSquadIdKey), onSuccess, onFailure);
    }

    private void SuccessGettingSquadAfterReboot(GetSquadResponse response, Action<RejoinResult> onRejoinFinished)
    {
        // Both saved ids are read before DeletePlayerPrefs wipes them.
        string savedSquadId = PlayerPrefs.GetString(_lastSquadIdKey);
        string savedGameId = PlayerPrefs.HasKey(_lastGameIdKey + savedSquadId) ? PlayerPrefs.GetString(_lastGameIdKey + savedSquadId) : null;
        DeletePlayerPrefs();

        // A null state means the player is no longer in the squad.
        if (response.State == null)
        {
            onRejoinFinished(RejoinResult.Kicked);
            return;
        }

        // A squad still in battle is not joined, and its saved ids are already gone.
        if (response.State.InGame != null)
        {
            onRejoinFinished(RejoinResult.InBattle);
            return;
        }

        // Joining saves the squad id again, and the game id read above is saved under it, so
        // LastGameId below can find it.
        JoinSquadSuccess(response.State, savedSquadId);
        if (savedGameId != null)
        {
            LastGameId = savedGameId;
        }

        // If a game id was restored, a battle rejoin is started with no callbacks.
        if (LastGameId != null)
        {
            RejoinAfterBattle(null, null);
        }

        if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
        {
            SwitchScreenAccordingToState(response.State);
        }
        else
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += OnScreenTransitionEnded;
        }

        // Success is reported without waiting for the battle rejoin.
        onRejoinFinished(RejoinResult.Success);
    }

    private void FailedGettingSquadAfterDisconnect(int code, ResponseError error, ErrorMessage message, Action<RejoinResult> onRejoinFinished)
    {
        // Failed is reported before the prefs are cleared.
        onRejoinFinished(RejoinResult.Failed);
        DeletePlayerPrefs();
    }

    #endregion

    public void LeaveRemoteLastSquad()
    {
        // The server is asked to leave the saved squad with no callbacks, and the prefs are
        // cleared whether or not an id was saved.
        if (PlayerPrefs.HasKey(_lastSquadIdKey))
        {
            _squadAPI.Leave(PlayerPrefs.GetString(_lastSquadIdKey), null, null);
        }

        DeletePlayerPrefs();
    }
}
