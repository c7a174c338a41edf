/*
 * Joins a Photon game-server room for the match, keeps the link checked with periodic ping RPCs,
 * reconnects when it drops, and spawns the local mech while instantiating remote ones. Start calls
 * Connect, and the join result reaches ConnectionFinished, which parses the server's
 * PlayerGameInfo into the mech preset lists and then runs MatchConnected to apply room features
 * and start the connection check. A local spawn runs in two steps: the actor is remembered and a
 * SpawnPointRequestV2 RPC is sent, then the SpawnPointResponseV2 RPC runs SpawnPlayerActor, which
 * announces the actor to other clients through a buffered RemoteInstantiate.
 * CheckConnectionCoroutine and Pong share the _requests dictionary and _pingRequestSeqNumber.
 * During Setup the spawned actor waits in _playerActor until StartMatch publishes it.
 */
#define APPMETR_ENABLED

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using Game.ActorNetwork;
using Game.ActorTools;
using Game.Core;
using Game.Damage;
using Game.Diagnostics;
using Game.Environment;
using Game.Mail;
using Game.Network;
using Game.Team;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Thread = System.Threading.Thread;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Buff;
using BattleMechs.Client.Message.Robo;
using BattleMechs.Client.Message.Robo.MessageV2;
using BattleMechs.Client.Model.Entity.Map;
using BattleMechs.Client.Field;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message.Robo.Response;
namespace Game.Match
{
    public abstract class NetworkMatch : Match, INetworkMatch, IMatchWithMapZones, IMatch
    {
        /// <summary>
        /// Seconds between calls to PhotonNetwork.FetchServerTimestamp in fetchServerTime. The
        /// field is static, so every match instance uses the same value.
        /// </summary>
        public static float fetchServerTimeFrequency = 30;

        /// <summary>
        /// Length of one ping cycle in seconds. Each unanswered cycle also adds this amount to
        /// _checkFailedTimer. A value of 0.001 or less turns checking off, because
        /// StartCheckConnection returns early.
        /// </summary>
        [SerializeField]
        private float _checkConnectionTimeout = 3;

        /// <summary>
        /// A pong counts as proof of connection only when the round trip measured for the latest
        /// request is below this many milliseconds.
        /// </summary>
        [SerializeField]
        private int maxTimeoutValidPingMs = 3000;

        /// <summary>
        /// Holds the locally spawned actor while the match is still in Setup. StartMatch moves it
        /// into PlayerActor.instance and clears it. While it is non-null, RequestSpawnPlayerActor
        /// and SpawnPlayerActor refuse to spawn again.
        /// </summary>
        protected Actor.IActor _playerActor;
         /// <summary>
         /// Set by SendSpawnActorRequest and consumed by SpawnPlayerActor, which clears it before
         /// use. A spawn response that arrives while it is null is ignored.
         /// </summary>
         private Actor.IActor _actorToSpawn;
        /// <summary>
        /// Total failed-check time, in seconds, after which CheckConnectionCoroutine forces
        /// PhotonNetwork.Disconnect. With a 3 s interval the timer reads 3, 6, 9, 12, 15, 18, so
        /// only the sixth miss in a row passes 15.
        /// </summary>
        private readonly float _timeoutForReconnectionOnCheckFailed = 15f;
        /// <summary>
        /// Actor number passed to JoinRoomOnGameServer. It is -1 on first join. When
        /// _reconnectPreserveActorNr is set, MatchConnected stores the Photon player ID here, so
        /// later reconnects ask for the same number.
        /// </summary>
        protected int _actorNr = -1;
        [SerializeField]
        private string _matchId;
        [SerializeField]
        private bool _reconnectPreserveActorNr = false;

        private string _gameServer = null;
        /// <summary>
        /// Incremented for each reconnect attempt made by OnDisconnected. The count is only passed
        /// to analytics calls.
        /// </summary>
        private int _reconnectionCount = 0;
        /// <summary>
        /// Room custom property keys read in MatchConnected. Their values are cast straight to int.
        /// </summary>
        private const string _updateHPTimeoutMillisKey = "SendHitTimeout";
        private const string _spawnPresetIndexKey = "SpawnsPresetIndex";

        private bool _isConnected = false;

        /// <summary>
        /// WaitForSeconds built once in StartCheckConnection and reused by every cycle of
        /// CheckConnectionCoroutine.
        /// </summary>
        private YieldInstruction _checkConnectionTimeoutIntervalInstruction = null;
        /// <summary>
        /// Reset at the start of each ping cycle. Pong sets it for the newest request, and
        /// StartCheckConnection sets it to true when a check is already running.
        /// </summary>
        private bool _isCheckConnectionRPCRecieved = false;

        private bool _connectionCheckFailed;

        private Coroutine _fetchServerTimeCoroutine = null;
        private Coroutine _checkConnectionRoutine = null;

        /// <summary>
        /// Sum of the intervals that failed in a row. It resets to zero on a good cycle or after a
        /// forced disconnect.
        /// </summary>
        private float _checkFailedTimer = 0;

        /// <summary>
        /// Lazily filled by the Features getter and then kept for the component's lifetime.
        /// </summary>
        private ServerFeaturesState _features = null;
        private MapZonesNetworkController _mapZonesController = new MapZonesNetworkController();

        /// <summary>
        /// Handle of the most recent async remote mech load. A new load overwrites it, and
        /// OnDestroy releases whatever it holds last.
        /// </summary>
        private Holder _mechLoadingHolder;
        private JoinRoomOnGameServerOperation joinRoomOnGameOperation;

        public event Action<bool> ConnectionStateChanged;

        public IMapZonesController MapZonesController { get { return _mapZonesController; } }

        /// <summary>
        /// Statistics are computed over every request in _requests. That includes unanswered ones,
        /// whose stopwatches keep running and read as capped at 2000 ms. Example: answered pings of
        /// 100 and 300 ms plus one unanswered give average 800, min 100, max 2000. With no requests
        /// all three values are 0.
        /// </summary>
        public NetworkMatchStats MatchStats
        {
            get
            {
                var rslt = new NetworkMatchStats();

                if (_requests != null && _requests.Count > 0)
                {
                    rslt.AveragePing = _requests.Values.Average(ping => ping.ElapsedTime());
                    rslt.MinPing = _requests.Values.Min(ping => ping.ElapsedTime());
                    rslt.MaxPing = _requests.Values.Max(ping => ping.ElapsedTime());
                }
                else
                {
                    rslt.AveragePing = 0;
                    rslt.MinPing = 0;
                    rslt.MaxPing = 0;
                }

                return rslt;
            }
        }

