/*
 * Charge weapon state: a charging flag, the current charge with its min and max, and a charge
 * state change event.
 */
using System;

namespace Game.Weapon
{
    public interface IChargeWeapon
    {
        bool isCharging
        {
            get;
        }

        float chargeValue
        {
            get;
        }

        float minCharge
        {
            get;
        }

        float maxCharge
        {
            get;
        }

        event Action<bool, IChargeWeapon> ChargeStateChangedEvent;
    }
}
