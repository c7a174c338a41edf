/*
 * A DamageInfo that also carries the hit target and the world-space hit point.
 */
using UnityEngine;
namespace Game.Damage
{

    public class HitDamageInfo : DamageInfo
    {
        public IHitable hitable;
        public Vector3 point;
    }

}
