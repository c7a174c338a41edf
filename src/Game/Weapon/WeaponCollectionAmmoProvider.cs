/*
 * Keeps a running ammo total and total capacity for the weapons of an observable weapon collection
 * and pushes them to the configured components: the capacity goes to each IRangeDependent's max,
 * and the total goes to every entry's floatValue. Collection changes add or subtract a weapon's
 * current ammo and capacity and hook its events. After that, shots subtract ammo per shot and
 * reloads add their delta. While a charge weapon charges, Update replaces the total with its
 * truncated charge value each frame, and ending the charge resets the total to 0.
 */
using Game.Common;
using UnityEngine;
using Common = Game.Common.Iface;

namespace Game.Weapon
{
    public class WeaponCollectionAmmoProvider : MonoBehaviour
    {
        [SerializeField]
        private MonoBehaviour _weaponCollectionComponent;

        [SerializeField]
        private MonoBehaviour[] _valueDependentComponents;

        /// <summary>
        /// The total is kept by deltas rather than recomputed from the weapons, so it depends on
        /// every change arriving through the subscribed events.
        /// </summary>
        private float _totalAmmo;

        private float _totalAmmoCapacity;

        /// <summary>
        /// Set only while a charge weapon is charging, and enables the per-frame poll in Update.
        /// </summary>
        private bool _needUpdate;

        private IChargeWeapon _chargeWeapon;

        void Awake()
        {
            var observableCollection = _weaponCollectionComponent as IObservableCollection<IShootingWeapon>;
            if (observableCollection != null)
            {
                // A component that is not an observable collection leaves the provider inactive.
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
            // One change can both add and remove a weapon; the addition is handled first, and the
            // components get a single push at the end.
            if (changeInfo.addedItem != null)
            {
                WeaponAdded(changeInfo.addedItem);
            }

            if (changeInfo.removedItem != null)
            {
                WeaponRemoved(changeInfo.removedItem);
            }
            UpdateValueDependentComponents();
        }

        void WeaponAdded(IShootingWeapon weapon)
        {
            _totalAmmo += weapon.ammo;
            // Example: weapons at 30 of 30 and 10 of 20 give a total of 40 and a capacity of 50.
            _totalAmmoCapacity += weapon.ammoCapacity;
            for (int i = 0; i < _valueDependentComponents.Length; i++)
            {
                var rangeDependent = _valueDependentComponents[i] as IRangeDependent;

                if (rangeDependent != null)
                {
                    rangeDependent.max = _totalAmmoCapacity;
                }
            }
            // Subscribed last because it may call OnStartCharge, which can zero the total.
            SubscribeEvents(weapon);
        }

        void WeaponRemoved(IShootingWeapon weapon)
        {
            UnsubscribeEvents(weapon);
            // Totals are reduced by the removed weapon, so remaining weapons stay counted.
            _totalAmmo -= weapon.ammo;
            _totalAmmoCapacity -= weapon.ammoCapacity;
            for (int i = 0; i < _valueDependentComponents.Length; i++)
            {
                var rangeDependent = _valueDependentComponents[i] as IRangeDependent;

                if (rangeDependent != null)
                {
                    rangeDependent.max = _totalAmmoCapacity;
                }
            }
        }

        void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
        {
            if (deltaAmmo != 0)
            {
                // A zero delta skips the push.
                _totalAmmo += deltaAmmo;
                UpdateValueDependentComponents();
            }
        }

        void DidShot(IShootingWeapon weapon)
        {
            _totalAmmo -= weapon.ammoConsumptionPerShot;
            UpdateValueDependentComponents();
        }

        void OnStartCharge(bool isCharging, IChargeWeapon weapon)
        {
            _needUpdate = isCharging;
            _chargeWeapon = isCharging ? weapon : null;
            if (!isCharging)
            {
                // Ending a charge sets the total to 0 rather than restoring a summed value.
                _totalAmmo = 0;
                UpdateValueDependentComponents();
            }
        }

        void Update()
        {
            if (_needUpdate)
            {
                float previousTotalAmmo = _totalAmmo;
                // Truncated: a charge of 7.8 shows as 7, and the components are updated only when
                // that number changes.
                _totalAmmo = (int)_chargeWeapon.chargeValue;
                if (_totalAmmo != previousTotalAmmo)
                {
                    UpdateValueDependentComponents();
                }
            }
        }

        void UpdateValueDependentComponents()

        {
            // Each entry must implement IFloatValueDependent, since the cast result is used
            // without a null check.
            for (int i = 0; i < _valueDependentComponents.Length; i++)
            {
                (_valueDependentComponents[i] as IFloatValueDependent).floatValue = _totalAmmo;
            }
        }

        void SubscribeEvents(IShootingWeapon weapon)
        {
            IChargeWeapon chargeWeapon = weapon as IChargeWeapon;
            if (chargeWeapon != null)
            {
                chargeWeapon.ChargeStateChangedEvent += OnStartCharge;
                OnStartCharge(chargeWeapon.isCharging, chargeWeapon);
            }
            weapon.ReloadingEvent += OnReloading;
            weapon.DidShotEvent += DidShot;
        }

        void UnsubscribeEvents(IShootingWeapon weapon)
        {
            IChargeWeapon chargeWeapon = weapon as IChargeWeapon;
            if (chargeWeapon != null)
            {
                chargeWeapon.ChargeStateChangedEvent -= OnStartCharge;
                // Stops the per-frame poll and zeroes the total.
                OnStartCharge(false, null);
            }
            weapon.ReloadingEvent -= OnReloading;
            weapon.DidShotEvent -= DidShot;
        }
    }
}
