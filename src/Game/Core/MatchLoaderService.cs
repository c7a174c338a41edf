/*
 * Starts a match once a room has been assigned, first bringing the client's server balance in line
 * with the room's config version when the balance service is enabled. Both LoadMatchScene
 * overloads pack their arguments into a MatchSettings object, which is carried unchanged through
 * the asynchronous balance request and the scene-load callbacks. Quick games load the location
 * scene and then only instantiate the bot-match prefab. Other games also set Photon player
 * properties, send analytics, and after the scene loads, create the network match from the prefab
 * and fill it from the room info.
 */
using System;
using Game.Match;
using Game.Team;
using Game.Logger;
using Game.Network;
using Game.Common;
using Scripts.Utils;
using GameUI;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using UnityEngine;
using Message = BattleMechs.Client.Message;

namespace Game.Core
{
    public class MatchLoaderService : Service, IMatchLoaderService
    {
        /// <summary>
        /// Read-only bundle of everything needed to finish loading, so the balance and scene
        /// callbacks can close over one object instead of many parameters.
        /// </summary>
        private class MatchSettings
        {
            public MatchSettings(
                GameRoomInfo roomInfo,
                string matchPrefab,
                string source,
                int waitTime,
                MatchMakingType type,
                string analyticsSource)
            {
                GameRoomInfo = roomInfo;
                MatchPrefab = matchPrefab;
                Source = source;
                WaitTime = waitTime;
                Type = type;
                AnalyticsSource = analyticsSource;
            }

            public GameRoomInfo GameRoomInfo { get; private set; }

            public string MatchPrefab { get; private set; }

            public string Source { get; private set; }

            public int WaitTime { get; private set; }

            public MatchMakingType Type { get; private set; }
            
            public string AnalyticsSource { get; private set; }
        }

        /// <summary>
        /// Handle returned by the pending GetBalanceByVersion request; it is released when the
        /// request finishes, fails, or the service ends.
        /// </summary>
        private Holder _getBalanceVersionHolder;

        public MatchLoaderService()
        {
        }

        public override void Begin()
        {
        }

        public override void End()
        {
            // Releases any balance request still pending, so its callbacks are released along with
            // it if the service stops mid-load.
            _getBalanceVersionHolder.SafeRelease();
        }

        /// <summary>
        /// Picks the prefab from the room's game type and mode, then defers to the overload that
        /// takes an explicit prefab path.
        /// </summary>
        public void LoadMatchScene(GameRoomInfo roomInfo, string source, int mmTime, string analyticsSource, MatchMakingType mmType = MatchMakingType.Regular)
        {
            string matchPrefab = GetMatchPrefabPath(roomInfo);
            LoadMatchScene(roomInfo, source, mmTime, matchPrefab, analyticsSource, mmType);
        }

        public void LoadMatchScene(GameRoomInfo roomInfo, string source, int mmTime, string matchPrefab, string analyticsSource, MatchMakingType mmType = MatchMakingType.Regular)
        {
            MatchSettings matchSettings =
                new MatchSettings(roomInfo, matchPrefab, source, mmTime, mmType, analyticsSource);

            // The balance check is skipped entirely when the balance service is disabled, and the
            // scene loads at once.
            if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
            {
                string balanceVersion = ApplicationContext.ServerBalanceService.Version;
                string roomVersion = roomInfo.GameConfigVersionId;
                
                // An empty or null room version, or one equal to the current balance version,
                // needs no download; for example room "7" with balance "7" goes straight to
                // GoToMatchScene.
                if (!String.IsNullOrEmpty(roomVersion) && !roomVersion.Equals(balanceVersion))
                {
                    Action successCallback = () =>
                    {
                        ProceedMatchLoadingAfterBalanceReceived(matchSettings);
                    };

                    ErrorCallback errorCallback = (int status, Message.ResponseError code, Message.ErrorMessage message) =>
                    {
                        _getBalanceVersionHolder.SafeRelease();

                        HandlingBalanceUpdateFailure(matchSettings);
                    };

                    // Both outcomes are asynchronous: success rechecks the version, and error
                    // releases the handle and shows the failure popup.
                    _getBalanceVersionHolder = ApplicationContext.ServerBalanceService.GetBalanceByVersion(roomVersion, successCallback, errorCallback);

                    // Returning here leaves the scene load to the callbacks, so GoToMatchScene
                    // runs at most once per call.
                    return;
                }
            }

            GoToMatchScene(matchSettings);
        }

        private string GetMatchPrefabPath(GameRoomInfo roomInfo)
        {
            // Quick games always use the bot-match prefab, whatever their GameMode.
            if (roomInfo.GameType == GameType.Quick)
            {
                return "Matches/KOHBotMatch";
            }

            switch (roomInfo.GameMode)
            {
                case GameMode.TDM:
                    return "Matches/TDMMatch";
                case GameMode.KingOfTheHill:
                    return "Matches/KingOfTheHillMatch";
                case GameMode.FFA:
                    return "Matches/FreeForAllMatch";
                // Any mode without its own case falls back to the KOH match prefab.
                default:
                    return "Matches/KOHMatch";
            }
        }

