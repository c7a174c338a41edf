/*
 * Runs an ability as a ring of configured AbilityState components and keeps a version counter
 * whose value modulo the state count is the current state index. A local transition (GotoState and
 * its neighbours) raises the version, which deactivates the old state, activates the new one with
 * a lag-adjusted start time, raises StateChanged and sends the version to other clients by RPC.
 * Other clients adopt a version only if it is higher than their own, so stale or repeated messages
 * are dropped and all copies follow the same sequence. A click reaches the current state through
 * StartAbility, after OnBeforeStartAbility has let the following state's components veto it.
 * OnActorStart must initialise the states before SetVersion(0) activates state 0.
 */
using System;
using Game.Abilities.States;
using Game.Abilities.States.Charges;
using Game.ActorNetwork;
using Game.Common;
using GameUI.Gameplay.Abilities;
using Scripts.Utils;
using UnityEngine;

namespace Game.Abilities
{
    public class NetworkAbilityCustomizable : Ability
    {
    	/// <summary>
    	/// Passed as the event index in every RemoteExecuteActorEvent RPC this ability sends.
    	/// </summary>
    	[SerializeField]
        [Tooltip("Unique id of this ability 1,2,3,etc.")]
        protected int _actorEventIndex;

        /// <summary>
        /// Ordered states: index 0 is the starting state, and forward transitions wrap from the
        /// last state back to 0.
        /// </summary>
        [SerializeField]
        AbilityState[] _states;

        [SerializeField]
        ChargeContainer _chargeContainer;

        /// <summary>
        /// Shared by AbilityStateWithTimer states; each OnActorStart multiplies its InitialTime by
        /// the modifier for _timerType.
        /// </summary>
        [SerializeField]
        Game.Utils.Timers.Timer _timer;

        [SerializeField]
        AbilityStateWithDurationType _timerType;

        protected IActorNetwork _actorNetwork;
        protected AbilityState _currentState;
        /// <summary>
        /// Local realtime clock value at which the current state began, moved back by network lag
        /// so that remote copies line up with the sender.
        /// </summary>
        protected float _stateChangeTime;

        /// <summary>
        /// Photon network time of the latest change, set locally on each transition or taken from
        /// an incoming RPC; GetLastNetworkLagDelta measures from it.
        /// </summary>
        protected float _stateChangePhotonTime;

        /// <summary>
        /// Reused one-byte RPC payload that holds the current state's active flag.
        /// </summary>
        protected byte[] _cachedArgs = new byte[1];
        /// <summary>
        /// Starts at -1 so that the SetVersion(0) call in OnActorStart passes the stale-version
        /// check.
        /// </summary>
        protected int _version = -1;
        /// <summary>
        /// -1 means no state is active yet, so ChangeState(0) is not skipped as a repeat.
        /// </summary>
        protected int _currentStateIndex = -1;

        AbilityCustomizableController _abilityCustomizableController;
        NetworkAbilityActiveStateOverride _activeStateOverride;

        public IActorNetwork ActorNetwork
        {
            get { return _actorNetwork; }
        }

        public AbilityState[] States
        {
            get { return _states; }
        }

        public AbilityState CurrentState
        {
            get { return _currentState; }
        }

        public ChargeContainer ChargeContainer
        {
            get { return _chargeContainer; }
        }

        public Game.Utils.Timers.Timer Timer
        {
            get { return _timer; }
        }

        public event Action<AbilityState, AbilityState> StateChanged;

        public int GetVersion()
        {
            return _version;
        }

        public void GotoNextState()
        {
            int nextIndex = (_currentStateIndex + 1) % _states.Length;
            GotoState(nextIndex);
        }

        public void GotoPrevStage()
        {
            // C# % keeps the sign of the dividend, so from index 0 this gives -1; GotoState then
            // adds Length, so with 3 states diff is 2 and the version lands on index 2.
            int prevIndex = (_currentStateIndex - 1) % _states.Length;
            GotoState(prevIndex);
        }

