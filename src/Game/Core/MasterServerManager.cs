/*
 * Finds a master server endpoint for callers. A search fetches the server list from the REST API,
 * checks each server in turn by connecting a UDP peer and recording its round trip time, and
 * selects the available server with the lowest ping. The result is cached in _currentServer and
 * handed to every callback registered while the search runs; SetDirty clears the cache so the next
 * request searches again. A lock count pins the current server against SetDirty and persists it in
 * PlayerPrefs, and Begin restores a persisted server as the current one. Launch and finish are
 * announced as mail messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Server.Load;
using Game.Mail;
using Game.Requests;
using Scripts.Utils;
using UnityEngine;
using ExitGames.Client.Photon;
using Game.Network;

namespace Game.Core
{
    public class MasterServerManager : PeerManager
    {
        private const long CHECK_SERVER_OPERATION_TIMEOUT = 10000L;

        /// <summary>
        /// PlayerPrefs keys for the locked server. They are written on the first lock, and deleted
        /// on the last unlock and right after Begin loads them.
        /// </summary>
        private const string LOCKED_SERVER_ADDRESS_KEY = "LockedServerAddress";
        private const string LOCKED_SERVER_PORT_KEY = "LockedServerPort";

        private List<ServerInfo> _servers;

        private Action<string, int> _onFindMasterServerSuccess;
        private Action _onFindMasterServerFailure;
        /// <summary>
        /// True from the start of a search until OnServerSearchingFinished; GetMasterServer calls
        /// made in that time join the search instead of starting another.
        /// </summary>
        private bool _serverSearching;

        private GetMasterServersRequest _getMasterServers;
        private CheckServerOperation _checkServerOperation;
        private SimplePeer _peer;

        /// <summary>
        /// Endpoint of the last selected server, passed to success handlers. 5055 is also the port
        /// given to listed servers that report port 0.
        /// </summary>
        private string _server = string.Empty;
        private int _port = 5055;
        private ServerInfo _currentServer;
        /// <summary>
        /// Index of the server being checked, or -1 when no check pass is running.
        /// </summary>
        private int _checkServerIndex = -1;

        private Stopwatch _stopwatch;

        public ServerInfo CurrentServer
        {
            get { return _currentServer; }
        }

        private bool _launched;

        /// <summary>
        /// Mail is posted only when the value actually changes, so a repeated Begin or End sends no
        /// duplicate.
        /// </summary>
        public bool Launched
        {
            get { return _launched; }

            private set
            {
                if (_launched != value)
                {
                    _launched = value;

                    if (_launched)
                        MailMessenger.AddMessageToInbox(new MasterServerManagerLaunched());
                    else
                        MailMessenger.AddMessageToInbox(new MasterServerManagerFinished());
                }
            }
        }

        public MasterServerManager()
        {
            // The peer is created once per manager and reused by every server check.
            _peer = new SimplePeer(this, Player.name, ConnectionProtocol.Udp);
            Init(_peer);
        }

        /// <summary>
        /// Number of outstanding LockCurrentServer calls. While it is above zero, SetDirty keeps
        /// the current server and SetCurrentServer persists its replacement.
        /// </summary>
        private int _lock;

        public override void Begin()
        {
            base.Begin();
            _servers = new List<ServerInfo>();
            // A server persisted by a lock in an earlier session becomes current straight away, so
            // GetMasterServer can answer without a search; the lock count still starts at zero.
            LoadLockedServerInfo();
            OnLaunched();
        }

        public override void End()
        {
            // Aborting first makes waiting callers receive their failure handlers before the state
            // is reset.
            AbortMasterServerSearching();

            _servers.Clear();
            _servers = null;

            _server = string.Empty;
            _lock = 0;

            base.End();
            OnFinished();
        }

        /// <summary>
        /// Bypasses the search with a single given server of ping 0, which SelectServer always
        /// accepts. A running search is cancelled but still completes through
        /// OnServerSearchingSuccess, so its waiters receive this server.
        /// </summary>
        public void SetCurrentServer(string address, int port)
        {
            if (!Launched) return;

            if (_serverSearching)
            {
                CancelServersListUpdating();
                CancelServersListChecking();
            }

            var serversList = new List<ServerInfo>();
            serversList.Add(new ServerInfo
            {
                address = address,
                port = port,
                available = true,
                ping = 0,
            });
            SetServersList(serversList);
            SelectServer();

            // While locked, the replacement overwrites the persisted server.
            if (_lock != 0)
                SaveLockedServerInfo();

            if (_serverSearching)
                OnServerSearchingSuccess();
        }

        /// <summary>
        /// Returns null when not launched or when a server is cached; in the cached case onSuccess
        /// runs immediately. Otherwise the callbacks are wrapped for delivery through the returned
        /// holder and added to the shared handlers, so every caller waiting on one search gets the
        /// same result.
        /// </summary>
        public Holder GetMasterServer(Action<string, int> onSuccess, Action onFailure)
        {
            if (!Launched) return null;

            if (_currentServer != null)
            {
                onSuccess.SafeInvoke(_currentServer.address, _currentServer.port);
                return null;
            }

            SimpleHolder holder = new SimpleHolder();

            if (onSuccess != null)
            {
                Action<string, int> successHandler = delegate(string server, int id)
                {
                    holder.SafeDeliver(delegate
                    {
                        onSuccess.Invoke(server, id);
                    });
                };
                _onFindMasterServerSuccess += successHandler;
            }

            if (onFailure != null)
            {
                Action failureHandler = delegate
                {
                    holder.SafeDeliver(onFailure);
                };
                _onFindMasterServerFailure += failureHandler;
            }

            if (_serverSearching)
                return holder;

            // The search starts only here; callers arriving while _serverSearching is true just
            // add their handlers above.
            _serverSearching = true;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
            LaunchServersListUpdating();

            return holder;
        }

        public void SetDirty()
        {
            if (!Launched) return;

            // A locked server survives SetDirty; otherwise the next GetMasterServer runs a new
            // search.
            if (_lock == 0)
                _currentServer = null;
        }

        public void LockCurrentServer()
        {
            // Locking and unlocking do nothing when there is no current server.
            if (_currentServer == null) return;
            IncreaseLock();
        }

        public void UnlockCurrentServer()
        {
            if (_currentServer == null) return;
            DecreaseLock();
        }

        private void AbortMasterServerSearching()
        {
            if (!_serverSearching) return;
            CancelServersListUpdating();
            CancelServersListChecking();
            // Waiters receive their failure handlers.
            OnServerSearchingFailure();
        }

        private void LoadLockedServerInfo()
        {
            if (PlayerPrefs.HasKey(LOCKED_SERVER_ADDRESS_KEY))
            {
                _currentServer = new ServerInfo
                {
                    address = PlayerPrefs.GetString(LOCKED_SERVER_ADDRESS_KEY),
                    port = PlayerPrefs.GetInt(LOCKED_SERVER_PORT_KEY),
                    available = true,
                    ping = 0,
                };
                // The keys are deleted once loaded, so a later session restores this server only
                // if it is locked again.
                RemoveLockedServerInfo();
            }
        }

        private void SaveLockedServerInfo()
        {
            PlayerPrefs.SetString(LOCKED_SERVER_ADDRESS_KEY, _currentServer.address);
            PlayerPrefs.SetInt(LOCKED_SERVER_PORT_KEY, _currentServer.port);
        }

        private void RemoveLockedServerInfo()
        {
            PlayerPrefs.DeleteKey(LOCKED_SERVER_ADDRESS_KEY);
            PlayerPrefs.DeleteKey(LOCKED_SERVER_PORT_KEY);
        }

        private void IncreaseLock()
        {
            // The first lock persists the server, and nested locks only add to the count. For
            // example, lock, lock, unlock leaves _lock at 1 with the prefs still in place.
            _lock++;
            if (_lock == 1)
                SaveLockedServerInfo();
        }

        /// <summary>
        /// The last unlock deletes the persisted server; unlocks past zero clamp the count back to
        /// 0.
        /// </summary>
        private void DecreaseLock()
        {
            _lock--;
            if (_lock == 0)
                RemoveLockedServerInfo();
            else if (_lock < 0)
                _lock = 0;
        }

        private void SetServersList(List<ServerInfo> servers)
        {
            _servers = servers;
        }

        #region ServersListUpdating
        private void LaunchServersListUpdating()
        {
            if (_getMasterServers != null) return;

            // Listed servers start unavailable with ping 0; each server's check sets its real
            // availability and ping.
            _getMasterServers = new GetMasterServersRequest(delegate(GetMasterServersRequest sender)
            {
                var convertedServers = sender.Response.servers.ConvertAll(item =>
                {
                    var server = new ServerInfo()
                    {
                        address = item.value.host,
                        port = item.value.port,
                        available = false,
                        ping = 0f,
                    };
                    // A port of 0 from the list falls back to the default 5055.
                    if (server.port == 0)
                        server.port = 5055;

                    return server;
                });

                SetServersList(convertedServers);
                OnServersListUpdatingSuccess();
            }, delegate(GetMasterServersRequest sender)
            {
                OnServersListUpdatingFailure();
            }, 0, null);
            _getMasterServers.Start();
            // If Start left the request already closed, the reference is dropped so a later search
            // can create a new request.
            if (_getMasterServers != null && _getMasterServers.IsClosed())
                _getMasterServers = null;
        }

        private void CancelServersListUpdating()
        {
            if (_getMasterServers == null) return;
            _getMasterServers.Stop();
            _getMasterServers = null;
        }

        private void OnServersListUpdatingSuccess()
        {
            _getMasterServers = null;
            OnServersListUpdatingFinished(true);
        }

        private void OnServersListUpdatingFailure()
        {
            _getMasterServers = null;
            OnServersListUpdatingFinished(false);
        }

        private void OnServersListUpdatingFinished(bool success)
        {
            // After a failed update, the list held from before is checked again; only an empty
            // list ends the search as a failure.
            if (_servers.Count == 0)
            {
                OnServerSearchingFailure();
                return;
            }
            LaunchServersListChecking();
        }
        #endregion

        /// <summary>
        /// Picks the lowest ping among available servers, starting from index 0, and fails when the
        /// chosen ping is infinite. For example, pings [inf, 40, 25] with the last two available
        /// select index 2. If no later server is available, index 0 with an infinite ping makes
        /// selection fail.
        /// </summary>
        private bool SelectServer()
        {
            int select = 0;
            for (int i = 1; i < _servers.Count; i++)
            {
                if (_servers[i].available && _servers[i].ping < _servers[select].ping)
                    select = i;
            }
            if (!float.IsInfinity(_servers[select].ping))
            {
                _currentServer = _servers[select];
                _server = _servers[select].address;
                _port = _servers[select].port;
                return true;
            }
            return false;
        }

        #region ServersListChecking
        private void LaunchServerChecking()
        {
            // Each check writes its result directly into the ServerInfo at the current index.
            _checkServerOperation = new CheckServerOperation(_peer, OnCheckServerFinished, OnCheckServerFailed, _servers[_checkServerIndex], CHECK_SERVER_OPERATION_TIMEOUT);
            AddOperation(_checkServerOperation);
        }

        private void CancelServerChecking()
        {
            RemoveOperation(_checkServerOperation);
            _checkServerOperation = null;
        }

        private void LaunchServersListChecking()
        {
            // The -1 guard stops a second pass from starting while one is running.
            if (_checkServerIndex != -1) return;
            _checkServerIndex = 0;
            LaunchServerChecking();
        }

        private void CancelServersListChecking()
        {
            if (_checkServerIndex == -1) return;
            CancelServerChecking();
            _checkServerIndex = -1;
        }

        /// <summary>
        /// A failed check counts as finished; the ServerInfo values it left behind decide whether
        /// the server can be chosen.
        /// </summary>
        private void OnCheckServerFailed(PeerTaskFailReason reason)
        {
            OnCheckServerFinished();
        }

        /// <summary>
        /// Servers are checked one at a time. When the index passes the end, the pass resets to -1
        /// and the search ends with SelectServer's result.
        /// </summary>
        private void OnCheckServerFinished()
        {
            ServerInfo serverInfo = _servers[_checkServerIndex];
            _checkServerOperation = null;
            _checkServerIndex++;

            var finished = _checkServerIndex >= _servers.Count;

            if (!finished)
                LaunchServerChecking();
            else
            {
                _checkServerIndex = -1;

                if (SelectServer())
                    OnServerSearchingSuccess();
                else
                    OnServerSearchingFailure();
            }
        }
        #endregion

        private void OnServerSearchingSuccess()
        {
            OnServerSearchingFinished(true);
        }

        private void OnServerSearchingFailure()
        {
            OnServerSearchingFinished(false);
        }

        /// <summary>
        /// Handlers are taken and cleared, and _serverSearching is reset, before any callback runs.
        /// A callback that calls GetMasterServer therefore starts a fresh search rather than
        /// joining the finished one.
        /// </summary>
        private void OnServerSearchingFinished(bool success)
        {
            Action<string, int> successHandler = _onFindMasterServerSuccess;
            Action failureHandler = _onFindMasterServerFailure;

            _serverSearching = false;
            _onFindMasterServerSuccess = null;
            _onFindMasterServerFailure = null;

            _stopwatch.Stop();
            if (success)
                successHandler.SafeInvoke(_server, _port);
            else
                failureHandler.SafeInvoke();
            AnalyticsUtils.MasterServerManagerFinish(success, _server);
        }

        protected virtual void OnLaunched()
        {
            Launched = true;
        }

        protected virtual void OnFinished()
        {
            Launched = false;
        }

        /// <summary>
        /// Mutable so a check can update an entry in place.
        /// </summary>
        public class ServerInfo
        {
            public string address;
            public int port;
            public bool available;
            public float ping;
        }
    }

    #region GetMasterServersRequest
    /// <summary>
    /// Fetches the master server list through the REST settings resource; the manager passes a
    /// retry count of 0 and no timeouts.
    /// </summary>
    class GetMasterServersRequest : Request<MasterServersMessage, GetMasterServersRequest>
    {
        public GetMasterServersRequest(OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts)
            : base(onSuccess, onFailure, retryCount, timeouts) {}

        protected override Holder DoRequest(Action<MasterServersMessage> onSuccess, ErrorCallback onFailure)
        {
            return BattleMechs.Client.RestApiClient.SettingsResource.GetMasterServers(onSuccess, onFailure);
        }
    }
    #endregion

    #region CheckServerOperation
    /// <summary>
    /// Measures one server by connecting the shared peer and then disconnecting it. Start marks the
    /// server unavailable with infinite ping. If the peer is still connected, it disconnects first,
    /// and that disconnect's success starts the connect because _checked is false. A successful
    /// connect records availability and the peer's round trip time, then disconnects again, and
    /// that disconnect reports success. Connect or disconnect failures report an error.
    /// </summary>
    class CheckServerOperation : PeerTask
    {
        private bool _checked;
        private bool _started;

        private MasterServerManager.ServerInfo _serverInfo;

        private IPeerTask _operation;

        private SimplePeer _peer;


        public CheckServerOperation(SimplePeer peer, Action onSuccess, Action<PeerTaskFailReason> onFail,
            MasterServerManager.ServerInfo serverInfo, long timeoutTime)
            : base(onSuccess, onFail, timeoutTime)
        {
            _timeoutTime = timeoutTime;

            _peer = peer;
            _serverInfo = serverInfo;
        }

        public override void StartOperation()
        {
            // A second start is ignored until ForceFinish clears _started.
            if (_started) return;

            _started = true;
            _checked = false;

            _serverInfo.available = false;
            _serverInfo.ping = float.PositiveInfinity;

            base.StartOperation();


            if (_peer.PeerState != PeerStateValue.Disconnected)
                Disconnect();
            else
                ConnectToMasterServer();
        }

        public override void ForceFinish(ForceFinishReason reason)
        {
            if (!_started) return;

            _started = false;

            base.ForceFinish(reason);
        }

        /// <summary>
        /// Peer events are forwarded to whichever connect or disconnect sub-task is current.
        /// </summary>
        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            _operation.OnOperationResponse(operationResponse);
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            _operation.OnStatusChanged(statusCode);
        }

        public override string LogTag
        {
            get
            {
                return string.Format("{0} server:[{1}] ping:[{2}]", _logTag, _serverInfo.address, _serverInfo.ping);
            }
        }

        private void ConnectToMasterServer()
        {
            string server = string.Format("{0}:{1}", _serverInfo.address, _serverInfo.port);
            _operation = new ConnectMasterServerTaskForSimplePeer(_peer, server, string.Empty, NetworkManager.instance.gameVersion,
                OnConnectMasterServerSuccess, OnConnectMasterServerFailure);
            _operation.StartOperation();
        }

        private void Disconnect()
        {
            _operation = new DisconnectPhotonTask(_peer, OnDisconnectSuccess, OnDisconnectFailure);
            _operation.StartOperation();
        }

        private void OnConnectMasterServerSuccess()
        {
            _checked = true;
            _serverInfo.available = true;
            _serverInfo.ping = _peer.RoundTripTime;
            Disconnect();
        }

        private void OnConnectMasterServerFailure(PeerTaskFailReason reason)
        {
            _checked = true;
            OnError(reason);
        }

        private void OnDisconnectSuccess()
        {
            if (!_checked)
                ConnectToMasterServer();
            else
                OnSuccess();
        }

        private void OnDisconnectFailure(PeerTaskFailReason reason)
        {
            OnError(reason);
        }
    }
    #endregion
}
