/*
 * Keeps the client's single current duel in step with the duel server and persists enough of it to
 * recover after a reconnect. Every change of the current duel goes through the Duel setter, which
 * locks or unlocks the master server, writes the duel id and change time to PlayerPrefs and posts
 * duel mail messages. Server pushes arrive as mail and trigger a refresh, whose response is
 * applied to the duel, fills in missing player profiles and loads the match scene once the duel
 * enters a game. The remaining public methods mostly forward duel requests to the REST client and
 * hand results back through Holder-based callbacks, and the Rejoin path rebuilds the duel from the
 * id saved in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Mail;
using DuelMailMessages = Game.Mail.DuelMailMessages;
using Game.Logger;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Matchmaking2;
using UnityEngine;
using GameUI;
using Scripts.Utils;
using Game.Match;
using BattleMechs.Client.Message;


/// <summary>
/// Subscribes to three duel mail messages between Begin and End; End also releases every pending
/// request holder.
/// </summary>
public class DuelManager : Service,
                           IMailSubscriber<DuelMailMessages.DuelChangedServerMailMessage>,
                           IMailSubscriber<DuelMailMessages.DuelReadyFlagChangedMessage>,
                           IMailSubscriber<DuelMailMessages.DuelKickedMessage>
{
    
    /// <summary>
    /// The current duel; null means the player is in no duel, and it is only written through the
    /// Duel property.
    /// </summary>
    private DuelInfo _duel;
    /// <summary>
    /// Pending requests, one field per request kind, so a newer request or a cleared duel can
    /// release the older one and drop its callbacks.
    /// </summary>
    private Holder _updateHolder;
    private Holder _createHolder;
    private Holder _resolvingHolder;
    private Holder _acceptInviteHolder;
    private Holder _leaveHolder;

    /// <summary>
    /// PlayerPrefs keys; the game id key is suffixed with the duel id so each duel keeps its own
    /// stored game.
    /// </summary>
    private const string LastGameIdKey = "LastDuelGameId";
    private const string LastDuelIdKey = "DuelId";
    private const string LastDuelTimeKey = "DuelChangeTime";
    /// <summary>
    /// Analytics tag passed to the match loader when a duel game starts.
    /// </summary>
    private const string MmAnalyticsTag = "duels";

    public DuelInfo Duel
    {
        get { return _duel; }
        // Replacing one duel with another first unlocks the server for the old duel and then locks
        // it again for the new one.
        private set
        {
            if (_duel != null)
            {
                ApplicationContext.MasterServerManager.UnlockCurrentServer();
            }

            var oldDuel = _duel;
            _duel = value;

            if (_duel != null)
            {
                // Posted on every non-null assignment, even when the same duel is assigned again
                // after a refresh.
                MailMessenger.AddMessageToInbox(new DuelMailMessages.DuelLocalCreatedMessage());
                _duel.Apply(_duel.State);
                // Persisting the id and change time here lets Rejoin and DuelRejoinableStrategy
                // find this duel after a reconnect.
                LastDuelId = _duel.Id;
                DuelChangedTime = ServerTimeUtils.currentServerTime;
                ApplicationContext.MasterServerManager.LockCurrentServer();

                // The id-changed message fires only when there was no duel before or the id
                // differs, e.g. assigning a second DuelInfo with the same id posts no id change.
                if (oldDuel == null || !_duel.Id.Equals(oldDuel.Id))
                {
                    MailMessenger.AddMessageToInbox(new DuelMailMessages.DuelIdChangedMessage());
                }
            }
            else
            {
                // Clearing the duel wipes the saved rejoin data and drops any pending refresh and
                // profile lookup, so their late responses cannot touch the cleared state.
                ResetSavedData();

                Holder.SafeRelease(ref _updateHolder);
                Holder.SafeRelease(ref _resolvingHolder);
            }

            // Posted for every assignment, null included.
            MailMessenger.AddMessageToInbox(new DuelMailMessages.DuelInstanceChangedMessage());
        }
    }

    public override void Begin()
    {
        MailMessenger.Subscribe<DuelMailMessages.DuelChangedServerMailMessage>(this);
        MailMessenger.Subscribe<DuelMailMessages.DuelReadyFlagChangedMessage>(this);
        MailMessenger.Subscribe<DuelMailMessages.DuelKickedMessage>(this);
    }
    
    public override void End()
    {
        MailMessenger.Unsubscribe<DuelMailMessages.DuelChangedServerMailMessage>(this);
        MailMessenger.Unsubscribe<DuelMailMessages.DuelReadyFlagChangedMessage>(this);
        MailMessenger.Unsubscribe<DuelMailMessages.DuelKickedMessage>(this);

        ReleaseAllHolders();
    }

    /// <summary>
    /// Reads the duel through PlayerContext.DuelManager rather than this instance, and treats a
    /// duel with an empty id as no duel.
    /// </summary>
    public static bool HasValidDuel { get { return PlayerContext.DuelManager != null && PlayerContext.DuelManager.Duel != null && !string.IsNullOrEmpty(PlayerContext.DuelManager.Duel.Id); } }

    /// <summary>
    /// True when the player is master or team leader and other members would be left behind, so
    /// leadership has to pass to someone first.
    /// </summary>
    public bool NeedChangeLeaderBeforeLeaving { get { return HasValidDuel && ((Duel.IsMaster || Duel.MyRole == DuelInfo.Role.TeamLeader) && Duel.HaveMembersBesidesMe); } }
    public bool CanSetReadyFlag { get { return HasValidDuel && (Duel.MyRole == DuelInfo.Role.Master || Duel.MyRole == DuelInfo.Role.TeamLeader) && Duel.AllowToSetReadyFlag; } }

    /// <summary>
    /// Refreshes only when the pushed change is for the current duel; pushes for any other id are
    /// ignored.
    /// </summary>
    public void MailReceived(DuelMailMessages.DuelChangedServerMailMessage message)
    {
        if (HasValidDuel && string.Equals(Duel.Id, message.DuelId))
        {
            Refresh(null, null);
        }
    }

    public void MailReceived(DuelMailMessages.DuelReadyFlagChangedMessage message)
    {
        if (!HasValidDuel) return;

        // Only plain members are moved to the matchmaking screen here, and only when the flag
        // turns on.
        if (Duel.MyRole == DuelInfo.Role.Member && message.NewReadyFlag)
        {
            UIScreen.Show(ScreensManager.Screens.MatchmakingDuel);
        }
    }

    public void MailReceived(DuelMailMessages.DuelKickedMessage message)
    {
        // Clearing the duel through the setter also releases pending requests and deletes the
        // saved rejoin data.
        if (HasValidDuel && string.Equals(Duel.Id, message.DuelId))
        {
            Duel = null;
        }
    }

    /// <summary>
    /// Send request to server to create new duel
    /// </summary>
    public void CreateDuel(Action onSuccess, ErrorCallback onFail)
    {
        // Any in-flight create, refresh, profile, accept or leave request is released first so its
        // callbacks cannot overwrite the new duel.
        ReleaseAllHolders();
        _createHolder = RestApiClient.DuelsResource.CreateDuel(response =>
        {
            Holder.SafeRelease(ref _createHolder);
            // Setting Duel posts the creation messages and persists the id before profiles are
            // requested and the caller is told.
            Duel = new DuelInfo(response.DuelId, response.State);
            ResolveProfiles();
            onSuccess.SafeInvoke();
        }, (status, code, message) =>
        {
            Holder.SafeRelease(ref _createHolder);
            onFail.SafeInvoke(status, code, message);
        });
    }

    public void LeaveDuel()
    {
        // The public overload needs a current duel; the id is read here because the private
        // overload clears Duel before sending the request.
        if (Duel == null) return;
        LeaveDuel(Duel.Id);
    }

    private void ReleaseAllHolders()
    {
        Holder.SafeRelease(ref _createHolder);
        Holder.SafeRelease(ref _updateHolder);
        Holder.SafeRelease(ref _resolvingHolder);
        Holder.SafeRelease(ref _acceptInviteHolder);
        Holder.SafeRelease(ref _leaveHolder);
    }

    private void LeaveDuel(string id)
    {
        // The duel is dropped locally before the server answers, so the UI sees no duel at once
        // whether or not the leave request succeeds.
        Duel = null;

        _leaveHolder = RestApiClient.DuelsResource
            .LeaveDuel(id, () =>
            {
                Holder.SafeRelease(ref _leaveHolder);
                // If duel was leaved by me, return to the hangar to avoid potential error on resolving hangar controller
                // when duel was leaved after load matchmaking scene 
                ApplicationContext.HangarClient.ReconnectToCurrent(null, null);
            }, (code, responce, error) =>
            {
                Holder.SafeRelease(ref _leaveHolder);
                // Failure also reconnects to the hangar, so the client leaves the duel flow either
                // way.
                ApplicationContext.HangarClient.ReconnectToCurrent(null, null);
            });
    }

    /// <summary>
    /// Send request to server to get duel data
    /// </summary>
    public Holder RefreshDuel(Action onSuccess, ErrorCallback onFail)
    {
        // Success reaches the caller only through this holder's SafeDeliver; onFail is passed
        // straight through.
        SimpleHolder holder = new SimpleHolder();
        
        Refresh(
            response =>
            {
                holder.SafeDeliver(() =>
                {
                    onSuccess.SafeInvoke();
                });
            }, onFail);

        return holder;
    }

    private void Refresh(Action<GetDuelResponse> onSuccess, ErrorCallback onFail)
    {
        // Without a valid duel the id is empty, which makes the next overload fail at once.
        var duelId = HasValidDuel ? Duel.Id : string.Empty;
        Refresh(onSuccess, onFail, duelId);
    }

    private void Refresh(Action<GetDuelResponse> onSuccess, ErrorCallback onFail, string duelId)
    {
        if (string.IsNullOrEmpty(duelId))
        {
            // Fails synchronously with status 0, a default error and no message, and no request is
            // sent.
            onFail.SafeInvoke(0, default(ResponseError), null);
            return;
        }

        _updateHolder = RestApiClient.DuelsResource.GetDuel(duelId, response =>
        {
            Holder.SafeRelease(ref _updateHolder);
            // A null state from the server means the player is no longer in this duel.
            if (response.State == null)
            {
                Duel = null;
                // Send message of duel state change, but without DuelChangedMessages.ServerMailMessage.
                // This message is used to check correctness of new match. Object lost is a good check.
                // Only way to lost an object is that state was updated without calling mail to server.
                // It means that local changing is correct. In other way state never should become null.
                MailMessenger.AddMessageToInbox(new DuelMailMessages.DuelChangedLocalMessage());
            }
            else
            {
                // Whether the duel was already in a game is captured before the new state is
                // applied, so TryToMatch can tell a new game from a repeated update.
                var previousIngameState = false;
                if (Duel != null)
                {
                    previousIngameState = Duel.State.InGame != null;
                    Duel.Apply(response.State);
                }
                else
                {
                    // Without a local duel, e.g. after it was cleared, the response builds a fresh
                    // DuelInfo for the requested id.
                    JoinDuelSuccess(duelId, response);
                }

                ResolveProfiles();
                TryToMatch(previousIngameState);
            }

            onSuccess.SafeInvoke(response);
        }, (status, code, message) =>
        {
            Holder.SafeRelease(ref _updateHolder);
            onFail.SafeInvoke(status, code, message);
        });
    }

    private void SwitchScreen()
    {
        // Picks a screen in priority order: my team ready goes to matchmaking, otherwise a
        // finished duel battle in MatchLogger goes to post-combat, otherwise the duel lobby.
        if (Duel != null && Duel.MyTeam.Ready)
        {
            UIScreen.Show(ScreensManager.Screens.MatchmakingDuel);
        }
        else if (MatchLogger.info != null && MatchLogger.info.battleCompleted && MatchLogger.info.MmType == MatchMakingType.Duel)
        {
            UIScreen.Show(ScreensManager.Screens.PostCombat);
        }
        else
        {
            UIScreen.Show(ScreensManager.Screens.Duel);
        }
    }

    public Holder SendMateInvite(string playerId, Relation relation, Action onSuccess, ErrorCallback onFail)
    {
        // Like the other invite, kick, flag and location wrappers below, this reads Duel.Id and
        // expects a current duel, and returns the REST client's holder unchanged.
        return RestApiClient.DuelsResource
            .CreateMateInvite(Duel.Id, playerId, relation, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder SendOpponentInvite(string playerId, Relation relation, Action onSuccess, ErrorCallback onFail)
    {
        return RestApiClient.DuelsResource
            .CreateOpponentInvite(Duel.Id, playerId, relation, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder AcceptMateInvite(string duelId, int teamId, Action onSuccess, ErrorCallback onFail)
    {
        // The caller gets a separate SimpleHolder, and results reach it through SafeDeliver, while
        // the REST request itself is stored in _acceptInviteHolder.
        var externalHolder = new SimpleHolder();
        _acceptInviteHolder = RestApiClient.DuelsResource
            .AcceptMateInvite(duelId, teamId, response =>
            {
                // Accepting joins the duel immediately from the response state, which sets Duel
                // and persists its id.
                JoinDuelSuccess(duelId, response);
                ResolveProfiles();
                externalHolder.SafeDeliver(() => { onSuccess.SafeInvoke(); });
            }, (status, code, message) =>
            {
                Holder.SafeRelease(ref _acceptInviteHolder);
                externalHolder.SafeDeliver(() => { onFail.SafeInvoke(status, code, message); });
            });
        return externalHolder;
    }

    public Holder AcceptOpponentInvite(string duelId, Action onSuccess, ErrorCallback onFail)
    {
        var externalHolder = new SimpleHolder();
        // Same flow as AcceptMateInvite, but without a team id.
        _acceptInviteHolder = RestApiClient.DuelsResource
            .AcceptOpponentInvite(duelId, response =>
            {
                JoinDuelSuccess(duelId, response);
                ResolveProfiles();
                externalHolder.SafeDeliver(() => { onSuccess.SafeInvoke(); });
            }, (status, code, message) =>
            {
                Holder.SafeRelease(ref _acceptInviteHolder);
                externalHolder.SafeDeliver(() => { onFail.SafeInvoke(status, code, message); });
            });
        return externalHolder;
    }

    /// <summary>
    /// The rejection reason is optional and forwarded as given, null included.
    /// </summary>
    public Holder RejectMateInvite(string duelId, int teamId, Action onSuccess, ErrorCallback onFail, InviteRejectionReason reason = null)
    {
        return RestApiClient.DuelsResource
            .RejectMateInvite(duelId, teamId, reason, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder RejectOpponentInvite(string duelId, Action onSuccess, ErrorCallback onFail, InviteRejectionReason reason = null)
    {
        return RestApiClient.DuelsResource
            .RejectOpponentInvite(duelId, reason, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder CancelMateInvite(string playerId, Action onSuccess = null, ErrorCallback onFail = null)
    {
        return RestApiClient.DuelsResource
            .CancelMateInvite(Duel.Id, playerId, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder CancelOpponentInvite(Action onSuccess = null, ErrorCallback onFail = null)
    {
        return RestApiClient.DuelsResource
            .CancelOpponentInvite(Duel.Id, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder KickMate(string playerId, Action onSuccess = null, ErrorCallback onFail = null)
    {
        return RestApiClient.DuelsResource
            .KickMate(Duel.Id, playerId, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder SetReadyFlag(Action onSuccess, ErrorCallback onFail)
    {
        return RestApiClient.DuelsResource
            .SetTeamReadyFlag(Duel.Id, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder SetUnreadyFlag(Action onSuccess, ErrorCallback onFail)
    {
        return RestApiClient.DuelsResource
            .SetTeamUnreadyFlag(Duel.Id, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder SetLocation(string location, GameMode? mode, Action onSuccess, ErrorCallback onFail)
    {
        return RestApiClient.DuelsResource
            .SetDuelLocation(Duel.Id, location, mode, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder ChangeLeader(string playerId, Action onSuccess, ErrorCallback onFail)
    {
        Holder holder = null;
        // Without a valid duel the failure is delivered on the next frame with InvalidParameter,
        // so the callback stays asynchronous as it would be for a real request.
        if (!HasValidDuel)
        {
            holder = new SimpleHolder();
            ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(
                () => holder.SafeDeliver(() => onFail.SafeInvoke(0, ResponseError.InvalidParameter, null)));
            return holder;
        }

        return RestApiClient.DuelsResource
            .ChangeDuelTeamLeader(Duel.Id, playerId, () =>
            {
                onSuccess.SafeInvoke();
            },
            (status, code, message) =>
            {
                onFail.SafeInvoke(status, code, message);
            });
    }

    public Holder RejoinAfterBattle(Action onSuccess, ErrorCallback onFail)
    {
        if (!HasValidDuel)
        {
            // With no duel there is nothing to rejoin, so the client goes back to the hangar and
            // null is returned instead of a holder.
            ApplicationContext.HangarClient.ReconnectToCurrent(null, null);
            return null;
        }

        Holder holder = null;

        // A server request is sent only while the duel still reports a game or still lists this
        // player in battle.
        if (Duel.State.InGame != null || Duel.IsPLayerInBattle(Player.id))
        {
            // The stored game id for this duel is sent with the request and deleted once the
            // server accepts it.
            Player.UpdatePlayerMatchmakingLevel();
            holder = RestApiClient.DuelsResource
                .RejoinAfterBatlle(Duel.Id, LastGameId, () =>
                {
                    onSuccess.SafeInvoke();
                    DeleteLastGameId();
                },
                (status, code, message) =>
                {
                    onFail.SafeInvoke(status, code, message);
                });
        }
        else
        {
            // Nothing to tell the server, so success is reported on the next frame and the stored
            // game id is cleared the same way.
            holder = new SimpleHolder();
            ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(
                () => holder.SafeDeliver(() =>
                {
                    onSuccess.SafeInvoke();
                    DeleteLastGameId();
                }));
        }

        return holder;
    }

    private void ResolveProfiles()
    {
        if (!HasValidDuel) return;
        
        // Only members still lacking a profile are requested; with none, no lookup starts.
        var ids = Duel.MembersWithoutProfile();
        if (ids == null || ids.Count <= 0) return;
        
        // An earlier lookup is released so only the newest result is applied.
        if (_resolvingHolder != null)
            Holder.SafeRelease(ref _resolvingHolder);

        // ProfileManager stores its request holder back into _resolvingHolder through the ref
        // argument.
        ApplicationContext.ProfileManager.GetPlayerProfiles(
            ids, OnProfilesResolved, null, ref _resolvingHolder);
    }

    
    private void OnProfilesResolved(Holder holder, Dictionary<string, BattleMechs.Client.Api.V1.Clans.PlayerProfile> profiles)
    {
        Holder.SafeRelease(ref _resolvingHolder);
        // The duel may have been cleared while profiles were loading, so they are applied only if
        // one still exists.
        if (HasValidDuel)
        {
            Duel.ApplyProfiles(profiles);
        }
    }

    private void TryToMatch(bool previousIngameState = false)
    {
        // Fixing bug for duel, on join state in not ready yet
        if (Duel.State == null || Duel.State.InGame == null) return;

        // Check if match is already passed.
        // Sometimes we have faked update without previous ingame state.
        // That usually happens when second player joins duel and update duel state.
        // This will lead to wrong situation where flashing occurs between dem. And match screen
        if (previousIngameState) return;

        // Example: a refresh moves InGame from null to a game with some id; that id is saved under
        // this duel's key and the match scene loads, while a later refresh with InGame still set
        // returns at the previous-state check.
        var info = Duel.State.InGame;
        // Saved before loading so RejoinAfterBattle can send it back after the battle.
        LastGameId = info.GameId;

        ApplicationContext.MatchLoaderService.LoadMatchScene(info, GetType().ToString(), 0, MmAnalyticsTag, MatchMakingType.Duel);
    }

    private void JoinDuelSuccess(string duelId, GetDuelResponse response) 
    {
        Duel = new DuelInfo(duelId, response.State);
    }

    public void Rejoin(Action<RejoinResult> onRejoinFinished)
    {
        // Looks up the duel saved in PlayerPrefs, since no local duel exists yet after a
        // reconnect.
        _updateHolder = RestApiClient.DuelsResource.GetDuel(LastDuelId,
            response =>
            {
                Holder.SafeRelease(ref _updateHolder);
                OnSuccessRefreshAfterRejoin(response, onRejoinFinished);
            },
            (status, error, code) =>
            {
                Holder.SafeRelease(ref _updateHolder);
                // Any request failure is reported as Failed, without touching saved data.
                onRejoinFinished.SafeInvoke(RejoinResult.Failed);
            });
    }

    public void RejoinCancel()
    {
        // LastDuelId is read before LeaveDuel clears Duel, so the saved id is the one left on the
        // server.
        LeaveDuel(LastDuelId);
        ResetSavedData();
    }

    private void OnSuccessRefreshAfterRejoin(GetDuelResponse response, Action<RejoinResult> onRejoinFinished)
    {
        if (response.State == null)
        {
            // A null state is reported as Kicked and no duel is set.
            onRejoinFinished.SafeInvoke(RejoinResult.Kicked);
            return;
        }

        if (response.State.InGame != null)
        {
            // A duel that is still in a game is reported as InBattle without being joined here.
            onRejoinFinished.SafeInvoke(RejoinResult.InBattle);
            return;
        }

        JoinDuelSuccess(LastDuelId, response);
        ResolveProfiles();

        // A stored game id means a battle of this duel ended without a confirmed rejoin, so that
        // rejoin is sent now.
        if (LastGameId != null) {
            RejoinAfterBattle(null, null);
        }

        if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
        {
            SwitchScreen();
        }
        else
        {
            // During a screen transition the switch waits for the next shown screen, and the
            // handler then unsubscribes itself so it runs once.
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += OnScreenTransitionEnded;
        }

        // Success is reported right after the screen switch is done or scheduled, not when the
        // screen is shown.
        onRejoinFinished.Invoke(RejoinResult.Success);
    }

    private void OnScreenTransitionEnded(UIScreen screen)
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown -= OnScreenTransitionEnded;
        SwitchScreen();
    }

    #region RecoverAfterReconnection

    public string LastDuelId
    {
        get
        {
            // Returns an empty string when nothing is saved.
            return PlayerPrefs.HasKey(LastDuelIdKey) ? PlayerPrefs.GetString(LastDuelIdKey) : string.Empty;
        }
        private set
        {
            // Null or empty deletes the key; each write is flushed with Save at once.
            if (!string.IsNullOrEmpty(value))
            {
                PlayerPrefs.SetString(LastDuelIdKey, value);
            }
            else
            {
                PlayerPrefs.DeleteKey(LastDuelIdKey);
            }
            PlayerPrefs.Save();
        }
    }

    public string LastGameId
    {
        get
        {
            // Null when there is no duel or nothing saved, e.g. duel "abc" reads key
            // "LastDuelGameIdabc".
            return (Duel != null && PlayerPrefs.HasKey(LastGameIdKey + Duel.Id)) ? 
                PlayerPrefs.GetString(LastGameIdKey + Duel.Id) : null;
        }
        private set
        {
            // Keyed by the current duel's id, so it is only set while Duel is not null.
            PlayerPrefs.SetString(LastGameIdKey + Duel.Id, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Allows to avoid rejoin error after ~20 minutes long queuing process.
    /// DuelRejoinableStrategy
    /// </summary>
    public long DuelChangedTime
    {
        get
        {
            // Stored as a string; -1 when absent.
            return PlayerPrefs.HasKey(LastDuelTimeKey) ?
                Convert.ToInt64(PlayerPrefs.GetString(LastDuelTimeKey)) : -1;
        }
        private set
        {
            // Zero or negative values delete the key, which is how ResetSavedData clears it.
            if (value > 0)
            {
                PlayerPrefs.SetString(LastDuelTimeKey, value.ToString());
            }
            else
            {
                PlayerPrefs.DeleteKey(LastDuelTimeKey);
            }
            PlayerPrefs.Save();
        }
    }

    private void DeleteLastGameId()
    {
        // The key is built from the duel id saved in PlayerPrefs rather than from Duel, so it
        // still works after Duel has been cleared.
        PlayerPrefs.DeleteKey(LastGameIdKey + PlayerPrefs.GetString(LastDuelIdKey));
    }

    public void ResetSavedData()
    {
        // The game id goes first because its key depends on the saved duel id, which the next line
        // deletes.
        DeleteLastGameId();
        LastDuelId = null;
        DuelChangedTime = -1;
    }

    #endregion
}
