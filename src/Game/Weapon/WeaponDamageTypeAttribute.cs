/*
 * Empty Unity PropertyAttribute that only tags serialized fields and carries no data.
 */
using UnityEngine;

namespace Game.Weapon
{
public class WeaponDamageTypeAttribute : PropertyAttribute
{
}

}
