/*
 * Shows the team deathmatch score. While the component is enabled it is subscribed to score-change
 * mail, writes the ally and enemy counts into two labels, and marks each message read once they
 * are shown.
 */
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Match
{
    using BattleMechs.Client.TDM;

    public class TDMMatchUIView : MonoBehaviour, IMailSubscriber<TDMScoreChangeMessage>
    {
        [SerializeField] Text _enemyScore;
        [SerializeField] Text _allyScore;

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled view off the
        /// subscriber list.
        /// </summary>
        private void OnEnable()
        {
            MailMessenger.Subscribe(this);
        }

        private void OnDisable()
        {
            MailMessenger.Unsubscribe(this);
        }

        public void MailReceived(TDMScoreChangeMessage message)
        {
            Debug.LogFormat("[TDMMatchUIView] Received Score allies:[{0}] enemies:[{1}]", message.Score.Allies, message.Score.Enemies);
            _allyScore.text = message.Score.Allies.ToString();
            _enemyScore.text = message.Score.Enemies.ToString();
            
            MailMessenger.MarkMessageAsRead(message);
        }
    }
}
