/*
 * Tracks the player's league season as a service. On Begin, and again when the player loads or
 * levels up, it fetches the end-of-season transaction and records when the season ends. It then
 * schedules a coroutine that fetches again at that moment, and posts a mail message whenever a
 * reward transaction is present. Division lists and scoreboards come from the league REST resource
 * through retrying request objects; the two scoreboards are cached briefly, and every season
 * refetch clears those caches. The index helpers map scoreboard entries to divisions, leagues and
 * season states, and depend on GetDivisions having filled Divisions first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using static BattleMechs.Client.RestApiClient;
using Scripts.Utils;
using Game.Core;
using Game.Mail;
using Game.Requests;
using UnityEngine;
using Extensions = Scripts.Utils.Extensions;

public class LeagueManager : Service
{
    /// <summary>
    /// NotQualified is an alias of Qualification, so both share the value 0 and compare equal.
    /// </summary>
    public enum PlayerSeasonState
    {
        Qualification,
        NotQualified = Qualification,
        Normal,
        ChallengeDecrease,
        ChallengeIncrease,
        Error
    }

    private const int MaxTryCount = 3;
    private const string ChampionLeagueName = "CHAMPION";

    /// <summary>
    /// DateTime.MinValue marks that no season end is known yet, which makes SeasonCountdown return
    /// -1.
    /// </summary>
    private DateTime _seasonEnd = DateTime.MinValue;
    /// <summary>
    /// Only the most recent division passed to RegisterRewardForDivisionChange is remembered.
    /// </summary>
    private DivisionInfo _gotRewardForDivisionChange;
    private Coroutine _endSeasonCoroutine;
    /// <summary>
    /// Last message given to CheckTransitionToNewDivision; when it carries a To state, it takes
    /// precedence over Player data in PlayerIsQualified and PlayerScore.
    /// </summary>
    private LeagueResultMessage _leagueResultMessage;

    /// <summary>
    /// Non-null while an end-of-season fetch is running; GetSeasonReward checks it so that no
    /// second fetch starts, and both callbacks clear it.
    /// </summary>
    private EndSeasonTransactionRequest _endSeasonTransactionRequest;
    private CurrentDivisionRequest _currentDivisionRequest;
    private DivisionsRequest _divisionsRequest;
    private TopDivisionRequest _topDivisionRequest;

    private DivisionScoreboard _cachedCurrentDivisionScoreboard;
    private DivisionScoreboard _cachedTopDivisionScoreboard;

    private long _lastCacheTimestampCurrent;
    private long _lastCacheTimestampTop;
    /// <summary>
    /// Division list in server order; index arithmetic in NextDivision and PreviousDivision treats
    /// that order as the ranking.
    /// </summary>
    public List<DivisionInfo> Divisions { get; private set; }

    /// <summary>
    /// One representative division per distinct League, the first one met in Divisions, in the same
    /// order.
    /// </summary>
    public List<DivisionInfo> Leagues { get; private set; }

    public EndSeasonTransaction EndSeasonTransaction { get; private set; }

    public bool PlayerIsQualified
    {
        // Falls back to the server flag until a league result with a To state arrives; after that,
        // the player is qualified exactly when the To state has a Division.
        get
        {
            if (_leagueResultMessage == null
                || _leagueResultMessage.Transition == null
                || _leagueResultMessage.Transition.To == null)
            {
                return Player.serverPlayerData.leagueSeasonQualified;
            }

            return _leagueResultMessage.Transition.To.Division != null;
        }
    }

    public int PlayerScore
    {
        get
        {
            if (_leagueResultMessage == null
                || _leagueResultMessage.Transition == null
                || _leagueResultMessage.Transition.To == null)
            {
                return Player.leagueScore;
            }
            return _leagueResultMessage.Transition.To.Scores;
        }
    }

    public override void Begin()
    {
        // If the player is already loaded, the fetch runs now; otherwise it waits for the load
        // event. The level-up hook stays either way, because reaching the required level can make
        // leagues available.
        if (Player.isLoaded)
        {
            GetSeasonReward();
        }
        else
        {
            Player.playerLoadedEvent += GetSeasonReward;
        }

        Player.playerLevelUpEvent += GetSeasonReward;
    }

    public override void End()
    {
        // Unsubscribing is harmless even when a handler was never added, such as playerLoadedEvent
        // after an immediate fetch.
        Player.playerLoadedEvent -= GetSeasonReward;
        Player.playerLevelUpEvent -= GetSeasonReward;

        Request.Stop(ref _endSeasonTransactionRequest);
        Request.Stop(ref _divisionsRequest);
        Request.Stop(ref _currentDivisionRequest);
        Request.Stop(ref _topDivisionRequest);

        ResetCache();

        StopEndSeasonCoroutine();
    }

    public bool IsLeagueAvailable()
    {
        // A missing custom params object counts as unavailable. Otherwise both the UI flag and the
        // level threshold must pass, for example level 9 against a threshold of 10 gives false.
        return Player.serverCustomParamsData != null
               && !Player.serverCustomParamsData.leaguesUIDisabled
               && Player.level >= Player.serverCustomParamsData.LeagueAvailableSinceLevel;
    }

    public TopDivisionRequest GetTopDivisionScoreboard(Action<DivisionScoreboard> onSuccess,
        ErrorCallback onFail, int tryCount = 0)
    {
        // A cached board younger than CacheLifetime is handed back synchronously, and null is
        // returned instead of a request, so callers must allow for null.
        if (_cachedTopDivisionScoreboard != null
            && ServerTimeUtils.NowTimestamp() - _lastCacheTimestampTop < CacheLifetime)
        {
            onSuccess.SafeInvoke(_cachedTopDivisionScoreboard);
            return null;
        }

        _topDivisionRequest = new TopDivisionRequest(
            sender =>
            {
                _cachedTopDivisionScoreboard = sender.Response;
                _lastCacheTimestampTop = ServerTimeUtils.NowTimestamp();
                onSuccess.SafeInvoke(_cachedTopDivisionScoreboard);
            },
            sender =>
            {
                var error = sender.Error;
                onFail.SafeInvoke(error.Status, error.Code, error.ErrMsg);
            }, tryCount
        );
        _topDivisionRequest.Start();
        return _topDivisionRequest;
    }

    public DivisionsRequest GetDivisions(Action<List<DivisionInfo>> onSuccess, ErrorCallback onFail, int tryCount = 0)
    {
        // With divisions already held, onSuccess fires at once with them, and then fires again
        // after the fresh list arrives.
        if (Divisions != null)
        {
            onSuccess.SafeInvoke(Divisions);
        }

        _divisionsRequest = new DivisionsRequest(
            sender =>
            {
                // The response is applied before the callback runs, so Divisions and Leagues are
                // up to date when onSuccess reads them.
                ApplyDivisions(sender.Response);
                onSuccess.SafeInvoke(sender.Response);
            },
            sender =>
            {
                var error = sender.Error;
                onFail.SafeInvoke(error.Status, error.Code, error.ErrMsg);
            }, tryCount
        );
        _divisionsRequest.Start();
        return _divisionsRequest;
    }

    /// <summary>
    /// Measured in the units of ServerTimeUtils.NowTimestamp. A board cached at 100 is reused for a
    /// request at 129, while a request at 130 fetches again.
    /// </summary>
    private const long CacheLifetime = 30;

    public CurrentDivisionRequest GetCurrentDivisionScoreboard(Action<DivisionScoreboard> onSuccess,
        ErrorCallback onFail, int tryCount = 0)
    {
        if (_cachedCurrentDivisionScoreboard != null
                && ServerTimeUtils.NowTimestamp() - _lastCacheTimestampCurrent < CacheLifetime)
        {
            onSuccess.SafeInvoke(_cachedCurrentDivisionScoreboard);
            return null;
        }

        _currentDivisionRequest = new CurrentDivisionRequest(
            sender =>
            {
                _cachedCurrentDivisionScoreboard = sender.Response;
                // Sorts in place by Scores, highest first, so the cached board holds the sorted
                // order; for example scores 50, 80, 20 become 80, 50, 20.
                _cachedCurrentDivisionScoreboard.Scoreboard.Sort(
                    (a, b) => b.Scores.CompareTo(a.Scores));
                _lastCacheTimestampCurrent = ServerTimeUtils.NowTimestamp();
                onSuccess.SafeInvoke(_cachedCurrentDivisionScoreboard);
            },
            sender =>
            {
                var error = sender.Error;
                onFail.SafeInvoke(error.Status, error.Code, error.ErrMsg);
            }, tryCount
        );
        _currentDivisionRequest.Start();
        return _currentDivisionRequest;
    }

    private void GetSeasonReward()
    {
        // Cleared first so that scoreboards from before a possible season change are not served.
        ResetCache();

        // Nothing is fetched while leagues are unavailable; the level-up hook retries this later.
        if (!IsLeagueAvailable())
        {
            return;
        }

        if(_endSeasonTransactionRequest != null)
        {
            return;
        }
        if (_endSeasonTransactionRequest == null)
        {
            _endSeasonTransactionRequest = new EndSeasonTransactionRequest(
                OnGetEndSeasonTransactionSuccess, OnGetEndSeasonTransactionFail, MaxTryCount);
            _endSeasonTransactionRequest.Start();
        }
    }

    private void OnGetEndSeasonTransactionSuccess(EndSeasonTransactionRequest endSeason)
    {
        ResetCache();

        _endSeasonTransactionRequest = null;
        EndSeasonTransaction = endSeason.Response;
        // A new season end restarts the coroutine, which calls GetSeasonReward again when the
        // countdown reaches zero.
        _seasonEnd = EndSeasonTransaction.CurrentSeasonEndAt;
        StartEndSeasonCoroutine();

        // A transaction carrying a Transaction payload means a reward is waiting, and it is
        // announced through the mail inbox.
        if (HasSeasonReward())
        {
            MailMessenger.AddMessageToInbox(new LeagueSeasonRewardMessage());
        }
    }

    private void OnGetEndSeasonTransactionFail(EndSeasonTransactionRequest endSeason)
    {
        _endSeasonTransactionRequest = null;
    }

    public Holder RegisterSeasonReward()
    {
        // Requires HasSeasonReward to be true, since the payload and signature are read from
        // EndSeasonTransaction.Transaction directly.
        Holder returnData = RestApiClient.TransactionResource.Register(null, EndSeasonTransaction.Transaction.Payload, 
            EndSeasonTransaction.Transaction.Signature,
            (vpr) =>
            {
                MenuContext.Wallet.Apply(vpr);
                // Clearing the transaction after the wallet update makes HasSeasonReward false, so
                // the same reward is not offered again; a failure leaves it in place.
                EndSeasonTransaction = null;
            },
            (status, code, message) =>
            {
            });
        return returnData;
    }

    public ScoreboardEntry FindPlayerInScoreboard(string playerId, DivisionScoreboard divisionScoreboard)
    {
        ScoreboardEntry playerScoreboardEntry = null;
        // Null is returned for a missing or empty board, and also when no entry matches playerId.
        if (divisionScoreboard == null
            || divisionScoreboard.Scoreboard == null
            || divisionScoreboard.Scoreboard.Count <= 0)
        {
            return playerScoreboardEntry;
        }
        playerScoreboardEntry = divisionScoreboard.Scoreboard.Find(
            s =>
        {
            return s.Player.Id == playerId;
        });

        return playerScoreboardEntry;
    }

    public Holder GetScoreboardEntryById(string playerId, Action<ScoreboardEntry> onSuccess, ErrorCallback onFail)
    {
        // The board requested holds only this player, and the entry is then picked out of it.
        Action<DivisionScoreboard> getDivisionScoreboard = divisionScoreboard =>
        {
            onSuccess.SafeInvoke(FindPlayerInScoreboard(playerId, divisionScoreboard));
        };
        return GetScoreboardForPlayers(
            new List<string> {playerId},
            getDivisionScoreboard,
            onFail
        );
    }

    public Holder GetScoreboardForPlayers(List<string> playerIds, Action<DivisionScoreboard> onSuccess,
        ErrorCallback onFail)
    {
        return RestApiClient.LeagueResource.GetPlayersScoreboard(playerIds, onSuccess, onFail);
    }

    public PlayerSeasonState GetSeasonState(ScoreboardEntry scoreboardEntry)
    {
        // A division change is judged by division indices. With current index 2 and target 3 the
        // result is ChallengeIncrease, while an equal or lower target gives ChallengeDecrease. A
        // missing Division gives Qualification, even when a change is present.
        if (scoreboardEntry == null)
        {
            return PlayerSeasonState.Error;
        }
        if (scoreboardEntry.ChangeDivision != null && scoreboardEntry.Division != null)
        {
            var currentDivision = GetDivisionNumber(scoreboardEntry.Division);
            var changeDivision = GetDivisionNumber(scoreboardEntry.ChangeDivision.TargetDivision);
            return changeDivision > currentDivision ? PlayerSeasonState.ChallengeIncrease : PlayerSeasonState.ChallengeDecrease;
        }
        if (scoreboardEntry.Division == null)
        {
            return PlayerSeasonState.Qualification;
        }

        return PlayerSeasonState.Normal;
    }

    private void ApplyDivisions(List<DivisionInfo> divisions)
    {
        Divisions = divisions;

        if (Leagues == null)
        {
            Leagues = new Collection<DivisionInfo>();
        }
        else
        {
            Leagues.Clear();
        }

        // Keeps the first division of each League. For Leagues A, A, B in that order, only the
        // first A entry and the B entry remain.
        foreach (var division in divisions)
        {
            if (Leagues.Find(d => d.League.Equals(division.League)) != null)
            {
                continue;
            }

            Leagues.Add(division);
        }
    }

    public DivisionInfo NextDivision(ScoreboardEntry scoreboardEntry)
    {
        // A player with no division has the first entry in Divisions as the next step, which
        // requires Divisions to be non-empty.
        if (scoreboardEntry.Division == null)
        {
            return Divisions[0];
        }

        int currentDivisionIndex = GetDivisionNumber(scoreboardEntry.Division);
        if (currentDivisionIndex < 0)
        {
            return null;
        }
        // The last division has no successor. With 5 divisions, index 4 gives null and index 1
        // gives Divisions[2].
        if (currentDivisionIndex >= Divisions.Count - 1)
        {
            return null;
        }

        return Divisions[currentDivisionIndex + 1];
    }

    public DivisionInfo PreviousDivision(ScoreboardEntry scoreboardEntry)
    {
        // A null Division yields -1 from GetDivisionNumber, so it returns null here.
        var currentDivisionIndex = GetDivisionNumber(scoreboardEntry.Division);
        if (currentDivisionIndex < 0)
        {
            return null;
        }
        if (currentDivisionIndex == 0)
        {
            return null;
        }

        return Divisions[currentDivisionIndex - 1];
    }

    public int GetCurrentLeagueIndex(ScoreboardEntry scoreboardEntry)
    {
        if(scoreboardEntry == null)
        {
            return -1;
        }
        if (scoreboardEntry.Division == null)
        {
            return -1;
        }
        // Leagues must already be filled by GetDivisions, otherwise Count is read on null.
        if (Leagues.Count <= 0)
        {
            return -1;
        }

        // -1 is returned when no league matches the entry's League.
        int currentLeagueIndex = Leagues.FindIndex(l => l.League.Equals(scoreboardEntry.Division.League));
        return currentLeagueIndex;
    }

    private int GetDivisionNumber(DivisionInfo division)
    {
        if (Divisions.Count <= 0)
        {
            return -1;
        }
        if (division == null)
        {
            return -1;
        }

        int divisionIndex = 0;
        // In the champion league the given Number is ignored and the entry with Number 0 is
        // matched, so any champion division maps to one index.
        if (!ChampionLeagueName.Equals(division.League))
        {
            divisionIndex = Divisions.FindIndex(d => d.League == division.League && d.Number == division.Number);
        }
        else
        {
            divisionIndex = Divisions.FindIndex(d => d.League == division.League && d.Number == 0);
        }
        return divisionIndex;
    }

    public long SeasonCountdown()
    {
        if (_seasonEnd == DateTime.MinValue)
        {
            return -1;
        }

        var endTime = DateTimeConverter.ConvertToUnixTime(_seasonEnd);
        // Server time is divided by 1000 to bring it from milliseconds to seconds, in line with
        // the Unix end time. For example, an end of 1000 and a server time of 940000 give 60
        // seconds left.
        return endTime - ServerTimeUtils.currentServerTime / 1000;
    }

    private IEnumerator WailForSeasonEnd()
    {
        // Waits the remaining seconds, as computed at the time the coroutine starts, then
        // refetches the transaction.
        yield return new WaitForSeconds(SeasonCountdown());
        GetSeasonReward();
    }

    private void StartEndSeasonCoroutine()
    {
        // Stopping first keeps at most one waiting coroutine. No wait starts when the end has
        // passed or is unknown.
        StopEndSeasonCoroutine();
        if (SeasonCountdown() > 0)
        {
            _endSeasonCoroutine = ApplicationContext.CoroutineRunner.Start(WailForSeasonEnd());
        }
    }

    private void StopEndSeasonCoroutine()
    {
        if (_endSeasonCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_endSeasonCoroutine);
            _endSeasonCoroutine = null;
        }
    }

    public bool HasSeasonReward()
    {
        if (EndSeasonTransaction == null)
        {
            return false;
        }

        return EndSeasonTransaction.Transaction != null;
    }

    public void RegisterRewardForDivisionChange(DivisionInfo newDivision)
    {
        _gotRewardForDivisionChange = newDivision;
    }

    public bool GotRewardForDivisionChange(DivisionInfo newDivision)
    {
        return _gotRewardForDivisionChange == newDivision;
    }

    public bool CheckTransitionToNewDivision(LeagueResultMessage leagueResultMessage)
    {
        // The message is stored before any checks, so even rejected messages change
        // PlayerIsQualified and PlayerScore.
        _leagueResultMessage = leagueResultMessage;
        
        if (_leagueResultMessage == null)
        {
            return false;
        }
        if (_leagueResultMessage.Transition == null 
            || _leagueResultMessage.Transition.From == null
            || _leagueResultMessage.Transition.To == null)
        {
            return false;
        }

        var oldDivision = _leagueResultMessage.Transition.From.Division;
        var newDivision = _leagueResultMessage.Transition.To.Division;
        
        if (oldDivision == null && newDivision == null)
        {
            return false;
        }

        // A move counts as an advance only if the new division's ScoresStart is higher; old 100
        // and new 200 passes, while old 100 and new 100 returns false. Entering from no division
        // also passes on to the reward check.
        if (oldDivision != null
            && newDivision != null
            && oldDivision.ScoresStart >= newDivision.ScoresStart)
        {
            return false;
        }

        // Returns true only if this division was not already registered through
        // RegisterRewardForDivisionChange.
        return !GotRewardForDivisionChange(newDivision);
    }

    private void ResetCache()
    {
        _cachedCurrentDivisionScoreboard = null;
        _cachedTopDivisionScoreboard = null;
    }
}
