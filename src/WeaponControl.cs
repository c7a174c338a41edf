/*
 * Holds the active IWeaponControl in a static slot; every assignment, including null or the same
 * object, raises instanceChangedEvent with the new value.
 */
using System;

public static class WeaponControl
{
    private static IWeaponControl instance_;
    public static IWeaponControl instance
    {
        get
        {
            return instance_;
        }
        set
        {
            instance_ = value;
            if (instanceChangedEvent != null)
            {
                instanceChangedEvent(value);
            }
        }
    }

    public static event Action<IWeaponControl> instanceChangedEvent;
}
