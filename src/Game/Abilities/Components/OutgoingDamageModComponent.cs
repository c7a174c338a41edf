/*
 * Applies a configured outgoing-damage change to the owning actor's stats on activation and
 * reverses it on deactivation. Both directions look up the actor's IActorStats each time, and do
 * nothing if the actor has none.
 */
namespace Game.Abilities.Components
{
    public class OutgoingDamageModComponent : AbilityComponent
    {
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("Float value")]
        private float _outgoingDamageMod;

        public override void Activate()
        {
            var actorStats = Common.Iface.FindIface<Actor.Stats.IActorStats>(_ability.actor);
            if (actorStats == null)
                return;

            actorStats.ChangeOutgoingDamage(_outgoingDamageMod);
        }

        public override void Deactivate()
        {
            var actorStats = Common.Iface.FindIface<Actor.Stats.IActorStats>(_ability.actor);
            if (actorStats == null)
                return;

            // Passing the negated amount means a matched Activate/Deactivate pair sends opposite
            // values, e.g. 0.2 then -0.2.
            actorStats.ChangeOutgoingDamage(-_outgoingDamageMod);
        }
    }
}
