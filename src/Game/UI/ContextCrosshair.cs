/*
 * Moves a crosshair to the height of the current target's aim point and shows a hit indicator for
 * a set time after the player's own weapon deals damage. It takes damage messages from the mail
 * messenger and target metrics from its viewport base class.
 */
using Game.Actor;
using Game.Mail;
using UnityEngine;

namespace Game.UI
{
    public class ContextCrosshair : ViewportDependentObject, IMailSubscriber<PlayerDealedDamageMessage>
    {

        [SerializeField] private float _highlightSecondsCount;
        [SerializeField] private GameObject _hitIndicator;

        private Vector3 _position;

        private float _highlightedCounter;

        protected override void Start()
        {
            base.Start();
            _position = transform.localPosition;

            MailMessenger.Subscribe(this);
        }

        protected override void OnDestroy()
        {
            MailMessenger.Unsubscribe(this);
            _playerTargetUIMetrics = null;
        }

        public void MailReceived(PlayerDealedDamageMessage message)
        {
            if (message.DamageInfo != null)
            {
                var weapon = message.DamageInfo.causer as Weapon.IWeapon;
                // Only damage caused by a weapon held by the player actor restarts the highlight
                // timer.
                if (weapon != null && weapon.actor == PlayerActor.instance)
                    _highlightedCounter = _highlightSecondsCount;
            }

        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // With no visible target the timer resets, and the crosshair keeps its last position
            // and indicator state.
            if (!_playerTargetUIMetrics.TargetVisible)
            {
                _highlightedCounter = 0;
                return;
            }

            // Only y follows the target; x and z stay as they were at Start.
            _position.y = _playerTargetUIMetrics.targetAimPointUIPosition.y;
            transform.localPosition = _position;

            if (_highlightedCounter > 0)
                _highlightedCounter -= Time.deltaTime;

            _hitIndicator.SetActive(_highlightedCounter > 0);
        }
    }
}
