/*
 * A UI button that stands for a group of shooting weapons, each paired with its equipment slot.
 * The weapons are kept in a packed array and exposed as an observable read-only collection. The
 * button counts how many of its weapons are not shooting-locked, and that count enables the button
 * and tints the icon. AddWeapon subscribes to each weapon's lock event and each slot's equipment
 * event, and RemoveWeapon undoes both. A slot's equipment change also triggers RemoveWeapon.
 * Pressing sets the scheduled shot count of every held weapon. The GameObject stays active only
 * while it holds weapons.
 */
using System;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;
using ZENRIVAN.NativeServices;
using Game.Equipment;
using Game.Weapon;

namespace Game.UI
{
	public class WeaponButton : MonoBehaviour, IReadOnlyCollection<IShootingWeapon>, IObservableCollection<IShootingWeapon>
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private Image _icon;

		[SerializeField]
		private Color _disabledIconColor;

		[SerializeField] private WeaponStatusIndicator _statusIndicator;

		private struct WeaponInfo
		{
			public IShootingWeapon Weapon;
			public IEquipmentSlot Slot;

			public void Set(IShootingWeapon weapon, IEquipmentSlot slot)
			{
				Weapon = weapon;
				Slot = slot;
			}

			public void Clear()
			{
				Weapon = null;
				Slot = null;
			}
		}

		/// <summary>
		/// Only the first count entries are live, and entries past count are cleared. The array is
		/// created with room for 4 and grows by 4 when full: with count 4 and length 4, it resizes
		/// to 8.
		/// </summary>
		private WeaponInfo[] _weapons;

		private int _readyWeaponCount;

		public int ReadyWeaponCount
		{
			get { return _readyWeaponCount; }
			private set
			{
				_readyWeaponCount = value;
				SetReadyToShoot(0 < _readyWeaponCount);
			}
		}

		[NonSerialized]
		public bool Selected = true;

		/// <summary>
		/// The button starts non-interactable, and only a weapon that is ready when added, or that
		/// is unlocked later, raises ReadyWeaponCount above 0.
		/// </summary>
		private void Awake()
		{
			SetReadyToShoot(false);
		}

		private void OnDestroy()
		{
			ClearWeapons();
		}

		#region IObservableCollection implementation
		public event Action<CollectionChangeInfo<IShootingWeapon>, IObservableCollection<IShootingWeapon>> ChangedEvent;

		public int count { get; protected set; }

		public IShootingWeapon this[int index] { get { return _weapons[index].Weapon; } }

		/// <summary>
		/// One static instance is reused for every event from every button. Handlers see fields
		/// that the next change overwrites.
		/// </summary>
		private static readonly CollectionChangeInfo<IShootingWeapon> ChangeInfo = new CollectionChangeInfo<IShootingWeapon>();
		#endregion


		public void AddWeapon(IShootingWeapon weapon, IEquipmentSlot slot)
		{
			if (_weapons == null)
			{
				_weapons = new WeaponInfo[4];
			}
			else if (_weapons.Length <= count)
			{
				Array.Resize(ref _weapons, count + 4);
			}

			_weapons[count++].Set(weapon, slot);

			if (_icon != null)
				ChangeIconById.Change(weapon.WeaponType.ToString(), _icon.gameObject);

			slot.EquipmentChangedEvent += OnSlotEquipmentChanged;

			weapon.LockShootingEvent += OnShootingLocked;

			// A weapon that is locked when added is not counted here. It is counted when
			// OnShootingLocked later reports it unlocked.
			if (weapon.shootingLockCount <= 0)
			{
				++ReadyWeaponCount;
			}

			if (ChangedEvent != null)
			{
				ChangeInfo.addedItem = weapon;
				ChangeInfo.removedItem = null;
				ChangedEvent(ChangeInfo, this);
			}

			gameObject.SetActive(true);

			if (_statusIndicator != null && slot.fireButton != FireButton.NoButton)
			{
				var i = WeaponButtonsController.GetButtonIndex(slot);
				_statusIndicator.gameObject.SetActive(true);
				_statusIndicator.Enable(Selected);
				_statusIndicator.SetVisible(PlatformManagement.CurrentDevice.HasQwertyKeyboard);
				_statusIndicator.SetIndex(i);
			}
		}

		public void RemoveWeapon(int index)
		{
			var w = _weapons[index];

			w.Weapon.LockShootingEvent -= OnShootingLocked;
			w.Slot.EquipmentChangedEvent -= OnSlotEquipmentChanged;

			// This mirrors AddWeapon: only a weapon that currently counts as ready is subtracted,
			// so ReadyWeaponCount matches the live entries.
			if (w.Weapon.shootingLockCount <= 0)
			{
				ReadyWeaponCount--;
			}

			// Swap-remove moves the last entry into the hole, so order is not preserved. With
			// count 3, removing index 0 moves entry 2 to index 0, and the vacated slot is cleared
			// to drop its references.
			_weapons[index] = _weapons[--count];
			_weapons[count].Clear();

			if (ChangedEvent != null)
			{
				ChangeInfo.addedItem = null;
				ChangeInfo.removedItem = w.Weapon;
				ChangedEvent(ChangeInfo, this);
			}

			gameObject.SetActive(count > 0);
		}

		public void ClearWeapons()
		{
			if (_weapons != null)
			{
				// Each RemoveWeapon call decrements count, so repeatedly removing index 0
				// unsubscribes every weapon before the array is dropped.
				while (count != 0)
				{
					RemoveWeapon(0);
				}
				_weapons = null;
			}

			gameObject.SetActive(false);
		}

		public void ReloadWeapons()
		{
			if (_weapons != null)
			{
				// The loop walks the whole array, including cleared slots past count, which is why
				// null weapons are skipped.
				foreach (var w in _weapons)
				{
					if (w.Weapon != null && !w.Weapon.isShootingLockedByReload)
					{
						w.Weapon.Reload();
					}
				}
			}
		}

		private void OnShootingLocked(bool isShootingLocked, IShootingWeapon weapon)
		{
			if (isShootingLocked)
			{
				ReadyWeaponCount--;
			}
			else
			{
				ReadyWeaponCount++;
			}
		}

		public void OnWeaponButtonPressStateChanged(bool pressed)
		{
			// A press sets every held weapon's scheduledShotCount to int.MaxValue, and a release
			// sets it to 0.
			var shootingProgress = pressed ? int.MaxValue : 0;

			for (var weaponIndex = 0; weaponIndex != count; weaponIndex++)
			{
				_weapons[weaponIndex].Weapon.scheduledShotCount = shootingProgress;
			}
		}

		private void SetReadyToShoot(bool ready)
		{
			_button.interactable = ready;

			if (_icon != null)
			{
				_icon.color = ready ? Color.white : _disabledIconColor;
			}
		}

		private void OnSlotEquipmentChanged(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
		{
			// Cleared entries have a null Slot and never match. The loop breaks after one removal
			// because RemoveWeapon reorders the array.
			for (var i = 0; i < _weapons.Length; ++i)
			{
				if (slot == _weapons[i].Slot)
				{
					RemoveWeapon(i);
					break;
				}
			}
		}
	
		/// <summary>
		/// The stored flag is also read by AddWeapon when it enables a status indicator later.
		/// </summary>
		public void SetSelected(bool s)
		{
			Selected = s;
			if (_statusIndicator != null)
			{
				_statusIndicator.Enable(s);
			}
		}
	}
}
