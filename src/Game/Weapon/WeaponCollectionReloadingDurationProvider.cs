/*
 * Reports the seconds left until the earliest reload end among weapons in the collection whose
 * reload locks shooting, or 0 when none does. It recomputes on collection changes and on the start
 * or end of such reloads, not every frame, so the value is a snapshot taken at that event. The
 * component set as the collection must be both an IObservableCollection, to be notified, and an
 * IReadOnlyCollection, to be scanned.
 */
using Game.Common;
using Common = Game.Common.Iface;
using UnityEngine;

namespace Game.Weapon
{
public class WeaponCollectionReloadingDurationProvider : MonoBehaviour
{
    [SerializeField]
    private MonoBehaviour     _weaponCollectionComponent;

    [SerializeField]
    private MonoBehaviour[]   _valueDependentComponents;

    void Awake()
    {
        var observableCollection = _weaponCollectionComponent as IObservableCollection<IShootingWeapon>;
        if (observableCollection != null)
        {
            observableCollection.ChangedEvent += OnWeaponChanged;
        }
    }

    void OnDestroy()
    {
        var observableCollection = _weaponCollectionComponent as IObservableCollection<IShootingWeapon>;
        if (observableCollection != null)
        {
            observableCollection.ChangedEvent -= OnWeaponChanged;
        }
    }

    void OnWeaponChanged(CollectionChangeInfo<IShootingWeapon> changeInfo, IObservableCollection<IShootingWeapon> collection)
    {
        if (changeInfo.addedItem != null)
        {
            WeaponAdded(changeInfo.addedItem);
        }

        if (changeInfo.removedItem != null)
        {
            WeaponRemoved(changeInfo.removedItem);
        }
    }

    void WeaponAdded(IShootingWeapon weapon)
    {
        weapon.ReloadingEvent  += OnReloading;
        // A weapon that is not in a shooting-locking reload leaves the display to the reloads of
        // the other weapons.
        if (!weapon.isReloading || !weapon.isShootingLockedByReload)
        {
            CheckValue();
        }
        else
        {
            CheckValue();
        }
    }

    void WeaponRemoved(IShootingWeapon weapon)
    {
        weapon.ReloadingEvent  -= OnReloading;
        CheckValue();
    }

    void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
    {
        // Reloads that do not lock shooting are ignored; both the start and the end of a locking
        // reload trigger a recomputation.
        if (weapon.isShootingLockedByReload)
        {
            if (isReloading)
            {
                CheckValue();
            }
            else if (wasReloading)
            {
                CheckValue();
            }
        }
    }

    void CheckValue()
    {
        var reloadEndTime = 0f;

        // Used without a null check, so the collection component must implement this interface.
        var weaponCollection = _weaponCollectionComponent as IReadOnlyCollection<IShootingWeapon>;
        for (int i = 0, count = weaponCollection.count; i != count; ++i)
        {
            var weapon = weaponCollection[i];
            // The first matching weapon seeds the minimum, and the inner loop compares the
            // remaining weapons.
            if (weapon.isReloading && weapon.isShootingLockedByReload)
            {
                reloadEndTime = weapon.reloadingEndTime;

                ++i;
                for (; i != count; ++i)
                {
                    weapon = weaponCollection[i];
                    if (weapon.isReloading && weapon.isShootingLockedByReload)
                    {
                        var time = weapon.reloadingEndTime;
                        if (time < reloadEndTime)
                        {
                            reloadEndTime = time;
                        }
                    }
                }

                // Example: end times of 12.5 and 11.0 at time 10 give 1.0.
                reloadEndTime -= Time.time;
                // The break is required: after the inner loop i equals count, and the outer ++i
                // would step past count, where the != test never stops it.
                break;
            }
        }

        UpdateValue(reloadEndTime);
    }

    void UpdateValue(float value)
    {
        // Each entry must implement IFloatValueDependent, since the cast result is used without a
        // null check.
        for (var i = 0; i < _valueDependentComponents.Length; ++i)
        {
            (_valueDependentComponents[i] as IFloatValueDependent).floatValue = value;
        }
    }

}
}
