/*
 * Immediate notification carrying a new match state, delivered straight to subscribers with a null
 * id and never stored.
 */
using Game.Match;

namespace Game.Mail
{
    public class MatchStateChangedMailMessage : MailMessage 
    {
        public MatchStateChangedMailMessage(MatchState matchState)
            : base(StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            State = matchState;
        }

        public MatchState State { get; private set; }
    }
}
