/*
 * Replicates an actor's mounted equipment to other clients. When the actor becomes
 * LocalControlledOnline, it sends a RemoteEquip RPC for each filled slot, then one for every later
 * slot change. The OthersBuffered target means clients that join later also receive these calls.
 * Receivers build each item through EquipmentFactory, copy its custom properties and mount it at
 * the same slot index. Leaving that role stops listening for slot changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.Match;

namespace Game.ActorNetwork
{
  public class NetEquipment : BehaviourActorComponent
  {
    private IEquipmentSlotCollection _slotCollection;
    private bool _damageCalculatedOnServer;

    public override void OnActorStart()
    {
      this.actorNetwork = this.actor.FindIface<IActorNetwork>();
      // A role that was already set is replayed as a change from Uninitialized, so the current
      // equipment goes out immediately.
      this.actorNetwork.NetRoleChangedEvent += new System.Action<NetRole, NetRole, IActorNetwork>(this.OnNetRoleChanged);
      NetRole netRole = this.actorNetwork.netRole;
      if (netRole != NetRole.Uninitialized)
        this.OnNetRoleChanged(netRole, NetRole.Uninitialized, this.actorNetwork);
      if (Game.Match.Match.instance == null)
        return;
      this._damageCalculatedOnServer = Game.Match.Match.instance.DamageCalculatedOnServer;
    }

    protected override void RemoveComponent()
    {
      if (this._slotCollection != null)
      {
        this._slotCollection.EquipmentChangedEvent -= new System.Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot>(this.OnEquipmentChanged);
        this._slotCollection = null;
      }
      if (this.actorNetwork != null)
      {
        this.actorNetwork.NetRoleChangedEvent -= new System.Action<NetRole, NetRole, IActorNetwork>(this.OnNetRoleChanged);
        this.actorNetwork = null;
      }
      base.RemoveComponent();
    }

    protected IActorNetwork actorNetwork { get; private set; }

    protected virtual void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
    {
      if (newRole == NetRole.LocalControlledOnline)
      {
        // The slot collection is looked up on the first online role. Without one, nothing is sent
        // or subscribed.
        if (this._slotCollection == null)
        {
          this._slotCollection = this.actor.FindIface<IEquipmentSlotCollection>();
          if (this._slotCollection == null)
            return;
        }
        // With server-calculated damage, the full set is sent only on the first role assignment.
        // Otherwise every switch into this role resends it.
        if (this._damageCalculatedOnServer)
        {
          if (oldRole == NetRole.Uninitialized)
            this.SerializeEquipment();
        }
        else
          this.SerializeEquipment();
        this._slotCollection.EquipmentChangedEvent += new System.Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot>(this.OnEquipmentChanged);
      }
      else
      {
        if (this._slotCollection == null)
          return;
        this._slotCollection.EquipmentChangedEvent -= new System.Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot>(this.OnEquipmentChanged);
      }
    }

    private void OnEquipmentChanged(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
    {
      // Only a slot that now holds equipment with a non-empty id is sent, so emptying a slot
      // produces no RPC.
      IEquipment equipment = slot.equipment;
      if (equipment == null || string.IsNullOrEmpty(equipment.id))
        return;
      this.SerializeEquipment(equipment, slot.slotIndex);
    }

    private void SerializeEquipment()
    {
      // The loop position is the slot index sent, so receivers mount into the same position.
      int count = this._slotCollection.count;
      int index = 0;
      while (index < count)
      {
        IEquipmentSlot equipmentSlot = this._slotCollection[index];
        IEquipment equipment = equipmentSlot.equipment;
        if (equipment != null && !string.IsNullOrEmpty(equipment.id))
          this.SerializeEquipment(equipment, index);
        ++index;
      }
    }

    /// <summary>
    /// The id, slot and custom properties are all the receiver needs to rebuild and mount the item.
    /// </summary>
    private void SerializeEquipment(IEquipment newEquipmentInfo, int slotIndex) => this.actorNetwork.photonView.RPC("RemoteEquip", PhotonTargets.OthersBuffered, new object[3]
    {
      newEquipmentInfo.id,
      slotIndex,
      newEquipmentInfo.customProperties
    });

    [RPC]
    protected virtual void RemoteEquip(
      string equipmentId,
      int slotIndex,
      Dictionary<byte, object> customParams)
    {
      IEquipmentSlotCollection slotCollection = this.actor.FindIface<IEquipmentSlotCollection>();
      // Slot indices outside the local collection are ignored.
      if (slotCollection == null || slotIndex < 0 || slotIndex >= slotCollection.count)
        return;
      IEquipment mechComponentSource = Game.Core.EquipmentFactory.MakeEquipment(equipmentId);
      // Properties are copied only when the factory returned an item and parameters were sent.
      if (mechComponentSource != null && customParams != null)
        foreach (KeyValuePair<byte, object> customParam in customParams)
          mechComponentSource.SetCustomProperty(customParam.Key, customParam.Value);
      Game.Core.EquipmentFactory.MountEquipment(slotCollection[slotIndex], mechComponentSource);
    }
  }
}
