/*
 * Keeps a serialized outgoing-damage modifier, starting at 1, that ChangeOutgoingDamage shifts
 * additively and logs; adding 0.25 gives 1.25, and adding -0.25 afterwards restores 1.
 */
using UnityEngine;

namespace Game.Actor.Stats {
    [System.Obsolete]
    public class ActorStats : MonoBehaviour, IActorStats
    {
        [SerializeField]
        private float _outgoingDamageMod = 1f;

        public float OutgoingDamageMod {
            get { return _outgoingDamageMod; }
        }

        public void ChangeOutgoingDamage(float delta)
        {
            Debug.LogFormat("[ActorStats] ChangeOutgoingDamage from {0} to {1}", _outgoingDamageMod, _outgoingDamageMod + delta);
            _outgoingDamageMod += delta;
        }
    }
}