        private void ProceedMatchLoadingAfterBalanceReceived(MatchSettings matchSettings)
        {
            // The request has completed, so its handle is released before the version is compared
            // again.
            _getBalanceVersionHolder.SafeRelease();
            
            string balanceVersion = ApplicationContext.ServerBalanceService.Version;
            string roomVersion = matchSettings.GameRoomInfo.GameConfigVersionId;
            
            // roomVersion is non-empty here, since this path only runs after the check in
            // LoadMatchScene; a download that still leaves a different version counts as a
            // failure.
            if (roomVersion.Equals(balanceVersion))
            {
                GoToMatchScene(matchSettings);
            }
            else
            {
                HandlingBalanceUpdateFailure(matchSettings);
            }
        }

        private void HandlingBalanceUpdateFailure(MatchSettings matchSettings)
        {
            string version = matchSettings.GameRoomInfo.GameConfigVersionId;
            AnalyticsUtils.TrackBalanceLoadByVersionFailed(version);
            
            // The player's only choice is to dismiss the popup, which asks LevelController to load
            // a scene with an empty name and the "match_loader/balance/error" source.
            GameUI.ErrorPopup.CreateNoConnection(() =>
            {
                ApplicationContext.LevelController.LoadScene(
                    string.Empty, 0, null, "match_loader/balance/error");
            });
        }

        private void GoToMatchScene(MatchSettings matchSettings)
        {
            GameRoomInfo gameRoomInfo = matchSettings.GameRoomInfo;
            // Quick games skip the Photon properties and the GoToMatch analytics event and go to
            // the bot-match path.
            if (gameRoomInfo.GameType == GameType.Quick)
            {
                LoadBotMatchScene(matchSettings);
            }
            else
            {
                // Player properties are set before the scene load starts, so they are already on
                // the Photon player when the match object is created.
                SetPhotonPlayerParams();

                AnalyticsUtils.GoToMatch(
                    gameRoomInfo.Location,
                    gameRoomInfo.GameId,
                    gameRoomInfo.TeamIndex,
                    gameRoomInfo.UdpAddress,
                    matchSettings.WaitTime,
                    matchSettings.Source,
                    matchSettings.AnalyticsSource);

                // The match prefab is instantiated only after the location scene has finished
                // loading, inside this callback.
                Action onLoaded = () => OnNetworkMatchSceneLoaded(matchSettings);
                ApplicationContext.LevelController.LoadSceneWithBgFreeze(
                     gameRoomInfo.Location, -1, onLoaded, matchSettings.Source);
            }
        }

        /// <summary>
        /// Publishes the player's level, id and name as Photon custom properties on the local
        /// player.
        /// </summary>
        private void SetPhotonPlayerParams()
        {
            Hashtable properties = new Hashtable();
            properties["level"] = MatchMakingController.GetPlayerLevel();
            properties["userId"] = Player.id;
            properties["playerId"] = Player.id;
            properties[(byte)255] = Player.name;
            PhotonNetwork.player.SetCustomProperties(properties);
        }

        private void LoadBotMatchScene(MatchSettings matchSettings)
        {
            Action onLoaded = () => OnBotMatchSceneLoaded(matchSettings);
            ApplicationContext.LevelController.LoadSceneWithBgFreeze(
                 matchSettings.GameRoomInfo.Location, -1, onLoaded, "BotMatch");
        }

        /// <summary>
        /// For bot matches, instantiating the prefab is the only set-up; no match fields are
        /// assigned here.
        /// </summary>
        private void OnBotMatchSceneLoaded(MatchSettings matchSettings)
        {
            GameObject.Instantiate<GameObject>(
                Resources.Load<GameObject>(matchSettings.MatchPrefab));
        }

        private void OnNetworkMatchSceneLoaded(MatchSettings matchSettings)
        {
            GameRoomInfo gameRoomInfo = matchSettings.GameRoomInfo;
            AnalyticsUtils.OnMatchSceneLoaded(
                     gameRoomInfo.Location,
                     gameRoomInfo.GameId,
                     gameRoomInfo.TeamIndex,
                     gameRoomInfo.UdpAddress);

            INetworkMatch match = CreateMatch(matchSettings.MatchPrefab);
            match.MatchId = gameRoomInfo.GameId;
            match.locationName = gameRoomInfo.Location;
            match.serverAddress = gameRoomInfo.UdpAddress;
            match.GameType = gameRoomInfo.GameType;
            match.GameMode = gameRoomInfo.GameMode;
            match.MmType = matchSettings.Type;
            
            // A negative TeamIndex means no team is assigned; team assignment also needs the match
            // object to implement ITeamMatch.
            if (0 <= gameRoomInfo.TeamIndex)
            {
                ITeamMatch teamMatch = match as ITeamMatch;
                if (teamMatch != null)
                {
                    teamMatch.team = TeamManager.GetTeamWithIndex(gameRoomInfo.TeamIndex);
                }
            }
        }

        /// <summary>
        /// Instantiates the prefab at prefabPath from Resources and returns the INetworkMatch that
        /// Iface.FindIface locates on the new instance.
        /// </summary>
        private INetworkMatch CreateMatch(string prefabPath)
        {
            return Iface.FindIface<INetworkMatch>(
                UnityEngine.GameObject.Instantiate<GameObject>(
                    Resources.Load<GameObject>(prefabPath)));
        }
    }
}
