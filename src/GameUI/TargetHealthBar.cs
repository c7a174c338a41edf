/*
 * Shows the health of the player's current target. On each player change it moves its
 * TargetChangedEvent subscription to the new player's ITargetController and shows the current
 * target at once. Without a target controller, it clears the bar with a null damage controller.
 * Each target change looks up the target's IDamageController and hands it to the
 * HealthBarController, which resubscribes itself.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Weapon;
using UnityEngine;

namespace GameUI
{
    public class TargetHealthBar : MonoBehaviour
    {
        [SerializeField]
        private HealthBarController _healthBarController;

        private ITargetController _targetController;

        private void Awake()
        {
            PlayerActor.InstanceChangedEvent += OnActorChanged;
            OnActorChanged(PlayerActor.instance);
        }

        private void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= OnActorChanged;

            if (_targetController != null)
            {
                _targetController.TargetChangedEvent -= OnTargetChanged;
            }
        }

        private void OnActorChanged(IActor player)
        {
            // Removing the handler from the previous controller first stops target changes of an
            // old player from reaching this bar.
            if (_targetController != null)
            {
                _targetController.TargetChangedEvent -= OnTargetChanged;
            }

            _targetController = player.FindIface<ITargetController>();

            if (_targetController != null)
            {
               _targetController.TargetChangedEvent += OnTargetChanged;

                OnTargetChanged(_targetController.target);
            }
            else
            {
                _healthBarController.SetDamageController(null);
            }
        }

        private void OnTargetChanged(IAimTarget target)
        {
            var damageController = target.FindIface<IDamageController>();
            _healthBarController.SetDamageController(damageController);
        }
    }
}
