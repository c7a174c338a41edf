/*
 * League transition entry: a division and the scores tied to it.
 */
using BattleMechs.Client.Api.V1.Leagues;

namespace BattleMechs.Client.Message.battle.League
{
    public class TransitionEntryMessage
    {
        public DivisionInfo Division;
        public int Scores;
    }
}
