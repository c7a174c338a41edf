/*
 * Abstract base for match loggers that are Unity components and expose match data through
 * IMatchInfo. A single static slot holds the current logger. Assigning to it stores a non-null
 * value as the last match info and mails a notice about the outgoing logger. It then destroys the
 * outgoing logger's game object and mails a notice about the new one. Subclasses raise the result
 * and error events through protected helpers. Each result dispatch that reaches a subscriber
 * copies that logger's battle id into the static lastBattleId.
 */
namespace Game.Logger
{
    using System;
    using System.Collections.Generic;
    using BattleMechs.Client.Message.Battle;
    using BattleMechs.Client.Message.Battle.Event;
    using Game.Core;
    using Game.Mail;
    using Game.Match;
    using UnityEngine;
    using Scripts.Utils;

    public abstract class MatchLogger : MonoBehaviour, IMatchInfo
    {
        private static IMatchInfo _info;
        public static string lastBattleId;

        public static IMatchInfo info
        {
            get { return _info; }
            protected set
            {
                // A null value is never passed to storage, so Clear leaves the stored last match
                // info as it was.
                if (value != null)
                {
                    ApplicationContext.MatchStorage.SetLastMatchInfo(value);
                }

                MailMessenger.AddMessageToInbox(new LoggerAboutToBeRemovedMailMessage(_info));

                if (_info != null)
                {
                    // Here info still returns the old value. The cast relies on every stored
                    // IMatchInfo being a MonoBehaviour, which holds for MatchLogger subclasses.
                    Destroy(((MonoBehaviour)info).gameObject);
                }

                _info = value;

                MailMessenger.AddMessageToInbox(new LoggerChangedMailMessage(_info));
            }
        }

        public event Action<BattleResultInfo> battleResultRecievedEvent;

        public event Action<BattleResultInfo> intermediateBattleResultRecievedEvent;

        public event Action battleResultErrorEvent;

        public abstract List<T> GetEvents<T>() where T : BattleEvent;

        /// <summary>
        /// Public route to the protected setter: it destroys the current logger and posts both
        /// notices, with null as the new info.
        /// </summary>
        public static void Clear()
        {
            info = null;
        }

        public abstract void GetFinalScores();

        public abstract void StopGetFinalScores();

        public virtual MatchType MatchType
        {
            get { return MatchType.Single; }
        }
        
        public virtual Dictionary<string, string> MatchCustomParams { get; protected set; }

        protected virtual void Start()
        {
            
        }
        
        /// <summary>
        /// Dropping all subscribers here means no handler can be reached through a destroyed
        /// logger.
        /// </summary>
        protected virtual void OnDestroy()
        {
            battleResultRecievedEvent = null;
            intermediateBattleResultRecievedEvent = null;
            battleResultErrorEvent = null;
        }

        /// <summary>
        /// lastBattleId is updated only when a subscriber exists, and only after the handlers have
        /// run.
        /// </summary>
        protected void CallBattleResultRecievedEvent(BattleResultInfo info)
        {
            if (battleResultRecievedEvent != null)
            {
                battleResultRecievedEvent(info);
                lastBattleId = battleId;
            }
        }

        protected void CallIntermediateBattleResultRecievedEvent(BattleResultInfo info)
        {
            if (intermediateBattleResultRecievedEvent != null)
            {
                intermediateBattleResultRecievedEvent(info);
                lastBattleId = battleId;
            }
        }

        /// <summary>
        /// Unlike the two result helpers, this one leaves lastBattleId unchanged.
        /// </summary>
        protected void CallBattleResultErrorEvent()
        {
            battleResultErrorEvent.SafeInvoke();
        }

        #region IMatchInfo
        public abstract string battleId { get; }

        public abstract BattleResultInfo battleResult { get; protected set; }

        public abstract string playerId { get; }

        public abstract string playerTeamId { get; }

        public abstract bool battleCompleted { get; }

        public abstract Dictionary<string, string> actorsNames { get; }

        public abstract BattleLog log { get; }

        public abstract BattleResultMessage matchResult { get; protected set; }

        public abstract MatchMakingType MmType { get; }

        #endregion
    }
}
