namespace BattleMechs.Client.Message
{
    public class AssignRoleToClanParticipantResponse
    {
    }
}
