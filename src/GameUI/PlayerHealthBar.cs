/*
 * Feeds the current player's IDamageController, looked up with FindIface, into a
 * HealthBarController in Awake and whenever PlayerActor.InstanceChangedEvent fires. The
 * subscription is removed on destroy.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using UnityEngine;

namespace GameUI
{
    public class PlayerHealthBar : MonoBehaviour
    {
        [SerializeField]
        private HealthBarController _healthBarController;

        private void Awake()
        {
            PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
            OnPlayerActorChanged(PlayerActor.instance);
        }

        private void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
        }

        private void OnPlayerActorChanged(IActor player)
        {
            var damageController = player.FindIface<IDamageController>();
            _healthBarController.SetDamageController(damageController);
        }
    }
}
