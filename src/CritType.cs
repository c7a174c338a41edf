using System;

/// <summary>
/// Kinds of critical damage; a crit stage picks events by a mask of these bits.
/// </summary>
[Flags]
public enum CritType
{
    WEAPON = 1,
    MOTION = 2,
    TOWER = 4,
    JUMPING = 8,
    TARGETING = 16
}