        public string MatchId
        {
            get
            {
                return _matchId;
            }
            set
            {
                _matchId = value;
            }
        }

        public string serverAddress { get; set; }

        /// <summary>
        /// The first read loads features from the current PhotonNetwork.room properties, and later
        /// reads return that cached object. Whatever room is current at the first access therefore
        /// decides the features for the rest of this component's life.
        /// </summary>
        public ServerFeaturesState Features
        {
            get
            {
                if (_features != null)
                    return _features;
                var room = PhotonNetwork.room;
                _features = ServerFeaturesState.LoadFromRoomProperties(room);
                return _features;
            }
        }

        /// <summary>
        /// The PhotonView must exist before the map zone controller receives it, and the message
        /// queue is prepared before base.Awake runs. A SpeedHackDetector is added only when the
        /// object lacks one.
        /// </summary>
        protected override void Awake()
        {
            _actorNr = -1;
            InitPhotonView();
            _mapZonesController.SetPhotonView(PhotonView);
            NetworkManager.PrepareMessageQueueForMatch();
            base.Awake();

            var speedHackDetector = GetComponent<SpeedHackDetector>();
            if (speedHackDetector == null)
            {
                gameObject.AddComponent<SpeedHackDetector>();
            }
        }

        /// <summary>
        /// Connect starts the room join, and additive scene prefabs are loaded by resource path.
        /// The mech availability state is then reset. It is refilled later from server data in
        /// SelectMechsPreset.
        /// </summary>
        protected override void Start()
        {
            AnalyticsUtils.NetworkMatchStart(this);
            Connect();

            if (_matchAdditiveScene != null)
            {
                for (int i = 0; i < _matchAdditiveScene.Length; i++)
                {
                    GameObject.Instantiate(Resources.Load(_matchAdditiveScene[i]));
                }
            }

            IsAvailableMechLoaded = false;
            mechList.Clear();
            availableMechsCount = mechList.Count;
            _usedMechs.Clear();
        }

        /// <summary>
        /// The room is left and networked objects are destroyed after the base teardown has run.
        /// </summary>
        protected override void OnDestroy()
        {
            _mapZonesController.Destroy();
            _mechLoadingHolder.SafeRelease();
            AnalyticsUtils.NetworkMatchDestroy(this);
            base.OnDestroy();
            DisconnectFromMatch();
        }

        protected override void OnApplicationPause(bool pause)
        {
            AnalyticsUtils.NetworkMatchPause(this, pause);
            base.OnApplicationPause(pause);
        }

        /// <summary>
        /// When the server controls timers, the client-side timeout is never restarted.
        /// </summary>
        protected override void RestartTimeout()
        {
            bool isServerControlTimers = Features.IsServerControls(ServerControleFeature.Timers);

            if (!isServerControlTimers)
            {
                base.RestartTimeout();
            }
        }

        protected PhotonView PhotonView { get; private set; }

        /// <summary>
        /// Reuses an existing PhotonView or adds one. Giving it the fixed view ID MAX_VIEW_IDS - 1
        /// means the match object has the same ID on every client running this code, so RPCs sent
        /// through it land on the peers' match components.
        /// </summary>
        void InitPhotonView()
        {
            PhotonView view = gameObject.GetComponent<PhotonView>();
            PhotonView = view != null ? view : gameObject.AddComponent<PhotonView>();

            PhotonView.VersioningSupported = false;

            PhotonView.viewID = PhotonNetwork.MAX_VIEW_IDS - 1;
        }

        /// <summary>
        /// The setter raises ConnectionStateChanged on every assignment, even when the value does
        /// not change.
        /// </summary>
        public bool isConnected
        {
            get
            {
                return _isConnected;
            }
            private set
            {
                _isConnected = value;
                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(_isConnected);
                }
            }
        }

	    public bool ConnectionCheckFailed
	    {
	      get
	      {
	        return _connectionCheckFailed;
	      }
	    }

        #region Connection
        /// <summary>
        /// Called when the client has connected to the game server
        /// </summary>
        public event Action ConnectedEvent;

        /// <summary>
        /// Runs on the first join and again on every reconnect from OnDisconnected. An empty
        /// MatchId leaves the match with reason wrong_matchid. The clanId player property is null
        /// when the player has no clan instance. ConnectionFinished receives the join result.
        /// </summary>
        protected virtual void Connect()
        {
            AnalyticsUtils.NetworkMatchConnect(this, _reconnectionCount);
            if (string.IsNullOrEmpty(MatchId))
            {
                LeaveMatch(string.Empty, 0, LeaveMatchReason.wrong_matchid);
                return;
            }

            if (MenuContext.ClanController != null)
            {
                PhotonNetwork.SetPlayerCustomProperties(new Game.Network.Hashtable()
                {
                    { "clanId", MenuContext.ClanController.MyClanInstance == null ? null : MenuContext.ClanController.MyClanInstance.Id.ToString() }
                });
            }

            NetworkManager.instance.JoinRoomOnGameServer(serverAddress, MatchId, _actorNr, ConnectionFinished);
        }

        /// <summary>
        /// On Success, response parameter 1, when present, holds a protobuf-encoded PlayerGameInfo.
        /// It is applied before the garage mechs are requested and before MatchConnected.
        /// JoinTimeout ends the match with ConnectionIssues, and Busy or Banned end it with Abort.
        /// Any other result aborts only once NetworkManager is back in its Default state.
        /// </summary>
        protected virtual void ConnectionFinished(NetworkManager.Result result, OperationResponse operationResponse)
        {
            AnalyticsUtils.NetworkMatchConnectionFinished(this, result, _reconnectionCount);
            switch (result)
            {
                case NetworkManager.Result.Success:
                    if (operationResponse != null && operationResponse.Parameters.ContainsKey((byte)1))
                    {
                        var bytes = (byte[])operationResponse.Parameters[(byte)1];
                        using (MemoryStream memoryStream = new MemoryStream(bytes))
                        {
                            var serializer = new ProtoSerializer();
                            var parsed = ((BattleMechs.Client.Game.PlayerGameInfo)serializer.Deserialize(memoryStream, null, typeof(BattleMechs.Client.Game.PlayerGameInfo)));
                            SetPlayerGameInfo(parsed);
                        }
                    }
                    
                    GetAvailableMechsFromGarageAdapter();

		  MailMessenger.AddMessageToInbox(new MatchGarageLoadedMessage());
                    MatchConnected();

                    break;
                case NetworkManager.Result.JoinTimeout:
                    MatchFinished(MatchState.ConnectionIssues);
                    break;
                case NetworkManager.Result.Busy:
                case NetworkManager.Result.Banned:
                    MatchFinished(MatchState.Abort);
                    break;
                default:
                    if (NetworkManager.instance.state == NetworkManager.State.Default)
                        MatchFinished(MatchState.Abort);
                    break;
            }
        }

