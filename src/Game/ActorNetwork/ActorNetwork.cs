/*
 * Links an actor to a Photon view, decides whether the actor is controlled locally or remotely,
 * and serializes its state through indexed observers. In Awake it attaches to an INetActor found
 * on its GameObject. On actor start it either registers the actor in a static id registry for
 * online matches or removes itself for offline play. Role changes caused by joining, leaving or
 * reinstantiation are reported through NetRoleChangedEvent. During Photon serialization each
 * observer writes or reads in index order, so both sides must hold observers at the same indices.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using UnityEngine;
using Game.Damage;
using Game.Network;

namespace Game.ActorNetwork
{
    public class ActorNetwork : MonoBehaviour, IActorComponent, IActorNetwork
    {
        public PhotonView photonView { get; private set; }
        /// <summary>
        /// Empty when there is no view or owner, or when the key is missing; null when the stored
        /// value is not a string.
        /// </summary>
        public string playerId
        {
            get
            {
                var playerId = string.Empty;
                if (photonView == null || photonView.owner == null) { return playerId; }


                if (photonView.owner.customProperties != null && photonView.owner.customProperties.ContainsKey("playerId"))
                {
                    playerId = photonView.owner.customProperties["playerId"] as string;
                }

                return playerId;
            }
        }


        public IActor actor
        {
            get
            {
                return _netActor;
            }
            set
            {
                if (value != _netActor)
                {
                    ChangeActor(value);
                }
            }
        }

        public IActorComponent nextComponent { get; set; }

        public IActorComponent prevComponent { get; set; }

        /// <summary>
        /// Detaches from the old actor before attaching to the new one; the actor setter calls this
        /// only on a real change.
        /// </summary>
        protected virtual void ChangeActor(IActor newActor)
        {
            if (_netActor != null)
            {
                RemoveComponent();
            }
            if (newActor != null)
            {
                AddComponent(newActor);
            }
        }

        #region MonoBehaviour

        protected virtual void Awake()
        {
            var netActor = gameObject.FindIface<INetActor>();
            // Attaches itself to an actor on the same GameObject unless that actor is already
            // destructed. The id stays -8 until Register or Unregister replaces it.
            if (netActor != null && netActor.actorState != ActorState.Destructed)
            {
                actor = netActor;
                netActor.id = -8;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_netActor != null)
            {
                RemoveComponent();
            }
        }
        #endregion

        #region ActorComponent

        protected virtual void AddComponent(IActor actor)
        {
            // An actor that is not an INetActor leaves this component unattached.
            _netActor = actor as INetActor;
            if (_netActor != null)
            {
                _netActor.actorNetwork = this;
                photonView = GetComponent<PhotonView>();
                Game.Actor.Actor.AddComponent(this);
            }
        }

        protected virtual void RemoveComponent()
        {
            Unregister();
            // Subscribers are dropped here, so any role change that must be heard has to be raised
            // before this call.
            NetRoleChangedEvent = null;
            photonView = null;
            // The back-link is cleared only if it still points here, so a newer network component
            // on the actor stays attached.
            if (object.ReferenceEquals(_netActor.actorNetwork, this))
            {
                _netActor.actorNetwork = null;
            }
            Game.Actor.Actor.RemoveComponent(this);
            _netActor = null;
            ownerSerializedLocalTime = 0.0f;
        }

        public virtual void OnActorStart()
        {
            var match = Match.Match.instance;
            // Online only when connected, a match exists, and its type has neither the Single nor
            // the BotKOH flag.
            if (PhotonNetwork.connected && match != null && (match.matchType & (Match.MatchType.Single | Match.MatchType.BotKOH)) == 0)
            {
                _damageCalculatedOnServer = match.DamageCalculatedOnServer;

                Register(photonView.ownerId);
            }
            else
            {
                // The offline role is announced before RemoveComponent clears the event's
                // subscribers.
                if (netRole != NetRole.LocalControlledOffline)
                {
                    var oldRole = netRole;
                    netRole = NetRole.LocalControlledOffline;
                    NetRoleChanged(NetRole.LocalControlledOffline, oldRole);
                }
                Destroy(photonView);
                RemoveComponent();
                Destroy(this);
            }
        }

        public virtual void OnActorActivate()
        {
            CheckRole();
        }

        public virtual void OnActorDeactivate()
        {
            ownerSerializedLocalTime = 0.0f;
        }

        public virtual void OnActorDestroy()
        {
            RemoveComponent();
        }

        #endregion

        /// <summary>
        /// 63 is the largest id that fits in 6 bits; 8 weapon indices fit in 3 bits.
        /// </summary>
        public const int MaxNetActorId = 0x3F;
        public const int NetActorIdBitsCount = 6;
        public const uint NetActorIdMask = 0x3F;
        public const int MaxWeaponCountPerActor = 8;
        public const int MaxWeaponIndexBitCount = 3;

        public NetRole netRole { get; private set; }
        public event Action<NetRole, NetRole, IActorNetwork> NetRoleChangedEvent;

        public static bool IsLocalControlledNetRole(NetRole role)
        {
            // Depends on the declared enum order: every role at or above LocalControlledOffline
            // counts as local.
            return NetRole.LocalControlledOffline <= role;
        }

        void CheckRole()
        {
            // An owned view is online only in the Joined state, and an actor without a view is
            // offline. The event fires only when the role actually changes.
            NetRole nr;
            if (photonView != null)
            {
                if (photonView.isMine)
                {
                    if (PhotonNetwork.connectionStateDetailed == PeerState.Joined)
                    {
                        nr = NetRole.LocalControlledOnline;
                    }
                    else
                    {
                        nr = NetRole.LocalControlledOffline;
                    }
                }
                else
                {
                    nr = NetRole.RemoteControlled;
                }
            }
            else
            {
                nr = NetRole.LocalControlledOffline;
            }
            if (nr != netRole)
            {
                var or = netRole;
                netRole = nr;
                NetRoleChanged(nr, or);
            }
        }

        protected virtual void NetRoleChanged(NetRole newRole, NetRole oldRole)
        {
            if (NetRoleChangedEvent != null)
            {
                NetRoleChangedEvent(newRole, oldRole, this);
            }
        }

        #region Photon

        protected void OnPhotonPlayerDisconnected(PhotonPlayer photonPlayer)
        {
            // With server-side damage the object is kept even when its owner disconnects.
            if (photonView.ownerId == photonPlayer.ID
                && !_damageCalculatedOnServer)
            {
                Destroy(gameObject);
            }
        }

        protected void OnLeftRoom()
        {
            // Remote copies are destroyed unless damage is server-side; a local online actor drops
            // to the offline role.
            if (netRole == NetRole.RemoteControlled
                && !_damageCalculatedOnServer)
            {
                Destroy(gameObject);
            }
            else if (netRole == NetRole.LocalControlledOnline)
            {
                netRole = NetRole.LocalControlledOffline;
                NetRoleChanged(NetRole.LocalControlledOffline, NetRole.LocalControlledOnline);
            }
        }

        /// <summary>
        /// Raises the actor from offline to online; other roles are left alone.
        /// </summary>
        public virtual void ReinstantiatedRemotely()
        {
            if (netRole == NetRole.LocalControlledOffline)
            {
                netRole = NetRole.LocalControlledOnline;
                NetRoleChanged(NetRole.LocalControlledOnline, NetRole.LocalControlledOffline);
            }
        }
        #endregion

        #region Registry

        /// <summary>
        /// Static, so all instances share one id-to-actor map.
        /// </summary>
        static Dictionary<int, INetActor> _registeredActors = new Dictionary<int, INetActor>();

        public static INetActor Find(int id)
        {
            return _registeredActors.ContainsKey(id) ? _registeredActors[id] : null;
        }

        void Register(int netId)
        {
            _netActor.id = netId;
            // An existing entry for the same id is overwritten, so the last registration wins.
            // Other clients are then told through the RemoteRegister RPC.
            if (_registeredActors.ContainsKey(netId))
            {
                _registeredActors[netId] = _netActor;
            }
            else
            {
                _registeredActors.Add(netId, _netActor);
            }
            photonView.RPC("RemoteRegister", PhotonTargets.Others, netId);
        }

        void Unregister()
        {
            var id = _netActor.id;
            // Removes the entry only if it still holds this actor, leaving a later registration
            // under the same id intact.
            if (_registeredActors.ContainsKey(id) && _registeredActors[id].Equals(_netActor))
            {
                _registeredActors.Remove(id);
            }

            _netActor.id = -1;
        }

        [RPC]
        protected virtual void RemoteRegister(int id)
        {
        }
        #endregion Registry
        #region Registry
		[RPC]
        protected virtual void RequestRegistry()
        {}
        #endregion Registry

        protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Nothing is sent or read unless the actor is active.
            if (_netActor == null || (_netActor.actorState != ActorState.Active))
            {
                return;
            }

            var bitStream = new PhotonBitStream(stream);

            if (bitStream.isWriting)
            {
                // Observers write in index order, then FinishSend completes the stream.
                ownerSerializedLocalTime = Time.time;
                for (int i = 0, count = _observers.Length; i != count; ++i)
                {
                    var observer = _observers[i];
                    if (observer != null)
                    {
                        observer.NetworkSerialize(ref bitStream, info);
                    }
                }
                bitStream.FinishSend();
            }
            else
            {
                // Local time minus the message's transit delay. Example: Time.time 10.0,
                // PhotonNetwork.time 100.25 and timestamp 100.1 give 9.85.
                ownerSerializedLocalTime = Time.time - (float)(PhotonNetwork.time - info.timestamp);
                for (int i = 0, count = _observers.Length; i != count; ++i)
                {
                    var observer = _observers[i];
                    if (observer != null)
                    {
                        observer.NetworkDeserialize(ref bitStream, info);
                    }
                }
            }
        }

        public INetObserver GetObserver(int index)
        {
            // An index past the end gives null.
            return index < _observers.Length ? _observers[index] : null;
        }

        /// <summary>
        /// Grows the array to index + 1 and leaves gaps null; null entries are skipped during
        /// serialization. Example: index 3 on an empty component gives four slots.
        /// </summary>
        public void SetObserver(int index, INetObserver observer)
        {
            if (_observers == null)
            {
                _observers = new INetObserver[index + 1];
            }
            else if (_observers.Length <= index)
            {
                Array.Resize(ref _observers, index + 1);
            }
            _observers[index] = observer;
        }

        /// <summary>
        /// Reset to zero on deactivation and on removal.
        /// </summary>
        public float ownerSerializedLocalTime { get; private set; }

        INetActor _netActor;
        INetObserver[] _observers;
        bool _damageCalculatedOnServer;
    }
}
