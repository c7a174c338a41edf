/*
 * Applies the health affector to the actor's own damage controller with a fresh damage process id,
 * and does nothing when there is no controller or it is already destructed.
 */
using Game.Damage;

namespace Game.Abilities.Components.Health
{
    public class SelfTargetSelector : TargetSelector
    {
        private IDamageController _actorDamageController;

        public override void Init(Actor.IActor actor)
        {
            base.Init(actor);
            _actorDamageController = Common.Iface.FindIface<IDamageController>(actor);
        }

        public override void AffectHealth(int serverShotTime)
        {
            if (_actorDamageController == null || _actorDamageController.isDestructed)
                return;

            _healthAffector.Affect(_actorDamageController, DamageController.GenDamageProcessId(), serverShotTime);
        }
    }
}
