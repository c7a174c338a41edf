/*
 * Base for HUD elements shown only in certain match states. It receives state mail from
 * MatchCurrencyStateManager and stores the panel and actor flags. It sets itself active only when
 * both flag sets fall inside the serialized allowed masks and the subclass reports the feature on.
 * A message with both flag sets zero hides it outright.
 */
using Game.Mail;
using Game.Utils;
using Solvovel.App.Utils.DisposableManagement;
using UnityEngine;

namespace UI.Battle.Resurrection
{
    public class MatchCurrencyStateDependentHudProvider : MonoBehaviour, IMailSubscriber<MatchCurrencyStateChangedMailMessage>
    {
        /// <summary>
        /// Allowed states. The current flags must be a subset of each mask.
        /// </summary>
        [SerializeField, BitMask(typeof(MatchSpawnPanelState))] protected MatchSpawnPanelState _panelState;
        [SerializeField, BitMask(typeof(MatchActorState))] protected MatchActorState _actorState;
        protected MatchSpawnPanelState _currentPanelState;
        protected MatchActorState _currentActorState;

        protected virtual bool IsEnabledInThisMatch {
            get {
                return true;
            }
        }

        protected virtual void Start()
        {
            Subscribe();
        }

        protected void Subscribe()
        {
            MailMessenger.Subscribe(this);
        }

        protected virtual void OnDestroy()
        {
            MailMessenger.Unsubscribe(this);
            // Disposes registrations tied to this component, such as listeners added with
            // DisposeWith.
            this.DisposeBy();
        }

        public virtual void MailReceived(MatchCurrencyStateChangedMailMessage message)
        {
            if(message.PanelState == 0 && message.ActorState == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            CheckState(message.PanelState, message.ActorState);
        }

        protected virtual void CheckState(MatchSpawnPanelState panelState, MatchActorState actorState)
        {
            _currentPanelState = panelState;
            _currentActorState = actorState;
            gameObject.SetActive(IsAvailable() && IsEnabledInThisMatch);
        }

        protected bool IsAvailable()
        {
            // Subset test. Current SpawnPanelShowed against the mask
            // SpawnPanelShowed|AllMechsAreDead passes. Current AllMechsAreDead against the mask
            // SpawnPanelShowed fails. A current value of zero always passes.
            bool isAllowedCurrentState = (_currentPanelState & _panelState) == _currentPanelState;
            bool isAllowedCurrentActorState = (_currentActorState & _actorState) == _currentActorState;
            return isAllowedCurrentState && isAllowedCurrentActorState;
        }
    }
}
