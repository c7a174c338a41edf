/*
 * Replicates an actor's aim and weapon shot counters over the network. On the sending side,
 * NetworkSerialize packs the aim direction, the target id and the low 7 bits of each weapon's shot
 * counter. The direction is sent relative to the current target's base position when that target
 * has a non-negative network id. NetworkDeserialize reverses this: it restores the target and
 * direction and rebuilds full shot counts from the 7-bit values. OnActorStart fills a per-slot
 * weapon table that OnEquipmentChanged keeps current, and a stored count of -1 in that table means
 * the next received value is adopted directly rather than merged.
 */
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.Network;
using Game.Weapon;
using UnityEngine;

namespace Game.ActorNetwork
{
    public class NetShooting : ActorComponent, INetObserver
    {
        private IAimingController _aimingController;
        private ITargetController _targetController;
        private IActorNetwork _actorNetwork;
        private IEquipmentSlotCollection _slotCollection;
        /// <summary>
        /// Bit width used to send the weapon count, computed once in the constructor.
        /// </summary>
        private int _maxWeaponNumBitsCount;
        private WeaponInfo[] _weapons;
        private int _maxWeaponCount;

        /// <summary>
        /// Per-slot entry holding the slot's first shooting-weapon component and the last full shot
        /// count rebuilt from the network. The count is -1 when nothing has been received since the
        /// weapon was assigned or the role was reset.
        /// </summary>
        private struct WeaponInfo
        {
            public IShootingWeapon weapon;
            public int serverShotCount;

            public void Set(IShootingWeapon newWeapon, int newServerShotCount)
            {
                weapon = newWeapon;
                serverShotCount = newServerShotCount;
            }
        }

        public NetShooting(int mechWeaponCount)
        {
            _maxWeaponCount = mechWeaponCount;

            // Counts how many right shifts it takes to empty mechWeaponCount, which is the number
            // of bits needed to hold it. For 4 (binary 100) the loop runs three times, giving 3
            // bits; for 0 it gives 0.
            int weaponNumBitsCount = _maxWeaponCount;
            while (weaponNumBitsCount != 0)
            {
                weaponNumBitsCount >>= 1;
                ++_maxWeaponNumBitsCount;
            }
        }

        public override void OnActorStart()
        {
            _slotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
            if (_slotCollection != null)
            {
                _slotCollection.EquipmentChangedEvent += OnEquipmentChanged;
                int slotCount = _slotCollection.count;
                // The table has one entry per slot, so a slot index from an equipment event
                // indexes it directly. Slots with no equipment or no shooting component keep a
                // null weapon.
                _weapons = new WeaponInfo[slotCount];
                for (int i = 0; i < slotCount; ++i)
                {
                    IEquipment equipment = _slotCollection[i].equipment;
                    if (equipment != null)
                    {
                        ReadOnlyArray<object> components = equipment.components;
                        for (int j = 0; j < components.count; ++j)
                        {
                            // Only the first IShootingWeapon component of each equipment is
                            // tracked; the break skips the rest.
                            IShootingWeapon weapon = components[j] as IShootingWeapon;
                            if (weapon != null)
                            {
                                _weapons[i].Set(weapon, -1);
                                break;
                            }
                        }
                    }
                }
            }
            else
                _weapons = Array<WeaponInfo>.empty;

            _targetController = Iface.FindIface<ITargetController>(actor);
            _aimingController = Iface.FindIface<IAimingController>(actor);

            _actorNetwork = Iface.FindIface<IActorNetwork>(actor);
            _actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
            // If the role was set before this subscription, the handler is run once by hand so
            // that target detection and the counters match the current role.
            NetRole role = _actorNetwork.netRole;
            if (role != NetRole.Uninitialized)
                OnNetRoleChanged(role, NetRole.Uninitialized, _actorNetwork);
        }

        public override void OnActorActivate()
        {
            _aimingController.isAiming = true;
        }

        protected override void RemoveComponent()
        {
            if (_slotCollection != null)
            {
                _slotCollection.EquipmentChangedEvent -= OnEquipmentChanged;
                _slotCollection = null;
            }

            // Deactivation runs while the aiming and target references are still set, before they
            // are cleared below.
            if (actor.actorState == ActorState.Active)
                OnActorDeactivate();

            if (_actorNetwork != null)
            {
                _actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
                _actorNetwork = null;
            }

            _weapons = null;
            _targetController = null;
            _aimingController = null;

            base.RemoveComponent();
        }