        /// <summary>
        /// After a (re)connection this optionally stores the Photon player ID for later rejoins,
        /// marks the match connected and starts the ping check. It sets up the start countdown,
        /// re-announces an existing player actor, and copies room features into the match flags.
        /// </summary>
        protected virtual void MatchConnected()
        {
            AnalyticsUtils.NetworkMatchConnected(this, _reconnectionCount);
	  if (_reconnectPreserveActorNr)
	  {
	    var player = PhotonNetwork.player;
	    if (player != null)
	    {
	      _actorNr = player.ID;
	    }
	  }

	  isConnected = true;

	  // ConnectedEvent fires once per subscription. It is cleared before the handler runs, so
	  // handlers added during the call wait for the next connection.
	  if (ConnectedEvent != null)
	    {
	      var handler = ConnectedEvent;
	      ConnectedEvent = null;
	      handler();
	    }

	  StartCheckConnection();

	  var IsServerStartMatch = Features.IsServerControls(ServerControleFeature.MatchStart);
        
	  // The countdown is set only in Setup, when no start time exists yet and the server does not
	  // drive the match start. A master client with a positive timeout also sends it to all
	  // clients. Other clients start their own local countdown from their own timeout.
	  if (matchState == MatchState.Setup || matchState == MatchState.Running)
	  {
	    if (matchState == MatchState.Setup && matchStartTime <= 0.01f && !IsServerStartMatch)
	      {
                if (PhotonNetwork.isMasterClient && 0.01f < matchStartTimeout)
                {
                    RemoteMatchSetup(matchStartTimeout);
                    PhotonView.RPC("RemoteMatchSetup", PhotonTargets.All, matchStartTimeout);
                }
                else
                {
                    RemoteMatchSetup(matchStartTimeout);
                }
	      }

	      // On a reconnect during Setup or Running, an actor that already exists gets a new view
	      // ID and is announced to the room again.
	      ReinstantiateRemotelyPlayerActorIfExists();
	  }

	// The first four flags below are only ever set to true here, so they stay on after a
	// reconnect. The two direct assignments further down follow the current features each time.
	ExitGames.Client.Photon.Hashtable customProps = PhotonNetwork.room.customProperties;
	  if (Features.HasFeature(ServerFeature.CalculateDamageOnServer))
	  {
		    DamageCalculatedOnServer = true;
	  }

	  if (Features.HasFeature(ServerFeature.StrictHitValidation))
	  {
		    DisableClientUpdateHP = true;
	  }

	  if (customProps.ContainsKey(_updateHPTimeoutMillisKey))
	  {
		    // The room property must hold a boxed int, otherwise the cast throws
		    // InvalidCastException.
		    UpdateHPTimeoutMillis = (int)customProps[_updateHPTimeoutMillisKey];
	  }

	  if (Features.HasFeature(ServerFeature.ValidateAbilities))
	  {
		    SyncAbilityOnServer = true;
	  }

	  if (customProps.ContainsKey(_spawnPresetIndexKey))
	  {
		    SpawnPresetIndex = (int)customProps[_spawnPresetIndexKey];
	  }

        if (Features.HasFeature(ServerFeature.ValidateMouseHit))
        {
            SendRapidHits = true;
        }

            RemoteActorPhysicsControllerOn = Features.HasFeature(ServerFeature.UsePhysicsController);

            DamageFromPhysicalWeaponModificator = Features.HasFeature(ServerFeature.IncreasedPhysicalWeaponModifier);
            
	  _gameServer = PhotonNetwork.networkingPeer.mGameserver;
	    _mapZonesController.ResendActorPresence(Actor.PlayerActor.instance);
        }

        /// <summary>
        /// Lets a player who joins after the countdown started learn how much time is left.
        /// Example: with matchStartTime 105 and realtimeSinceStartup 100, the master sends 5
        /// seconds.
        /// </summary>
        protected virtual void OnPhotonPlayerConnected(PhotonPlayer photonPlayer)
        {
            var IsServerStartMatch = Features.HasFeature(ServerControleFeature.MatchStart);
            if (!IsServerStartMatch && PhotonNetwork.isMasterClient && matchStartTime > 0)
            {
                PhotonView.RPC("RemoteMatchSetup", photonPlayer, matchStartTime - Time.realtimeSinceStartup);
            }
        }

        /// <summary>
        /// Element 0 carries the short error code and element 1 the message. Either may be missing,
        /// in which case the code is -1 and the message is empty. Only GameDoesNotExist aborts the
        /// match.
        /// </summary>
        protected virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            var code = (short)-1;
            if (codeAndMsg.Length > 0)
            {
                code = (short)codeAndMsg[0];
            }
            string msg = string.Empty;
            if (codeAndMsg.Length > 1)
            {
                msg = (string)codeAndMsg[1];
            }

            AnalyticsUtils.NetworkMatchJoinRoomFailed(this, code, msg);

