/*
 * Aim target with an aim point and a check for whether it can be aimed.
 */
using UnityEngine;

namespace Game.Weapon
{
    public interface IAimTarget
    {
        Vector3 aimPoint
        {
            get;
        }

        bool canBeAimed();
    }
}
