/*
 * Binds one IDamageController to a HealthBarView. SetDamageController unsubscribes from the
 * previous controller, clears the heal-limit-achieved flag and reports availability. For a
 * non-null controller it also subscribes to the HP, damage, heal and heal-limit events and sends
 * max HP, heal limit and current HP to the view. Plain HP changes update the main value, while
 * damage and heal drive the delayed value and the heal-limit-achieved flag.
 */
using Game.Damage;
using UnityEngine;

namespace GameUI
{
    public class HealthBarController : MonoBehaviour
    {
        [SerializeField]
        private HealthBarView _healthBarView;

        private IDamageController _damageController;

        public void SetDamageController(IDamageController damageController)
        {
            // Unsubscribing first means that passing the same controller again, or a new one,
            // leaves exactly one set of handlers attached.
            Unsubcribe();
            _damageController = damageController;

            var available = _damageController != null;

            _healthBarView.SetHealLimitAchieved(false);
            _healthBarView.SetDamageControllerAvailability(available);

            if (available)
            {
                _damageController.HPChangedEvent += HPChanged;
                _damageController.Damaged += OnDamaged;
                _damageController.Healed += OnHealed;
                _damageController.HealLimitChanged += HealLimitChanged;

                _healthBarView.SetNewDamageController(_damageController.maxHP, _damageController.HealLimit, _damageController.hp);
            }
        }

        private void HealLimitChanged(IDamageController damageController, float healLimit)
        {
            _healthBarView.SetHealLimit(healLimit);
        }

        private void HPChanged(IDamageController damageController, DamageInfo damageInfo)
        {
            _healthBarView.SetCurrentHP(damageController.hp);
        }

        private void OnDamaged(IDamageController damageController, DamageInfo damageInfo)
        {
            _healthBarView.SetCurrentHPAfterDamaged(damageController.hp);
            _healthBarView.SetHealLimitAchieved(false);
        }

        private void OnHealed(IDamageController damageController, DamageInfo damageInfo)
        {
            var hp = damageController.hp;

            _healthBarView.SetCurrentHPAfterHealed(hp);
            // With a HealLimit of 80, healing to 80 or more marks the limit as reached, while 79.5
            // does not. Any later damage clears the flag again.
            _healthBarView.SetHealLimitAchieved(hp >= damageController.HealLimit);
        }

        private void OnDestroy()
        {
            Unsubcribe();
        }

        private void Unsubcribe()
        {
            if (_damageController != null)
            {
                _damageController.HPChangedEvent -= HPChanged;
                _damageController.Damaged -= OnDamaged;
                _damageController.Healed -= OnHealed;
                _damageController.HealLimitChanged -= HealLimitChanged;
            }
        }
    }
}