            if (code == ErrorCode.GameDoesNotExist)
            {
                MatchFinished(MatchState.Abort);
            }
        }

        protected virtual void OnDisconnectedFromPhoton()
        {
            AnalyticsUtils.NetworkMatchDisconnectedFromPhoton(this);
            OnDisconnected();
        }

        protected virtual void OnLeftRoom()
        {
            AnalyticsUtils.NetworkMatchOnLeftRoom(this);
            OnDisconnected();
        }

        /// <summary>
        /// The isConnected guard makes repeated disconnect callbacks act only once. During Setup or
        /// Running the client tries to reconnect. When damage is computed on the client, the player
        /// actor's view ID is zeroed so ReinstantiateRemotelyPlayerActorIfExists can allocate a
        /// fresh one after rejoining. In any other state the match aborts.
        /// </summary>
        protected void OnDisconnected()
        {
            if (!isConnected)
            {
                return;
            }

            StopCheckConnection();

            isConnected = false;

            if (matchState == MatchState.Setup || matchState == MatchState.Running)
            {
                var playerActor = Actor.PlayerActor.instance;
                if (playerActor == null)
                {
                    playerActor = _playerActor;
                }
                if (playerActor != null)
                {
                    var photonView = playerActor.root.GetComponent<PhotonView>();
                    if (photonView != null && !DamageCalculatedOnServer)
                    {
                        photonView.viewID = 0;
                    }
                }

                _reconnectionCount++;
                Connect();
            }
            else
            {
                MatchFinished(MatchState.Abort);
            }
        }

        /// <summary>
        /// Stops the ping coroutine if one is running. The null check lets callers invoke this
        /// repeatedly.
        /// </summary>
        private void StopCheckConnection()
        {
            if (_checkConnectionRoutine == null)
            {
                return;
            }

            StopCoroutine(_checkConnectionRoutine);
            _checkConnectionRoutine = null;
        }

        /// <summary>
        /// Starts the ping coroutine only when none is running. If one is already running, the call
        /// is taken as evidence that the link is alive and marks the current cycle as answered.
        /// </summary>
        protected void StartCheckConnection()
        {
            if (_checkConnectionTimeout <= 0.001f)
            {
                return;
            }
            if (_checkConnectionRoutine == null)
            {
                _checkConnectionTimeoutIntervalInstruction = new WaitForSeconds(_checkConnectionTimeout);
                _checkConnectionRoutine = StartCoroutine(CheckConnectionCoroutine());
            }
            else
            {
                _isCheckConnectionRPCRecieved = true;
            }
        }

        /// <summary>
        /// Each cycle clears the flag, records a new PingRequest and sends a Ping RPC through the
        /// server, then waits one interval. Results are judged only while the message queue runs,
        /// so a cycle with the queue paused for a remote mech load is not counted as a miss. A good
        /// cycle clears both the failure flag and the failure timer.
        /// </summary>
        protected IEnumerator CheckConnectionCoroutine()
        {
            _connectionCheckFailed = false;
            while (true)
            {
                _isCheckConnectionRPCRecieved = false;
                var requestId = Interlocked.Increment(ref _pingRequestSeqNumber);
                var request = new PingRequest(requestId);
                _requests.Add(requestId, request);
                PhotonView.RPC("Ping", PhotonTargets.AllViaServer, requestId);
                yield return _checkConnectionTimeoutIntervalInstruction;
                if (PhotonNetwork.isMessageQueueRunning)
                {
                    if (!_isCheckConnectionRPCRecieved)
                    {
                        AnalyticsUtils.NetworkMatchConnectionCheckFailed(this);
                        _connectionCheckFailed = true;

                        _checkFailedTimer += _checkConnectionTimeout;
                        if (_checkFailedTimer > _timeoutForReconnectionOnCheckFailed)
                        {
                            PhotonNetwork.Disconnect();
                            _checkFailedTimer = 0;
                        }
                    }
                    else
                    {
                        _connectionCheckFailed = false;
                        _checkFailedTimer = 0;
                    }
                }
            }
        }
        #endregion

        #region Match

        /// <summary>
        /// Runs until stopped and refreshes the server timestamp every fetchServerTimeFrequency
        /// seconds. The first fetch comes only after one full wait.
        /// </summary>
        private IEnumerator fetchServerTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(fetchServerTimeFrequency);
                PhotonNetwork.FetchServerTimestamp();
            }
        }

        /// <summary>
        /// Disconnects before base.LeaveMatch runs the scene change.
        /// </summary>
        public override void LeaveMatch(string sceneName, int sceneIndex, LeaveMatchReason source)
        {
            AnalyticsUtils.NetworkMatchLeave(this);
            DisconnectFromMatch();
            base.LeaveMatch(sceneName, sceneIndex, source);
        }

        /// <summary>
        /// Publishes the actor spawned during Setup as the player actor. The server-time refresh
        /// coroutine is started only once.
        /// </summary>
        protected override void StartMatch()
        {
            AnalyticsUtils.NetworkMatchStartMatch(this);
            Actor.PlayerActor.instance = _playerActor;
            _playerActor = null;
            base.StartMatch();

            if (_fetchServerTimeCoroutine == null)
            {
                _fetchServerTimeCoroutine = StartCoroutine(fetchServerTime());
            }
        }

        /// <summary>
        /// Stops the time refresh and the ping check before the base class handles the finish
        /// state.
        /// </summary>
        protected override void MatchFinished(MatchState finishState)
        {
            AnalyticsUtils.NetworkMatchFinished(this, finishState);
            if (_fetchServerTimeCoroutine != null)
            {
                StopCoroutine(_fetchServerTimeCoroutine);
                _fetchServerTimeCoroutine = null;
            }

            StopCheckConnection();

            base.MatchFinished(finishState);
        }

        /// <summary>
        /// Cancels a join or create that is still pending, leaves the room if connected, and
        /// destroys all networked objects. It then stops both coroutines. It is reached from
        /// LeaveMatch and OnDestroy, so it can run twice.
        /// </summary>
        private void DisconnectFromMatch()
        {
            if (NetworkManager.instance.state == NetworkManager.State.RoomJoining || NetworkManager.instance.state == NetworkManager.State.RoomCreating)
            {
                NetworkManager.instance.Cancel();
            }
            if (PhotonNetwork.connected)
            {
                NetworkManager.instance.LeaveRoom();
            }
            PhotonNetwork.networkingPeer.DestroyAll(true);

            if (_fetchServerTimeCoroutine != null)
            {
                StopCoroutine(_fetchServerTimeCoroutine);
                _fetchServerTimeCoroutine = null;
            }

            StopCheckConnection();
        }
        #endregion
        #region Actor

        /// <summary>
        /// Turns a slot index into an actor through Match.instance, then uses the actor overload
        /// below.
        /// </summary>
        public override bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null)
        {
            return RequestSpawnPlayerActor(Match.instance.GetMechBySlotIndex(slotIndex), pointName, pointsByDistance);
        }
        /// <summary>
        /// Returns false when not connected, when there is no team, or while a Setup-phase actor is
        /// waiting. True means only that the request was sent. The actual spawn happens when the
        /// spawn response RPC arrives.
        /// </summary>
        public override bool RequestSpawnPlayerActor(Actor.IActor actor, string pointName, byte[] pointsByDistance = null)
        {
            if (!isConnected || team == null || _playerActor != null)
            {
                return false;
            }

            SendSpawnActorRequest(actor, pointName, pointsByDistance);
            return true;
        }

    /// <summary>
    /// With a cooldown policy and more than one mech available, the timer starts with the number of
    /// mechs already spent. Example: mechCount 4 and availableMechsCount 3 give 1. Otherwise the
    /// policy is dropped.
    /// </summary>
    protected void SendSpawnActorRequest(Actor.IActor actor, string pointName, byte[] pointsByDistance = null)
    {
            _actorToSpawn = actor;
            PhotonView.RPC("SpawnPointRequestV2", PhotonTargets.AllViaServer, pointName, pointsByDistance);

            if (_cooldownPolicy != null)
            {
                if (availableMechsCount > 1)
                    _cooldownPolicy.StartTimer(mechCount - availableMechsCount);
                else
                    _cooldownPolicy = null;
            }
    }

        /// <summary>
        /// Does nothing without a team, when an actor is already waiting, or when no spawn was
        /// requested. Index -1 is reported to the spawn service as a server error. On success the
        /// previous player actor is destroyed and a new view ID is allocated. The pending actor is
        /// positioned, then announced to other clients, marked as used and set up locally.
        /// </summary>
        protected void SpawnPlayerActor(string spawnPointName, int spawnPointIndex)
        {
            if (team == null || _playerActor != null || _actorToSpawn == null)
            {
                return;
            }

            if (spawnPointIndex == -1)
            {
                MatchContext.SpawnService.OnServerSpawnError();
                return;
            }

            DestroyPlayerActor();

            var viewID = PhotonNetwork.AllocateViewID();

            var actor = _actorToSpawn;
            _actorToSpawn = null;

            SetupTransform(actor, spawnPointName, SpawnPresetIndex, spawnPointIndex);

            var transform = actor.root;

            var instantiateData = Game.Common.Iface.FindIface<IActorInstantiateData>(actor);
            var data = instantiateData != null ? instantiateData.Serialize() : Game.Common.Array<byte>.empty;

            var instantiateData2 = Game.Common.Iface.FindIface<IActorInstantiateClientData>(actor);
            var data2 = instantiateData2 != null ? instantiateData2.SerializeClientData() : Game.Common.Array<byte>.empty;

            // OthersBuffered makes the server replay this RPC to clients that join later. The
            // local client sets itself up directly below.
            PhotonView.RPC("RemoteInstantiate", PhotonTargets.OthersBuffered,
                (actor as Resource.IResource).id, viewID, team.index, transform.localPosition, transform.localRotation, data, data2, spawnPointName);

            // The actor must be a Mech here. Its inventory id finds the slot that UseMech marks as
            // spent.
            Mech mech = actor as Mech;
            int slot = GetSlotByMech(mech.inventoryId);

            UseMech(slot);

            SetupActor(actor, viewID, team);
            SetupPlayerActor(actor);

            // SetupPlayerActor has just published the actor. During Setup it is taken back and
            // held until StartMatch.
            if (matchState == MatchState.Setup)
            {
                _playerActor = actor;
                Actor.PlayerActor.instance = null;
            }
        }

        /// <summary>
        /// Photon view IDs encode the owner as viewID / MAX_VIEW_IDS. For example, with
        /// MAX_VIEW_IDS of 1000, view 3005 belongs to player 3. An owner no longer in the room
        /// stops the instantiation.
        /// </summary>
        protected void InstantiateRemoteActor(string actorId, int viewID, Team.Team team,
            Vector3 position, Quaternion rotation, byte[] instantiateData, byte[] instantiateData2)
        {
            var playerActorID = viewID / PhotonNetwork.MAX_VIEW_IDS;
            var owner = PhotonPlayer.Find(playerActorID);
            if (owner == null)
            {
                return;
            }

            var instanstiatePlayerId = string.Empty;
            var actorNetwork = Game.ActorNetwork.ActorNetwork.Find(playerActorID);
            if (actorNetwork != null)
            {
                instanstiatePlayerId = actorNetwork.actorNetwork.playerId;
            }
            else if (owner != null && owner.customProperties != null
                && owner.customProperties.ContainsKey("playerId"))
            {
                instanstiatePlayerId = owner.customProperties["playerId"] as string;
            }

            // When the server computes damage and this owner already has an actor, an equal view
            // ID means the actor is already present, so the RPC is dropped. A different view ID
            // destroys the old actor before the new one loads.
            if (DamageCalculatedOnServer && actorNetwork != null)
            {
                var otherActorPhotonView = actorNetwork.actorNetwork.photonView;
                if (otherActorPhotonView != null)
                {
                    if (otherActorPhotonView.viewID != viewID)
                    {
                        var damageController = Game.Common.Iface.FindIface<IDamageController>(actorNetwork);
                        if (damageController != null)
                        {
                            damageController.Destruct(null);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // Incoming messages and the ping check are paused while the mech loads asynchronously.
            // The callback sets the view ID first and only then re-enables the queue, so messages
            // for this view are processed after it exists.
            StopCheckConnection();
            NetworkManager.DisableMessageQueue();

            _mechLoadingHolder = MechFactory.SpawnMechAsync(actorId, actor =>
            {
                StartCheckConnection();
                NetworkManager.EnableMessageQueue();

                var photonView = actor.gameObject.GetComponent<PhotonView>();
                photonView.viewID = viewID;

                var actorInstantiateData = Game.Common.Iface.FindIface<IActorInstantiateData>(actor);
                if (actorInstantiateData != null)
                {
                    actorInstantiateData.Deserialize(instantiateData);
                }

                var actorInstantiateData2 = Game.Common.Iface.FindIface<IActorInstantiateClientData>(actor);
                if (actorInstantiateData2 != null)
                {
                    actorInstantiateData2.DeserializeClientData(instantiateData2);
                }

                // Uses the owner-derived name when GetMechActorName returns one, otherwise the
                // game object's name.
                actor.name = !string.IsNullOrEmpty(GetMechActorName(owner))
                    ? GetMechActorName(owner)
                    : actor.gameObject.name;
                PlayerContext.SquadManager.SetSquadMembershipState(actor, owner);

                team.Add(actor);

                var transform = actor.root;
                transform.localPosition = position;
                transform.localRotation = rotation;

                Hitable.InitHitables(actor, actor.gameObject);

                actor.Start();
            });
        }

        protected virtual string GetMechActorName(PhotonPlayer owner)
        {
            return owner.name;
        }

        /// <summary>
        /// Calls to this method are compiled out except in editor and development builds.
        /// </summary>
        [Conditional("UNITY_EDITOR"),Conditional("DEVELOPMENT_BUILD")]
        private void LogAllCachedNetActors()
        {
            NetworkingPeer peer = PhotonNetwork.networkingPeer;
            Dictionary<int, PhotonPlayer> actors = peer.mActors;
            foreach (var currentPhotonPlayerID in actors.Keys)
            {
                var currentPhotonPlayer = actors[currentPhotonPlayerID];
                if (currentPhotonPlayer == null)
                {
                    continue;
                }

                var customPropUserID = currentPhotonPlayer.customProperties.ContainsKey("playerId")
                    ? currentPhotonPlayer.customProperties["playerId"]
                    : string.Empty;
            }
        }

        /// <summary>
        /// The player actor is either the published instance or the one held during Setup. When
        /// damage is computed on the client, it gets a new view ID and a buffered RemoteInstantiate
        /// with spawn point "base". With server damage only ReinstantiatedRemotely runs.
        /// </summary>
        private void ReinstantiateRemotelyPlayerActorIfExists()
        {
            var playerActor = Actor.PlayerActor.instance;
            if (playerActor == null)
            {
                playerActor = _playerActor;
            }
            if (playerActor != null)
            {
                var playerActorNetwork = Game.Common.Iface.FindIface<IActorNetwork>(playerActor);
                if (playerActorNetwork != null)
                {
                    var photonView = playerActorNetwork.photonView;
                    if (photonView != null)
                    {
                        if (!DamageCalculatedOnServer)
                        {
                            var viewID = PhotonNetwork.AllocateViewID();
                            photonView.viewID = viewID;

                            var transform = playerActor.root;

                            var instantiateData = Game.Common.Iface.FindIface<IActorInstantiateData>(playerActor);
                            var data = instantiateData != null ? instantiateData.Serialize() : Game.Common.Array<byte>.empty;

                            var instantiateData2 = Game.Common.Iface.FindIface<IActorInstantiateClientData>(playerActor);
                            var data2 = instantiateData2 != null ? instantiateData2.SerializeClientData() : Game.Common.Array<byte>.empty;

                            PhotonView.RPC("RemoteInstantiate", PhotonTargets.OthersBuffered,
                                (playerActor as Resource.IResource).id, viewID, team.index, transform.localPosition, transform.localRotation, data, data2, "base");
                        }
                        playerActorNetwork.ReinstantiatedRemotely();
                    }
                }
            }
        }

        /// <summary>
        /// The view ID must be set before reading photonView.owner, because ownership in Photon is
        /// derived from the view ID. The owner name replaces the actor name only when it is
        /// non-empty.
        /// </summary>
        protected void SetupActor(Actor.IActor actor, int viewID, Team.Team team)
        {
            var photonView = Game.Common.Iface.FindIface<PhotonView>(actor);
            photonView.viewID = viewID;

            var name = photonView.owner.name;
            if (!string.IsNullOrEmpty(name))
            {
                actor.name = name;
            }
            PlayerContext.SquadManager.SetSquadMembershipState((ISquadMember)actor, photonView.owner);

            team.Add((ITeamMember)actor);
            actor.Start();
        }

        /// <summary>
        /// Publishes the actor as the player actor and subscribes to its destruction when it has a
        /// damage controller.
        /// </summary>
        protected virtual void SetupPlayerActor(Actor.IActor actor)
        {
            Actor.PlayerActor.instance = actor;

            var damageController = Game.Common.Iface.FindIface<IDamageController>(actor);
            if (damageController != null)
            {
                damageController.DestructedEvent += PlayerActorDestructed;
            }
        }

        /// <summary>
        /// Removes this player's buffered RPCs, so a RemoteInstantiate for the destroyed mech is
        /// not replayed to clients joining later.
        /// </summary>
        protected virtual void PlayerActorDestructed(IDamageController damageController, DamageInfo damageInfo)
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
            }
        }

    #endregion

    #region Mechs

    /// <summary>
    /// hangarMechs holds the selected preset's mechs sorted by slot. allPresetMechs holds every
    /// mech of every preset received from the server. Both start with capacity for the garage slot
    /// count.
    /// </summary>
    private readonly List<PresetMech> hangarMechs = new List<PresetMech>(Player.garage.MechSlotsCount);
    private readonly List<PresetMech> allPresetMechs = new List<PresetMech>(Player.garage.MechSlotsCount);

    private PresetMech GetHangarMechBySlot(int slotIndex)
    {
        return hangarMechs.Find(x => x.SlotNumber == slotIndex);
    }

    /// <summary>
    /// Autospawn is needed only when the server sent exactly one mech and none has been used yet.
    /// </summary>
    public override bool NeedLaunchAutospawn { get { return allPresetMechs.Count == 1 && _usedMechs.Count == 0; } }

    /// <summary>
    /// This and the methods below fall back to the base class until server PlayerGameInfo has
    /// arrived. After that they answer from the server preset lists, returning null for slots that
    /// are not found.
    /// </summary>
    public override Actor.IActor GetMechBySlotIndex(int slotIndex)
    {
        if (_playerGameInfo == null)
            return base.GetMechBySlotIndex(slotIndex);

        PresetMech mechResource = GetHangarMechBySlot(slotIndex);
        if (mechResource == null)
            return null;

        return MechFactory.SpawnMech(mechResource);
    }

    public override Actor.IActor GetMechBySlotAndPresetForSelection(int slotIndex, int presetIndex)
    {
        if (_playerGameInfo == null)
            return base.GetMechBySlotAndPresetForSelection(slotIndex, presetIndex);

        PresetMech mechResource = allPresetMechs.Find(x => x.IsInPreset(presetIndex, slotIndex));
        if (mechResource == null)
            return null;

        return MechFactory.SpawnMech(mechResource);
    }

    public override MechDataWrapper GetMechDataBySlotIndex(int slotIndex)
    {
        if (_playerGameInfo == null)
            return base.GetMechDataBySlotIndex(slotIndex);

        return new MechDataWrapper(GetHangarMechBySlot(slotIndex));
    }

    public override int GetMechsCountFromPreset(int presetIndex)
    {
        if (_playerGameInfo == null)
            return base.GetMechsCountFromPreset(presetIndex);

        return allPresetMechs.Count(x => x.PresetIndex == presetIndex);
    }

    public override int GetPresetsCount()
    {
        if (_playerGameInfo == null)
            return base.GetPresetsCount();

        return GetPresetsList().Count;
    }

    /// <summary>
    /// Collects distinct preset indexes in first-seen order, and a mech with no preset index counts
    /// as preset 0. Example: mechs in presets 1, 0, 1 and null give [1, 0].
    /// </summary>
    public override PresetsList GetPresetsList()
    {
        if (_playerGameInfo == null)
            return base.GetPresetsList();

        var presetIndexes = new List<int>();
        foreach (var presetMech in allPresetMechs)
        {
            var presetIndex = presetMech.PresetIndex ?? 0;
            if (!presetIndexes.Contains(presetIndex))
                presetIndexes.Add(presetIndex);
        }
        return new PresetsList(presetIndexes.ToArray());
    }

    public override MechDataWrapper GetMechDataBySlotAndPresetForSelection(int slotIndex, int presetIndex)
    {
        if (_playerGameInfo == null)
            return base.GetMechDataBySlotAndPresetForSelection(slotIndex, presetIndex);

        return new MechDataWrapper(allPresetMechs.Find(x => x.IsInPreset(presetIndex, slotIndex)));
    }

    /// <summary>
    /// A slot is unused only if it holds a mech whose id is not in _usedMechs. An empty slot
    /// reports false.
    /// </summary>
    public override bool IsMechUnused(int slotIndex)
    {
        if (_playerGameInfo == null)
            return base.IsMechUnused(slotIndex);

        PresetMech mech = hangarMechs.Find(x => x.SlotNumber == slotIndex);
        return mech != null && _usedMechs.All(x => x != mech.Id);
    }
    
    /// <summary>
    /// Unlike its siblings, this has no base fallback. It returns null before server info arrives.
    /// </summary>
    public override MechResourceHolder GetMechBySlotIndexAsync(int slotIndex)
    {
        if (_playerGameInfo == null)
            return null;

        PresetMech mechResource = GetHangarMechBySlot(slotIndex);
        if (mechResource == null)
            return null;

        return MechFactory.SpawnMechAsync(mechResource);
    }

        protected override string FindAvailableMechBySlot(int slotIndex)
        {
            if (_playerGameInfo == null)
                return base.FindAvailableMechBySlot(slotIndex);

            PresetMech mech = hangarMechs.Find(x => x.SlotNumber == slotIndex);
            return mech != null ? mech.Id : null;
        }


        /// <summary>
        /// выделяесть роботы активного пресета, для выбора и удаляет отсечения недоступых
        /// </summary>
        public override void SelectMechsPreset(int presetIndex)
        {
            // Rebuilds the selectable list from the chosen preset, skipping mechs with no preset
            // index or a negative slot. Dead mechs count as used from the start. Example: slots 2,
            // 0, 1 with slot 1 dead sort to 0, 1, 2, giving mechCount 3 and availableMechsCount 2.
            _usedMechs.Clear();
            hangarMechs.Clear();

            foreach (PresetMech currentMech in allPresetMechs)
            {
                if (currentMech == null)
                    continue;

                if (!currentMech.PresetIndex.HasValue)
                    continue;

                if (currentMech.PresetIndex == presetIndex && currentMech.SlotNumber >= 0)
                {
                    hangarMechs.Add(currentMech);
                }
            }

            // Ascending order by SlotNumber. Equal slots compare as 0.
            hangarMechs.Sort((a, b) => a.SlotNumber == b.SlotNumber ? 0 : (a.SlotNumber < b.SlotNumber ? -1 : 1));

            mechCount = hangarMechs.Count;
            availableMechsCount = hangarMechs.Count;

            IsAvailableMechLoaded = true;

            for (int i = 0; i < hangarMechs.Count; i++)
            {
                if (!hangarMechs[i].IsAlive)
                {
                    _usedMechs.Add(hangarMechs[i].Id);
                    availableMechsCount--;
                }
            }
        }

        /// <summary>
        /// A preset's index is taken from the last mech that carries one. Presets with no indexed
        /// mech are skipped, and an empty preset list keeps the previous mechs. Every kept preset
        /// is also registered with the presets service before the active preset is actualized.
        /// </summary>
        private void GetAvailableMechsFromServer(PlayerGameInfo info)
        {
            if (info.MechsPresets.IsNullOrEmpty())
                return;

            allPresetMechs.Clear();

            foreach (var preset in info.MechsPresets)
            {
                if (preset.Mechs.IsNullOrEmpty())
                    continue;

                int index = -1;

                for (int i = 0, n = preset.Mechs.Count; i < n; i++)
                {
                    if (preset.Mechs[i].PresetIndex.HasValue)
                    {
                        index = preset.Mechs[i].PresetIndex.Value;
                    }
                }

                if (index >= 0)
                {
                    allPresetMechs.AddRange(preset.Mechs);

                    MatchContext.MatchPresetsService.AddAuxPreset(index, preset);
                }
            }
            MatchContext.MatchPresetsService.ActualizeActivePreset();

            HasMechsForInitialSelection = !allPresetMechs.IsNullOrEmpty();

            IsAvailableMechLoaded = true;
        }

        /// <summary>
        /// A mech id that is not found returns 0, which cannot be told apart from slot 0.
        /// </summary>
        public override int GetSlotByMech(string mechId)
        {
            if (_playerGameInfo == null)
                return base.GetSlotByMech(mechId);

            PresetMech mech = hangarMechs.Find(x => x.Id == mechId);
            return mech == null ? 0 : mech.SlotNumber;
        }
        #endregion
        #region Timers
        /// <summary>
        /// The client-side timeout is ignored when the server controls timers.
        /// </summary>
        protected override void Timeout()
        {
            bool isServerControlTimers = Features.IsServerControls(ServerControleFeature.Timers);
            if (isServerControlTimers)
            {
                return;
            }

            base.Timeout();
        }
        #endregion
        #region RPC
        [RPC]
        protected virtual void RemoteCheckConnection()
        {
        }

        /// <summary>
        /// Nothing to do on receipt. Pong matches replies to the request IDs stored in _requests.
        /// </summary>
        [RPC]
        protected void Ping(int requestID)
        {
        }
        /// <summary>
        /// Unknown IDs are ignored. Any known reply stops its stopwatch, but only the newest
        /// request ID decides whether the current cycle counts as answered, so a late reply to an
        /// older ping cannot pass a newer check.
        /// </summary>
        [RPC]
        protected void Pong(int requestID)
        {
            if (!_requests.ContainsKey(requestID))
                return;

            _requests[requestID].StopWatch();

            var ttlMs = _requests[requestID].ElapsedTime();
            if (requestID == _pingRequestSeqNumber)
                _isCheckConnectionRPCRecieved = ttlMs < maxTimeoutValidPingMs;
        }

        /// <summary>
        /// Converts the server's start time into a local countdown, less half the round trip.
        /// Example: server time 10000 ms, start at 15000 ms and RTT 200 ms give (15000 - 10000 -
        /// 100) / 1000 = 4.9 s.
        /// </summary>
        [RPC]
        protected void ServerMatchSetup(int currentServerTime, int matchStartAt)
        {
            float lagMs = PhotonNetwork.networkingPeer.RoundTripTime / 2;
            float startTimeSec = (matchStartAt - currentServerTime - lagMs) / 1000f;
            SetMatchStartTime(Time.realtimeSinceStartup + startTimeSec, startTimeSec);
        }
        /// <summary>
        /// startTime is the number of seconds remaining. It is added to local real time to get the
        /// absolute start moment.
        /// </summary>
        [RPC]
        protected virtual void RemoteMatchSetup(float startTime)
        {
            SetMatchStartTime(Time.realtimeSinceStartup + startTime, startTime);
        }

        [RPC]
        protected virtual void SpawnPointRequest(int teamIndex, PhotonMessageInfo messageInfo)
        {
        }

        /// <summary>
        /// The older response has no spawn type, so it always spawns at "base".
        /// </summary>
        [RPC]
        protected virtual void SpawnPointResponse(int pointIndex)
        {
            SpawnPlayerActor("base", pointIndex);
        }

        [RPC]
        protected virtual void SpawnPointRequestV2(string spawnType, PhotonMessageInfo messageInfo)
        {
        }

        [RPC]
        protected virtual void SpawnPointResponseV2(string spawnType, int pointIndex)
        {
            SpawnPlayerActor(spawnType, pointIndex);
        }

        /// <summary>
        /// Looks up the team by index and hands off to InstantiateRemoteActor.
        /// </summary>
        [RPC]
        protected virtual void RemoteInstantiate(
            string actorId, int viewID, int teamIndex, Vector3 position, Quaternion rotation, byte[] instantiateData, byte[] instantiateData2, string pointName)
        {
            InstantiateRemoteActor(actorId, viewID, Team.TeamManager.GetTeamWithIndex(teamIndex), position, rotation, instantiateData, instantiateData2);
        }

        /// <summary>
        /// The same kill is passed to both the multi-kill and resurrection services. Each receives
        /// only the fields it uses.
        /// </summary>
        [RPC]
        protected virtual void Kill(int attackerViewId, int killTime, int nextKillTimeout, short killStreakSize, short resurrectionTokensCount, short resurrectionTokensDelta)
        {
            MatchContext.MultiKillService.HandleKill(attackerViewId, killStreakSize, killTime, nextKillTimeout, resurrectionTokensDelta);
            MatchContext.ResurrectionService.RegisterKill(attackerViewId, resurrectionTokensCount);
        }

        /// <summary>
        /// Only finishResult decides the final match state.
        /// </summary>
        [RPC]
        protected virtual void BattleFinishedV2(byte finishReason, byte finishResult, int place)
        {
            MatchState result = GetMatchFinishResult((FinishResult)finishResult);
            MatchFinished(result);
        }

        /// <summary>
        /// Each array element is a separate protobuf ClientPlayerBuffInfo. Each one updates buffs
        /// and mech stats for its session.
        /// </summary>
        [RPC]
        protected void BuffStateSync(byte[][] states)
        {
            var serializer = new ProtoSerializer();
            foreach (var newBuffState in states)
            {
                using (var memoryStream = new MemoryStream(newBuffState))
                {
                    var syncBuffState = (ClientPlayerBuffInfo)serializer.Deserialize(memoryStream, null, typeof(ClientPlayerBuffInfo));

                    MatchContext.PlayerGameInfoService.UpdateBuffState(syncBuffState.SessionId, syncBuffState.BuffsList, syncBuffState.MechStats);
                }
            }
        }
        #endregion

        /// <summary>
        /// Counts as connected only when the network is reachable, the room is joined and the last
        /// ping check did not fail.
        /// </summary>
        bool IMatch.MatchIsConnected()
        {
            return NativeUtils.IsNetworkReachable() && isConnected && !ConnectionCheckFailed;
        }

        /// <summary>
        /// Victory and Lose map directly. Every other value, including unknown ones, becomes a
        /// draw.
        /// </summary>
        protected MatchState GetMatchFinishResult(FinishResult serverResult)
        {
            switch (serverResult)
            {
                case FinishResult.Victory:
                    return MatchState.Victory;
                case FinishResult.Lose:
                    return MatchState.Defeat;
                default:
                    return MatchState.Draw;
            }
        }

        /// <summary>
        /// Sorted by request ID. CheckConnectionCoroutine adds to it, Pong reads it, and MatchStats
        /// aggregates over all of it.
        /// </summary>
        private readonly IDictionary<int, PingRequest> _requests = new SortedDictionary<int, PingRequest>();
        private int _pingRequestSeqNumber = 0;
        private const int MaxValueForPingToLog = 250;

        /// <summary>
        /// Stays null until a successful join supplies PlayerGameInfo. The mech methods above use
        /// this to choose between server data and base behaviour.
        /// </summary>
        private BattleMechs.Client.Game.PlayerGameInfo _playerGameInfo;

        /// <summary>
        /// A null info is ignored. The cooldown policy is created only once, so later reconnects
        /// keep the existing one.
        /// </summary>
        private void SetPlayerGameInfo(BattleMechs.Client.Game.PlayerGameInfo info)
        {
            if (info == null)
                return;

            _playerGameInfo = info;
            GetAvailableMechsFromServer(info);
            MatchContext.ResurrectionService.Init(
                                                       _playerGameInfo.ResurrectionConfig,
                                                       _playerGameInfo.CurrentHardCurrency,
                                                       _playerGameInfo.CurrentResurrectionTokens);
           
            var config = _playerGameInfo.SpawnCooldownConfig;
            if (config != null && _cooldownPolicy == null)
                _cooldownPolicy = new CooldownPolicy(config.RemainingHealthPercentReset, config.CooldownBySpawnNumber);
        }

        /// <summary>
        /// Measures the time since a ping was sent. The stopwatch starts in the constructor and
        /// stops only when Pong arrives.
        /// </summary>
        private class PingRequest
        {
            private readonly Stopwatch _stopwatch;

            public PingRequest(int requestId)
            {
                RequestId = requestId;
                _stopwatch = new Stopwatch();
                _stopwatch.Start();
            }

            public int RequestId { get; set; }

            /// <summary>
            /// Example: a stopwatch at 3500 ms reports 2000, while one at 150 ms reports 150.
            /// </summary>
            public long ElapsedTime()
            {
                //Если пришел  затянувшийся пинг то не будем приписывать сильно увеличивать среднее время
                return _stopwatch.ElapsedMilliseconds > 2000L ? 2000L : _stopwatch.ElapsedMilliseconds;
            }

            public void StopWatch()
            {
                _stopwatch.Stop();
            }
        }
    }
}
