/*
 * Memberless class; an instance holds nothing of its own.
 */
namespace BattleMechs.Client.Message
{
    public class MatchMakingParams
    {
    }
}
