using System;
using Game.Actor;
using Game.Common;
using Game.Equipment;
using UnityEngine;

/// <summary>
/// A mech's equipment slots, one for each slot of its config. Mounting into a slot parents the
/// item's root to the slot's mount point and tells the item its actor and slot index.
/// </summary>
public class MechEquipmentSlotCollection : ActorComponent, IEquipmentSlotCollection
{
	[Serializable]
	public class Slot
	{
		public Transform mountPoint;
		public EquipmentFlags Flags;
		public EquipmentPositionsMap PositionFlag;
		public FireButton fireButton = FireButton.SlotIndex;
	}

	[Serializable]
	public class Config
	{
		public Slot[] slots = new Slot[0];
	}

	private readonly EquipmentSlot[] _slots;

	public event Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot> EquipmentChangedEvent;

	/// <summary>
	/// The ports of the mech take precedence; the obsolete serialized config is the fallback.
	/// </summary>
	public MechEquipmentSlotCollection(Config config, Config fallbackConfig)
	{
		var slots = (config ?? fallbackConfig ?? new Config()).slots ?? new Slot[0];
		_slots = new EquipmentSlot[slots.Length];
		for (int i = 0; i < slots.Length; i++)
			_slots[i] = new EquipmentSlot(this, i, slots[i]);
	}

	public int count { get { return _slots.Length; } }

	public IEquipmentSlot this[int index] { get { return _slots[index]; } }

	private void RaiseEquipmentChanged(CollectionChangeInfo<IEquipment> info, IEquipmentSlot slot)
	{
		if (EquipmentChangedEvent != null)
			EquipmentChangedEvent(info, slot);
	}

	private class EquipmentSlot : IEquipmentSlot
	{
		private readonly MechEquipmentSlotCollection _owner;
		private readonly int _index;
		private readonly Slot _config;
		private MountPoint _mountPoint;
		private IEquipment _equipment;

		public EquipmentSlot(MechEquipmentSlotCollection owner, int index, Slot config)
		{
			_owner = owner;
			_index = index;
			_config = config;
			if (config.mountPoint != null)
				_mountPoint = new MountPoint(config.mountPoint);
		}

		public int slotIndex { get { return _index; } }

		public IEquipment equipment { get { return _equipment; } }

		public FireButton fireButton { get { return _config.fireButton; } }

		public EquipmentFlags suitFlags { get { return _config.Flags; } }

		public Vector3 mountPosition
		{
			get { return _config.mountPoint != null ? _mountPoint.mountPosition : Vector3.zero; }
		}

		public event Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot> EquipmentChangedEvent;

		/// <summary>
		/// Puts the item into the slot (null empties it) and gives back the item it replaced, which
		/// is left without actor and slot.
		/// </summary>
		public IEquipment Mount(IEquipment newEquipment)
		{
			var previous = _equipment;
			if (ReferenceEquals(previous, newEquipment))
				return null;

			if (previous != null)
				previous.SetSlot(null, -1);

			_equipment = newEquipment;

			if (_config.mountPoint != null)
			{
				Transform root = newEquipment != null ? newEquipment.root : null;
				Vector3 offset = newEquipment != null && newEquipment.HasMountOffset
					? newEquipment.GetMountOffset(_config.Flags)
					: Vector3.zero;
				_mountPoint.Mount(root, offset);
			}

			if (newEquipment != null)
				newEquipment.SetSlot(_owner.actor, _index);

			var info = new CollectionChangeInfo<IEquipment> { addedItem = newEquipment, removedItem = previous };
			if (EquipmentChangedEvent != null)
				EquipmentChangedEvent(info, this);
			_owner.RaiseEquipmentChanged(info, this);

			return previous;
		}
	}
}
