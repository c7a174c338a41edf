/*
 * Converts a queue of hit targets to bytes and back so a bounce trace can cross the network.
 * Serialize writes two ints per target, the owner's network id then its NetDamage target id.
 * Deserialize reads those pairs in the same order and resolves each to live hit targets.
 */
using System;
using System.Collections.Generic;
using Game.ActorNetwork;
using Game.Actor;
using Game.Common;
using Game.Damage;
using UnityEngine;

namespace Game.Weapon.Shocktrain
{
    public static class BounceWeaponTraceSerializer
    {
        public static Queue<IHitable> Deserialize(byte[] networkTraceBytes)
        {
            // Чтобы примитивы типа int, float и другие передавались по сети корректно
            // и считывались корректно, передаваемые данные должны сначала быть сформированы в byte[]
            // а затем сконвертированы в Array соответствующего типа
            var networkTrace = new int[networkTraceBytes.Length / 4];
            // Copies raw memory, so both ends must share byte order; 8 bytes become 2 ints.
            Buffer.BlockCopy(networkTraceBytes, 0, networkTrace, 0, networkTraceBytes.Length);
            
            var trace = new Queue<IHitable>(networkTrace.Length / 2);

            // Steps by pairs: even index is the actor id, odd index the target id.
            for (int i = 0; i < networkTrace.Length; i += 2)
            {
                var sender = Game.ActorNetwork.ActorNetwork.Find(networkTrace[i]);
                var ownerActor = sender as Game.ActorTools.BaseCombatActor;
                // Pairs with unknown ids or non-combat actors, including the -1 written for
                // unresolved hits, are dropped.
                if (ownerActor == null)
                    continue;

                var ifaces = ownerActor.gameObject.FindIfacesInChildren<IHitable>();

                foreach (var iface in ifaces)
                {
                    var damageController = iface.damageController as DamageController;
                    // Looks for NetDamage on the damage controller's object first, then on the hit
                    // target's owner.
                    var netDamage = (damageController != null ? damageController.gameObject.FindIface<NetDamage>() : null) ??
                        iface.owner.FindIface<NetDamage>();

                    // Every child hit target whose target id matches is enqueued, so one pair can
                    // yield several entries or none.
                    if (netDamage != null && netDamage.targetId == networkTrace[i + 1])
                        trace.Enqueue(iface);
                }
            }

            return trace;
        }

        public static byte[] Serialize(Queue<IHitable> trace)
        {
            var networkTrace = new int[trace.Count * 2];

            int i = 0;
            foreach (var hit in trace)
            {
                // Stays -1 when the hit has no DamageController with a NetDamage.
                int damageControllerId = -1;
                int ownerHitableId = -1;
                var damageController = hit.damageController as DamageController;
                if (damageController != null)
                {
                    var netDamage = damageController.GetComponent<NetDamage>();
                    if (netDamage != null)
                    {
                        damageControllerId = netDamage.targetId;
                        ownerHitableId = (hit.owner as INetActor).id;
                    }
                }
                
                networkTrace[i++] = ownerHitableId;
                networkTrace[i++] = damageControllerId;
            }

            // Чтобы примитивы типа int, float и другие передавались по сети корректно
            // и считывались корректно, передаваемые данные должны быть сконвертированным в byte[]
            var result = new byte[networkTrace.Length * 4];
            // Copies 4 bytes per int; 3 hits give 6 ints, 24 bytes.
            Buffer.BlockCopy(networkTrace, 0, result, 0, result.Length);

            return result;
        }
    }
}