        private void OnEquipmentChanged(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
        {
            int slotIndex = slot.slotIndex;
            if (changeInfo.addedItem != null)
            {
                IShootingWeapon weapon = null;
                {
                    ReadOnlyArray<object> components = changeInfo.addedItem.components;
                    for (int i = 0; i < components.count; ++i)
                    {
                        weapon = components[i] as IShootingWeapon;
                        if (weapon != null)
                            break;
                    }
                }

                // When the added equipment has no shooting component, the loop ends with weapon
                // null and the slot is cleared. A found weapon starts at -1, so its first received
                // count is taken as is.
                _weapons[slotIndex].Set(weapon, -1);
            }
            else
            {
                _weapons[slotIndex].weapon = null;
            }
        }

        private void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
        {
            if (ActorNetwork.IsLocalControlledNetRole(newRole))
            {
                _targetController.isDetectTargetEnabled = true;

                // Resetting every entry to -1 makes the next NetworkDeserialize overwrite each
                // weapon's counter with the received value instead of merging it.
                if (newRole == NetRole.LocalControlledOnline)
                {
                    for (int i = 0, n = _weapons.Length; i != n; ++i)
                        _weapons[i].serverShotCount = -1;
                }
            }
            else
                _targetController.isDetectTargetEnabled = false;
        }

        #region INetObserver

        public void NetworkSerialize(ref PhotonBitStream stream, PhotonMessageInfo info)
        {
            Vector3 direction = _aimingController.direction;

            // Sentinel for "no target", which the receiver checks for. It is kept when the target
            // isn't a network actor or its id is negative, and the direction then stays absolute.
            uint target = 0x3F;
            INetActor targetNetActor = _targetController.target as INetActor;
            if (targetNetActor != null)
            {
                int targetId = targetNetActor.id;
                if (0 <= targetId)
                {
                    target = (uint)targetId;
                    Vector3 baseTargetPosition;
                    _targetController.GetBaseTargetParameters(out baseTargetPosition);
                    // The receiver adds back its own computed base position for the same target.
                    direction -= baseTargetPosition;
                }
            }

            stream.SendNext(FloatConvert.ToUint(direction.x, -2.0f, 0.25f, 16), 16);
            stream.SendNext(FloatConvert.ToUint(direction.y, -2.0f, 0.25f, 12), 12);
            stream.SendNext(FloatConvert.ToUint(direction.z, -2.0f, 0.25f, 16), 16);
            stream.SendNext(target & ActorNetwork.NetActorIdMask, ActorNetwork.NetActorIdBitsCount);

            // The count goes first so the receiver knows how many 7-bit counters follow.
            stream.SendNext((uint)_maxWeaponCount, _maxWeaponNumBitsCount);
            for (int i = 0, n = _maxWeaponCount; i < n; ++i)
            {
                int ammunition = 0;
                IShootingWeapon weapon = _weapons[i].weapon;
                if (weapon != null)
                    ammunition = weapon.shotCounter;

                // Only the low 7 bits of each counter are sent. A slot without a weapon sends 0,
                // so positions in the stream stay aligned.
                stream.SendNext((uint)(ammunition & 0x7F), 7);
            }
        }

        public void NetworkDeserialize(ref PhotonBitStream stream, PhotonMessageInfo info)
        {
            Vector3 direction;
            direction.x = FloatConvert.FromUint(stream.RecieveNext(16), -2.0f, 4.0f, 16);
            direction.y = FloatConvert.FromUint(stream.RecieveNext(12), -2.0f, 4.0f, 12);
            direction.z = FloatConvert.FromUint(stream.RecieveNext(16), -2.0f, 4.0f, 16);

            IAimTarget target = null;
            int targetId = (int)stream.RecieveNext(ActorNetwork.NetActorIdBitsCount);
            if (targetId != 0x3F)
            {
                INetActor targetNetActor = ActorNetwork.Find(targetId);
                if (targetNetActor != null && targetNetActor.actorState == ActorState.Active)
                {
                    target = targetNetActor as IAimTarget;
                    if (target != null)
                    {
                        Vector3 baseTargetPosition;
                        _targetController.CalculateTargetParameters(target, 0.0f, out baseTargetPosition);
                        direction += baseTargetPosition;
                    }
                }
            }
            // The target is null when the sentinel arrives or the id doesn't resolve to an active
            // aim target, and the direction is then used as received.
            _targetController.target = target;
            _aimingController.direction = direction;

            for (int n = (int)stream.RecieveNext(_maxWeaponNumBitsCount), i = 0; i < n && i < _weapons.Length; ++i)
            {
                // Seven bits are read for each entry even when the slot has no weapon, keeping the
                // stream aligned with the sender.
                int serverShotCount = (int)stream.RecieveNext(7);
                WeaponInfo weaponInfo = _weapons[i];
                IShootingWeapon weapon = weaponInfo.weapon;
                if (weapon != null)
                {
                    int clientShotCount = weaponInfo.serverShotCount;
                    // The first value after a reset is adopted as the whole count, since there is
                    // no earlier value to extend.
                    if (clientShotCount < 0)
                    {
                        _weapons[i].serverShotCount = serverShotCount;
                        weapon.shotCounter = serverShotCount;
                    }
                    else
                    {
                        // Rebuilds the full count from its low 7 bits, treating a received value
                        // below the stored low bits as a wrap that adds 128. With a stored 126 and
                        // a received 3, 3 < 126 gives 131, and (126 & ~0x7F) + 131 = 131. With a
                        // stored 130 and a received 5, 5 >= 2 gives 128 + 5 = 133.
                        int clientLSB = clientShotCount & 0x7F;
                        if (serverShotCount < clientLSB)
                            serverShotCount |= 0x80;
                        clientShotCount = (clientShotCount & ~0x7F) + serverShotCount;
                        _weapons[i].serverShotCount = clientShotCount;
                        // The weapon is given the difference between the rebuilt count and its
                        // current counter, together with the message timestamp, rather than having
                        // its counter overwritten.
                        weapon.SetScheduledShotCount(clientShotCount - weapon.shotCounter, (int)info.timestamp);
                    }
                }
            }
        }

        #endregion
    }
}
