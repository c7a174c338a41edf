/*
 * Shows the target-lock panel for the local player's mech and lets the player cycle locked
 * targets. It does anything only when Player.TargetLocking is on. It follows the current
 * PlayerActor and binds to that actor's LockTargetController when it has one. Its events show or
 * hide the panel, enable the button when a target exists, and mirror the lock state in the limits,
 * double marker and icon. Losing the actor, ending the match or destroying the view unbinds the
 * controller and hides everything.
 */
using Game.Actor;
using Game.Common;
using Game.Match;
using Game.Weapon;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class LockTargetView : MonoBehaviour
    {
        [SerializeField] private TargetLockLimitsUI _lockLimits = default;
        [SerializeField] private TargetDoubleMarkerUI _doubleMarker = default;
        [SerializeField] private Button _btn = default;
        [SerializeField] private  KeyCode _hotkey = KeyCode.BackQuote;
        [SerializeField] private GameObject _icon = default;

        /// <summary>
        /// Null when there is no actor, the actor has no ITargetController, or the controller is
        /// not a LockTargetController; every handler checks it before use.
        /// </summary>
        private LockTargetController _targetController;

        void Awake()
        {
            // Starts hidden and is shown only by ChangeTarget once a controller is bound, so with
            // target locking off the panel never appears.
            gameObject.SetActive(false);
            _doubleMarker.gameObject.SetActive(false);

            if (!Player.TargetLocking)
                return;

            if (Match.Match.instance != null)
                Match.Match.instance.MatchFinishedEvent += MatchFinished;

            PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
            // Runs the handler once right away, so an actor that already exists is bound without
            // waiting for InstanceChangedEvent.
            OnPlayerActorChanged(PlayerActor.instance);
        }

        private void OnDestroy()
        {
            if (!Player.TargetLocking)
                return;
            
            if (Match.Match.instance != null)
                Match.Match.instance.MatchFinishedEvent -= MatchFinished;

            PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
            // Passing null drops the controller subscriptions, so the controller no longer calls
            // into a destroyed view.
            OnPlayerActorChanged(null);
        }

        void Update()
        {
            if (Input.GetButtonDown("SelectNextLocked"))
                OnClickNext();
        }

        void MatchFinished(MatchState newMatchState, MatchState prevMatchState)
        {
            // A finished match is handled like losing the actor: it unbinds and hides the panel.
            OnPlayerActorChanged(null);
        }

        private void OnPlayerActorChanged(IActor actor)
        {
            // Unhooks the previous controller first, so switching actors never leaves two
            // controllers driving this view.
            if (_targetController != null)
            {
                _targetController.TargetChangedEvent -= ChangeTarget;
                _targetController.LockStateChange -= SetLockState;
                _targetController = null;
            }

            if (actor != null)
            {
                _targetController = actor.FindIface<ITargetController>() as LockTargetController;
                if (_targetController != null)
                {
                    _targetController.TargetChangedEvent += ChangeTarget;
                    _targetController.LockStateChange += SetLockState;
                    // Pushes the current lock state at once instead of waiting for the next
                    // LockStateChange.
                    SetLockState(_targetController.isLocked);
                }
            }
			
            // Runs on every path, so visibility always matches the result: with no controller the
            // panel hides, otherwise it shows with the button usable only when a target exists.
            ChangeTarget(_targetController != null ? _targetController.target : null);
        }

        void ChangeTarget(IAimTarget target)
        {
            if (_targetController == null)
            {
                gameObject.SetActive(false);
                _doubleMarker.gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                _btn.interactable = target != null;
                KeyboardLabelProvider.CreateKeyboardLabel("Tab", _btn.transform, new Vector3(-40, 22, 0));
            }
        }

        void SetLockState(bool lockTarget)
        {
            _lockLimits.SetActive(lockTarget);
            _doubleMarker.gameObject.SetActive(lockTarget);
            // bool.ToString yields "True" or "False", and that string is the icon id passed on.
            ChangeIconById.Change(lockTarget.ToString(), _icon);
        }

        public void OnClickNext()
        {
            // With no bound controller, the SelectNextLocked input and the button do nothing.
            if (_targetController == null)
                return;

            _targetController.LockTarget();
        }
    }
}