        public void GotoState(int nextState)
        {
            // Steps forward only, by the wrap-around distance of 1 to Length. With 4 states at
            // index 3, GotoState(1) gives 1 - 3 + 4 = 2, and version + 2 maps back to index 1.
            // Asking for the current index gives diff = Length, a full lap that ChangeState skips
            // as the same state while an RPC is still sent.
            int diff = (nextState > _currentStateIndex) ? (nextState - _currentStateIndex) : (nextState - _currentStateIndex + _states.Length);
            // Stamping Photon time here keeps the lag delta near zero for a local change.
            _stateChangePhotonTime = GetPhotonTimeSeconds();
            SetVersion(_version + diff);
        }

        private void SetVersion(int newVersion)
        {
            // Versions below the current one are stale and dropped.
            if (newVersion < _version)
                return;

            _version = newVersion;

            // Start time of the new state on this machine's clock. An RPC stamped 0.15 s of Photon
            // time ago gives realtimeSinceStartup minus 0.15, so timed states end when the
            // sender's do.
            _stateChangeTime = Time.realtimeSinceStartup - GetLastNetworkLagDelta();
            // The version modulo the state count picks the index, so local and remote copies are
            // on the same state for the same version.
            ChangeState(_version % _states.Length);

            // Sent after the state change so that the active flag reflects the new index.
            CallRPCRemoteExecuteActorEvent();
        }

        private void ChangeState(int newState)
        {
            if (_currentStateIndex == newState || newState >= _states.Length)
            {
                return;
            }

            if (_currentState != null)
            {
                _currentState.Deactivate();
            }

            AbilityState prevState = _currentState;

            // The index and state are set before Activate, so a state that transitions at once
            // inside Activate computes its next step from its own index.
            _currentStateIndex = newState;
            _currentState = _states[_currentStateIndex];
            if( _currentState != null )
            {
                _currentState.SetActivateTime( _stateChangeTime );
                _currentState.Activate();
            }

            // Raised with the previous state, which is null on the first change, and the new one.
            StateChanged.SafeInvoke( prevState, _currentState );
        }

        public override void OnActorStart()
        {
            WillStartAbilityEvent += OnBeforeStartAbility;
            _actorNetwork = actor.FindIface<IActorNetwork>();
            _activeStateOverride = GetComponent<NetworkAbilityActiveStateOverride>();

            if (_timer != null)
            {
                // Only a Cooldown timer type changes InitialTime, by the AbilityCooldown stat;
                // Duration multiplies it by 1.
                _timer.InitialTime *= MechStatsComponent.GetModificator(_timerType);
            }

            // Every state receives its ability reference before SetVersion(0) activates state 0,
            // because states use _ability from Activate onward.
            for (int i = 0; i < _states.Length; ++i)
            {
                _states[i].Init(this);
            }

            // Enters state 0 and, for a locally controlled actor, announces it over the network.
            SetVersion(0);

            base.OnActorStart();
        }

        public override void OnActorDeactivate()
        {
            if (_currentState != null)
            {
                _currentState.Stop();
            }

            // int.MaxValue blocks further changes. RemoteExecuteActorEvent needs a higher version,
            // and GotoState's _version + diff wraps negative in unchecked arithmetic, so
            // SetVersion drops it.
            _version = int.MaxValue;

            // Matches the subscription in OnActorStart; clearing _actorNetwork also stops any
            // further RPC sends.
            WillStartAbilityEvent -= OnBeforeStartAbility;
            _actorNetwork = null;
            
            base.OnActorDeactivate();
        }

        protected override void ActivateUI()
        {
            // Creates the UI controller once through its factory and afterwards only toggles its
            // GameObject.
            if (_abilityCustomizableController == null)
                _abilityCustomizableController = AbilityCustomizableController.Factory.Create(this);
            else
                _abilityCustomizableController.gameObject.SetActive(true);
        }

