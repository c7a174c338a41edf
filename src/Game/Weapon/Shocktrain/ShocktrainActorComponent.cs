/*
 * Carries bounce traces between copies of a shock weapon over actor events keyed by the weapon's
 * slot index. The local side serializes and sends each computed trace. The receiving side
 * deserializes incoming traces into a FIFO queue, which the weapon drains one per shot through
 * GetTrace after checking HasNextTrace.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.ActorTools;
using Game.Common;
using Game.Damage;
using UnityEngine;

namespace Game.Weapon.Shocktrain
{
    public class ShocktrainActorComponent : IShocktrainActorComponent
    {
        private readonly IActorEventsController _eventsController;
        private readonly Queue<Queue<IHitable>> _traces;
        private readonly int _weaponNetworkIndex;

        
        public ShocktrainActorComponent(BaseCombatActor actor, int weaponId)
        {
            
            _traces = new Queue<Queue<IHitable>>();
            _weaponNetworkIndex = weaponId;

            _eventsController = actor.gameObject.FindIface<IActorEventsController>();
            if (_eventsController != null)
            {
                _eventsController.AddEvent(_weaponNetworkIndex, ApplyTrace, null, false);
            }
        }

        public void Release()
        {
            // The cast to MonoBehaviour uses Unity's null check, so the handler is removed only
            // while the events controller object still exists.
            if (_eventsController as MonoBehaviour != null)
                _eventsController.RemoveEvent(_weaponNetworkIndex, ApplyTrace, null, null);
            
            _traces.Clear();
        }

        public void SendTrace(Queue<IHitable> trace)
        {
            byte[] netTrace = BounceWeaponTraceSerializer.Serialize(trace);
            _eventsController.ExecuteActorEvent(_weaponNetworkIndex, netTrace, false);
        }

        private void ApplyTrace(IActor actor, byte[] netTrace)
        {
            var trace = BounceWeaponTraceSerializer.Deserialize(netTrace);
            if (trace == null)
            {
                return;
            }

            _traces.Enqueue(trace);
        }

        public Queue<IHitable> GetTrace()
        {
            // Returns null when no trace has arrived, rather than throwing.
            return _traces.Count > 0 ? _traces.Dequeue() : null;
        }

        public bool HasNextTrace()
        {
            return _traces.Count > 0;
        }
    }
}