        protected override void DeactivateUI()
        {
            if (_abilityCustomizableController != null)
                _abilityCustomizableController.gameObject.SetActive(false);
        }

        protected override void DestroyUI()
        {
            if (_abilityCustomizableController != null)
            {
                Destroy(_abilityCustomizableController.gameObject);
            }
        }

        protected override void RemoveComponent()
        {
            // Runs the deactivation path only while the actor is still active, so the current
            // state is stopped and the hook is removed before the base removes the component.
            if( actor.actorState == Actor.ActorState.Active )
                OnActorDeactivate();
            base.RemoveComponent();
        }

        protected virtual void OnBeforeStartAbility(ref bool isStartDenied)
        {
            // Asks the components of the state at index + 1, wrapping to 0, whether the start is
            // allowed.
            if (!isStartDenied)
            {
                AbilityState nextState = GetNextState();
                nextState.OnBeforeStartAbility(ref isStartDenied);
            }
        }

        protected AbilityState GetNextState()
        {
            int nextIndex = (_currentStateIndex + 1) % _states.Length;
            return _states[nextIndex];
        }

        /// <summary>
        /// Hands a click to the current state, which decides whether to transition and to which
        /// state.
        /// </summary>
        protected override void StartAbility()
        {
            _currentState.UpdateState();
        }

        protected void CallRPCRemoteExecuteActorEvent()
        {
            // Only the controlling side sends and remote-controlled copies only receive; nothing
            // is sent without a network component or a PhotonView.
            if (_actorNetwork != null && _actorNetwork.photonView != null && _actorNetwork.netRole != NetRole.RemoteControlled)
            {
                // Without an override, every state except index 0 counts as active.
                bool currentStateActive = _activeStateOverride != null ? _activeStateOverride.IsStateActive(_currentStateIndex) : _currentStateIndex != 0;

                _cachedArgs[0] = currentStateActive ? (byte)1 : (byte)0;

                PhotonTargets target = GetRemoteExecuteActorEventTarget();

                _stateChangePhotonTime = GetPhotonTimeSeconds();

                // Sent in milliseconds, as NetworkAbility sends this RPC, so the fraction of a
                // second is kept.
                _actorNetwork.photonView.RPC(
                    "RemoteExecuteActorEvent",
                    target,
                    _actorEventIndex,
                    _cachedArgs,
                    _version,
                    (int)(uint)(_stateChangePhotonTime * 1000f)
                );
            }
        }

        [RPC]
        protected void RemoteExecuteActorEvent(int index, byte[] args, int version, int activateTimeMilliSeconds)
        {

            // Only strictly newer versions apply. The sender's own copy of an AllViaServer RPC
            // (same version) and stale or duplicate buffered messages are therefore ignored.
            if (version > _version)
            {

                // Read as unsigned, as the sender wrote it, then converted to seconds.
                _stateChangePhotonTime = (uint)activateTimeMilliSeconds / 1000f;
                // SetVersion then sends the state on again from this client unless it is
                // remote-controlled.
                SetVersion(version);
            }
            else
            {
            }
        }

        public float GetLastNetworkLagDelta()
        {
            // Seconds since the last recorded change in Photon time, clamped at 0 so that a stamp
            // ahead of the clock never pushes start times forward.
            float delta = (float)PhotonNetwork.time - _stateChangePhotonTime;
            return Mathf.Max(0f, delta);
        }

        protected PhotonTargets GetRemoteExecuteActorEventTarget()
        {
            bool forward = Match.Match.instance != null && Match.Match.instance.SyncAbilityOnServer;
            // With server-side sync the RPC is sent unbuffered; otherwise it is buffered so that
            // players who join later receive past changes, of which the version check keeps the
            // newest.
            return forward ? PhotonTargets.AllViaServer : PhotonTargets.AllBufferedViaServer;
        }

        protected float GetPhotonTimeSeconds()
        {
            return (float)PhotonNetwork.time;
        }
    }
}
